// Jobs 30-34 (recruit fighters, tavern wines, auto-recruit, unlock a class in the gallery, class change)
// run through the Player, then the TavernManager, generator and class-unlock rules they rest on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using cfg.Camp;
using cfg.Fighter;
using Xunit;

namespace Game.Tests
{
    public class TavernTests
    {
        private const string Recruit = "Panel_MainFront/TavernView/Tab_Recruit/";
        private const string Auto = "Panel_MainFront/TavernView/Tab_AutoRecruit/";
        private const string Gallery = "Panel_MainFront/TrainingView/Tab_Gallery/";
        private const string Change = "Panel_MainFront/TrainingView/Tab_ClassChange/";

        // A new game taken to title 1 by finishing quests 10000 and 10001 in the quest tab, then the tavern
        // built through its upgrade window: it opens on the recruit tab with the four starter candidates.
        private static readonly string[] NewGameWithTavern =
        {
            "click Panel_MainFront/Panel_Start/Btn_Start", "wait 1",
            "click Panel_MainFront/Dialog_RightClick",
            "click Panel_Main/Panel_Camp/Btn_Bonefire",
            "click Panel_MainFront/BoneFireView/Btn_QuestTab", "wait 1",
            "click Panel_MainFront/BoneFireView/Tab_Quest/Btn_FinishQuest", "wait 1",
            "click Panel_MainFront/BoneFireView/Tab_Quest/Btn_FinishQuest", "wait 1",
            "click Panel_MainFront/BoneFireView/closeButton",
            "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 1",
            "click Window_Upgrade_Wood/Btn_Confirm", "wait 2",
        };

        // A new game taken to title 3 with the debug menu (boss 3 cleared for the follower cap, followers,
        // the main quests, the open quest tab promotes), the training ground built through its upgrade
        // window, every class at Lv.250 from the debug menu, then the first of them sent to stage 1.
        private static List<string> NewGameWithTrainingAndABattle(int battleSeconds)
        {
            var cmds = new List<string> { "click Panel_MainFront/Panel_Start/Btn_Start", "wait 1",
                "click Panel_Main/Panel_Camp/Btn_MapQuest/Btn_Quest", "wait 1", "key F2", "wait 0.2",
                "set Panel_Debug/Input_Index 3", "click Panel_Debug/List/7", "click Panel_Debug/List/2" };
            for (int i = 0; i < 33; i++)
                cmds.AddRange(new[] { "click Panel_Debug/List/10", "wait 0.3" });
            cmds.AddRange(new[] { "key F2", "wait 1", "click Panel_MainFront/BoneFireView/closeButton", "wait 1",
                "click Panel_Main/Panel_Camp/Btn_Training", "wait 1", "click Window_Upgrade_Wood/Btn_Confirm", "wait 3",
                "click Panel_MainFront/Btn_Skip", "wait 0.5",
                "key F2", "wait 0.2", "click Panel_Debug/List/12", "key F2", "wait 0.5",
                "click Panel_MainFront/TrainingView/closeButton",
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "click Panel_MainFront/BoneFireView/Btn_TabTeam", "wait 1",
                "click Panel_MainFront/BoneFireView/Tab_Team/TeamEditComp/ListMember/0",
                "click Panel_MainFront/BoneFireView/Tab_Team/TeamMemberComp/CharList/0", "wait 0.5",
                "click Panel_MainFront/BoneFireView/closeButton",
                "click Panel_Main/Panel_Camp/Btn_MapQuest/Btn_Map", "wait 1",
                "click Panel_MainFront/Panel_Map/Comp_Container/Comp_Map/Btn_Location0", "wait 1",
                "click Panel_MainFront/StageView/List_OwnTeam/0/Btn_Selected", "wait 0.5",
                "click Panel_MainFront/StageView/Btn_StartBattle", "wait " + battleSeconds,
                "click Panel_MainFront/n67", "wait 0.5",
                "click Panel_Main/Panel_Camp/Btn_Training", "wait 1" });
            return cmds;
        }

        private static readonly string[] SaveAndExit =
            { "key Escape", "wait 0.1", "key Escape", "wait 0.1", "click Panel_MainFront/Comp_RightOption/Btn_SaveAndExit" };

        private static string[] Script(IEnumerable<string> start, params string[] rest) => start.Concat(rest).Concat(SaveAndExit).ToArray();

        private static JsonNode Save(GameProcess game) => JsonNode.Parse(File.ReadAllText(game.SaveFile(0)));

        // The lines the game printed for the n-th "screen path", up to the next command.
        private static string Screen(string output, string path, int n = 0)
        {
            int at = -1;
            for (int i = 0; i <= n; i++)
            {
                at = output.IndexOf("> screen " + path + "\n", at + 1, StringComparison.Ordinal);
                Assert.True(at >= 0, "no screen of " + path);
            }
            int end = output.IndexOf("\n> ", at + 1, StringComparison.Ordinal);
            return output.Substring(at, (end < 0 ? output.Length : end) - at);
        }

        private static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

        [Fact]
        public void Job30_RecruitRemoveRefreshAndFilter_TooLittleGoldRefusesTheRefresh()
        {
            var game = new GameProcess();
            string output = game.Run(Script(NewGameWithTavern,
                "screen " + Recruit + "Text_Max",
                "click " + Recruit + "List_Char/1", "wait 0.5",
                "screen " + Recruit + "Comp_CharWindow/TextCharName",
                "click " + Recruit + "Comp_CharWindow/RecruitButton", "wait 1",
                "screen Panel_MainFront/Text_Gold",
                // 2.0K gold against a 10.0K refresh: the button stays grayed and the click is refused.
                "click " + Recruit + "Btn_Refresh", "wait 1",
                "screen " + Recruit + "Text_Max",
                "key F2", "wait 0.2", "click Panel_Debug/List/0", "key F2", "wait 0.5",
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
                "screen " + Recruit + "TextCoin"));

            Assert.Contains("\"Candidates: 4/4\"", Screen(output, Recruit + "Text_Max"));
            Assert.Contains("\"Archer\"", Screen(output, Recruit + "Comp_CharWindow/TextCharName"));
            Assert.Contains("\"2.0K\"", Screen(output, "Panel_MainFront/Text_Gold"));
            Assert.Contains("> click " + Recruit + "Btn_Refresh\nerror: not touchable", output);
            Assert.Contains("\"Candidates: 3/4\"", Screen(output, Recruit + "Text_Max", 1));
            Assert.Contains("\"Candidates: 2/4\"", Screen(output, Recruit + "Text_Max", 2));
            Assert.Contains("\"Candidates: 4/4\"", Screen(output, Recruit + "Text_Max", 3));
            Assert.Contains("items=0", Screen(output, Recruit + "List_Char"));       // no rank-2 candidates
            Assert.Contains("items=4", Screen(output, Recruit + "List_Char", 1));    // rank 1
            Assert.Contains("\"Candidates: 0/4\"", Screen(output, Recruit + "Text_Max", 4));
            Assert.Contains("\"Candidates: 4/4\"", Screen(output, Recruit + "Text_Max", 5));
            Assert.Contains("\"21.0K\"", Screen(output, Recruit + "TextCoin"));      // 11 paid refreshes

            var save = Save(game);
            var roster = save["FighterObjectDict"].AsObject().Select(f => f.Value).ToList();
            Assert.Equal(new[] { (int)CharacterTypes.Archer }, roster.Select(f => (int)f["Type"]));
            Assert.Equal(1, (int)save["playerData"]["TotalFightersRecruited"]);
            Assert.Equal(4, save["TavernRecruitList"].AsArray().Count);
            Assert.Equal(11, (int)save["TavernRefreshCount"]);

            // The save is read back: the candidates and the refresh price are as they were left.
            output = game.Run("click Panel_MainFront/Panel_Start/Btn_Start", "wait 1",
                "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 1",
                "screen " + Recruit + "Text_Max", "screen " + Recruit + "TextCoin");
            Assert.Contains("\"Candidates: 4/4\"", Screen(output, Recruit + "Text_Max"));
            Assert.Contains("\"21.0K\"", Screen(output, Recruit + "TextCoin"));
        }

        [Fact]
        public void Job31_AConfiguredWineIsServedAndABottleDrunkOnTheNextDay()
        {
            var game = new GameProcess();
            string output = game.Run(Script(NewGameWithTavern,
                "key F2", "wait 0.2", "click Panel_Debug/List/4", "key F2", "wait 0.5",
                "click " + Recruit + "List_Wine/1", "wait 0.5",
                "screen " + Recruit + "Text_WineDesc",
                "wait 600",
                "screen Panel_MainFront/Text_Day",
                "screen " + Recruit + "List_Wine"));

            Assert.Contains("\"Warrior Ale: attracts warriors.\"", Screen(output, Recruit + "Text_WineDesc"));
            Assert.Contains("\"DAY 2\"", Screen(output, "Panel_MainFront/Text_Day"));
            // Today's wine is slot 1: its bottle count fell by one and its day bar shows on it alone.
            string wines = Screen(output, Recruit + "List_Wine");
            Assert.Contains("selected=1", wines);
            string ale = wines.Substring(wines.IndexOf("Icon_Wine1", StringComparison.Ordinal));
            Assert.Contains("Image_Process", ale.Substring(0, ale.IndexOf("Icon_Wine2", StringComparison.Ordinal)));
            Assert.Equal(1, Count(wines, "Image_Process"));
            Assert.Contains("\"998\"", wines);

            var save = Save(game);
            Assert.True((bool)save["TavernConfiguredWines"][1]);
            Assert.Equal(new[] { false, true, false, false, false, false, false, false },
                save["TavernActiveWines"].AsArray().Select(w => (bool)w));
            Assert.Equal(998, (double)save["MaterialObjects"]["701"]);
        }

        [Fact]
        public void Job32_AutoRecruitWithOnlyPriestsOn_OnlyPriestsSignUp()
        {
            var game = new GameProcess();
            var cmds = new List<string>(NewGameWithTavern)
            {
                "key F2", "wait 0.2", "click Panel_Debug/List/0", "key F2", "wait 0.5",
                "click Panel_MainFront/TavernView/Btn_TabAutoRecruit", "wait 0.5",
            };
            foreach (int row in new[] { 0, 1, 3, 4, 5, 6 })
                cmds.Add("click " + Auto + "List_RecuritSetting/" + row + "/Btn_Select");
            cmds.AddRange(new[] { "wait 0.5", "screen " + Auto + "List_RecuritSetting",
                "click Panel_MainFront/TavernView/Btn_TabRecruit", "wait 0.5",
                "click " + Recruit + "Btn_RemoveAll", "wait 0.5" });
            // Passengers of every class walk in; only priests stay. A full list refuses further refreshes.
            for (int i = 0; i < 4; i++)
                cmds.AddRange(new[] { "click " + Recruit + "Btn_Refresh10", "wait 15" });
            cmds.Add("screen " + Recruit + "List_Char");
            string output = game.Run(Script(cmds));

            string rows = Screen(output, Auto + "List_RecuritSetting");
            Assert.Equal(6, Count(rows, "{Select=Off"));
            Assert.Contains("\"Warrior will not be recruited\"", rows);
            Assert.DoesNotContain("Priest will not be recruited", rows);
            string list = Screen(output, Recruit + "List_Char");
            int icons = Count(list, "icon GLoader url=");
            Assert.True(icons > 0, list);
            Assert.Equal(icons, Count(list, "Icon_Priest"));

            var save = Save(game);
            Assert.Equal(new[] { false, false, true, false, false, false, false },
                save["AutoRecruitSettings"].AsArray().Select(s => (bool)s["IsActive"]));
            Assert.All(save["TavernRecruitList"].AsArray(), f => Assert.Equal((int)CharacterTypes.Priest, (int)f["Type"]));
        }

        [Fact]
        public void Job33_TheGalleryUnlocksTheFighterClass_OnceItsQuestIsDone_ForItsManual()
        {
            var game = new GameProcess();
            string output = game.Run(Script(NewGameWithTrainingAndABattle(120).Concat(new[]
            {
                "click " + Gallery + "Comp_Fighter1", "wait 1.5",
                "screen " + Gallery + "Comp_CharInfo",
                "click " + Gallery + "Comp_CharInfo/Btn_Unlock", "wait 0.5",
                "screen " + Gallery,
                "click Panel_MainFront/Btn_Skip", "wait 0.1",
            })));

            // Five warriors fell in stage 1 (one a wave), so the quest is done and the manual is there.
            string before = Screen(output, Gallery + "Comp_CharInfo");
            Assert.Contains("Status=Locked", before);
            Assert.Contains("\"Defeat 5 enemies of the Warrior family (5/5)\"", before);
            Assert.Contains("Text_ItemAmount GTextField \"2/1\"", before);
            string after = Screen(output, Gallery);
            Assert.Contains("Comp_Fighter1 GButton selected {Rank=1, State=Unlocked}", after);
            Assert.Contains("Status=Unlocked", after);
            Assert.Contains("\"Fighter can now be recruited!\"", after);
            Assert.Contains("Text_ItemAmount GTextField \"1/1\"", after);

            var save = Save(game);
            Assert.True((bool)save["playerData"]["ClassUnlockState"]["102"]);
            Assert.Equal(1, (int)save["playerData"]["TotalClassUnlockRankCount"]["2"]);
            Assert.Equal(1, (double)save["MaterialObjects"]["201"]);
        }

        [Fact]
        public void Job34_TheBusyFighterIsRecalled_ThenChangesClassForTheManualAndGold()
        {
            var game = new GameProcess();
            string output = game.Run(Script(NewGameWithTrainingAndABattle(5).Concat(new[]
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
                "click " + Change + "Btn_ClassUp", "wait 0.5",
                "screen " + Change,
                "screen Panel_MainFront/TrainingView/Text_GoldOwn",
                "click Panel_MainFront/Btn_Skip", "wait 0.1",
            })));

            // The first warrior is the one fighting: the tab locks it behind the recall button.
            string busy = Screen(output, Change + "Comp_CharList/CharList");
            Assert.Contains("\"T1\" selected {Fav=No, Status=Battle", busy);
            Assert.Contains("Btn_Cancel GButton \"Recall\"", Screen(output, Change + "Btn_Cancel"));
            Assert.Contains("\"T1\" selected {Fav=No, Status=Idle", Screen(output, Change + "Comp_CharList/CharList", 1));
            Assert.Contains("\"4.9K\"", Screen(output, Change + "Text_GoldCost"));   // 5000 less the 2% discount
            string changed = Screen(output, Change);
            Assert.Contains("BusyLock=No", changed);
            Assert.Contains("Comp_ClassIcon1 GButton selected {Lock=Locked, Status=Current}", changed);
            Assert.Contains("Loader_CharIcon GLoader url=ui://MainPackage/Icon_Fighter", changed);
            double Gold(int n) => double.Parse(Screen(output, "Panel_MainFront/TrainingView/Text_GoldOwn", n)
                .Split('"')[1].TrimEnd('K'), CultureInfo.InvariantCulture);
            Assert.Equal(4.9, Gold(0) - Gold(1), 1);

            var save = Save(game);
            var member = save["TeamDict"]["0"]["TeamMembersId"][0].ToString();
            Assert.Equal((int)CharacterTypes.Fighter, (int)save["FighterObjectDict"][member]["Type"]);
            Assert.Equal(0, (int)save["TeamDict"]["0"]["State"]);
            Assert.Equal(1, (int)save["playerData"]["TotalJobChangeCount"]["2"]);
        }
    }
}
