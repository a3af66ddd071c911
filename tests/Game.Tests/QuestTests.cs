// Jobs 28 (quests, title rank-up, daily quests) and 29 (the tutorial guide) run through the Player, then
// the rules they rest on: each group of task types progresses on the event its raisers send.
using System.Collections.Generic;
using System.Linq;
using cfg.Camp;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>
    /// The InProcessGame collection keeps xUnit from running this class in parallel with others in
    /// it, which matters because the rule tests change the shared PlayerDataManager, QuestManager
    /// and EventManager singletons.
    /// </summary>
    [Collection("InProcessGame")]
    public class QuestTests
    {
        /// <summary>
        /// Path prefix of the quest tab inside the bonfire view, joined with child names for click
        /// and screen commands.
        /// </summary>
        private const string Quest = "Panel_MainFront/BoneFireView/Tab_Quest/";

        [Fact]
        public void Job28_QuestsRaiseTheTitle_DailyQuestMarkedAndCancelled()
        {
            var game = new GameProcess();
            // List_Quest is screened four times, and the index given to Screen below follows that
            // order: 0 before any quest is finished, 1 after the rank-up, 2 after the daily quest
            // is marked, 3 after it is cancelled.
            string output = game.Run(Commands(
                StartGame, "wait 1",
                "click Panel_MainFront/Dialog_RightClick",
                "click Panel_Main/Panel_Camp/Btn_Bonefire",
                "click Panel_MainFront/BoneFireView/Btn_QuestTab", "wait 1",
                "screen " + Quest + "List_Quest",
                // Quest 10000 then 10001; the open tab promotes to title 1.
                "click " + Quest + "Btn_FinishQuest", "wait 1",
                "click " + Quest + "Btn_FinishQuest", "wait 1",
                "screen " + Quest + "Text_Title",
                "screen " + Quest + "Comp_UpRank",
                "screen " + Quest + "List_Quest",
                CloseBonfire,
                "screen Panel_Main/Panel_Camp/Btn_Tavern",
                // A day of play brings a daily quest; open it from the quick-quest panel.
                "wait 600",
                "screen Panel_MainFront/Comp_QuickQuest",
                "click Panel_MainFront/Comp_QuickQuest/Btn_Quest2", "wait 1",
                "click " + Quest + "List_Quest/1/Btn_Mark", "wait 1",
                "screen " + Quest + "List_Quest",
                "click " + Quest + "List_Info/1/Btn_CancelQuest", "wait 0.1",
                "click Panel_MainFront/Window_Option/Button_Confirm", "wait 1",
                "screen " + Quest + "List_Quest",
                CloseViewSaveAndExit));

            Assert.Contains("\"A Fire in the Dark\"", Screen(output, Quest + "List_Quest"));
            Assert.Contains("\"Lv.1 Camp Keeper\"", Screen(output, Quest + "Text_Title"));
            Assert.Contains("\"Unlocks Tavern\"", Screen(output, Quest + "Comp_UpRank"));
            // The quest the rank-up adds is listed at once.
            Assert.Contains("\"A Place to Gather\"", Screen(output, Quest + "List_Quest", 1));
            // The title unlocks the tavern without building it: the button shows it ready to
            // build, and the save below still holds level -1.
            Assert.Contains("Status=ReadyToBuild", Screen(output, "Panel_Main/Panel_Camp/Btn_Tavern"));
            string quick = Screen(output, "Panel_MainFront/Comp_QuickQuest");
            Assert.Contains("A Place to Gather", quick);
            Assert.Contains("[Daily]", quick);
            // The second item in the list is the opened daily quest, now marked and seen.
            Assert.Contains("{Mark=Yes, Status=Seen}", Screen(output, Quest + "List_Quest", 2));
            // After cancelling, one quest is left and none of them is daily.
            string list = Screen(output, Quest + "List_Quest", 3);
            Assert.Contains("items=1", list);
            Assert.DoesNotContain("[Daily]", list);

            // Reads save slot 0 that the run wrote before exiting, so the checks below see what
            // was persisted rather than live state.
            var save = game.Save(0);
            var player = save["playerData"];
            Assert.Equal(1, (int)player["TitleLevel"]);
            Assert.True((bool)player["QuestCompleteState"]["10000"]);
            Assert.True((bool)player["QuestCompleteState"]["10001"]);
            // 2000 + 1000 gold from the two quests; 20 wood and stone from the quest and 20 more from the title.
            Assert.Equal(3000, (double)player["GoldCurrency"]);
            Assert.Equal(40, (double)save["MaterialObjects"]["5"]);
            Assert.Equal(-1, (int)player["BuildingLevels"]["Tavern"]);
            // Both finished quests and the cancelled daily quest are gone from the saved list,
            // leaving only the quest that the rank-up added.
            Assert.Equal(new[] { 10002 }, save["QuestSaveDatas"].AsArray().Select(q => (int)q["QuestId"]));
        }

        // A new game brought through every main quest with the debug menu (all stages cleared, then the
        // first main quest completed 80 times, the quest tab open so it promotes; the tutorial skipped to
        // save): the demo stops at title 3 with its notice when quest 10360 ends; the full game goes on.
        [Fact]
        public void Job28_TheDemoStopsTheTitleAtThreeWithItsNotice_TheFullGameGoesOn()
        {
            // One command list serves both runs, so the different titles and notices come only
            // from running the demo or the full game.
            string[] cmds = Commands(StartGame, "wait 1", ToggleDebugMenu, "wait 0.1", DebugItem(9), CompleteMainQuests(80),
                ToggleDebugMenu, "wait 0.1", "screen " + Quest + "Text_Title", "screen Panel_MainFront/Window_Notice",
                "wait 3", SkipGuide, CloseViewSaveAndExit);

            var demo = new GameProcess();
            string output = demo.Run(cmds);
            Assert.Contains("\"Lv.3 Town Warden\"", Screen(output, Quest + "Text_Title"));
            Assert.Contains("Thank you for playing the demo!", Screen(output, "Panel_MainFront/Window_Notice"));
            Assert.Equal(3, (int)demo.Save(0)["playerData"]["TitleLevel"]);

            var full = new GameProcess();
            output = full.RunFullGame("", cmds);
            Assert.Contains("\"Lv.15 Myth\"", Screen(output, Quest + "Text_Title"));
            // In the full game, no notice window is open when it is screened, so the screen
            // command reports nothing at that path.
            Assert.Contains("error: nothing at", Screen(output, "Panel_MainFront/Window_Notice"));
            var player = full.Save(0)["playerData"];
            Assert.Equal(15, (int)player["TitleLevel"]);
            // Title 4's reward sets the bonfire's level, past the demo's cap.
            Assert.True((int)player["BuildingLevels"]["BoneFire"] >= 4);
        }

        [Fact]
        public void Job29_TheGuideLeadsFromTheCampIntoTheFirstBattle_AndIsSkipped()
        {
            const string Front = "Panel_MainFront/";
            var game = new GameProcess();
            // Each screen command on a dialog path records that dialog as it is then, so the
            // indexes used below count repeated dialogs in the order they appear.
            string output = game.Run(Commands(
                StartGame, "wait 1",
                // Guide 100: a dialog to click, then steps that wait for the player's clicks.
                "screen " + Front + "Dialog_RightClick",
                "click " + Front + "Dialog_RightClick",
                "screen " + Front + "Dialog_Up",
                "screen " + Front + "Guide_Pointer",
                "click Panel_Main/Panel_Camp/Btn_Bonefire",
                "click " + Front + "BoneFireView/Btn_QuestTab", "wait 1",
                "screen " + Front + "Dialog_Left",
                "click " + Quest + "Btn_FinishQuest", "wait 1",
                "click " + Quest + "Btn_FinishQuest", "wait 1",
                CloseBonfire,
                "click Panel_Main/Panel_Camp/Btn_Tavern",
                "click Window_Upgrade_Wood/Btn_Confirm", "wait 1",
                // Guide 500 comes with the recruiting quest.
                "click " + Front + "Comp_QuickQuest/Btn_Quest1", "wait 1",
                "click " + Quest + "Btn_FinishQuest", "wait 1",
                "screen " + Front + "Dialog_RightClick",
                "click " + Front + "Dialog_RightClick",
                CloseBonfire,
                "click Panel_Main/Panel_Camp/Btn_Tavern",
                "click " + Front + "TavernView/Tab_Recruit/Comp_CharWindow/RecruitButton",
                "click " + Front + "TavernView/Btn_Close", "wait 1",
                // The team quest's camp dialog, then guide 400: a team slot, then a fighter for it.
                "click " + Front + "Comp_QuickQuest/Btn_Quest1", "wait 1",
                "click " + Quest + "Btn_FinishQuest", "wait 1",
                CloseBonfire, "wait 3",
                "click " + Front + "Panel_Camp_Front/Comp_CampDialog", "wait 3",
                "click " + Front + "Panel_Camp_Front/Comp_CampDialog", "wait 1",
                "click Panel_Main/Panel_Camp/Btn_Bonefire",
                "click " + Front + "BoneFireView/Btn_TabTeam",
                "screen " + Front + "Dialog_Right",
                "click " + Front + "BoneFireView/Tab_Team/TeamEditComp/ListMember/0",
                "screen " + Front + "Dialog_Left",
                "click " + Front + "BoneFireView/Tab_Team/TeamMemberComp/CharList/0", "wait 1",
                // Guide 200 to the map and the first stage (the map's zoom locked), guide 600 in the battle.
                "click " + Front + "Comp_QuickQuest/Btn_Quest1", "wait 1",
                "click " + Quest + "Btn_FinishQuest", "wait 1",
                "click " + Front + "Dialog_RightClick",
                OpenMap, "wait 1",
                "screen " + Front + "Dialog_Right",
                Location(0), "wait 1",
                StartBattle(0), "wait 1",
                "screen " + Front + "Dialog_UpClick",
                "click " + Front + "Dialog_UpClick", "wait 4",
                "screen " + Front + "Dialog_UpClick",
                SkipGuide, "wait 1",
                "screen " + Front + "Dialog_UpClick",
                SaveAndExit));

            Assert.Contains("Welcome, commander!", Screen(output, Front + "Dialog_RightClick"));
            Assert.Contains("Click the bonfire", Screen(output, Front + "Dialog_Up"));
            // Only checks that the pointer component exists while the bonfire step waits for its
            // click.
            Assert.Contains("Guide_Pointer GComponent", Screen(output, Front + "Guide_Pointer"));
            Assert.Contains("finish it to claim the reward", Screen(output, Front + "Dialog_Left"));
            // The second right-click dialog, shown when the recruiting quest is finished.
            Assert.Contains("Adventurers wait in the tavern", Screen(output, Front + "Dialog_RightClick", 1));
            Assert.Contains("Choose a team slot.", Screen(output, Front + "Dialog_Right"));
            Assert.Contains("Pick a fighter to put in it.", Screen(output, Front + "Dialog_Left", 1));
            Assert.Contains("Pick the first stage", Screen(output, Front + "Dialog_Right", 1));
            Assert.Contains("This is the battlefield.", Screen(output, Front + "Dialog_UpClick"));
            Assert.Contains("The battle is paused", Screen(output, Front + "Dialog_UpClick", 1));
            // After SkipGuide, no up-click dialog is left at that path, so the guide has stopped.
            Assert.Contains("error: nothing at", Screen(output, Front + "Dialog_UpClick", 2));

            var player = game.Save(0)["playerData"];
            // Entering the first stage clears the first-battle flag in the save.
            Assert.False((bool)player["IsFirstEnterBattle"]);
            Assert.True((bool)player["QuestCompleteState"]["10004"]);
        }

        // ---- Rules: QuestManager takes the quest (ForceAddQuest skips title and prerequisites) and the
        // event each raiser sends moves its tasks on. Quest ids are rows of quest_task.json.

        public QuestTests()
        {
            // xUnit builds a new instance for each test, so every rule test starts from an empty
            // PlayerData; the quest and event managers are not reset here, which is why Accept
            // removes a quest before adding it.
            PlayerDataManager.Instance.PlayerData = new PlayerData();
        }

        /// <summary>
        /// Gives the test a quest at zero progress, even if another test left the same id in the
        /// shared QuestManager, and returns the live object so that later checks see progress as
        /// events arrive.
        /// </summary>
        private static QuestObject Accept(int questId)
        {
            QuestManager.Instance.RemoveQuest(questId);
            QuestManager.Instance.ForceAddQuest(questId);
            return QuestManager.Instance.GetQuestById(questId);
        }

        /// <summary>
        /// The asserts right after each Raise rely on the handlers having run by the time
        /// InvokeEvent returns.
        /// </summary>
        private static void Raise(EventType type, Dictionary<string, object> payload) => EventManager.Instance.InvokeEvent(type, payload);

        /// <summary>
        /// A new equipment object with id 10001, built with factory stats for the same id and
        /// arguments; the board test below counts this id as a weapon.
        /// </summary>
        private static EquipmentObject Sword() =>
            new EquipmentObject(10001, 1, 1, EquipmentStat.GetFactoryStatWithLevelRareBonus(10001, 1, 1), 0, 0);

        [Fact]
        public void StateTasks_ReadThePlayersRecordWithoutAnEvent()
        {
            // All three are open at first because the fresh PlayerData has no cleared stage, no
            // followers and no tavern.
            var clearStage = Accept(10005);
            var followers = Accept(10010);
            var build = Accept(10002);
            Assert.False(clearStage.GetCompleteness() || followers.GetCompleteness() || build.GetCompleteness());

            // No event is raised: the quests finish only because their completeness reads the
            // player's record when asked.
            PlayerDataManager.Instance.SetMapClearState(1, true);
            PlayerDataManager.Instance.PlayerData.Follower = 15;
            // Level 0 counts as built, unlike -1, which the title tests use for unlocked but not
            // built.
            PlayerDataManager.Instance.SetBuildingLevel(BuildingType.Tavern, 0);

            Assert.True(clearStage.GetCompleteness() && followers.GetCompleteness() && build.GetCompleteness());
        }

        [Fact]
        public void StageTasks_CountWhatNormalBossAndTowerBattlesReport()
        {
            var farm = Accept(10007);    // clear stage 1 twice (its last wave is index 2)
            var defeat = Accept(10315);  // defeat 10 warriors (101)
            // The payloads NormalStageManager, BossStageManager and TowerManager send.
            Dictionary<string, object> Normal(int wave, params int[] enemies) => new()
                { { "IsWin", true }, { "Stage", 1 }, { "IsBoss", false }, { "StageIndex", wave }, { "EnemyId", enemies.ToList() }, { "TeamIndex", 0 } };
            // A boss win that reports the last wave still adds no clear for the farming quest,
            // since after the wave-2 win and this one the quest is still open.
            Dictionary<string, object> Boss(params int[] enemies) => new()
                { { "IsWin", true }, { "Stage", 1 }, { "IsBoss", true }, { "StageIndex", 2 }, { "EnemyId", enemies.ToList() }, { "TeamIndex", 0 } };
            // Tower battles report a Tower key instead of Stage, yet their kills still count
            // toward the defeat quest.
            Dictionary<string, object> Tower(params int[] enemies) => new()
                { { "IsWin", true }, { "Tower", 1 }, { "EnemyId", enemies.ToList() }, { "TeamIndex", 0 } };

            // Each -1 is an empty enemy slot and adds nothing. Warriors so far: 2 here, then 1, 2
            // from the boss and 2 from the tower, which makes 7.
            Raise(EventType.OnStageCompleted, Normal(2, 101, 101, -1, -1));
            Raise(EventType.OnStageCompleted, Normal(1, 101, -1, -1, -1));   // an earlier wave clears nothing
            Raise(EventType.OnStageCompleted, Boss(101, 101));
            Raise(EventType.OnStageCompleted, Tower(101, 101));
            Assert.False(farm.GetCompleteness());
            // The second last-wave win on stage 1 makes two clears; the kills stay at 7 because
            // every slot is empty.
            Raise(EventType.OnStageCompleted, Normal(2, -1, -1, -1, -1));
            Assert.True(farm.GetCompleteness());
            Assert.False(defeat.GetCompleteness());   // 7 warriors so far
            // Three more tower kills take the count from 7 to 10, which meets the quest.
            Raise(EventType.OnStageCompleted, Tower(101, 101, 101));
            Assert.True(defeat.GetCompleteness());
        }

        [Fact]
        public void ForgeTasks_CountWhatTheForgeMade()
        {
            var forgeAny = Accept(10102);   // forge 1 piece of any type
            var forgeArmor = Accept(10325); // forge 1 type-2 piece of rarity 2
            // The sword meets the any-type quest but not the type-2, rarity-2 one.
            Raise(EventType.OnForgeEquipment, new() { { "Type", 1 }, { "EquipmentObject", Sword() } });
            Assert.True(forgeAny.GetCompleteness());
            Assert.False(forgeArmor.GetCompleteness());
        }

        [Fact]
        public void DismantleTasks_CountTheBlacksmithsAutoDisassembly()
        {
            var dismantle = Accept(10107);
            // The test raises no event: calling the blacksmith's auto-disassembly is enough to
            // move the dismantle quest.
            ItemManager.Instance.BlackSmithAutoDisassembleEquipment(Sword());
            Assert.True(dismantle.GetCompleteness());
        }

        [Fact]
        public void SellTasks_TellTheShopsSaleFromTheBlacksmithsAutoSale()
        {
            var sell = Accept(10106);       // sell 1 piece of anything in the shop
            var autoSell = Accept(10327);   // the blacksmith auto-sells 1 piece
            PlayerDataManager.Instance.SetBuildingLevel(BuildingType.BlackSmith, 0);

            // The blacksmith's auto-sale moves only the auto-sell quest; the shop-sale quest waits
            // for the shop's own sell event.
            ItemManager.Instance.BlackSmithAutoSellEquipment(Sword());
            Assert.True(autoSell.GetCompleteness());
            Assert.False(sell.GetCompleteness());
            // The amounts are sent as doubles; one weapon sold is enough for the quest that
            // accepts any piece.
            Raise(EventType.OnSellEquipment, new() { { "ItemAmount", 0d }, { "WeaponAmount", 1d }, { "ArmorAmount", 0d }, { "AccessoryAmount", 0d } });
            Assert.True(sell.GetCompleteness());
        }

        [Fact]
        public void EnchantTasks_TellANewEnchantmentFromAReroll()
        {
            var add = Accept(10306);
            var reroll = Accept(10307);
            // Add true marks a new enchantment, which finishes the add quest and leaves the reroll
            // quest open.
            Raise(EventType.OnEnchantEquipment, new() { { "Add", true }, { "StatType", cfg.Fighter.StatisticType.Hp } });
            Assert.True(add.GetCompleteness());
            Assert.False(reroll.GetCompleteness());
            // Add false marks a reroll, which finishes the reroll quest.
            Raise(EventType.OnEnchantEquipment, new() { { "Add", false }, { "StatType", cfg.Fighter.StatisticType.Hp } });
            Assert.True(reroll.GetCompleteness());
        }

        [Fact]
        public void ShopTasks_CountTheCartByItemAndByItemType()
        {
            var wood = Accept(10104);   // buy 5 wood
            var ores = Accept(10105);   // buy 3 goods of item type 2 (quest type 5)
            var shop = LubanManager.Instance.GetAllShopDetails();
            // The cart maps shop details to amounts: five of detail 5 and two of detail 101.
            var cart = new Dictionary<cfg.Shop.ShopDetail, int> { { shop.First(d => d.TableId == 5), 5 }, { shop.First(d => d.TableId == 101), 2 } };
            Raise(EventType.OnShopPurchase, new() { { "Cart", cart } });
            // The wood quest counts by item, so five of detail 5 meet it, while the item-type
            // quest still falls short of its three.
            Assert.True(wood.GetCompleteness());
            Assert.False(ores.GetCompleteness());
        }

        [Fact]
        public void BoardTasks_CountItemsAndEquipmentPutOnTheBoard()
        {
            var any = Accept(10108);       // 1 of anything
            var weapons = Accept(10109);   // 1 weapon (equipment type 0, quest type 1)
            // Putting one item on the board meets the any-item quest but not the weapon quest,
            // which counts only equipment.
            Raise(EventType.OnBoardItem, new() { { "BoardItems", new Dictionary<int, int> { { 5, 1 } } }, { "BoardEquips", new Dictionary<int, int>() } });
            Assert.True(any.GetCompleteness());
            Assert.False(weapons.GetCompleteness());
            // Equipment 10001 on the board counts as a weapon and finishes the second quest.
            Raise(EventType.OnBoardItem, new() { { "BoardItems", new Dictionary<int, int>() }, { "BoardEquips", new Dictionary<int, int> { { 10001, 1 } } } });
            Assert.True(weapons.GetCompleteness());
        }

        [Fact]
        public void RecruitTasks_CountRecruitsByRoleAndRank()
        {
            var recruit = Accept(10003);  // 1 recruit
            var thief = Accept(10112);    // 1 of role 5
            var rankOne = Accept(10113);  // 2 of rank 1
            // Type 301 counts as a recruit but is not role 5, and one rank-1 recruit is short of
            // the two needed.
            Raise(EventType.OnRecruitAdventurer, new() { { "Fighter", new FighterObject { Type = (cfg.Fighter.CharacterTypes)301 } } });
            Assert.True(recruit.GetCompleteness());
            Assert.False(thief.GetCompleteness() || rankOne.GetCompleteness());
            // After type 501, the role-5 quest and the rank-1 quest both finish, so 501 is role 5
            // and both recruits count as rank 1.
            Raise(EventType.OnRecruitAdventurer, new() { { "Fighter", new FighterObject { Type = (cfg.Fighter.CharacterTypes)501 } } });
            Assert.True(thief.GetCompleteness() && rankOne.GetCompleteness());
        }

        [Fact]
        public void ClassChangeTasks_CountChangesAndTheRankReached()
        {
            var change = Accept(10302);   // 1 class change
            var rankTwo = Accept(10303);  // 1 change to rank 2
            // A change to rank 1 counts as a class change but does not meet the rank-2 quest.
            Raise(EventType.OnCharJobChange, new() { { "Rank", 1 } });
            Assert.True(change.GetCompleteness());
            Assert.False(rankTwo.GetCompleteness());
            Raise(EventType.OnCharJobChange, new() { { "Rank", 2 } });
            Assert.True(rankTwo.GetCompleteness());
        }

        [Fact]
        public void CurrencyTasks_CountGoldEarnedAndSpentAndExperienceSpent()
        {
            var earn = Accept(10331);       // earn 20000 gold
            var spend = Accept(10313);      // spend 5000 gold
            var spendExp = Accept(40004);   // daily: spend 200 experience
            // Gold starts at 0 in the fresh PlayerData: 19999 earned is one short of 20000, and
            // spending 5000 leaves 14999.
            PlayerDataManager.Instance.AddGold(19999);
            PlayerDataManager.Instance.MinusGold(5000);
            // Spending 200 experience meets the daily quest exactly.
            PlayerDataManager.Instance.MinusExp(200);
            Assert.False(earn.GetCompleteness());
            Assert.True(spend.GetCompleteness() && spendExp.GetCompleteness());
            // The last coin brings gold earned to 20000, so the quest finishes; spending in
            // between did not lower the earned count.
            PlayerDataManager.Instance.AddGold(1);
            Assert.True(earn.GetCompleteness());
            // Takes the daily quest out of the shared QuestManager so that it is not left held
            // after this test.
            QuestManager.Instance.RemoveQuest(40004);
        }

        [Fact]
        public void ExploreTasks_CountTicksOnTheirStage()
        {
            var explore = Accept(10305);   // explore stage 1 for 10 minutes
            for (int i = 0; i < 9; i++)
                Raise(EventType.OnExploreTickReward, new() { { "Stage", 1 } });
            // A tick on stage 2 does not count, so stage 1 has 9 ticks, one short of ten.
            Raise(EventType.OnExploreTickReward, new() { { "Stage", 2 } });
            Assert.False(explore.GetCompleteness());
            // The tenth stage-1 tick completes the ten minutes.
            Raise(EventType.OnExploreTickReward, new() { { "Stage", 1 } });
            Assert.True(explore.GetCompleteness());
        }

        [Fact]
        public void CompletingAQuest_PaysItsRewardAndOpensTheNext_AnUnfinishedOneIsRefused()
        {
            // The fresh PlayerData has no tavern, so the quest to build it is unfinished.
            Accept(10002);                   // the tavern is not built
            // The quest id is the event's payload; the unfinished quest stays in the list, so
            // completion was refused.
            EventManager.Instance.InvokeEvent(EventType.CompleteQuest, 10002);
            Assert.NotNull(QuestManager.Instance.GetQuestById(10002));

            // Removing 10001 first means that finding it later proves that completing 10000 opened
            // it.
            QuestManager.Instance.RemoveQuest(10001);
            Accept(10000);                   // 0 followers: done
            EventManager.Instance.InvokeEvent(EventType.CompleteQuest, 10000);
            Assert.Null(QuestManager.Instance.GetQuestById(10000));
            Assert.True(PlayerDataManager.Instance.GetQuestCompleteState(10000));
            // The reward is added to the 0 gold of the fresh PlayerData.
            Assert.Equal(2000, PlayerDataManager.Instance.PlayerData.GoldCurrency);
            Assert.NotNull(QuestManager.Instance.GetQuestById(10001));
        }

        [Fact]
        public void Title_RisesOnFollowersAndQuests_TheDemoStopsAtThree()
        {
            var player = PlayerDataManager.Instance;
            // At title 0, rising needs quest 10001 complete, and the fresh record has no completed
            // quests.
            Assert.False(QuestManager.Instance.CheckCanUpgradeTitle());   // title 0 needs quest 10001
            player.PlayerData.QuestCompleteState[10000] = true;
            player.PlayerData.QuestCompleteState[10001] = true;
            Assert.True(QuestManager.Instance.CheckCanUpgradeTitle());
            QuestManager.Instance.UpgradeTitle();
            Assert.Equal(1, player.TitleLevel);
            // The title-1 reward unlocks the tavern at -1 but does not build it.
            Assert.Equal(-1, player.GetBuildingLevel(BuildingType.Tavern));   // the title unlocks the tavern

            player.PlayerData.TitleLevel = 3;
            player.PlayerData.Follower = 300;
            player.PlayerData.QuestCompleteState[10360] = true;
            // At title 3, with 300 followers and quest 10360 complete, the title still cannot
            // rise, and UpgradeTitle called anyway leaves it at 3.
            Assert.False(QuestManager.Instance.CheckCanUpgradeTitle());
            QuestManager.Instance.UpgradeTitle();
            Assert.Equal(3, player.TitleLevel);
        }

        [Fact]
        public void DailyQuests_ANewDayDealsThemAtTheTitleUpToTheCap_OnlyTheyCancel()
        {
            // Clears daily (type 4) quests that other tests left in the shared QuestManager, so
            // the count below starts from none.
            foreach (var q in QuestManager.Instance.GetAllQuests().Where(q => q.Type == 4))
                QuestManager.Instance.RemoveQuest(q.QuestId);
            PlayerDataManager.Instance.PlayerData.TitleLevel = 1;

            // Three new days would deal three quests, but the cap keeps two.
            for (int day = 0; day < 3; day++)
                EventManager.Instance.InvokeEvent(EventType.OnNewDay);

            // Bonfire level 0: one a day, two held at most; each of title 1 exactly.
            var daily = QuestManager.Instance.GetAllQuests().Where(q => q.Type == 4).ToList();
            Assert.Equal(2, daily.Count);
            Assert.All(daily, q => Assert.Equal(1, LubanManager.Instance.GetQuestDetail(q.QuestId).TitleLv));
            // A non-daily quest is held so that the cancel can be seen to refuse it.
            Accept(10002);
            // CancelDailyQuest returns false for a non-daily quest, and it returns true and
            // removes the quest for a daily one.
            Assert.False(QuestManager.Instance.CancelDailyQuest(10002));
            Assert.True(QuestManager.Instance.CancelDailyQuest(daily[0].QuestId));
            Assert.Null(QuestManager.Instance.GetQuestById(daily[0].QuestId));
        }
    }
}
