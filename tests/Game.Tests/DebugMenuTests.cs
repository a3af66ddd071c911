// The debug tool (GameInputHelper) run through the Player: F2 toggles the debug menu, whose cheats show on
// the HUD and the map; F5/F6 set the time scale, which stops or speeds a battle.
using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
    public class DebugMenuTests
    {
        private const string Map = "click Panel_Main/Panel_Camp/Btn_MapQuest/Btn_Map";
        private const string Stage = "Panel_MainFront/StageView/";
        private const string Team = "Panel_MainFront/BoneFireView/Tab_Team/";
        private const string Progress = "Panel_MainFront/Panel_BattleContainer/Panel_Battle1/Text_Progress";

        // The lines the game printed for the n-th "screen path", up to the next command.
        private static string Screen(string output, string path, int n = 0)
        {
            int at = -1;
            for (int i = 0; i <= n; i++)
            {
                at = output.IndexOf(path.Length == 0 ? "> screen\n" : "> screen " + path + "\n", at + 1, StringComparison.Ordinal);
                Assert.True(at >= 0, "no screen of " + path);
            }
            int end = output.IndexOf("\n> ", at + 1, StringComparison.Ordinal);
            return output.Substring(at, (end < 0 ? output.Length : end) - at);
        }

        [Fact]
        public void F2Menu_GoldAndBossCheatsShowOnTheHudAndMap_F2HidesIt()
        {
            var game = new GameProcess();
            string output = game.Run(
                "click Panel_MainFront/Panel_Start/Btn_Start", "wait 3", "click Panel_MainFront/Btn_Skip",
                "screen",
                "key F2", "screen Panel_Debug",
                "click Panel_Debug/List/0",
                // Boss of stage 1 by Input_Index: the next stage opens.
                "set Panel_Debug/Input_Index 1", "click Panel_Debug/List/7",
                "key F2", "screen",
                Map, "wait 1", "screen Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location1",
                "key Escape", "wait 0.5", "click Panel_MainFront/Comp_RightOption/Btn_SaveAndExit");

            // Hidden until F2, shown above the HUD, hidden again by F2.
            Assert.DoesNotContain("\nPanel_Debug ", Screen(output, ""));
            string menu = Screen(output, "Panel_Debug");
            Assert.Contains("List GList items=16", menu);
            Assert.Contains("Debug_Btn GButton \"增加10B金币\"", menu);
            string camp = Screen(output, "", 1);
            Assert.DoesNotContain("\nPanel_Debug ", camp);
            Assert.Contains("Text_Gold GTextField \"10.0B\"", camp);
            Assert.Contains("Unlocked=1", Screen(output, "Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location1"));

            var player = JsonNode.Parse(File.ReadAllText(game.SaveFile(0)))["playerData"];
            Assert.Equal(10_000_000_000d, (double)player["GoldCurrency"]);
            Assert.True((bool)player["MapUnlockState"]["2"]);
        }

        [Fact]
        public void F5StopsABattle_F6RunsItTenTimesAsFast()
        {
            string output = new GameProcess().Run(
                "click Panel_MainFront/Panel_Start/Btn_Start", "wait 3", "click Panel_MainFront/Btn_Skip",
                "key F2", "click Panel_Debug/List/12", "key F2",
                Map, "wait 1", "click Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location0", "wait 1",
                "click " + Stage + "Btn_EditTeam",
                "click " + Team + "TeamMemberComp/CharList/0", "click " + Team + "TeamEditComp/ListMember/0",
                "click Panel_MainFront/BoneFireView/closeButton", "wait 0.5",
                Map, "wait 1", "click Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location0", "wait 1",
                "click " + Stage + "List_OwnTeam/0/Btn_Selected", "click " + Stage + "Btn_StartBattle", "wait 1",
                "key F5", "wait 20", "screen " + Progress,
                "key F6", "wait 3", "screen " + Progress);

            // Twenty seconds at time scale 0 leave the stage where it was; three at 10 do half of it.
            Assert.Contains("Text_Progress GTextField \"0%\"", Screen(output, Progress));
            Assert.DoesNotContain("\"0%\"", Screen(output, Progress, 1));
        }
    }
}
