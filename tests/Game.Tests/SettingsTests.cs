// Jobs 7-17 and 53-56 (settings, the window, help, rewards, Steam achievements, DLC, crash log) run through the
// Player (the Steam and DLC ones through the full game's runner), then the Steam and DLC rules they rest on.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Steamworks;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>
    /// Each fact starts a new GameProcess, drives it with command strings (click, set, key, wait,
    /// screen, quit) and checks what comes back: the echoed output, the dumps that Screen cuts out
    /// of it, PlayerPrefs.json and the slot 0 save. Calling Run a second time on the same
    /// GameProcess restarts the game on the same data, which is how the tests check that something
    /// is kept.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// OpenSettings is a whole command. Setting and Reward are path prefixes ending in '/', so
        /// appending a child name such as "Btn_Music" gives a full path.
        /// </summary>
        private const string OpenSettings = "click Panel_MainFront/Panel_Start/Btn_Setting";
        private const string Setting = "Panel_MainFront/SettingView/SettingComp/";
        private const string Reward = "Panel_MainFront/Comp_OnlineReward/";

        /// <summary>
        /// Removing every space and line break lets an assertion match a compact fragment such as
        /// "\"Topmost\":{\"type\":\"int\",\"value\":1}" however the file is indented. Spaces inside
        /// string values are removed as well, so an expected fragment must not contain any.
        /// </summary>
        private static string Prefs(GameProcess game) => File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.json")).Replace(" ", "").Replace("\n", "").Replace("\r", "");

        /// <summary>
        /// Reads slot 0, lets the caller change the playerData node in place and writes the whole
        /// save back. It is called between runs, so the next Run starts from the edited save.
        /// </summary>
        private static void EditSave(GameProcess game, Action<JsonNode> edit)
        {
            var save = game.Save(0);
            edit(save["playerData"]);
            game.WriteSave(0, save);
        }

        /// <summary>
        /// The first run only sets the sliders. The second run is a restart that checks they come
        /// back from the kept prefs.
        /// </summary>
        [Fact]
        public void Job07_VolumesAreSetAndKeptAcrossARestart()
        {
            var game = new GameProcess();
            game.Run(OpenSettings,
                "set " + Setting + "Btn_MainAudio/Slider_Volume 80",
                "set " + Setting + "Btn_Music/Slider_Volume 40",
                "set " + Setting + "Btn_Effect/Slider_Volume 25", "wait 0.5");
            // The slider's 40 is kept as 0.4, so the volume is stored as the slider value over
            // 100.
            Assert.Contains("\"MusicVolume\":{\"type\":\"float\",\"value\":0.4}", Prefs(game));

            string output = game.Run(OpenSettings, "screen " + Setting + "Btn_MainAudio", "screen " + Setting + "Btn_Music", "screen " + Setting + "Btn_Effect");
            Assert.Contains("Slider_Volume GSlider value=80", Screen(output, Setting + "Btn_MainAudio"));
            Assert.Contains("Slider_Volume GSlider value=40", Screen(output, Setting + "Btn_Music"));
            Assert.Contains("Slider_Volume GSlider value=25", Screen(output, Setting + "Btn_Effect"));
        }

        /// <summary>
        /// Scale, topmost and key binding are checked in the prefs and again after a restart. Reset
        /// is then checked against the values it brings back.
        /// </summary>
        [Fact]
        public void Job08_TopmostScaleAndHideKeyAreKept_ResetRestoresTheDefaults()
        {
            var game = new GameProcess();
            string output = game.Run(OpenSettings,
                "click " + Setting + "Toggle_AlwaysTop/Toggle",
                "set " + Setting + "Btn_Size/Slider_Scale 50",
                "click " + Setting + "Btn_Hide/Btn_SetKey", "key F8", "wait 1",
                "screen " + Setting + "Btn_Switch");
            // One monitor (the user32 count fails and falls back to the displays): both switches are off.
            Assert.Contains("[SettingWindow] EnumDisplayMonitors failed", output);
            // Both monitor-switch buttons are grayed, which is what the single-monitor fallback in
            // the comment above leads to.
            Assert.Contains("Btn_Left GButton grayed", Screen(output, Setting + "Btn_Switch"));
            Assert.Contains("Btn_Right GButton grayed", Screen(output, Setting + "Btn_Switch"));
            string prefs = Prefs(game);
            Assert.Contains("\"Topmost\":{\"type\":\"int\",\"value\":1}", prefs);
            // The scale slider's 50 is kept as 0.75, not 0.5, so the scale is not stored as slider
            // over 100 the way the volumes are.
            Assert.Contains("\"ScaleSetting\":{\"type\":\"float\",\"value\":0.75}", prefs);

            // This run dumps the settings twice. Screen with no index returns the first dump (the
            // kept values), and index 1 returns the dump taken after Btn_Reset.
            output = game.Run(OpenSettings, "screen " + Setting,
                "click " + Setting + "Btn_Reset/Btn_Reset", "wait 0.5", "screen " + Setting);
            string kept = Screen(output, Setting);
            Assert.Contains("Toggle_AlwaysTop GComponent {Toggle=On}", kept);
            Assert.Contains("Slider_Scale GSlider value=50", kept);
            Assert.Contains("Text_KeyBind GTextField \"F8\"", kept);
            string reset = Screen(output, Setting, 1);
            Assert.Contains("Toggle_AlwaysTop GComponent {Toggle=Off}", reset);
            Assert.Contains("Slider_Scale GSlider value=100", reset);
            Assert.Contains("Text_KeyBind GTextField \"SHIFT + E\"", reset);
            // Reset also turns transparent mode back on, even though this test never changed it.
            Assert.Contains("Toggle_TranMode GComponent {Toggle=On}", reset);
        }

        /// <summary>
        /// The first toggle click turns transparent mode off, and the screen is taken before the
        /// second click turns it back on.
        /// </summary>
        [Fact]
        public void Job08_TransparentModeOffRetriesTheWindow_OnAsksForARestartAndQuits()
        {
            var game = new GameProcess();
            string output = game.Run(OpenSettings,
                "click " + Setting + "Toggle_TranMode/Toggle", "screen " + Setting + "Toggle_TranMode",
                "click " + Setting + "Toggle_TranMode/Toggle", "wait 0.5",
                "screen Panel_MainFront/Window_Error",
                "click Panel_MainFront/Window_Error/closeButton", "wait 0.5",
                "screen Panel_MainFront/Panel_Start");
            // The first dump of Toggle_TranMode is the one taken between the two clicks, so it
            // shows Off.
            Assert.Contains("{Toggle=Off}", Screen(output, Setting + "Toggle_TranMode"));
            Assert.Contains("at SettingWindow.ApplyTransparencyModeSetting", output);   // the retry reached user32 and was logged
            Assert.Contains("restart it to apply the change", Screen(output, "Panel_MainFront/Window_Error"));
            // Closing the error window ends the process, so the last screen command is never
            // echoed.
            Assert.DoesNotContain("> screen Panel_MainFront/Panel_Start", output);   // the game quit
            // The value written by the second click (mode back on) survives the quit.
            Assert.Contains("\"TransparentModeAlpha\":{\"type\":\"int\",\"value\":1}", Prefs(game));
        }

        [Fact]
        public void Job09And55_TheSeasonSettingShowsOnlyWithTheSupportPack_AndSetsTheCampSeason()
        {
            // The same commands run three times: demo, full game with no pack, and full game with
            // only 5083520. Btn_Season appears in none of them.
            string[] look = { OpenSettings, "screen " + Setting };
            Assert.DoesNotContain("Btn_Season", Screen(new GameProcess().Run(look), Setting));
            Assert.DoesNotContain("Btn_Season", Screen(new GameProcess().RunFullGame("", look), Setting));
            Assert.DoesNotContain("Btn_Season", Screen(new GameProcess().RunFullGame("--dlc 5083520", look), Setting));

            var game = new GameProcess();
            // Only with 5083510 does the row appear. The combo starts on "Auto (by date)", Summer
            // is picked, and the started game's camp then shows that season.
            string output = game.RunFullGame("--dlc 5083510", OpenSettings, "screen " + Setting + "Btn_Season",
                "set " + Setting + "Btn_Season/Combo Summer", "click Panel_MainFront/SettingView/Btn_Close",
                StartGame, "wait 1", "screen Panel_Main/Panel_Camp");
            Assert.Contains("[DlcManager] TryLatchAll: SupportPack = true", output);
            Assert.Contains("Combo GComboBox \"Auto (by date)\"", Screen(output, Setting + "Btn_Season"));
            Assert.Contains("Panel_Camp GComponent {Season=Summer", Screen(output, "Panel_Main/Panel_Camp"));
            // Picking Summer is kept as 4 in SeasonSettingType.
            Assert.Contains("\"SeasonSettingType\":{\"type\":\"int\",\"value\":4}", Prefs(game));
        }

        [Fact]
        public void Job10_CreditBugReportAndCommunityLinks()
        {
            // Opening a link only writes an "OpenURL:" line to the output, so each button is
            // checked by the start of the address it logs.
            string output = new GameProcess().Run(OpenSettings,
                "click " + Setting + "Btn_CreditBug/Btn_BugReport",
                "click Panel_MainFront/SettingView/Btn_Discord", "click Panel_MainFront/SettingView/Btn_QQ",
                "click " + Setting + "Btn_CreditBug/Btn_Credit", "screen Panel_MainFront/SettingView",
                "click Panel_MainFront/SettingView/Btn_Close",
                "key Escape", "wait 0.2", "click Panel_MainFront/Comp_RightOption/Btn_Bug", "click Panel_MainFront/Comp_RightOption/Btn_Steam");
            Assert.Contains("OpenURL: https://feedback.example/en", output);
            Assert.Contains("OpenURL: https://community.example/discord", output);
            Assert.Contains("OpenURL: https://community.example/qq", output);
            Assert.Contains("Text_Credit GTextField \"Made with love", Screen(output, "Panel_MainFront/SettingView"));
            Assert.Contains("OpenURL: https://docs.google.com/forms/", output);
            Assert.Contains("OpenURL: https://store.steampowered.com/app/", output);
        }

        [Fact]
        public void Job11_AlwaysOnTopMinimiseAndDragFromTheMainScreen()
        {
            var game = new GameProcess();
            // Each of the three window buttons reaches a user32 call that fails and is logged. The
            // button's selected state and the Topmost pref change anyway, which shows the failures
            // are caught. The wait and SkipGuide clear the guide before Escape opens the side
            // menu.
            string output = game.Run(StartGame, "wait 1",
                "click Panel_MainFront/Btn_AlwaysTop", "click Panel_MainFront/Btn_HideApp", "click Panel_MainFront/Btn_Move",
                "screen Panel_MainFront/Btn_AlwaysTop", "wait 4", SkipGuide,
                "key Escape", "wait 0.1", "click Panel_MainFront/Comp_RightOption/Btn_Setting", "screen " + Setting + "Toggle_AlwaysTop");
            Assert.Contains("[GameDriver] ApplyTopmostState failed", output);
            Assert.Contains("[GameDriver] MinimizeWindow failed", output);
            Assert.Contains("[GameDriver] TryGetWindowRect failed", output);
            Assert.Contains("Btn_AlwaysTop GButton selected", Screen(output, "Panel_MainFront/Btn_AlwaysTop"));
            Assert.Contains("{Toggle=On}", Screen(output, Setting + "Toggle_AlwaysTop"));
            Assert.Contains("\"Topmost\":{\"type\":\"int\",\"value\":1}", Prefs(game));
            // The kept setting is applied again when the game starts.
            Assert.Contains("[GameDriver] ApplyTopmostState failed", game.Run("wait 0.1"));
        }

        [Fact]
        public void Job12_TheWindowCallsFailAtUser32_AndTheGameGoesOn()
        {
            // Resetting the window from the settings, then starting a game, checks that the failed
            // transparency calls do not stop play.
            string output = new GameProcess().Run(
                OpenSettings, "click " + Setting + "Btn_Reset/Btn_ResetWindow",
                "click Panel_MainFront/SettingView/Btn_Close", StartGame, "wait 2", "screen Panel_Main/Panel_Camp/Btn_Bonefire");
            // At boot (the orientation change) and on "reset window" the transparency reaches user32 and is logged.
            int boot = output.IndexOf("DllNotFoundException", StringComparison.Ordinal);
            // IndexOf returns -1 when the text is missing, so the first check requires the
            // exception to be present. Being ahead of the first echoed "> click" places it before
            // any command ran, at boot.
            Assert.True(boot >= 0 && boot < output.IndexOf("> click", StringComparison.Ordinal));
            Assert.Contains("at TransparentWindow.ResolveWindowHandle", output);
            Assert.Contains("at SettingWindow.OnRefreshWindowClicked", output);
            // A built level 1 bonfire after two seconds shows the camp loaded normally after those
            // failures.
            Assert.Contains("Btn_Bonefire GButton {Status=Built, Level=1}", Screen(output, "Panel_Main/Panel_Camp/Btn_Bonefire"));
        }

        /// <summary>Two teams (debug: every class and stage), fighting stages 1 and 4 as show teams 0 and 1.</summary>
        private static readonly string[] TwoTeamsFighting = Commands(
            StartGame, "wait 4", SkipGuide, ToggleDebugMenu, DebugItem(12), DebugItem(9), ToggleDebugMenu, "wait 1",
            OpenStage(0), "click " + StageViewPath + "Btn_EditTeam", "wait 0.5",
            PutInTeam(0, 0), SelectTeam(1), PutInTeam(5, 0),
            CloseBonfire, "wait 0.5",
            OpenStage(0), "click " + StageViewPath + "Btn_ShowTeam0", StartBattle(0), "wait 2",
            OpenStage(3), "click " + StageViewPath + "Btn_ShowTeam1", StartBattle(1), "wait 4", SkipGuide, "wait 1");

        [Fact]
        public void Job13_ExtendStacksTheFightingTeams_CollapseShowsOne()
        {
            // Commands appends the extend/collapse steps to the shared setup that puts two teams
            // in battle.
            string output = new GameProcess().Run(Commands(TwoTeamsFighting,
                "click Panel_MainFront/Btn_Extend", "wait 0.5", "screen Panel_MainFront/Panel_BattleContainer",
                "click Panel_MainFront/Btn_Collapes", "wait 0.5", "screen Panel_MainFront/Panel_BattleContainer"));
            string extended = Screen(output, "Panel_MainFront/Panel_BattleContainer");
            Assert.Contains("Panel_BattleContainer GComponent {Extend=Extended", extended);
            Assert.Contains("Panel_Battle1 GComponent", extended);
            Assert.Contains("Panel_Battle2 GComponent", extended);
            string collapsed = Screen(output, "Panel_MainFront/Panel_BattleContainer", 1);
            Assert.Contains("{Extend=Normal", collapsed);
            // Lines in the dump are indented by depth. Matching the two-space prefix counts only
            // the battle panels at that depth, and after collapsing there is exactly one.
            Assert.Single(collapsed.Split('\n'), l => l.StartsWith("  Panel_Battle"));
        }

        [Fact]
        public void Job14_PickingATeamTabShowsItsBattle()
        {
            // The tab indexes are 0-based: tab 0 shows team 0 (Panel_Battle1), tab 1 shows team 1
            // (Panel_Battle2), and tab 2 is the idle third team.
            const string Container = "Panel_MainFront/Panel_BattleContainer";
            string output = new GameProcess().Run(Commands(TwoTeamsFighting,
                "click " + Container + "/List_ShowTeamBtn/0", "wait 0.5", "screen " + Container,
                "click " + Container + "/List_ShowTeamBtn/1", "wait 0.5", "screen " + Container,
                "click " + Container + "/List_ShowTeamBtn/2"));
            string first = Screen(output, Container);
            Assert.Contains("{Extend=Normal, ShowTeam=0}", first);
            Assert.Contains("  Panel_Battle1 GComponent", first);
            Assert.DoesNotContain("  Panel_Battle2 GComponent", first);
            string second = Screen(output, Container, 1);
            Assert.Contains("{Extend=Normal, ShowTeam=1}", second);
            Assert.Contains("  Panel_Battle2 GComponent", second);
            Assert.Contains("Battle_ShowTeamBtn GButton \"T2\" selected", second);
            Assert.Contains("Battle_ShowTeamBtn GButton \"T3\" grayed", second);   // team 3 is not fighting
            // Splitting on the echoed click of tab 2 keeps only the output after it, and that part
            // must report the button as not touchable. If the click were never echoed, index 1
            // would not exist and the test would throw.
            Assert.Contains("not touchable", output.Split("> click " + Container + "/List_ShowTeamBtn/2")[1]);
        }

        [Fact]
        public void Job15_TheHelpGuideShowsACategorysEntries()
        {
            const string Help = "Panel_MainFront/HelpView";
            // Escape brings up the side menu with the help button. Category 1 is expanded, then
            // its entry 1 is selected.
            string output = new GameProcess().Run("key Escape", "wait 0.2", "click Panel_MainFront/Comp_RightOption/Btn_Help", "wait 0.5",
                "click " + Help + "/List_Category/1/Btn_Expend", "screen " + Help,
                "click " + Help + "/List_Category/1/List_Entry/1", "screen " + Help);
            string expanded = Screen(output, Help);
            Assert.Contains("Help_CategoryItem GComponent {Expend=Expanded}", expanded);
            Assert.Single(expanded.Split('\n'), l => l.Contains("List_Entry"));   // only the open category lists its entries
            Assert.Contains("Text_Title GTextField \"Recruiting\"", expanded);
            string entry = Screen(output, Help, 1);
            Assert.Contains("Help_EntryItem GButton \"Classes\" selected", entry);
            // Selecting an entry marks its button selected and fills the description pane with
            // that entry's text.
            Assert.Contains("Text_Desc GRichTextField \"Unlock classes in the training ground", entry);
        }

        [Fact]
        public void Job16_TheWishlistReminderGivesItsGiftOnce()
        {
            // The first guardian beaten (debug: stage 1's boss) brings the reminder in the demo.
            var game = new GameProcess();
            // The debug index field is set to 1 before DebugItem(7), which wins the first stage's
            // boss fight.
            string[] beatFirstBoss = { ToggleDebugMenu, "wait 0.1", "set Panel_Debug/Input_Index 1", "wait 0.1", DebugItem(7), ToggleDebugMenu, "wait 1" };
            string output = game.Run(Commands(StartGame, "wait 1", beatFirstBoss,
                "screen Panel_MainFront", "click Panel_MainFront/Window_WishList/Btn_WishList", "wait 0.5",
                "screen Panel_MainFront", "wait 3", SkipGuide, SaveAndExit));
            // The two-space prefix checks that the reminder is a direct child of Panel_MainFront
            // in the first dump.
            Assert.Contains("  Window_WishList GComponent", Screen(output, "Panel_MainFront"));
            Assert.Contains("OpenURL: https://store.steampowered.com/app/", output);
            string after = Screen(output, "Panel_MainFront", 1);
            Assert.DoesNotContain("Window_WishList", after);
            // After the reminder's button is clicked, the window is gone and 10000 experience is
            // added: shown as "10.0K" and saved as 10000.
            Assert.Contains("Text_Exp GTextField \"10.0K\"", after);
            // HasWishList is written to the prefs, not the save.
            Assert.Contains("\"HasWishList\":{\"type\":\"int\",\"value\":1}", Prefs(game));
            Assert.Equal(10000, (double)game.Save(0)["playerData"]["ExperienceCurrency"]);

            // A new game on the same machine: the guardian beaten again brings no reminder.
            File.Delete(game.SaveFile(0));
            // Deleting only the save file leaves HasWishList in the prefs. The second boss win
            // therefore finds the gift already given and shows no window.
            output = game.Run(Commands(StartGame, "wait 1", beatFirstBoss, "screen Panel_MainFront"));
            Assert.DoesNotContain("Window_WishList", Screen(output, "Panel_MainFront"));
        }

        [Fact]
        public void Job17_TheDemoEndNoticeWhenTheLastDemoQuestEnds()
        {
            // Every stage and main quest through the debug menu (the quest tab open, so titles rise) up to quest 10360.
            string output = new GameProcess().Run(Commands(
                StartGame, "wait 1", ToggleDebugMenu, "wait 0.1", DebugItem(9), CompleteMainQuests(80),
                ToggleDebugMenu, "wait 0.1", "screen Panel_MainFront/Window_Notice",
                "click Panel_MainFront/Window_Notice/Btn_WishList", "click Panel_MainFront/Window_Notice/btn_close", "wait 0.5", "screen Panel_MainFront"));
            // The notice comes up by itself once the debug menu is closed. Its store button logs
            // the store link, and its close button removes the window.
            string notice = Screen(output, "Panel_MainFront/Window_Notice");
            Assert.Contains("Window_Notice GComponent {Status=DemoEnd}", notice);
            Assert.Contains("Text_DemoEnd GTextField \"Thank you for playing the demo!\"", notice);
            Assert.Contains("OpenURL: https://store.steampowered.com/app/4282780", output);
            Assert.DoesNotContain("Window_Notice", Screen(output, "Panel_MainFront"));
        }

        /// <summary>
        /// Reward timers are put straight into the save, and each claim is then followed through
        /// the screen, the gold and the saved ids.
        /// </summary>
        [Fact]
        public void Job53_OnlineAndDailyRewardsAreClaimedWhenTheirTimeIsPlayed_AndTheDayResets()
        {
            var game = new GameProcess();
            game.Run(Commands(StartGame, "wait 4", SkipGuide, SaveAndExit));
            // Five minutes online and ten today, as kept in the save (the timers run on the clock).
            int today = OnlineRewardManager.GetBeijingDay(DateTime.Now);
            EditSave(game, p =>
            {
                p["OnlineRewardAccumulatedSeconds"] = 300;
                p["DailyRewardAccumulatedSeconds"] = 600;
                p["DailyRewardLastClaimBeijingDay"] = today;
            });

            // Order of steps: claim the ready online reward and close the popup. Then n169 brings
            // up the daily reward as the current item, it is claimed, and the gold is read.
            string output = game.Run(StartGame, "wait 1.5", "screen " + Reward + "Comp_CurItem",
                "click " + Reward + "Comp_CurItem", "screen Panel_MainFront/Comp_CommonReward", "click Panel_MainFront/Comp_CommonReward",
                "wait 1.5", "screen " + Reward + "Comp_CurItem",
                "click " + Reward + "n169", "wait 1.5", "screen " + Reward + "Comp_CurItem",
                "click " + Reward + "Comp_CurItem", "wait 1.5", "screen " + Reward + "Comp_CurItem", "screen Panel_MainFront/Text_Gold");
            Assert.Contains("Comp_CurItem GComponent {Status=Ready, Type=Once}", Screen(output, Reward + "Comp_CurItem"));
            // 300 seconds shows as "5:00/5:00": the first online reward needs five minutes, so it
            // is Ready.
            Assert.Contains("title GTextField \"5:00/5:00\"", Screen(output, Reward + "Comp_CurItem"));
            string popup = Screen(output, "Panel_MainFront/Comp_CommonReward");
            Assert.Contains("Text_Title GTextField \"Online reward\"", popup);
            Assert.Contains("TextCount GTextField \"500\"", popup);
            // After the claim, the 300 seconds already played carry over to the next online
            // target, shown as "5:00/15:00".
            Assert.Contains("title GTextField \"5:00/15:00\"", Screen(output, Reward + "Comp_CurItem", 1));   // the next one counts on
            Assert.Contains("{Status=Ready, Type=Daily}", Screen(output, Reward + "Comp_CurItem", 2));
            // The daily reward was Ready at 10:00 of 10:00. After claiming it, the same 600
            // seconds count toward the next target, shown as "10:00/30:00".
            Assert.Contains("title GTextField \"10:00/30:00\"", Screen(output, Reward + "Comp_CurItem", 3));
            Assert.Contains("\"1.5K\"", Screen(output, "Panel_MainFront/Text_Gold"));
            Assert.DoesNotContain("KeyNotFoundException", output);   // the daily list shows its equipment reward
            var player = game.Save(0)["playerData"];   // each claim saves
            Assert.Equal(new[] { 1 }, player["OnlineRewardClaimedIds"].AsArray().Select(n => (int)n));
            Assert.Equal(new[] { 1 }, player["DailyRewardClaimedIds"].AsArray().Select(n => (int)n));
            // At least 300 seconds, because the online timer keeps running while the game plays.
            Assert.True((double)player["OnlineRewardAccumulatedSeconds"] >= 300);

            // A later Beijing day: from 04:00 the daily rewards start again (the online ones stay claimed).
            EditSave(game, p => p["DailyRewardLastClaimBeijingDay"] = OnlineRewardManager.GetBeijingDay(DateTime.Now.AddDays(-1)));
            // The daily list resets only once the Beijing hour is 4 or later, so the expected
            // result is chosen from the clock. For example, at Beijing hour 2 resets is false: the
            // claimed id stays and the item still reads "10:00/30:00".
            bool resets = OnlineRewardManager.GetBeijingHour(DateTime.Now) >= 4;
            output = game.Run(StartGame, "wait 1.5", "click " + Reward + "n169", "wait 1.5", "screen " + Reward + "Comp_CurItem");
            player = game.Save(0)["playerData"];
            Assert.Equal(resets ? 0 : 1, player["DailyRewardClaimedIds"].AsArray().Count);
            // The text after "title GTextField " up to the end of its line is the quoted progress.
            // On a reset it starts again from 0:00 toward the first 10:00 target.
            Assert.Equal(resets ? "\"0:00/10:00\"" : "\"10:00/30:00\"", Screen(output, Reward + "Comp_CurItem").Split("title GTextField ")[1].Split('\n')[0]);
            Assert.Equal(new[] { 1 }, player["OnlineRewardClaimedIds"].AsArray().Select(n => (int)n));
        }

        [Fact]
        public void Job54_AnAchievementIsUnlockedOnSteamWhenPlayReachesIt()
        {
            // Quests 10000-10004 through the debug menu; the player clears stage 1 and finishes "First Blood" (10005).
            string[] cmds = Commands(
                StartGame, "wait 4", SkipGuide, ToggleDebugMenu, "wait 0.1", DebugItem(12), CompleteMainQuests(5),
                ToggleDebugMenu, CloseBonfire, "wait 0.2",
                OpenStage(0), "click " + StageViewPath + "Btn_EditTeam", PutInTeam(0, 0), PutInTeam(1, 1), CloseBonfire, "wait 0.5",
                OpenStage(0), StartBattle(0), "wait 4", SkipGuide, "wait 40",
                "click Panel_MainFront/n67", "wait 1", OpenQuests, "wait 1",
                "screen Panel_MainFront/BoneFireView/Tab_Quest/List_Quest",
                "click Panel_MainFront/BoneFireView/Tab_Quest/Btn_FinishQuest", "wait 1",
                CloseBonfire,
                SaveAndExit);

            // RunFullGame with no extra arguments runs the full game with Steam but no pack.
            var full = new GameProcess();
            string output = full.RunFullGame("", cmds);
            // The player beats stage 1 with two heroes and completes quest 10005 from the quest
            // tab. That unlocks ARH_START on Steam.
            Assert.Contains("[SteamManager] SteamAPI initialized successfully.", output);
            Assert.Contains("Text_Title GTextField \"First Blood\"", Screen(output, "Panel_MainFront/BoneFireView/Tab_Quest/List_Quest"));
            // Set and stored by the stand-in client (the line is written only when both succeed): nothing pending.
            Assert.Contains("[SteamManager] Achievement unlocked: ARH_START", output);
            var player = full.Save(0)["playerData"];
            Assert.True((bool)player["QuestCompleteState"]["10005"]);
            // The quest is saved as done, and PendingAchievementIds is empty, so nothing waits for
            // a retry.
            Assert.Empty(player["PendingAchievementIds"].AsArray());

            // The demo makes no Steam calls.
            Assert.DoesNotContain("Achievement unlocked", new GameProcess().Run(cmds));
        }

        [Fact]
        public void Job56_CrashLogsAreWrittenOnAnErrorAndOnQuitting()
        {
            var game = new GameProcess();
            // A short run that ends with the quit command.
            game.Run(StartGame, "wait 1", "quit");
            string logs = Path.Combine(game.DataPath, "CrashLogs");
            // The start and state files exist after any run.
            Assert.True(File.Exists(Path.Combine(logs, "manager_started.txt")));
            Assert.True(File.Exists(Path.Combine(logs, "last_state.log")));
            // The boot's failed user32 call, then the quit.
            Assert.Contains(Directory.GetFiles(logs, "crash_*_main.log"), f => File.ReadAllText(f).Contains("DllNotFoundException"));
            // Single requires exactly one quit log, and its text names quit as the source.
            Assert.Contains("Source: quit", File.ReadAllText(Directory.GetFiles(logs, "crash_*_quit.log").Single()));
        }

        // The Steam and DLC rules, on the game's SteamManager in this process with the stand-in client (kept out
        // of parallel runs: they turn the trial flag off and put it back).
        [Collection("InProcessGame")]
        public class Rules
        {
            /// <summary>
            /// Sets up a fresh PlayerData so the pending lists start empty, turns the trial flag
            /// off so SteamManager makes its calls, and signs SteamStandIn in. The finally block
            /// resets DlcManager and SteamStandIn and puts the flag back even if an assertion in
            /// body throws, so later tests see the demo again.
            /// </summary>
            private static void BehindTheTrial(Action body)
            {
                PlayerDataManager.Instance.PlayerData = new PlayerData();
                GlobalConfig.IsDemo = false;
                SteamStandIn.Reset();
                SteamStandIn.SignInAndLaunch();
                try
                {
                    SteamAPI.Init();
                    SteamManager.SetInterfaceEnabled(true, persist: false);   // brings the manager up (or keeps it)
                    body();
                }
                finally
                {
                    DlcManager.Reset();
                    SteamStandIn.Reset();
                    GlobalConfig.IsDemo = true;
                }
            }

            /// <summary>
            /// One failed unlock, then a retry once Steam is back, then repeated failures until the
            /// id is dropped.
            /// </summary>
            [Fact]
            public void AFailedUnlockIsQueued_RetriedFromThePendingList_AndDroppedAfterFiveFailures()
            {
                BehindTheTrial(() =>
                {
                    var data = PlayerDataManager.Instance.PlayerData;
                    SteamStandIn.Reset();                               // the client goes away: set and store fail
                    Assert.False(SteamManager.UnlockAchievement("ARH_START"));
                    Assert.Equal(new[] { "ARH_START" }, data.PendingAchievementIds);
                    // The first failure queues the id with a retry count of 1.
                    Assert.Equal(1, data.PendingAchievementRetryCount["ARH_START"]);

                    SteamStandIn.SignInAndLaunch();
                    SteamAPI.Init();                                    // it is back
                    // ConsumePendingAchievements returns how many queued ids went through (here
                    // the one ARH_START), empties the queue and sets the achievement on
                    // SteamStandIn.
                    Assert.Equal(1, SteamManager.ConsumePendingAchievements());
                    Assert.Empty(data.PendingAchievementIds);
                    Assert.True(SteamStandIn.IsAchievementSet("ARH_START"));
                    Assert.False(SteamManager.UnlockAchievement("ARH_START"));   // already set: not counted again

                    SteamStandIn.Reset();
                    // PendingRetryCap - 1 failed calls leave ARH_ENCHANT queued. The next failure
                    // reaches the cap and removes both the id and its retry count. With a cap of
                    // 5, four failures keep it queued and the fifth drops it.
                    for (int i = 0; i < SteamManager.PendingRetryCap - 1; i++)
                        SteamManager.UnlockAchievement("ARH_ENCHANT");
                    Assert.Contains("ARH_ENCHANT", data.PendingAchievementIds);
                    SteamManager.UnlockAchievement("ARH_ENCHANT");
                    Assert.DoesNotContain("ARH_ENCHANT", data.PendingAchievementIds);
                    Assert.False(data.PendingAchievementRetryCount.ContainsKey("ARH_ENCHANT"));
                });
            }

            /// <summary>
            /// Pack ownership is read from Steam. Once true it stays true, and the demo flag always
            /// hides it.
            /// </summary>
            [Fact]
            public void APackIsOwnedOnlyWhenSteamSaysSo_StaysLatched_AndNeverInTheDemo()
            {
                BehindTheTrial(() =>
                {
                    // Clears any ownership latched by an earlier test, so both packs start
                    // unowned.
                    DlcManager.Reset();
                    Assert.False(DlcManager.HasSupportPack);
                    Assert.False(DlcManager.HasBeginerPack);

                    // Owning 5083510 makes HasSupportPack true, and HasBeginerPack stays false.
                    SteamStandIn.OwnDlc(5083510);
                    Assert.True(DlcManager.HasSupportPack);
                    Assert.False(DlcManager.HasBeginerPack);            // 5083520 is the beginner pack
                    SteamStandIn.Reset();                               // a later "not owned" is ignored
                    // After SteamStandIn.Reset, HasSupportPack is still true, so ownership is
                    // latched for the rest of the session.
                    Assert.True(DlcManager.HasSupportPack);

                    // With the demo flag back on, the latched pack is reported as not owned.
                    GlobalConfig.IsDemo = true;
                    Assert.False(DlcManager.HasSupportPack);
                });
            }
        }
    }

}
