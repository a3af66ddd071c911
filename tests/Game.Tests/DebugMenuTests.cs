// The debug tool (GameInputHelper) run through the Player: F2 toggles the debug menu, whose cheats show on
// the HUD and the map; F5/F6 set the time scale, which stops or speeds a battle.
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class DebugMenuTests
    {
        private const string Progress = FirstBattlePath + "Text_Progress";

        [Fact]
        public void F2Menu_GoldAndBossCheatsShowOnTheHudAndMap_F2HidesIt()
        {
            var game = new GameProcess();
            string output = game.Run(
                StartGame, "wait 3", SkipGuide,
                "screen",
                ToggleDebugMenu, "screen Panel_Debug",
                DebugItem(0),
                // Boss of stage 1 by Input_Index: the next stage opens.
                "set Panel_Debug/Input_Index 1", DebugItem(7),
                ToggleDebugMenu, "screen",
                OpenMap, "wait 1", "screen Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location1",
                "key Escape", "wait 0.5", ClickSaveAndExit);

            // Hidden until F2, shown above the HUD, hidden again by F2.
            Assert.DoesNotContain("\nPanel_Debug ", Screen(output, ""));
            string menu = Screen(output, "Panel_Debug");
            Assert.Contains("List GList items=16", menu);
            Assert.Contains("Debug_Btn GButton \"增加10B金币\"", menu);
            string camp = Screen(output, "", 1);
            Assert.DoesNotContain("\nPanel_Debug ", camp);
            Assert.Contains("Text_Gold GTextField \"10.0B\"", camp);
            Assert.Contains("Unlocked=1", Screen(output, "Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location1"));

            var player = game.Save(0)["playerData"];
            Assert.Equal(10_000_000_000d, (double)player["GoldCurrency"]);
            Assert.True((bool)player["MapUnlockState"]["2"]);
        }

        [Fact]
        public void F5StopsABattle_F6RunsItTenTimesAsFast()
        {
            string output = new GameProcess().Run(Commands(
                StartGame, "wait 3", SkipGuide,
                ToggleDebugMenu, DebugItem(12), ToggleDebugMenu,
                OpenStage(0), "click " + StageViewPath + "Btn_EditTeam", PutInTeam(0, 0), CloseBonfire, "wait 0.5",
                OpenStage(0), StartBattle(0), "wait 1",
                "key F5", "wait 20", "screen " + Progress,
                "key F6", "wait 3", "screen " + Progress));

            // Twenty seconds at time scale 0 leave the stage where it was; three at 10 do half of it.
            Assert.Contains("Text_Progress GTextField \"0%\"", Screen(output, Progress));
            Assert.DoesNotContain("\"0%\"", Screen(output, Progress, 1));
        }
    }
}
