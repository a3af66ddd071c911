// Jobs 1-6 and 14 (the start screen's save slots, new game, continue, delete, language, exit; the right-hand
// option menu, save and return to title, save and exit; the camp and battle tabs) run through the Player,
// then the SaveManager rules the slots rest on.
using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>
    /// The last test builds a SaveManager and sets an environment variable in this process, so the
    /// class shares the collection that keeps in-process tests from running in parallel.
    /// </summary>
    [Collection("InProcessGame")]
    public class StartTests
    {
        private const string Start = "Panel_MainFront/Panel_Start/";
        /// <summary>
        /// Slot rows sit in Comp_Save inside the start panel; the paths below name them
        /// Comp_SaveSlot0 to Comp_SaveSlot2.
        /// </summary>
        private const string Slots = Start + "Comp_Save/";

        // The tutorial that opens a new game is skipped, so Escape reaches the right-hand menu.
        private static readonly string[] SkipOpeningGuide = { "wait 3", Play.SkipGuide, "wait 0.1" };

        /// <summary>
        /// A new game started from the empty slot 1 is saved to slot 1 alone when the game ends
        /// through the right-hand menu.
        /// </summary>
        [Fact]
        public void Job1_NewGameInAnEmptySlot_SaveAndExitWritesThatSlot()
        {
            var game = new GameProcess();
            string output = game.Run(Commands(
                "click " + Start + "Btn_LoadGame",
                "screen " + Slots + "Comp_SaveSlot1",
                "click " + Slots + "Comp_SaveSlot1/Btn_StartNew", "wait 1",
                "screen Panel_MainFront", SkipOpeningGuide,
                "key Escape",
                "screen Panel_MainFront/Comp_RightOption",
                ClickSaveAndExit,
                "screen"));

            // The slot is empty before the new game, so its row offers New game.
            Assert.Contains("Btn_StartNew GButton \"New game\"", Screen(output, Slots + "Comp_SaveSlot1"));
            string camp = Screen(output, "Panel_MainFront");
            // The camp shows a new game: no gold, no wood, day one, and neither the start panel
            // nor a battle panel.
            Assert.Contains("StartGame=Playing", camp);
            Assert.Contains("Text_Gold GTextField \"0\"", camp);
            Assert.Contains("Text_Wood GTextField \"0\"", camp);
            Assert.Contains("Text_Day GTextField \"DAY 1\"", camp);
            Assert.DoesNotContain("Panel_Start", camp);
            Assert.DoesNotContain("Panel_Battle1", camp);
            Assert.Contains("Btn_ReturnMain GButton \"Return to title\"", Screen(output, "Panel_MainFront/Comp_RightOption"));
            // The game ended with the click: the last command never ran.
            Assert.DoesNotContain("> screen\n", output);
            // Save and exit ends the process normally.
            Assert.Equal(0, game.ExitCode);
            // Slot 0 was never written: the game saves to the slot it was started from.
            Assert.False(File.Exists(game.SaveFile(0)));
            var player = game.Save(1)["playerData"];
            Assert.True(DateTime.Parse((string)player["LastSaveTime"]) > DateTime.MinValue);
            // The waits before saving, 1 and 3 seconds, give at least 3 seconds of play time.
            Assert.True(TimeSpan.Parse((string)player["PlayTime"]) >= TimeSpan.FromSeconds(3));
        }

        [Fact]
        public void Job1_ContinueShowsWhatWasSaved()
        {
            // The first run fills slot 0 through the debug menu and ten minutes of play, then
            // saves and exits; the second continues from it.
            var game = new GameProcess();
            game.Run(Commands(
                StartGame, "wait 1", SkipOpeningGuide,
                ToggleDebugMenu, DebugItem(0), DebugItem(4), ToggleDebugMenu,
                "wait 600",
                "key Escape", ClickSaveAndExit));
            // The second run reads the slot row before continuing, then shows the camp loaded from
            // it.
            string output = game.Run(
                "click " + Start + "Btn_LoadGame",
                "screen " + Slots + "Comp_SaveSlot0",
                "click " + Slots + "Comp_SaveSlot0/Btn_Continue", "wait 1",
                "screen Panel_MainFront");

            string slot = Screen(output, Slots + "Comp_SaveSlot0");
            // The slot's controller is in its HasSave state.
            Assert.Contains("{Empty=HasSave}", slot);
            Assert.Contains("Progress: 0 - 1\nDay 2\nGold: 10,000,000,999", slot);
            var saved = DateTime.Parse((string)game.Save(0)["playerData"]["LastSaveTime"]);
            // The row shows the saved time formatted as year/month/day and 24-hour time, matching
            // LastSaveTime in the file.
            Assert.Contains("Saved:\n" + saved.ToString("yyyy/MM/dd HH:mm:ss"), slot);
            string camp = Screen(output, "Panel_MainFront");
            // The camp shows the loaded gold in short form.
            Assert.Contains("Text_Gold GTextField \"10.0B\"", camp);
            Assert.Contains("Text_Wood GTextField \"999\"", camp);
            Assert.Contains("Text_Stone GTextField \"999\"", camp);
            Assert.Contains("Text_Day GTextField \"DAY 2\"", camp);
        }

        [Fact]
        public void Job1_StartLoadsTheNewestSlot()
        {
            // Slot 0 holds a new game with no debug gold; slot 1 is written later with the debug
            // gold.
            var game = new GameProcess();
            game.Run(Commands(
                StartGame, "wait 1", SkipOpeningGuide,
                "key Escape", "click Panel_MainFront/Comp_RightOption/Btn_ReturnMain", "wait 1",
                "click " + Start + "Btn_LoadGame",
                "click " + Slots + "Comp_SaveSlot1/Btn_StartNew", "wait 1", SkipOpeningGuide,
                ToggleDebugMenu, DebugItem(0), ToggleDebugMenu,
                "key Escape", ClickSaveAndExit));
            // Start with no slot chosen loads the newer slot 1, so its gold shows.
            string output = game.Run(StartGame, "wait 1", "screen Panel_MainFront/Text_Gold");

            Assert.Contains("\"10.0B\"", Screen(output, "Panel_MainFront/Text_Gold"));
        }

        [Fact]
        public void Job2_DeleteAfterItsConfirmEmptiesTheSlot()
        {
            // The first delete is cancelled and the slot kept; the second is confirmed and the
            // slot emptied.
            var game = new GameProcess();
            string output = game.Run(Commands(
                StartGame, "wait 1", SkipOpeningGuide,
                "key Escape", "click Panel_MainFront/Comp_RightOption/Btn_ReturnMain", "wait 1",
                "click " + Start + "Btn_LoadGame",
                "click " + Slots + "Comp_SaveSlot0/Btn_Delete",
                "screen Panel_MainFront/Window_Option",
                "click Panel_MainFront/Window_Option/Button_Cancel",
                "screen " + Slots + "Comp_SaveSlot0",
                "click " + Slots + "Comp_SaveSlot0/Btn_Delete",
                "click Panel_MainFront/Window_Option/Button_Confirm", "wait 0.1",
                "screen " + Slots + "Comp_SaveSlot0"));

            Assert.Contains("\"Delete this save?\"", Screen(output, "Panel_MainFront/Window_Option"));
            Assert.Contains("{Empty=HasSave}", Screen(output, Slots + "Comp_SaveSlot0"));
            // The index 1 reads the second dump of the same path, printed after the confirmed
            // delete.
            string emptied = Screen(output, Slots + "Comp_SaveSlot0", 1);
            Assert.Contains("{Empty=Empty}", emptied);
            Assert.Contains("Btn_StartNew GButton \"New game\"", emptied);
            // The confirmed delete also removed the file.
            Assert.False(File.Exists(game.SaveFile(0)));
        }

        [Fact]
        public void Job5_SaveAndReturnToTitleShowsTheStartScreen()
        {
            // Returning to the title saves the game before showing the start screen.
            var game = new GameProcess();
            string output = game.Run(Commands(
                StartGame, "wait 1", SkipOpeningGuide,
                ToggleDebugMenu, DebugItem(0), ToggleDebugMenu,
                "key Escape", "click Panel_MainFront/Comp_RightOption/Btn_ReturnMain", "wait 1",
                "screen Panel_MainFront"));

            string title = Screen(output, "Panel_MainFront");
            Assert.Contains("StartGame=Title", title);
            Assert.Contains("RightOption=Closed", title);
            Assert.Contains("Btn_Start GButton \"Start\"", title);
            Assert.DoesNotContain("Text_Gold", title);
            // The debug gold was written to slot 0 on the way back to the title.
            Assert.Equal(10_000_000_000, (double)game.Save(0)["playerData"]["GoldCurrency"]);
        }

        [Fact]
        public void Job4_ExitOnTheStartScreenEndsTheProcess()
        {
            var game = new GameProcess();
            // The exit button ends the process before the last command.
            string output = game.Run("click " + Start + "Btn_Exit", "screen");

            Assert.DoesNotContain("> screen\n", output);
            Assert.Equal(0, game.ExitCode);
        }

        [Fact]
        public void Job4_SaveAndExitOnTheTitleEndsWithoutWritingASlot()
        {
            var game = new GameProcess();
            // On the title no game is running, so save and exit writes no slot.
            string output = game.Run("key Escape", ClickSaveAndExit, "screen");

            Assert.DoesNotContain("> screen\n", output);
            Assert.Empty(Directory.GetFiles(game.DataPath, "Save*"));
        }

        [Fact]
        public void Job1_AnEmptySlotsContinueIsNotOnScreen_NothingLoads()
        {
            // Slot 2 is empty, so its Continue button is not shown and the click is refused.
            var game = new GameProcess();
            string output = game.Run(
                "click " + Start + "Btn_LoadGame",
                "click " + Slots + "Comp_SaveSlot2/Btn_Continue", "wait 1",
                "screen Panel_MainFront");

            // The refused click is reported and the game stays on the title without loading a
            // save.
            Assert.Contains("error: not shown", output);
            Assert.Contains("StartGame=Title", Screen(output, "Panel_MainFront"));
            Assert.DoesNotContain("Load Save Index", output);
            Assert.Empty(Directory.GetFiles(game.DataPath, "Save*"));
        }

        [Fact]
        public void Job3_ChosenLanguageIsKept_TheGameAsksForARestartAndQuits()
        {
            // Language 3 is chosen; the game asks for a restart and quits when its window is
            // closed.
            var game = new GameProcess();
            string output = game.Run(
                "click " + Start + "n24",
                "click " + Start + "List_Language/3",
                "screen Panel_MainFront/Window_Error",
                "click Panel_MainFront/Window_Error/closeButton",
                "screen");
            // A second run shows the kept language on the start panel and as the selected row.
            string restarted = game.Run("screen Panel_MainFront/Panel_Start", "click " + Start + "n24", "screen " + Start + "List_Language");

            Assert.Contains("restart", Screen(output, "Panel_MainFront/Window_Error"));
            Assert.DoesNotContain("> screen\n", output);
            // The choice is stored in PlayerPrefs.json under Language.value.
            Assert.Equal(3, (int)JsonNode.Parse(File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.json")))["Language"]["value"]);
            Assert.Contains("Text_CurLanguage GTextField \"日本語\"", Screen(restarted, "Panel_MainFront/Panel_Start"));
            Assert.Contains("Start_LanguageItem GButton \"日本語\" selected", Screen(restarted, Start + "List_Language"));
        }

        [Fact]
        public void Job14_CampAndBattleTabs()
        {
            // Checks the battle tab without a team, then with one in battle, then the camp tab,
            // then back to battle.
            var game = new GameProcess();
            string output = game.Run(Commands(
                StartGame, "wait 1", SkipOpeningGuide,
                // No team fights yet: the battle tab opens the map instead.
                "click Panel_MainFront/Btn_Battle", "wait 1",
                "screen Panel_MainFront",
                "click Panel_MainFront/Panel_Map/Btn_Close",
                // Fighters and open stages from the debug menu; a team of one, sent to the first stage.
                ToggleDebugMenu, DebugItem(12), DebugItem(9), ToggleDebugMenu,
                "click Panel_MainFront/Btn_Battle", "wait 1",
                Location(0), "wait 1",
                "click " + StageViewPath + "Btn_EditTeam", "wait 1",
                "click " + TeamTabPath + "TeamEditComp/ListMember/0",
                "click " + TeamTabPath + "TeamMemberComp/CharList/0", "wait 0.1",
                CloseBonfire,
                "click Panel_MainFront/Btn_Battle", "wait 1",
                Location(0), "wait 1",
                StartBattle(0), SkipOpeningGuide,
                "click Panel_MainFront/Panel_Map/Btn_Close",
                "screen Panel_MainFront",
                "click Panel_MainFront/n67", "wait 0.1",
                "screen",
                "click Panel_MainFront/Btn_Battle", "wait 0.1",
                "screen Panel_MainFront"));

            // With no team fighting, the battle tab leaves the camp tab on and opens the map, with
            // no battle container.
            string noBattle = Screen(output, "Panel_MainFront");
            Assert.Contains("Tab=Camp", noBattle);
            Assert.Contains("Map=Open", noBattle);
            Assert.DoesNotContain("Panel_BattleContainer", noBattle);
            // The second dump, after the battle starts, shows the battle tab with one battle
            // panel.
            string battle = Screen(output, "Panel_MainFront", 1);
            Assert.Contains("Tab=Battle", battle);
            Assert.Contains("Panel_Battle1 GComponent", battle);
            Assert.DoesNotContain("Panel_Battle2", battle);
            // An empty path dumps the whole screen: after the camp tab is clicked the camp panel
            // shows and the battle container is gone.
            string camp = Screen(output, "");
            Assert.Contains("Panel_Camp GComponent", camp);
            Assert.Contains("n67 GButton \"Camp\" selected", camp);
            Assert.DoesNotContain("Panel_BattleContainer", camp);
            // The third dump shows the battle tab selected again with the first battle panel back.
            string back = Screen(output, "Panel_MainFront", 2);
            Assert.Contains("Tab=Battle", back);
            Assert.Contains("Btn_Battle GButton \"Battle\" selected", back);
            Assert.Contains("Panel_Battle1 GComponent", back);
        }

        // ---- the rules the slots rest on ----

        [Fact]
        public void SlotFiles_MissingOrUnreadableReadsAsEmpty_DeleteAlsoClearsAnInterruptedWrite()
        {
            // A unique directory under the temp path, given through PERSISTENT_DATA_PATH, so the
            // SaveManager sees only these files.
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
            // Slot 0 holds unreadable JSON, slot 1 readable data beside an unfinished .tmp write,
            // and slot 2 no file.
            File.WriteAllText(Path.Combine(dir, "Save0.json_main"), "{ not json");
            File.WriteAllText(Path.Combine(dir, "Save1.json_main"), "{\"playerData\":{\"GoldCurrency\":7}}");
            File.WriteAllText(Path.Combine(dir, "Save1.json_main.tmp"), "{");
            var saves = new SaveManager();

            // The unreadable slot 0 and the missing slot 2 both read as null.
            Assert.Null(saves.GetSavePlayerData(0));
            Assert.Null(saves.GetSavePlayerData(2));
            Assert.Equal(7d, saves.GetSavePlayerData(1).GoldCurrency);
            saves.DeleteSave(1);
            // Deleting slot 1 removes both its main file and its .tmp file.
            Assert.Empty(Directory.GetFiles(dir, "Save1*"));
            // Deleting one slot leaves the other slot's file in place.
            Assert.True(File.Exists(Path.Combine(dir, "Save0.json_main")));
        }
    }
}
