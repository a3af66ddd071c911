// Jobs 30-34 (recruit fighters, tavern wines, auto-recruit, unlock a class in the gallery, class change)
// run through the Player, then the TavernManager, generator and class-unlock rules they rest on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using cfg.Camp;
using cfg.Fighter;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>
    /// End-to-end checks that start a GameProcess, feed it a script of UI commands, then read the
    /// printed screen dumps and the resulting save. Each Job test builds its script from one of the
    /// two shared openings below plus its own steps.
    /// </summary>
    public class TavernTests
    {
        /// <summary>
        /// Each prefix ends in a slash so a child name can be appended straight on. Where the tab
        /// itself is dumped, the tests call TrimEnd('/') first.
        /// </summary>
        private const string Recruit = "Panel_MainFront/TavernView/Tab_Recruit/";
        private const string Auto = "Panel_MainFront/TavernView/Tab_AutoRecruit/";
        private const string Gallery = "Panel_MainFront/TrainingView/Tab_Gallery/";
        private const string Change = "Panel_MainFront/TrainingView/Tab_ClassChange/";

        // A new game taken to title 1 by finishing quests 10000 and 10001 in the quest tab, then the tavern
        // built through its upgrade window: it opens on the recruit tab with the four starter candidates.
        private static readonly string[] NewGameWithTavern =
        {
            StartGame, "wait 1",
            "click Panel_MainFront/Dialog_RightClick",
            "click Panel_Main/Panel_Camp/Btn_Bonefire",
            "click Panel_MainFront/BoneFireView/Btn_QuestTab", "wait 1",
            "click Panel_MainFront/BoneFireView/Tab_Quest/Btn_FinishQuest", "wait 1",
            "click Panel_MainFront/BoneFireView/Tab_Quest/Btn_FinishQuest", "wait 1",
            CloseBonfire,
            "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 1",
            "click Window_Upgrade_Wood/Btn_Confirm", "wait 2",
        };

        // A new game taken to title 3 with the debug menu (boss 3 cleared for the follower cap, followers,
        // the main quests, the open quest tab promotes), the training ground built through its upgrade
        // window, every class at Lv.250 from the debug menu, then the first of them sent to stage 1.
        private static List<string> NewGameWithTrainingAndABattle(int battleSeconds)
        {
            // The debug index field is filled before the debug items that follow it, so the value
            // must be set first.
            var cmds = new List<string> { StartGame, "wait 1",
                OpenQuests, "wait 1", ToggleDebugMenu, "wait 0.2",
                "set Panel_Debug/Input_Index 3", DebugItem(7), DebugItem(2) };
            // Each pass adds the same debug click plus a 0.3 s wait, so this loop adds 66
            // commands. The wait lets each click settle before the next one.
            for (int i = 0; i < 33; i++)
                cmds.AddRange(new[] { DebugItem(10), "wait 0.3" });
            // The team steps put the first character of the list into the first member slot of
            // team 0. Stage 1 is then started with that team. The battle runs for battleSeconds
            // before the result window n67 is dismissed and the training ground is opened. Job33
            // passes 120 so the five waves fall. Job34 passes 5 so the warrior is still fighting
            // when the tab opens.
            cmds.AddRange(new[] { ToggleDebugMenu, "wait 1", CloseBonfire, "wait 1",
                "click Panel_Main/Panel_Camp/Btn_Training", "wait 1", "click Window_Upgrade_Wood/Btn_Confirm", "wait 3",
                SkipGuide, "wait 0.5",
                ToggleDebugMenu, "wait 0.2", DebugItem(12), ToggleDebugMenu, "wait 0.5",
                "click Panel_MainFront/TrainingView/closeButton",
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "click Panel_MainFront/BoneFireView/Btn_TabTeam", "wait 1",
                "click " + TeamTabPath + "TeamEditComp/ListMember/0",
                "click " + TeamTabPath + "TeamMemberComp/CharList/0", "wait 0.5",
                CloseBonfire,
                OpenMap, "wait 1", Location(0), "wait 1",
                "click " + StageViewPath + "List_OwnTeam/0/Btn_Selected", "wait 0.5",
                "click " + StageViewPath + "Btn_StartBattle", "wait " + battleSeconds,
                "click Panel_MainFront/n67", "wait 0.5",
                "click Panel_Main/Panel_Camp/Btn_Training", "wait 1" });
            // The caller passes this list to Commands, which joins it with its own steps and the
            // closing step.
            return cmds;
        }

        /// <summary>
        /// The whole recruit flow runs in one script: recruit one candidate, try a refresh without
        /// enough gold, then get gold from the debug menu. After that it removes, refreshes,
        /// filters, removes all and runs the ten-fold refresh. A second run reloads the save.
        /// </summary>
        [Fact]
        public void Job30_RecruitRemoveRefreshAndFilter_TooLittleGoldRefusesTheRefresh()
        {
            // One GameProcess is reused for both runs, so the second Run starts from the save the
            // first one wrote.
            var game = new GameProcess();
            string output = game.Run(Commands(NewGameWithTavern,
                "screen " + Recruit + "Text_Max",
                "click " + Recruit + "List_Char/1", "wait 0.5",
                "screen " + Recruit + "Comp_CharWindow/TextCharName",
                "click " + Recruit + "Comp_CharWindow/RecruitButton", "wait 1",
                "screen Panel_MainFront/Text_Gold",
                // 2.0K gold against a 10.0K refresh: the button stays grayed and the click is refused.
                "click " + Recruit + "Btn_Refresh", "wait 1",
                "screen " + Recruit + "Text_Max",
                ToggleDebugMenu, "wait 0.2", DebugItem(0), ToggleDebugMenu, "wait 0.5",
                "click " + Recruit + "Btn_Remove", "wait 0.5",
                "screen " + Recruit + "Text_Max",
                "click " + Recruit + "Btn_Refresh", "wait 20",
                "screen " + Recruit + "Text_Max",
                "click " + Recruit + "List_Filter/1", "wait 0.5",
                "screen " + Recruit + "List_Char",
                "click " + Recruit + "List_Filter/0", "wait 0.5",
                "screen " + Recruit + "List_Char",
                "click " + Recruit + "Btn_All",
                "click " + Recruit + "Btn_RemoveAll", "wait 0.5",
                "screen " + Recruit + "Text_Max",
                "click " + Recruit + "Btn_Refresh10", "wait 30",
                "screen " + Recruit + "Text_Max",
                "screen " + Recruit + "TextCoin", CloseViewSaveAndExit));

            // Screen(output, path, n) picks the n-th dump of that path, counting from 0. The
            // Text_Max dumps therefore read 4/4 at the start, 3/4 after the recruit, 2/4 after the
            // remove, 4/4 after the refresh, 0/4 after remove-all, and 4/4 after the ten-fold
            // refresh.
            Assert.Contains("\"Candidates: 4/4\"", Screen(output, Recruit + "Text_Max"));
            Assert.Contains("\"Archer\"", Screen(output, Recruit + "Comp_CharWindow/TextCharName"));
            Assert.Contains("\"2.0K\"", Screen(output, "Panel_MainFront/Text_Gold"));
            // The transcript echoes each command after "> " and prints any error on the next line.
            // This pair proves the refused refresh changed nothing: the dump taken after it still
            // shows 3/4.
            Assert.Contains("> click " + Recruit + "Btn_Refresh\nerror: not touchable", output);
            Assert.Contains("\"Candidates: 3/4\"", Screen(output, Recruit + "Text_Max", 1));
            Assert.Contains("\"Candidates: 2/4\"", Screen(output, Recruit + "Text_Max", 2));
            Assert.Contains("\"Candidates: 4/4\"", Screen(output, Recruit + "Text_Max", 3));
            // The first filter dump comes after clicking filter 1, the second after filter 0. With
            // four rank-1 starters the rank-2 view is empty.
            Assert.Contains("items=0", Screen(output, Recruit + "List_Char"));       // no rank-2 candidates
            Assert.Contains("items=4", Screen(output, Recruit + "List_Char", 1));    // rank 1
            Assert.Contains("\"Candidates: 0/4\"", Screen(output, Recruit + "Text_Max", 4));
            Assert.Contains("\"Candidates: 4/4\"", Screen(output, Recruit + "Text_Max", 5));
            // The coin text is the price of the next refresh. It starts at 10000 and rises by 1000
            // per paid refresh. One single refresh plus one ten-fold refresh makes 11 paid
            // refreshes, so the price is 10000 + 11 × 1000 = 21000, shown as 21.0K.
            Assert.Contains("\"21.0K\"", Screen(output, Recruit + "TextCoin"));      // 11 paid refreshes

            // Save(0) reads save slot 0 back as a JSON node tree, so fields are reached by name
            // and cast.
            var save = game.Save(0);
            // Only the archer recruited in the first steps is on the roster. Removed and refreshed
            // candidates never join it.
            var roster = save["FighterObjectDict"].AsObject().Select(f => f.Value).ToList();
            Assert.Equal(new[] { (int)CharacterTypes.Archer }, roster.Select(f => (int)f["Type"]));
            Assert.Equal(1, (int)save["playerData"]["TotalFightersRecruited"]);
            // The tavern list and the refresh count are saved with the game. That is why the
            // reload below shows the same four candidates and the same price.
            Assert.Equal(4, save["TavernRecruitList"].AsArray().Count);
            Assert.Equal(11, (int)save["TavernRefreshCount"]);

            // The save is read back: the candidates and the refresh price are as they were left.
            output = game.Run(StartGame, "wait 1",
                "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 1",
                "screen " + Recruit + "Text_Max", "screen " + Recruit + "TextCoin");
            // The Text_Max and TextCoin dumps here are the first ones in the new output, so no
            // index is needed.
            Assert.Contains("\"Candidates: 4/4\"", Screen(output, Recruit + "Text_Max"));
            Assert.Contains("\"21.0K\"", Screen(output, Recruit + "TextCoin"));
        }

        /// <summary>
        /// A debug item is used first, then the wine in slot 1 is picked. A 600-second wait lets
        /// the day turn over so that the wine is served.
        /// </summary>
        [Fact]
        public void Job31_AConfiguredWineIsServedAndABottleDrunkOnTheNextDay()
        {
            // The day counter is read after the wait to confirm that a new day has begun.
            var game = new GameProcess();
            string output = game.Run(Commands(NewGameWithTavern,
                ToggleDebugMenu, "wait 0.2", DebugItem(4), ToggleDebugMenu, "wait 0.5",
                "click " + Recruit + "List_Wine/1", "wait 0.5",
                "screen " + Recruit + "Text_WineDesc",
                "wait 600",
                "screen Panel_MainFront/Text_Day",
                "screen " + Recruit + "List_Wine", CloseViewSaveAndExit));

            // The description is taken right after the click on slot 1, before the day passes.
            Assert.Contains("\"Warrior Ale: attracts warriors.\"", Screen(output, Recruit + "Text_WineDesc"));
            Assert.Contains("\"DAY 2\"", Screen(output, "Panel_MainFront/Text_Day"));
            // Today's wine is slot 1: its bottle count fell by one and its day bar shows on it alone.
            string wines = Screen(output, Recruit + "List_Wine");
            // The list dump marks the selected slot by index.
            Assert.Contains("selected=1", wines);
            // The dump is cut from Icon_Wine1 to Icon_Wine2 so that the day bar is checked inside
            // slot 1's part only. Ordinal comparison keeps the search byte-exact.
            string ale = wines.Substring(wines.IndexOf("Icon_Wine1", StringComparison.Ordinal));
            Assert.Contains("Image_Process", ale.Substring(0, ale.IndexOf("Icon_Wine2", StringComparison.Ordinal)));
            // Exactly one day bar in the whole list means no other slot is shown as served.
            Assert.Equal(1, Count(wines, "Image_Process"));
            // The bottle count shown on the list is checked against the saved store below.
            Assert.Contains("\"998\"", wines);

            var save = game.Save(0);
            // The configured flag and the active flags are saved separately. Only slot 1 is active
            // out of eight.
            Assert.True((bool)save["TavernConfiguredWines"][1]);
            Assert.Equal(new[] { false, true, false, false, false, false, false, false },
                save["TavernActiveWines"].AsArray().Select(w => (bool)w));
            // Material 701 in the store holds 998, the same number the list showed.
            Assert.Equal(998, (double)save["MaterialObjects"]["701"]);
        }

        /// <summary>
        /// All auto-recruit rows except the priests' are switched off. The list is emptied, and
        /// four ten-fold refreshes bring in walk-ins. Every candidate who stays must be a priest.
        /// </summary>
        [Fact]
        public void Job32_AutoRecruitWithOnlyPriestsOn_OnlyPriestsSignUp()
        {
            var game = new GameProcess();
            // The shared opening array is copied into a new list, so adding steps here never
            // changes it for other tests.
            var cmds = new List<string>(NewGameWithTavern)
            {
                ToggleDebugMenu, "wait 0.2", DebugItem(0), ToggleDebugMenu, "wait 0.5",
                "click Panel_MainFront/TavernView/Btn_TabAutoRecruit", "wait 0.5",
            };
            // Row 2 is left out, so the priests' row is the only one still on. Each click toggles
            // a row off.
            foreach (int row in new[] { 0, 1, 3, 4, 5, 6 })
                cmds.Add("click " + Auto + "List_RecuritSetting/" + row + "/Btn_Select");
            // Remove-all empties the list so that every candidate counted at the end arrived
            // through the refreshes.
            cmds.AddRange(new[] { "wait 0.5", "screen " + Auto + "List_RecuritSetting",
                "click Panel_MainFront/TavernView/Btn_TabRecruit", "wait 0.5",
                "click " + Recruit + "Btn_RemoveAll", "wait 0.5" });
            // Passengers of every class walk in; only priests stay. A full list refuses further refreshes.
            for (int i = 0; i < 4; i++)
                cmds.AddRange(new[] { "click " + Recruit + "Btn_Refresh10", "wait 15" });
            // This one dump of the list after all refreshes is what the icon counts below read.
            cmds.Add("screen " + Recruit + "List_Char");
            string output = game.Run(Commands(cmds, CloseViewSaveAndExit));

            // Six rows report Off, and the warrior row shows its refusal text. The priest row has
            // no such text.
            string rows = Screen(output, Auto + "List_RecuritSetting");
            Assert.Equal(6, Count(rows, "{Select=Off"));
            Assert.Contains("\"Warrior will not be recruited\"", rows);
            Assert.DoesNotContain("Priest will not be recruited", rows);
            string list = Screen(output, Recruit + "List_Char");
            // Each candidate has one icon loader, so this counts candidates.
            int icons = Count(list, "icon GLoader url=");
            // The list dump is passed as the message, so a failure shows what was on screen.
            Assert.True(icons > 0, list);
            // Equal counts mean every candidate icon is a priest icon.
            Assert.Equal(icons, Count(list, "Icon_Priest"));

            var save = game.Save(0);
            // The saved flags mirror the row toggles, with only index 2 on.
            Assert.Equal(new[] { false, false, true, false, false, false, false },
                save["AutoRecruitSettings"].AsArray().Select(s => (bool)s["IsActive"]));
            // The saved candidate list agrees with the screen: priests only.
            Assert.All(save["TavernRecruitList"].AsArray(), f => Assert.Equal((int)CharacterTypes.Priest, (int)f["Type"]));
        }

        /// <summary>
        /// The 120-second battle lets five warriors fall, which finishes the Fighter's unlock
        /// quest. Unlocking then spends one manual. A second run shows that the Crusader stays
        /// locked behind the training ground level even with manuals.
        /// </summary>
        [Fact]
        public void Job33_TheGalleryUnlocksTheFighterClass_OnceItsQuestIsDone_ForItsManual()
        {
            var game = new GameProcess();
            // Commands joins the opening list, these steps and the closing step in order.
            string output = game.Run(Commands(NewGameWithTrainingAndABattle(120), new[]
            {
                "click " + Gallery + "Comp_Fighter1", "wait 1.5",
                "screen " + Gallery + "Comp_CharInfo",
                "click " + Gallery + "Comp_CharInfo/Btn_Unlock", "wait 0.5",
                "screen " + Gallery.TrimEnd('/'),
                SkipGuide, "wait 0.1",
            }, CloseViewSaveAndExit));

            // Five warriors fell in stage 1 (one a wave), so the quest is done; quests and titles gave 8 manuals.
            string before = Screen(output, Gallery + "Comp_CharInfo");
            // This dump is taken before the unlock button is pressed.
            Assert.Contains("Status=Locked", before);
            Assert.Contains("\"Defeat 5 enemies of the Warrior family (5/5)\"", before);
            // The amount reads owned/needed, here 8 owned against 1 needed.
            Assert.Contains("Text_ItemAmount GTextField \"8/1\"", before);
            string after = Screen(output, Gallery.TrimEnd('/'));
            // After the unlock, the Fighter's button shows rank 1 and Unlocked, the info panel
            // shows Unlocked, and one manual has been spent (7/1).
            Assert.Contains("Comp_Fighter1 GButton selected {Rank=1, State=Unlocked}", after);
            Assert.Contains("Status=Unlocked", after);
            Assert.Contains("\"Fighter can now be recruited!\"", after);
            Assert.Contains("Text_ItemAmount GTextField \"7/1\"", after);

            var save = game.Save(0);
            // Class 102 is now true in the unlock state. The unlock is counted under rank key "2",
            // and material 201 holds 7, matching the amount shown.
            Assert.True((bool)save["playerData"]["ClassUnlockState"]["102"]);
            Assert.Equal(1, (int)save["playerData"]["TotalClassUnlockRankCount"]["2"]);
            Assert.Equal(7, (double)save["MaterialObjects"]["201"]);

            // The Crusader needs a higher training ground: with its manuals at hand it still stays locked.
            output = game.Run(StartGame, "wait 1", ToggleDebugMenu, "wait 0.2", DebugItem(4), ToggleDebugMenu, "wait 0.5",
                "click Panel_Main/Panel_Camp/Btn_Training", "wait 1",
                "click " + Gallery + "Comp_Fighter3", "wait 1.5",
                "click " + Gallery + "Comp_CharInfo/Btn_Unlock", "wait 0.5",
                "screen " + Gallery + "Comp_CharInfo/Btn_Unlock", "key Escape", "wait 0.1", "key Escape", "wait 0.1", ClickSaveAndExit);
            // The button dump shows it grayed, and no entry for class 115 is written. Assert.Null
            // checks that the key is absent from the saved dictionary.
            Assert.Contains("grayed", Screen(output, Gallery + "Comp_CharInfo/Btn_Unlock"));
            Assert.Null(game.Save(0)["playerData"]["ClassUnlockState"]["115"]);
        }

        /// <summary>
        /// The 5-second battle leaves the warrior busy. It must be recalled before its class can
        /// change, and the change costs one manual and gold.
        /// </summary>
        [Fact]
        public void Job34_TheBusyFighterIsRecalled_ThenChangesClassForTheManualAndGold()
        {
            var game = new GameProcess();
            // FilterButton2 narrows the list before its first character is picked. The click on
            // ClassUp before the debug unlock is meant to fail.
            string output = game.Run(Commands(NewGameWithTrainingAndABattle(5), new[]
            {
                "click Panel_MainFront/TrainingView/Btn_TabClassChange", "wait 1",
                "click " + Change + "Comp_CharList/FilterButton2", "wait 0.5",
                "click " + Change + "Comp_CharList/CharList/0", "wait 0.5",
                "screen " + Change + "Comp_CharList/CharList",
                "screen " + Change + "Btn_Cancel",
                "click " + Change + "Btn_Cancel", "wait 0.5",
                "click Panel_MainFront/Window_Option/Button_Confirm", "wait 1",
                "screen " + Change + "Comp_CharList/CharList",
                "screen Panel_MainFront/TrainingView/Text_GoldOwn",
                "click " + Change + "Comp_ClassIcon1", "wait 0.5",
                "screen " + Change + "Text_GoldCost",
                // The Fighter is still locked: the tab hides its button; unlocked from the debug menu it shows.
                "click " + Change + "Btn_ClassUp",
                ToggleDebugMenu, "wait 0.2", "set Panel_Debug/Input_Index 102", DebugItem(5), ToggleDebugMenu, "wait 0.5",
                "click " + Change + "Comp_ClassIcon1", "wait 0.5",
                "click " + Change + "Btn_ClassUp", "wait 0.5",
                "screen " + Change,
                "screen Panel_MainFront/TrainingView/Text_GoldOwn",
                SkipGuide, "wait 0.1",
            }, CloseViewSaveAndExit));

            // The first warrior is the one fighting: the tab locks it behind the recall button.
            string busy = Screen(output, Change + "Comp_CharList/CharList");
            // The same "T1" entry is dumped twice: first with Status=Battle, then Idle after the
            // recall and its confirm dialog.
            Assert.Contains("\"T1\" selected {Fav=No, Status=Battle", busy);
            Assert.Contains("Btn_Cancel GButton \"Recall\"", Screen(output, Change + "Btn_Cancel"));
            Assert.Contains("\"T1\" selected {Fav=No, Status=Idle", Screen(output, Change + "Comp_CharList/CharList", 1));
            // The cost of 5000 is cut by 2%: 5000 × 0.98 = 4900, shown as 4.9K.
            Assert.Contains("\"4.9K\"", Screen(output, Change + "Text_GoldCost"));   // 5000 less the 2% discount
            // After returns the text that follows the command's echo. A hidden button gives
            // "error: not shown".
            Assert.StartsWith("error: not shown", After(output, "click " + Change + "Btn_ClassUp"));
            string changed = Screen(output, Change);
            // After the change the busy lock is off, and the Fighter icon is current and loaded as
            // the character icon.
            Assert.Contains("BusyLock=No", changed);
            Assert.Contains("Comp_ClassIcon1 GButton selected {Lock=Unlocked, Status=Current}", changed);
            Assert.Contains("Loader_CharIcon GLoader url=ui://MainPackage/Icon_Fighter", changed);
            // The helper takes the text between the first pair of quotes, drops the K, and parses
            // with the invariant culture so "4.9" reads the same under any locale. Dump 0 comes
            // after the recall and dump 1 after the class change.
            double Gold(int n) => double.Parse(Screen(output, "Panel_MainFront/TrainingView/Text_GoldOwn", n)
                .Split('"')[1].TrimEnd('K'), CultureInfo.InvariantCulture);
            // The gold fell by the 4.9K cost, compared to one decimal place.
            Assert.Equal(4.9, Gold(0) - Gold(1), 1);

            var save = game.Save(0);
            // The team's first member id is read from team 0 in the save and used to look up that
            // fighter.
            var member = save["TeamDict"]["0"]["TeamMembersId"][0].ToString();
            Assert.Equal((int)CharacterTypes.Fighter, (int)save["FighterObjectDict"][member]["Type"]);
            // Team state 0 after the recall, next to the Fighter type, shows the recalled member
            // is the one that changed. The change is counted under rank key "2".
            Assert.Equal(0, (int)save["TeamDict"]["0"]["State"]);
            Assert.Equal(1, (int)save["playerData"]["TotalJobChangeCount"]["2"]);
        }

        /// <summary>
        /// Class 315 is unlocked from the debug menu. The priests' row picker is opened, cleared
        /// with CancelAll, and only item 3 is picked. The confirmed choice must show on the row and
        /// reach the save.
        /// </summary>
        [Fact]
        public void Job32_ARowsClassPickerHoldsItsSixClasses_TheUnlockedOnePickedIsKept()
        {
            // CancelAll first means item 3 is the only pick when Confirm is pressed.
            var game = new GameProcess();
            string output = game.Run(Commands(NewGameWithTavern,
                ToggleDebugMenu, "wait 0.2", "set Panel_Debug/Input_Index 315", DebugItem(5), ToggleDebugMenu, "wait 0.5",
                "click Panel_MainFront/TavernView/Btn_TabAutoRecruit", "wait 0.5",
                "click " + Auto + "List_RecuritSetting/2/Btn_SelectClass", "wait 0.5",
                "click Comp_SelectClass/Btn_CancelAll",
                "click Comp_SelectClass/Btn_ClaassItem3",
                "screen Comp_SelectClass",
                "click Comp_SelectClass/Btn_Confirm", "wait 0.5",
                "screen " + Auto + "List_RecuritSetting/2/Btn_SelectClass", CloseViewSaveAndExit));

            // The priests' picker: six classes, the Judicator unlocked from the debug menu and picked.
            string picker = Screen(output, "Comp_SelectClass");
            // The picker holds six class buttons, and only item 3 is marked selected with the
            // Judicator icon.
            Assert.Equal(6, Count(picker, "Btn_ClaassItem"));
            Assert.Contains("Btn_ClaassItem3 GButton selected icon=ui://MainPackage/Icon_Judicator", picker);
            // Once confirmed, the row's own class list holds that one class, and the save keeps
            // its id alone in row 2's filters.
            string row = Screen(output, Auto + "List_RecuritSetting/2/Btn_SelectClass");
            Assert.Contains("List_Class GList items=1", row);
            Assert.Contains("Icon_Judicator", row);
            Assert.Equal(new[] { (int)CharacterTypes.Judicator },
                game.Save(0)["AutoRecruitSettings"][2]["ClassFilters"].AsArray().Select(c => (int)c));
        }

        // The rules the jobs rest on, on the game's singletons in this process (kept out of parallel runs).
        [Collection("InProcessGame")]
        public class Rules
        {
            // A tavern of the given level with no candidates, water configured, no paid refresh and the
            // default auto-recruit settings; an empty store.
            private static TavernManager Tavern(int level = 0, double playMinutes = 10)
            {
                // PlayTime sets the play clock that the refresh reset reads. The default of 10
                // minutes puts the next reset at the 120-minute mark.
                var data = new PlayerData { StartTime = DateTime.Now, PlayTime = TimeSpan.FromMinutes(playMinutes) };
                // A level of -1 is used below to stand for no tavern, where no candidate can be
                // made.
                data.BuildingLevels[BuildingType.Tavern] = level;
                // The player data singleton is replaced outright, so no unlocks, counts or teams
                // carry over from an earlier test.
                PlayerDataManager.Instance.PlayerData = data;
                ItemManager.Instance.SetAllItem(new Dictionary<int, double>());
                // TavernManager.Instance is shared. All four loaders run on every call so that
                // candidates, wines, refresh count and settings all start over.
                var tavern = TavernManager.Instance;
                tavern.LoadFromSave(null);
                tavern.LoadWineSaveData(null, null);
                tavern.LoadRefreshCount(0, 0);
                tavern.LoadAutoRecruitSettings(null);
                return tavern;
            }

            /// <summary>
            /// Reduces the candidate list to its classes in order, so tests can compare who is in
            /// it and at what place.
            /// </summary>
            private static List<CharacterTypes> Types(TavernManager tavern) => tavern.CurrentRecruitList.Select(f => f.Type).ToList();

            /// <summary>
            /// Level 0 gives a quota of 4. Forced joins fill it, a passer-by is turned away when it
            /// is full, and a forced join then drops the first entry.
            /// </summary>
            [Fact]
            public void TheTavernHoldsItsQuota_AForcedJoinPushesOutTheOldest_NoTavernNoCandidate()
            {
                var tavern = Tavern();
                Assert.Equal(4, tavern.GetMaxRecruitNum());
                // The second argument true forces the join, and each forced join reports success.
                foreach (var type in new[] { CharacterTypes.Priest, CharacterTypes.Archer, CharacterTypes.Warrior, CharacterTypes.Mage })
                    Assert.True(tavern.AddClassToRecruitList(type, true));
                tavern.AddClassToRecruitList(CharacterTypes.Thief);   // a passer-by finds no place
                // The list is unchanged because the thief's non-forced join was refused when the
                // list was full.
                Assert.Equal(new[] { CharacterTypes.Priest, CharacterTypes.Archer, CharacterTypes.Warrior, CharacterTypes.Mage }, Types(tavern));

                // The forced Elf pushes out the Priest, the entry that joined first, and goes to
                // the end.
                Assert.True(tavern.AddClassToRecruitList(CharacterTypes.Elf, true));
                Assert.Equal(new[] { CharacterTypes.Archer, CharacterTypes.Warrior, CharacterTypes.Mage, CharacterTypes.Elf }, Types(tavern));
                // Removing the first candidate frees a place: 4 − 1 = 3.
                tavern.RemoveRecruitCharacter(tavern.CurrentRecruitList[0]);
                Assert.Equal(3, tavern.CurrentRecruitList.Count);

                // The return value is ignored because the same singleton is reset. The tavern
                // variable still refers to it, with the building level now -1.
                Tavern(level: -1);
                // Without a tavern the generator returns null, and even a forced join fails.
                Assert.Null(RandomFighterGenerator.GenerateFighterStat(CharacterTypes.Warrior));
                Assert.False(tavern.AddClassToRecruitList(CharacterTypes.Warrior, true));
            }

            /// <summary>
            /// Non-forced joins are checked against the setting of the candidate's role: it must be
            /// active, list the class in its filters, and meet the minimum total rarity.
            /// </summary>
            [Fact]
            public void PassersByAreTakenOnlyByAnActiveSettingOfTheirRole_ThatTheyMatch()
            {
                var tavern = Tavern();
                // Right after Tavern() the defaults are in place, so the warrior passes.
                Assert.True(tavern.AddClassToRecruitList(CharacterTypes.Warrior));   // by default every role is on

                // Only the priests' row on, for the base Priest only.
                tavern.LoadAutoRecruitSettings(Enumerable.Range(1, 7).Select(role => new RecruitSettingSaveData
                    { ClassType = role, IsActive = role == 3, ClassFilters = role == 3 ? new List<int> { 301 } : new List<int>() }).ToList());
                var priests = tavern.AutoRecruitSettings[2];
                // The warrior's row is off, so it is refused, while the priest matches filter 301.
                Assert.False(tavern.AddClassToRecruitList(CharacterTypes.Warrior));
                Assert.True(tavern.AddClassToRecruitList(CharacterTypes.Priest));
                // Filter 302 leaves the base priest out, so it is refused.
                priests.ClassFilters = new List<int> { 302 };
                Assert.False(tavern.AddClassToRecruitList(CharacterTypes.Priest));
                // A level-0 tavern's talents stay at rarity 1.
                priests.ClassFilters = new List<int> { 301 };
                // A minimum of 2 cannot be met by rarity-1 talents, so the priest is refused.
                priests.MinTotalRare = 2;
                Assert.False(tavern.AddClassToRecruitList(CharacterTypes.Priest));
                priests.MinTotalRare = 0;
                // With the row switched off, the same priest that was accepted before is refused.
                priests.IsActive = false;
                Assert.False(tavern.AddClassToRecruitList(CharacterTypes.Priest));
                // Only the first warrior and the accepted priest joined.
                Assert.Equal(new[] { CharacterTypes.Warrior, CharacterTypes.Priest }, Types(tavern));
            }

            /// <summary>
            /// An empty list loads as defaults. On reload, a row with no class filters is off even
            /// if it was saved active, a minimum rarity of 9 loads as 0, and other saved values
            /// round-trip.
            /// </summary>
            [Fact]
            public void AutoRecruitSettingsLoad_EmptyIsAllOn_ARowWithoutFiltersIsOff_ARoundTripKeepsThem()
            {
                var tavern = Tavern();
                // An empty list acts like a missing one: every row on.
                tavern.LoadAutoRecruitSettings(new List<RecruitSettingSaveData>());
                Assert.All(tavern.AutoRecruitSettings, s => Assert.True(s.IsActive));
                // Row 0's default class filters are the fighter ids of class upgrade detail 1, and
                // its passive filters are the whole random passive list.
                Assert.Equal(LubanManager.Instance.GetClassUpgradeDetail(1).UpgradeInfo.Select(u => u.FighterId), tavern.AutoRecruitSettings[0].ClassFilters);
                Assert.Equal(GlobalConfig.FighterRandPassiveList, tavern.AutoRecruitSettings[0].PassiveFilters);

                // The save data is edited before it is loaded back, so each change tests one load
                // rule.
                var saved = tavern.GetAutoRecruitSettingsSaveData();
                saved[0].IsActive = false;
                saved[1].ClassFilters.Clear();
                saved[1].PassiveFilters.Clear();
                saved[1].MinTotalRare = 9;   // out of range: read as none
                saved[2].PassiveFilters = new List<int> { 10002 };
                tavern.LoadAutoRecruitSettings(saved);
                // Row 0 is off because it was saved off. Row 1 is off because its class filters
                // are empty.
                Assert.Equal(new[] { false, false, true, true, true, true, true }, tavern.AutoRecruitSettings.Select(s => s.IsActive));
                Assert.Equal(0, tavern.AutoRecruitSettings[1].MinTotalRare);
                Assert.Equal(new[] { 10002 }, tavern.AutoRecruitSettings[2].PassiveFilters);
                // Row 0's class filters came back as they were saved.
                Assert.Equal(saved[0].ClassFilters, tavern.AutoRecruitSettings[0].ClassFilters);
            }

            /// <summary>
            /// The price is 10000 plus 1000 for each paid refresh, and the count falls back to zero
            /// at each 120-minute mark of play time.
            /// </summary>
            [Fact]
            public void RefreshCostRisesByAThousand_TenCostTheNextTen_AndFallsBackAtTheTwoHourMark()
            {
                var tavern = Tavern();
                Assert.Equal(10000, tavern.GetRefreshCost());
                // The sum is 10 × 10000 + 1000 × (0 + 1 + … + 9) = 100000 + 45000 = 145000.
                Assert.Equal(145000, tavern.GetRefreshCostTimes(10));   // 10000 + 11000 + ... + 19000
                tavern.IncreaseRefreshCount();
                tavern.IncreaseRefreshCount();
                // After two paid refreshes the price is 10000 + 2 × 1000 = 12000.
                Assert.Equal(12000, tavern.GetRefreshCost());
                Assert.Equal(120d, tavern.GetNextResetMinutes());
                // At 121 minutes the 120-minute mark has passed, so the count resets, the price
                // returns to 10000, and the next reset is at 240.
                PlayerDataManager.Instance.PlayerData.PlayTime = TimeSpan.FromMinutes(121);
                Assert.Equal(10000, tavern.GetRefreshCost());
                Assert.Equal(240d, tavern.GetNextResetMinutes());
            }

            /// <summary>
            /// A picked wine takes effect from the next day. Each new day uses one bottle, and once
            /// the bottles run out the tavern goes back to water.
            /// </summary>
            [Fact]
            public void AConfiguredWineIsServedEachNewDayForABottle_WaterWhenTheStoreRunsDry()
            {
                var tavern = Tavern();
                // With an empty store the configured wine is water, slot 0.
                Assert.Equal(0, tavern.EnsureValidConfiguredWine());   // water
                // Slot 2 cannot be picked with no bottles; the two bottles added next make it
                // available.
                Assert.False(tavern.IsWineSlotAvailable(2));
                ItemManager.Instance.AddItem(702, 2);
                tavern.ToggleWineConfig(2);
                tavern.ToggleWineConfig(2);                             // the second click goes back to water
                Assert.True(tavern.IsWineConfigured(0));
                tavern.ToggleWineConfig(2);
                // Picking a wine changes only the configured one; the wine in use today changes on
                // the next OnNewDay.
                Assert.Equal(0, tavern.GetActiveWineIndexToday());     // today is still water

                // The first new day serves slot 2 and takes a bottle, 2 → 1.
                EventManager.Instance.InvokeEvent(EventType.OnNewDay);
                Assert.Equal(2, tavern.GetActiveWineIndexToday());
                Assert.Equal(2, tavern.GetActiveWinePreferredRole());  // mead draws mages (role 2)
                Assert.Equal(1, ItemManager.Instance.GetMaterialQuantity(702));
                // The second day takes the last bottle, 1 → 0.
                EventManager.Instance.InvokeEvent(EventType.OnNewDay);
                Assert.Equal(0, ItemManager.Instance.GetMaterialQuantity(702));
                // On the third day there are no bottles, so water is served, its role is 0, and
                // the configuration itself falls back to slot 0.
                EventManager.Instance.InvokeEvent(EventType.OnNewDay);
                Assert.Equal(0, tavern.GetActiveWineIndexToday());
                Assert.Equal(0, tavern.GetActiveWinePreferredRole());
                Assert.True(tavern.IsWineConfigured(0));
            }

            /// <summary>
            /// The generator draws only from unlocked classes, and a generated fighter's level
            /// follows its rank.
            /// </summary>
            [Fact]
            public void TheGeneratorDrawsOnlyUnlockedClasses_AtTheLevelOfTheirRank()
            {
                // The return value is not needed; the call only resets the singletons.
                Tavern();
                Assert.True(PlayerDataManager.Instance.GetClassUnlockState(701));   // rank-1 classes start unlocked
                // The unlock dictionary is replaced with one holding only 101. After that, 20
                // draws in a row must all be Warrior.
                PlayerDataManager.Instance.PlayerData.ClassUnlockState = new Dictionary<int, bool> { { 101, true } };
                for (int i = 0; i < 20; i++)
                    Assert.Equal(CharacterTypes.Warrior, RandomFighterGenerator.GenerateFighterClass());

                // The stat generator still builds a Fighter, which is locked, and gives it the
                // rank-2 level of 50.
                var fighter = RandomFighterGenerator.GenerateFighterStat(CharacterTypes.Fighter);
                Assert.Equal(CharacterTypes.Fighter, fighter.Type);
                Assert.Equal(50, fighter.Level);   // rank 2
                // The passive skill is checked against the global random passive list.
                Assert.Contains(fighter.PassiveSkillConfigs, GlobalConfig.FighterRandPassiveList);
            }

            /// <summary>
            /// A class unlock quest cannot be turned in until all its tasks are done. Turning it in
            /// unlocks the class and removes the quest, so it cannot be turned in again.
            /// </summary>
            [Fact]
            public void AClassUnlockQuestIsTurnedInOnlyOnceDone_ThenTheClassIsUnlocked()
            {
                // A fresh PlayerData, so class 102 starts locked.
                PlayerDataManager.Instance.PlayerData = new PlayerData();
                var quests = QuestManager.Instance;
                quests.ClearAllClassUnlockQuests();
                // Run before the quest is added, and its result is not checked.
                quests.CompleteClassUnlockQuest(102);
                quests.AddClassUnlockQuest(102);   // defeat 5 enemies of the Warrior family
                // Right after being added, the quest has no kills counted, so turning it in fails.
                Assert.False(quests.CompleteClassUnlockQuest(102));

                // Each stage-1 wave NormalStageManager reports holds one warrior.
                for (int wave = 0; wave < 5; wave++)
                    EventManager.Instance.InvokeEvent(EventType.OnStageCompleted, new Dictionary<string, object>
                        { { "IsWin", true }, { "Stage", 1 }, { "IsBoss", false }, { "StageIndex", wave % 3 },
                          { "EnemyId", new List<int> { 101, 401, -1, -1 } }, { "TeamIndex", 0 } });
                // Every task of the quest reports complete after the five waves.
                Assert.All(quests.GetClassUnlockQuestStatus(102), t => Assert.True(t.GetCompleteness()));
                // The turn-in succeeds and unlocks class 102.
                Assert.True(quests.CompleteClassUnlockQuest(102));
                Assert.True(PlayerDataManager.Instance.GetClassUnlockState(102));
                // The quest is then gone, and a second turn-in fails.
                Assert.Empty(quests.GetClassUnlockQuestStatus(102));
                Assert.False(quests.CompleteClassUnlockQuest(102));
            }

            /// <summary>
            /// A team over its cost limit loses its dearest member, and the job change is counted
            /// under the given rank.
            /// </summary>
            [Fact]
            public void AClassChangeThatBreaksTheTeamCostDropsTheDearestMember_AndIsCountedByRank()
            {
                // TeamCost 8 is the limit each team's member costs must fit within.
                PlayerDataManager.Instance.PlayerData = new PlayerData { TeamCost = 8 };
                var fighters = FighterManager.Instance;
                // The ids are chosen so that the clean-up at the end can remove exactly these two
                // fighters from the shared FighterManager.
                var a = new FighterObject { id = "tavern-a", Type = CharacterTypes.Warrior };
                var b = new FighterObject { id = "tavern-b", Type = CharacterTypes.Priest };
                fighters.AddFighter(a);
                fighters.AddFighter(b);
                // Each fighter records team 7 and its slot. The team itself is registered under
                // key "7" with both ids in slot order.
                a.AddToTeam(7, 0);
                b.AddToTeam(7, 1);
                fighters.SetTeamMember("7", new FighterTeam(7, new List<string> { a.id, b.id }));

                // Two cost-4 members total 8, which is within the limit, so the team is unchanged.
                fighters.ValidateAllTeamsCost();                  // 4 + 4 fits
                Assert.Equal(new[] { a.id, b.id }, fighters.GetTeam("7").TeamMembersId);
                a.Type = CharacterTypes.Fighter;                   // cost 5
                // As a Fighter, a costs 5, so 5 + 4 = 9 is over 8. The next check empties a's slot
                // to "" and sets a.Team to -1, while b keeps slot 1.
                fighters.UpdateFighter(a);
                fighters.ValidateAllTeamsCost();
                Assert.Equal(new[] { "", b.id }, fighters.GetTeam("7").TeamMembersId);
                Assert.Equal(-1, a.Team);
                // The count is kept per rank key, so adding under 2 reads back as 1 for rank 2.
                PlayerDataManager.Instance.AddJobChangeCount(2);
                Assert.Equal(1, PlayerDataManager.Instance.GetJobChangeCount(2));

                // The team and both fighters are removed from the shared singletons so that later
                // tests in this process do not see them.
                fighters.GetAllTeam().Remove("7");
                fighters.RemoveFighter(a);
                fighters.RemoveFighter(b);
            }
        }
    }

}
