// Jobs 18-27 (camp, buildings and the bonfire: build and upgrade, the bonfire's tabs, explore rewards,
// passengers, fighters, gear, talents, teams, the bag) run through the Player, then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using cfg.Camp;
using cfg.Fighter;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class CampTests
    {
        /// <summary>
        /// Every hub path is built from this prefix, and the trailing slash lets a child's name be
        /// appended by plain concatenation.
        /// </summary>
        private const string Bonfire = "Panel_MainFront/BoneFireView/";
        private const string CharBase = Bonfire + "Tab_Character/CharBaseComp/";
        private const string Team = Bonfire + "Tab_Team/TeamEditComp/";
        /// <summary>
        /// The trailing slash lets a slot index be appended. Where the list itself is screened, the
        /// slash is trimmed off so the path names the CharList component.
        /// </summary>
        private const string Members = Bonfire + "Tab_Team/TeamMemberComp/CharList/";

        // A new game played to title 1: the first two quests finished in the quest tab (the tavern unlocks).
        private static readonly string[] Title1 =
        {
            StartGame, "wait 1", "click Panel_MainFront/Dialog_RightClick", "wait 1",
            OpenQuests, "wait 1",
            "click " + Bonfire + "Tab_Quest/Btn_FinishQuest", "wait 2",
            "click " + Bonfire + "Tab_Quest/Btn_FinishQuest", "wait 3",
        };

        // A new game brought to title 2 with the debug menu (gold, experience, followers, materials, main
        // quests; the quest tab promotes), the tutorial skipped: the title's rewards hold two wooden swords.
        private static readonly string[] Title2 = TitleTwo(0, 1, 2, 4);

        // The tavern built through its upgrade window (its guide skipped), then the given candidates recruited
        // (the first four are Priest, Archer, Warrior, Mage; each recruit leaves the list).
        private static IEnumerable<string> BuildTavernAndRecruit(params int[] candidates)
        {
            // Each command is a plain string: a verb and a UI path, or "wait" with seconds.
            // Confirming the upgrade window builds the tavern. The three-second wait and SkipGuide
            // come before the recruit list is touched.
            var cmds = new List<string> { "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 0.5", "click Window_Upgrade_Wood/Btn_Confirm",
                "wait 3", SkipGuide, "wait 0.1" };
            // Indices are taken from the list as it stands after earlier recruits. So
            // BuildTavernAndRecruit(2, 0, 0) first takes the Warrior, leaving Priest, Archer,
            // Mage. Then it takes the Priest, leaving Archer, Mage. Then it takes the Archer.
            foreach (int c in candidates)
                cmds.AddRange(new[] { $"click Panel_MainFront/TavernView/Tab_Recruit/List_Char/{c}", "wait 0.3",
                    "click Panel_MainFront/TavernView/Tab_Recruit/Comp_CharWindow/RecruitButton", "wait 0.5" });
            // The list is returned as a sequence so that Commands can join it with the fixed
            // arrays around it.
            return cmds;
        }

        /// <summary>
        /// The save keys fighters by id; only the fighter objects are wanted here, so the keys are
        /// dropped.
        /// </summary>
        private static IEnumerable<JsonNode> Fighters(JsonNode save) =>
            save["FighterObjectDict"].AsObject().Select(kv => kv.Value);

        /// <summary>
        /// Build and upgrade run through the UI on a title-1 save, then the save is checked. Tavern
        /// cost and cap are read from screen dumps; wood and gold from the save.
        /// </summary>
        [Fact]
        public void Job18_BuildTheTavern_UpgradeToTheTitleCap_TooLittleWoodForTheBonfire()
        {
            var game = new GameProcess();
            // CloseViewSaveAndExit ends the run so that game.Save(0) afterwards reads the state
            // this run produced.
            string output = game.Run(Commands(Title1, new[]
            {
                "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 0.5",
                "screen Window_Upgrade_Wood",
                "click Window_Upgrade_Wood/Btn_Confirm", "wait 3", SkipGuide, "wait 0.1",
                "screen Panel_Main/Panel_Camp/Btn_Tavern",
                "screen Panel_MainFront/TavernView/Btn_Upgrade/Text_Level",
                "click Panel_MainFront/TavernView/Btn_Upgrade", "wait 0.5",
                "click Window_Upgrade_Wood/Btn_Confirm", "wait 0.5",
                "screen Panel_MainFront/TavernView/Btn_Upgrade/Text_Level",
                // Level 1 is the title's cap for the tavern.
                "click Panel_MainFront/TavernView/Btn_Upgrade", "wait 0.5",
                "screen Window_Upgrade_Wood/Text_Warning",
                "click Window_Upgrade_Wood/Btn_Close",
                // The bonfire may reach level 1, but the tavern took all the wood.
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "wait 0.5",
                "click " + Bonfire + "Btn_Upgrade", "wait 0.5",
                "screen Window_Upgrade_Wood",
                "click Window_Upgrade_Wood/Btn_Confirm",
                "click Window_Upgrade_Wood/Btn_Close",
                "screen " + Bonfire + "Btn_Upgrade/Text_Level",
            }, CloseViewSaveAndExit));

            // The first dump of the upgrade window is the tavern's build window; the bonfire's
            // window is read at index 1 further down.
            string build = Screen(output, "Window_Upgrade_Wood");
            Assert.Contains("\"Build the Tavern?\"", build);
            // "/10" is the wood needed to build, the 10 counted in the save check below.
            Assert.Equal("/10", TextAfter(build, "Icon_Wood", "Text_Need"));
            Assert.Contains("{Status=Built", Screen(output, "Panel_Main/Panel_Camp/Btn_Tavern"));
            Assert.DoesNotContain("Ready to build", Screen(output, "Panel_Main/Panel_Camp/Btn_Tavern"));
            // The tavern's level text reads Lv.0 right after building and Lv.1 after one upgrade.
            // The save stores that second value, 1.
            Assert.Contains("\"Lv.0\"", Screen(output, "Panel_MainFront/TavernView/Btn_Upgrade/Text_Level"));
            Assert.Contains("\"Lv.1\"", Screen(output, "Panel_MainFront/TavernView/Btn_Upgrade/Text_Level", 1));
            Assert.Contains("Raise your title", Screen(output, "Window_Upgrade_Wood/Text_Warning"));
            string bonfire = Screen(output, "Window_Upgrade_Wood", 1);
            Assert.Contains("\"Upgrade the Bonfire?\"", bonfire);
            // After the tavern's build and upgrade, the bonfire's window shows 0 wood held. That
            // is why its Confirm is grayed, and the click on it leaves the bonfire at Lv.0.
            Assert.Equal("0", TextAfter(bonfire, "Icon_Wood", "Text_Num"));
            Assert.Contains("Not enough materials.", bonfire);
            Assert.Contains("Btn_Confirm GButton \"Confirm\" grayed", bonfire);
            Assert.Contains("\"Lv.0\"", Screen(output, Bonfire + "Btn_Upgrade/Text_Level"));

            // Save(0) yields the slot-0 save as JSON; missing keys index to null, which is what
            // the wood check below relies on.
            var save = game.Save(0);
            Assert.Equal(1, (int)save["playerData"]["BuildingLevels"]["Tavern"]);
            Assert.Equal(0, (int)save["playerData"]["BuildingLevels"]["BoneFire"]);
            // 40 wood: 10 to build, 30 to upgrade (an item at 0 leaves the save); gold 3000 less 300.
            Assert.Null(save["MaterialObjects"]["5"]);
            Assert.Equal(2700, (double)save["playerData"]["GoldCurrency"]);
        }

        /// <summary>
        /// The same level-3 save is upgraded twice: once in the demo build, where level 3 is final,
        /// and once in the full game, where the edited cap of 4 lets it through.
        /// </summary>
        [Fact]
        public void Job18_TheDemoStopsAtLevelThree_TheFullGameBuildsOn()
        {
            var game = new GameProcess();
            // Debug: gold, materials, all stages cleared (title 3, every building at level 3).
            game.Run(Commands(new[] { StartGame, "wait 1", ToggleDebugMenu, "wait 0.1",
                DebugItem(0), DebugItem(4), DebugItem(9), ToggleDebugMenu, "wait 3",
                SkipGuide, "wait 0.1" }, SaveAndExit));
            // Title 4 would raise the tavern's cap to 4.
            var save = game.Save(0);
            // The cap is raised in the saved JSON and written back to slot 0, so both runs below
            // start from level 3 with cap 4.
            save["playerData"]["BuildingMaxLevels"]["Tavern"] = 4;
            game.WriteSave(0, save);

            // These commands end without a save step, so the demo run leaves slot 0 as written
            // above and the full-game run starts from the same state.
            string[] upgrade =
            {
                StartGame, "wait 1", SkipGuide, "wait 0.1",
                "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 0.5",
                "screen Panel_MainFront/TavernView/Btn_Upgrade",
                "click Panel_MainFront/TavernView/Btn_Upgrade", "wait 0.5",
                "screen Window_Upgrade_Wood",
                "click Window_Upgrade_Wood/Btn_Confirm", "wait 0.5",
                "screen Panel_MainFront/TavernView/Btn_Upgrade/Text_Level",
            };
            string demo = game.Run(upgrade);
            string atCap = Screen(demo, "Panel_MainFront/TavernView/Btn_Upgrade");
            // In the demo the tavern shows Max=Yes at Lv.3 although its saved cap is 4; the demo's
            // hard limit wins (see the Rules test on caps).
            Assert.Contains("{CanUpgrade=No, Max=Yes}", atCap);
            Assert.Contains("\"Lv.3\"", atCap);
            // The demo's upgrade click opens no window, so the screen command on it reports
            // "error: nothing at" instead of a dump.
            Assert.Contains("error: nothing at Window_Upgrade_Wood", Screen(demo, "Window_Upgrade_Wood"));

            string full = game.RunFullGame("", Commands(upgrade, CloseViewSaveAndExit));
            Assert.Contains("{CanUpgrade=Yes, Max=No}", Screen(full, "Panel_MainFront/TavernView/Btn_Upgrade"));
            string window = Screen(full, "Window_Upgrade_Wood");
            // The 3 -> 4 row costs 480 wood and 2 magic crystals, the amounts subtracted from 999
            // in the save checks.
            Assert.Equal("/480", TextAfter(window, "Icon_Wood", "Text_Need"));
            Assert.Equal("/2", TextAfter(window, "Icon_MagicCrystal", "Text_Need"));
            Assert.Contains("\"Lv.4\"", Screen(full, "Panel_MainFront/TavernView/Btn_Upgrade/Text_Level"));

            save = game.Save(0);
            Assert.Equal(4, (int)save["playerData"]["BuildingLevels"]["Tavern"]);
            // The debug materials left 999 of each item. Keys "5" and "103" are the wood and magic
            // crystal ids, also used in Rules.
            Assert.Equal(999 - 480, (double)save["MaterialObjects"]["5"]);
            Assert.Equal(999 - 2, (double)save["MaterialObjects"]["103"]);   // the magic crystals are taken too
        }

        /// <summary>
        /// The hub is closed, reopened from the camp, then walked through its tabs. Two more pages
        /// are reached from the main front's quick buttons, without closing the hub.
        /// </summary>
        [Fact]
        public void Job19_TheBonfireHub_OpensOnEachOfItsFourTabs()
        {
            var game = new GameProcess();
            string output = game.Run(Commands(Title1, new[]
            {
                "click " + Bonfire + "closeButton", "wait 0.2",
                "click " + Bonfire + "Btn_Hint",
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "wait 0.5",
                "screen " + Bonfire + "Tab_Character",
                "click " + Bonfire + "Btn_TabTeam", "wait 0.2",
                "screen " + Bonfire + "Tab_Team",
                "screen Panel_MainFront/BoneFireView",
                "click " + Bonfire + "Btn_QuestTab", "wait 0.2",
                "screen " + Bonfire + "Tab_Quest/Text_Title",
                "click Panel_MainFront/Btn_QuickBag", "wait 0.2",
                "screen Panel_MainFront/BoneFireView",
                "click Panel_MainFront/Btn_Character", "wait 0.2",
                "screen Panel_MainFront/BoneFireView",
            }));

            // Btn_Hint is clicked while the hub is closed, so the click reports "error: not
            // shown". After(output, ...) reads what follows that command.
            Assert.StartsWith("error: not shown", After(output, "click " + Bonfire + "Btn_Hint"));
            Assert.Contains("CharListComp", Screen(output, Bonfire + "Tab_Character"));
            Assert.Contains("TeamEditComp", Screen(output, Bonfire + "Tab_Team"));
            Assert.Contains("\"T1\"", Screen(output, Bonfire + "Tab_Team"));
            string team = Screen(output, "Panel_MainFront/BoneFireView");
            // A page dump names its page and holds only the open tab's contents, so the Character
            // tab is absent while the Team page is open.
            Assert.Contains("{Page=Team", team);
            Assert.DoesNotContain("Tab_Character", team);
            // The quest tab's title shows the level-1 title that Title1 reached.
            Assert.Contains("\"Lv.1 Camp Keeper\"", Screen(output, Bonfire + "Tab_Quest/Text_Title"));
            // Dumps of the whole view are numbered in order: 0 the Team page, 1 the Bag page from
            // the quick-bag button, 2 the Character page.
            string bag = Screen(output, "Panel_MainFront/BoneFireView", 1);
            Assert.Contains("{Page=Bag", bag);
            Assert.Contains("Btn_Material GButton \"Materials\"", bag);
            Assert.DoesNotContain("Tab_Quest", bag);
            string character = Screen(output, "Panel_MainFront/BoneFireView", 2);
            Assert.Contains("{Page=Character", character);
            Assert.Contains("Btn_TabChar GButton \"Fighters\" selected", character);
            Assert.DoesNotContain("Tab_Bag", character);
        }

        /// <summary>
        /// A team is formed and sent exploring, then the camp's claim button is pressed twice. The
        /// first press, just after deploying, finds the button hidden. The second press comes after
        /// 120 seconds of waiting and collects gold.
        /// </summary>
        [Fact]
        public void Job20_ExploreRewards_AreClaimedInTheCamp()
        {
            var game = new GameProcess();
            // The first member-list entry is put into slot 0 of the team. That team is then
            // deployed on the first stage, so exactly one expedition exists.
            string output = game.Run(Commands(new[]
            {
                StartGame, "wait 1", ToggleDebugMenu, "wait 0.1",
                DebugItem(9), DebugItem(12), ToggleDebugMenu, "wait 3",
                SkipGuide, "wait 0.1",
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "wait 0.5",
                "click " + Bonfire + "Btn_TabTeam", "wait 0.2",
                "click " + Members + "0", "wait 0.2", "click " + Team + "ListMember/0", "wait 0.2",
                "click Panel_Main/Panel_Camp/Btn_Explore", "wait 0.5",
                "click Panel_MainFront/ExploreView/Tab_Deploy/List_OwnTeam/0", "wait 0.2",
                "click Panel_MainFront/ExploreView/Tab_Deploy/List_Stage/0", "wait 0.2",
                "click Panel_MainFront/ExploreView/Tab_Deploy/Btn_Deploy", "wait 0.5",
                "click Panel_MainFront/ExploreView/closeButton",
                "click Panel_Main/Panel_Camp/Btn_ClaimExplore",
                "wait 120",
                "screen Panel_Main/Panel_Camp/Btn_ClaimExplore",
                "screen Panel_MainFront/Text_Gold",
                "click Panel_Main/Panel_Camp/Btn_ClaimExplore", "wait 0.5",
                "screen Panel_MainFront/Text_Gold",
                "screen Panel_Main/Panel_Camp",
            }, SaveAndExit));

            // The only successful claim is the later one, since the early click is answered with
            // "error: not shown".
            Assert.StartsWith("error: not shown", After(output, "click Panel_Main/Panel_Camp/Btn_ClaimExplore"));
            Assert.Contains("Btn_ClaimExplore GButton", Screen(output, "Panel_Main/Panel_Camp/Btn_ClaimExplore"));
            // Gold is parsed as a double from the two Text_Gold dumps: index 0 before the claim,
            // index 1 after it.
            double before = double.Parse(TextAfter(Screen(output, "Panel_MainFront/Text_Gold"), "Text_Gold", "Text_Gold"));
            double after = double.Parse(TextAfter(Screen(output, "Panel_MainFront/Text_Gold", 1), "Text_Gold", "Text_Gold"));
            Assert.True(after > before, $"gold {before} -> {after}");
            string camp = Screen(output, "Panel_Main/Panel_Camp");
            // After claiming, the camp reports no pending reward and drops the claim button from
            // its dump.
            Assert.Contains("HasExploreReward=0", camp);
            Assert.DoesNotContain("Btn_ClaimExplore", camp);

            var save = game.Save(0);
            // Single() fails unless exactly one deployment was saved. Its accumulated gold was
            // zeroed by the claim.
            var info = save["ExploreDeployInfos"].AsArray().Single();
            Assert.Equal(0, (double)info["AccumulatedGold"]);
            // The save's gold may have risen after the last dump, so only a lower bound is
            // checked.
            Assert.True((double)save["playerData"]["GoldCurrency"] >= after);
        }

        /// <summary>
        /// The tavern is left open with the wine at index 1 active, then the clock runs 610 seconds
        /// before the camp is dumped. The dumps are read for the coin pop-ups of passengers.
        /// </summary>
        [Fact]
        public void Job21_PassengersBuy_AndCoinsPopUpOverTheCamp()
        {
            var game = new GameProcess();
            // Debug: materials (wines among them), every building at level 3. The tavern serves the first
            // wine from the next day on.
            var cmds = new List<string> { StartGame, "wait 1", ToggleDebugMenu, "wait 0.1",
                DebugItem(4), DebugItem(9), ToggleDebugMenu, "wait 3", SkipGuide, "wait 0.1",
                "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 0.5",
                "click Panel_MainFront/TavernView/Tab_Recruit/List_Wine/1", "wait 0.1",
                "click Panel_MainFront/TavernView/Btn_Close", "wait 610" };
            // Sixty rounds of a 2-second wait and a camp dump sample a further 120 seconds of
            // passengers.
            for (int i = 0; i < 60; i++)
                cmds.AddRange(new[] { "wait 2", "screen Panel_Main/Panel_Camp" });
            string output = game.Run(Commands(cmds, SaveAndExit));

            // Each pop shows what a passenger paid: 0 at an empty board, the blacksmith's gear, and the
            // wine, 100 gold at a level-3 tavern (x1.6).
            var costs = output.Split('\n').Where(l => l.TrimStart().StartsWith("Text_Cost GTextField"))
                .Select(l => int.Parse(l.Split('"')[1])).ToList();
            Assert.Contains("Camp_PopCoins GComponent", output);
            Assert.Contains(0, costs);
            // The three checks cover the three kinds of pop-up: 0 at the empty board, exactly 160
            // for the wine, and some other positive amount for the blacksmith's gear.
            Assert.Contains(160, costs);
            Assert.Contains(costs, c => c > 0 && c != 160);
            var save = game.Save(0);
            Assert.True((double)save["playerData"]["GoldCurrency"] >= 160);
            // The wine picked at List_Wine/1 is stored as active at the same index.
            Assert.True((bool)save["TavernActiveWines"][1]);
        }

        /// <summary>
        /// One Warrior is levelled at the bonfire: once with no experience, then after the debug
        /// item, by one and by ten. The cap of 20 stops the later clicks.
        /// </summary>
        [Fact]
        public void Job22_LevelUp_OnceAndTenTimes_UpToTheBonfireCap()
        {
            var game = new GameProcess();
            string output = game.Run(Commands(Title1, BuildTavernAndRecruit(2), new[]
            {
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "wait 0.5",
                // No experience yet.
                "click " + CharBase + "Button_LevelUp", "wait 0.2",
                "screen " + CharBase + "TextLv",
                ToggleDebugMenu, "wait 0.1", DebugItem(1), ToggleDebugMenu, "wait 0.1",
                "click " + CharBase + "Button_LevelUp", "wait 0.2",
                "screen " + CharBase + "TextLv",
                "click " + CharBase + "Button_LevelUp10", "wait 0.2",
                "screen " + CharBase + "TextLv",
                "click " + CharBase + "Button_LevelUp10", "wait 0.2",
                "click " + CharBase + "Button_LevelUp", "wait 0.2",
                "screen " + CharBase + "TextLv",
                "screen " + Bonfire + "Tab_Character/CharListComp/CharList",
            }, CloseViewSaveAndExit));

            Assert.Contains("You do not have enough experience", output);
            // Dumps 0 to 3 trace the level: 1 (refused), 2, 12, then 20. From 12, a ten-level
            // click would pass 20 but stops there, and the single level-up after it changes
            // nothing.
            Assert.Contains("\"Lv.1/20\"", Screen(output, CharBase + "TextLv"));
            Assert.Contains("\"Lv.2/20\"", Screen(output, CharBase + "TextLv", 1));
            Assert.Contains("\"Lv.12/20\"", Screen(output, CharBase + "TextLv", 2));
            Assert.Contains("\"Lv.20/20\"", Screen(output, CharBase + "TextLv", 3));
            Assert.Equal("20", TextAfter(Screen(output, Bonfire + "Tab_Character/CharListComp/CharList"), "Char_ListItem", "Level"));

            // Single() holds because only the Warrior was recruited; its saved Type and Level must
            // match the UI.
            var warrior = Fighters(game.Save(0)).Single();
            Assert.Equal((int)CharacterTypes.Warrior, (int)warrior["Type"]);
            Assert.Equal(20, (int)warrior["Level"]);
        }

        /// <summary>
        /// Warrior, Priest and Archer are recruited. The Warrior is renamed and made a favourite.
        /// One fighter is dismissed from the Character tab and another from the Team tab, leaving
        /// only the Warrior.
        /// </summary>
        [Fact]
        public void Job23_Rename_Favourite_AndDismissAFighter()
        {
            var game = new GameProcess();
            string output = game.Run(Commands(Title1, BuildTavernAndRecruit(2, 0, 0), new[]
            {
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "wait 0.5",
                "click " + CharBase + "Button_ChangeName",
                "click " + CharBase + "Button_EditName", "wait 0.1",
                "set " + CharBase + "NameInput Bob",
                "click " + CharBase + "Button_ChangeName", "wait 0.2",
                "screen " + CharBase + "TextName",
                "click " + CharBase + "Button_FavOff", "wait 0.2",
                "screen " + Bonfire + "Tab_Character/CharListComp/CharList",
                "click " + Bonfire + "Tab_Character/CharListComp/CharList/1", "wait 0.2",
                "click " + CharBase + "Button_Delete", "wait 0.1",
                "click " + CharBase + "Button_DeleteChar", "wait 0.3",
                "screen " + Bonfire + "Tab_Character/CharListComp/CharList",
                // The team tab dismisses the other one: it leaves that tab's list too.
                "click " + Bonfire + "Btn_TabTeam", "wait 0.5",
                "click " + Members + "1", "wait 0.2",
                "click " + Bonfire + "Tab_Team/TeamCharInfoComp/TeamCharInfo/Button_Delete", "wait 0.1",
                "click " + Bonfire + "Tab_Team/TeamCharInfoComp/Button_DeleteChar", "wait 0.3",
                "screen " + Members.TrimEnd('/'),
            }, CloseViewSaveAndExit));

            // The rename button is hidden until the edit button is pressed, so its first click
            // reports "error: not shown".
            Assert.StartsWith("error: not shown", After(output, "click " + CharBase + "Button_ChangeName"));
            Assert.Contains("\"Bob\"", Screen(output, CharBase + "TextName"));
            // Clicking Button_FavOff sets the favourite: the selected item shows Fav=Yes.
            Assert.Contains("Char_ListItem GButton selected {Fav=Yes}", Screen(output, Bonfire + "Tab_Character/CharListComp/CharList"));
            // The second list dump, taken after dismissing list entry 1, holds 2 fighters, one of
            // them the Warrior.
            string after = Screen(output, Bonfire + "Tab_Character/CharListComp/CharList", 1);
            Assert.Contains("CharList GList items=2", after);
            Assert.Contains("Icon_Warrior", after);
            string team = Screen(output, Members.TrimEnd('/'));
            Assert.Contains("CharList GList items=1", team);
            Assert.Contains("Icon_Warrior", team);

            // Single() proves both dismissals reached the save; the one left keeps the new name
            // and the favourite flag.
            var bob = Fighters(game.Save(0)).Single();
            Assert.Equal("Bob", (string)bob["Name"]);
            Assert.True((bool)bob["Favorite"]);
        }

        /// <summary>
        /// Power is read from the TextPoint dumps. Dump 0 is before auto-equip, dump 1 after it,
        /// dump 2 after the sword is unequipped. Locking is checked on the worn sword.
        /// </summary>
        [Fact]
        public void Job24_AutoEquip_LockAndUnequip_ChangeTheFightersPower()
        {
            var game = new GameProcess();
            // Items in the character's bag window are clicked by index under this prefix.
            const string bag = CharBase + "BagWindow/ItemList/";
            string output = game.Run(Commands(Title2, BuildTavernAndRecruit(2), new[]
            {
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "wait 0.5",
                "screen " + CharBase + "TextPoint",
                "click " + CharBase + "Btn_AutoEquip", "wait 0.2",
                "screen " + CharBase + "TextPoint",
                "screen " + CharBase + "Comp_Weapon",
                "click " + CharBase + "Btn_Weapon", "wait 0.3",
                "screen " + CharBase + "BagWindow/ItemList",
                // The bag's filter popup: equipped gear only.
                "click " + CharBase + "BagWindow/Btn_Filter", "wait 0.2",
                "click Comp_Filter/Toggle_Equiped", "click Comp_Filter/Btn_Confirm", "wait 0.2",
                "click " + bag + "0", "wait 0.3",
                "screen Window_EquipDetail",
                "click Window_EquipDetail/Btn_Lock", "wait 0.2",
                "click " + bag + "0", "wait 0.3",
                "screen Window_EquipDetail",
                "click Window_EquipDetail/Btn_UnEquip", "wait 0.3",
                "screen " + CharBase + "TextPoint",
                "screen " + CharBase + "BagWindow/ItemList",
            }, CloseViewSaveAndExit));

            // Power(n) parses the nth TextPoint dump.
            int Power(int n) => int.Parse(TextAfter(Screen(output, CharBase + "TextPoint", n), "TextPoint", "TextPoint"));
            Assert.True(Power(1) > Power(0), $"{Power(0)} -> {Power(1)}");
            // Unequipping brings power back to exactly the value before auto-equip.
            Assert.Equal(Power(0), Power(2));
            Assert.Contains("Icon_Eq10001", Screen(output, CharBase + "Comp_Weapon"));
            string worn = Screen(output, "Window_EquipDetail");
            Assert.Contains("{Lock=Unlocked, Equiped=1}", worn);
            Assert.Contains("\"Wooden Sword\"", worn);
            string locked = Screen(output, "Window_EquipDetail", 1);
            Assert.Contains("{Lock=Locked, Equiped=1}", locked);
            Assert.Contains("Btn_Unlock", locked);
            // The first dump lists both swords. After the equipped-only filter is applied and the
            // sword unequipped, the second dump lists none.
            Assert.Contains("ItemList GList items=2", Screen(output, CharBase + "BagWindow/ItemList"));
            Assert.Contains("ItemList GList items=0", Screen(output, CharBase + "BagWindow/ItemList", 1));

            // Both swords stay in the save, none is worn, and only the locked one keeps IsLock.
            // The ?. treats a missing wearer key like a null id.
            var swords = game.Save(0)["EquipmentObjects"].AsArray();
            Assert.Equal(2, swords.Count);
            Assert.All(swords, s => Assert.Null(s["CurrentEquipFighterId"]?.GetValue<string>()));
            Assert.Single(swords, s => (bool)s["IsLock"]);
        }

        /// <summary>
        /// One talent of the recruited Warrior is raised by sacrificing warrior-line fighters added
        /// by the debug item. Five are picked, while the rank accepts only as many as it costs.
        /// </summary>
        [Fact]
        public void Job25_TalentBreakthrough_SacrificesAFighterOfTheSameClass()
        {
            var game = new GameProcess();
            const string talent = "Window_TalentUpgrade/";
            string output = game.Run(Commands(Title2, BuildTavernAndRecruit(2), new[]
            {
                // Debug: one fighter of every class, level 250 with S talents.
                ToggleDebugMenu, "wait 0.1", DebugItem(12), ToggleDebugMenu, "wait 0.1",
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "wait 0.5",
                // Warriors only: the recruit (level 1) comes first.
                "click " + Bonfire + "Tab_Character/CharListComp/List_Filter/1", "wait 0.2",
                "click " + Bonfire + "Tab_Character/CharListComp/CharList/0", "wait 0.2",
                "screen " + Bonfire + "Tab_Character/CharInfoComp/Text_Strength",
                "click " + Bonfire + "Tab_Character/CharInfoComp/Btn_TalentUp", "wait 0.3",
                "click " + talent + "List_Talent/0", "wait 0.2",
                "screen " + talent + "List_Character",
                // More than the rank needs: the picks past its cost are undone.
                "click " + talent + "List_Character/0", "click " + talent + "List_Character/1",
                "click " + talent + "List_Character/2", "click " + talent + "List_Character/3",
                "click " + talent + "List_Character/4", "wait 0.1",
                "screen " + talent + "ProgressBar",
                "click " + talent + "Btn_Upgrade", "wait 0.1",
                "screen " + talent + "Button_Confirm",
                "click " + talent + "Button_Confirm", "wait 2",
                "screen " + talent + "List_Talent/0",
                "screen " + talent + "List_Character",
                "click " + talent + "closeButton", "wait 0.2",
                "screen " + Bonfire + "Tab_Character/CharInfoComp/Text_Strength",
            }, CloseViewSaveAndExit));

            string before = TextAfter(Screen(output, Bonfire + "Tab_Character/CharInfoComp/Text_Strength"), "Text_Strength", "Text_Strength");
            string after = TextAfter(Screen(output, Bonfire + "Tab_Character/CharInfoComp/Text_Strength", 1), "Text_Strength", "Text_Strength");
            // The ranks run from F (lowest) to S. The new first letter must sit one place after
            // the old, so B (index 4) must become A (index 5). A letter not in the string gives
            // -1, so only F could follow it.
            Assert.Equal("FEDCBAS".IndexOf(before[0]) + 1, "FEDCBAS".IndexOf(after[0]));
            // The talent row's Rank attribute carries the full new strength text.
            Assert.Contains("{Rank=" + after + "}", Screen(output, talent + "List_Talent/0"));
            Assert.Contains("Button_Confirm GButton", Screen(output, talent + "Button_Confirm"));
            // Only warrior-line fighters are offered; those given up are gone.
            string offered = Screen(output, talent + "List_Character");
            Assert.DoesNotContain("Icon_Mage", offered);
            // The number offered is read from the first List_Character dump's "items=" count; five
            // picks need at least five.
            int count = int.Parse(offered.Split("items=")[1].Split('\n')[0]);
            Assert.True(count >= 5, offered);
            // The bar's title reads "given/needed". Equal halves show that the extra picks were
            // undone: five clicks against a cost of 3 give "3/3".
            string[] progress = TextAfter(Screen(output, talent + "ProgressBar"), "ProgressBar", "title").Split('/');
            Assert.Equal(progress[1], progress[0]);
            int given = int.Parse(progress[0]);
            // The second list dump, after confirming, is short by exactly the fighters given.
            Assert.Contains("List_Character GList items=" + (count - given), Screen(output, talent + "List_Character", 1));

            // The debug item's output text "Added N ..." gives how many fighters it made. Saved
            // fighters are the one recruit plus N, less those given up.
            int added = int.Parse(output.Split("Added ")[1].Split(' ')[0]);
            Assert.Equal(1 + added - given, Fighters(game.Save(0)).Count());
        }

        /// <summary>
        /// The three strongest fighters are put into team slots 0 to 2. The third is refused by the
        /// cost limit. Slot 0 is then kicked, and the remaining member is placed again.
        /// </summary>
        [Fact]
        public void Job26_BuildATeam_KickAMember_AndTheCostLimitHolds()
        {
            var game = new GameProcess();
            string output = game.Run(Commands(Title1, BuildTavernAndRecruit(2), new[]
            {
                ToggleDebugMenu, "wait 0.1", DebugItem(12), ToggleDebugMenu, "wait 0.1",
                "click Panel_Main/Panel_Camp/Btn_Bonefire", "wait 0.5",
                "click " + Bonfire + "Btn_TabTeam", "wait 0.2",
                // Strongest first: three rank-5 fighters of cost 8 against a limit of 20.
                "set " + Bonfire + "Tab_Team/TeamMemberComp/Combo_Sort Power", "wait 0.2",
                "click " + Members + "0", "wait 0.1", "click " + Team + "ListMember/0", "wait 0.1",
                "click " + Members + "1", "wait 0.1", "click " + Team + "ListMember/1", "wait 0.1",
                "screen " + Team + "TextCost",
                "click " + Members + "2", "wait 0.1", "click " + Team + "ListMember/2", "wait 0.1",
                "screen " + Team + "Text_CostLimit",
                "screen " + Team + "TextCost",
                "click " + Team + "ListMember/0/Btn_Kick", "wait 0.2",
                "screen " + Team + "ListMember",
                "screen " + Team + "TextCost",
                // The member left in slot 2 moves to slot 1 and stays in the team.
                "click " + Members + "1", "wait 0.1", "click " + Team + "ListMember/0", "wait 0.1",
            }, CloseViewSaveAndExit));

            // Two fighters of cost 8 make 16 of the 20 allowed.
            Assert.Contains("\"16/20\"", Screen(output, Team + "TextCost"));
            Assert.Contains("\"Cost limit: 20\"", Screen(output, Team + "Text_CostLimit"));
            // A third at cost 8 would make 24, over 20, so the total stays 16.
            Assert.Contains("\"16/20\"", Screen(output, Team + "TextCost", 1));
            string members = Screen(output, Team + "ListMember");
            // Exactly one member line is inTeam after the kick, and the cost falls to 8.
            Assert.Equal(1, members.Split('\n').Count(l => l.Contains("State=inTeam")));
            Assert.Contains("\"8/20\"", Screen(output, Team + "TextCost", 2));

            var save = game.Save(0);
            // Empty slots are saved as empty strings and are filtered out. One id must remain, in
            // slot 0, and its fighter must record team 0.
            var ids = save["TeamDict"]["0"]["TeamMembersId"].AsArray().Select(n => (string)n).Where(s => !string.IsNullOrEmpty(s)).ToList();
            var member = Assert.Single(ids);
            Assert.Equal(member, (string)save["TeamDict"]["0"]["TeamMembersId"][0]);
            Assert.Equal(0, (int)save["FighterObjectDict"][member]["Team"]);
        }

        /// <summary>
        /// The bag is opened on a title-2 save and filtered three ways: by weapons, by materials,
        /// and by rarity. Item details are opened along the way.
        /// </summary>
        [Fact]
        public void Job27_TheBag_FiltersByKindAndRarity_AndShowsDetails()
        {
            var game = new GameProcess();
            const string bag = Bonfire + "Tab_Bag/";
            string output = game.Run(Commands(Title2, new[]
            {
                "click Panel_MainFront/Btn_QuickBag", "wait 0.3",
                "click " + bag + "Btn_Weapon", "wait 0.2",
                "screen " + bag + "List_Item",
                "click " + bag + "List_Item/0", "wait 0.2",
                "screen Window_EquipDetail/Text_Name",
                "click " + bag + "Btn_Material", "wait 0.2",
                "click " + bag + "List_Item/0", "wait 0.2",
                "screen Window_ItemDetail",
                "click " + bag + "Btn_All", "wait 0.2",
                "click " + bag + "List_RareFilter/5", "wait 0.2",
                "click " + bag + "List_RareFilter/4", "wait 0.2",
                "screen " + bag + "List_Item",
            }, CloseViewSaveAndExit));

            string weapons = Screen(output, bag + "List_Item");
            // The weapon filter shows the two wooden swords from the title rewards.
            Assert.Contains("List_Item GList items=2", weapons);
            Assert.Contains("Icon_Eq10001", weapons);
            Assert.Contains("\"Wooden Sword\"", Screen(output, "Window_EquipDetail/Text_Name"));
            string item = Screen(output, "Window_ItemDetail");
            // The first material is the Legend Badge, held 999 times.
            Assert.Contains("\"Legend Badge\"", item);
            Assert.Contains("\"Owned: 999\"", item);
            // Rarities 5 and 4 only: the dragon scale and the master manual.
            string rare = Screen(output, bag + "List_Item", 1);
            Assert.Contains("List_Item GList items=2", rare);
            Assert.Contains("Icon_DragonScale", rare);
            Assert.Contains("Icon_MasterManual", rare);

            // The bag shows what the save holds: the two swords and 999 of the badges.
            var save = game.Save(0);
            Assert.Equal(2, save["EquipmentObjects"].AsArray().Count);
            // At least one material is saved at exactly 999, the count the detail window showed.
            Assert.Contains(save["MaterialObjects"].AsObject(), kv => (double)kv.Value == 999);
        }
        // The rules the jobs rest on, on the game's singletons in this process (kept out of parallel runs).
        [Collection("InProcessGame")]
        public class Rules : IClassFixture<BattleTests.Rules.BootedGame>
        {
            /// <summary>
            /// These item ids are the keys the save uses for materials, the same "5" and "103" read
            /// in the jobs above.
            /// </summary>
            private const int Wood = 5, Stone = 6, MagicCrystal = 103;

            // A new game's data with the given building levels and caps, gold and materials.
            private static void NewGame(int level, int maxLevel, double gold = 0, double materials = 0)
            {
                // A fresh PlayerData replaces the singleton's, so each call resets every field;
                // only the tavern's level and cap are set.
                var data = new PlayerData { GoldCurrency = gold };
                data.BuildingLevels[BuildingType.Tavern] = level;
                data.BuildingMaxLevels[BuildingType.Tavern] = maxLevel;
                PlayerDataManager.Instance.PlayerData = data;
                var items = new Dictionary<int, double>();
                // The chained assignment gives wood, stone and magic crystal the same amount. With
                // no materials the dictionary stays empty, so SetAllItem leaves no items.
                if (materials > 0) items[Wood] = items[Stone] = items[MagicCrystal] = materials;
                ItemManager.Instance.SetAllItem(items);
            }

            /// <summary>
            /// Each fighter gets its own Guid as id, so dictionary keys and team slots never
            /// collide.
            /// </summary>
            private static FighterObject Fighter(CharacterTypes type) =>
                new FighterObject { id = Guid.NewGuid().ToString(), Type = type, Level = 1 };

            [Fact]
            public void TheDemoCapsBuildingsAtThree_TheFullGameAtItsLastRow()
            {
                var pdm = PlayerDataManager.Instance;
                // Level 3 with cap 4 and ample gold and materials: only the demo's hard limit of 3
                // can block the upgrade.
                NewGame(3, 4, 1e6, 1e3);
                Assert.Equal(3, GlobalConfig.GetBuildingHardMaxLevel());
                Assert.False(pdm.CheckBuildingPassLevelCap(BuildingType.Tavern));
                // Setting level 4 in the demo is clamped to the hard limit: the level reads back
                // as 3.
                pdm.SetBuildingLevel(BuildingType.Tavern, 4);
                Assert.Equal(3, pdm.GetBuildingLevel(BuildingType.Tavern));

                // IsDemo is static and shared with other tests; the finally block restores demo
                // mode even when an assertion fails.
                GlobalConfig.IsDemo = false;
                try
                {
                    Assert.Equal(15, GlobalConfig.GetBuildingHardMaxLevel());
                    // Outside the demo the hard limit is 15, so level 3 with cap 4 can upgrade.
                    Assert.True(pdm.CanBuildingUpgrade(BuildingType.Tavern));
                    // The title's cap: level 4 needs a cap of 4.
                    pdm.SetBuildingMaxLevel(BuildingType.Tavern, 3);
                    // With the cap lowered to 3, level 3 can no longer pass it.
                    Assert.False(pdm.CheckBuildingPassLevelCap(BuildingType.Tavern));
                    // No row after the last level.
                    pdm.SetBuildingMaxLevel(BuildingType.Tavern, 99);
                    pdm.SetBuildingLevel(BuildingType.Tavern, 15);
                    // At level 15 the cap of 99 does not help: there is no next row, so the cap
                    // check fails and the level counts as hard max.
                    Assert.False(pdm.CheckBuildingPassLevelCap(BuildingType.Tavern));
                    Assert.True(GlobalConfig.IsBuildingAtHardMaxLevel(15));
                }
                finally
                {
                    GlobalConfig.IsDemo = true;
                }
            }

            [Fact]
            public void AnUpgradeNeedsTheWoodStoneGoldAndExtraMaterialsOfTheNextLevel()
            {
                var pdm = PlayerDataManager.Instance;
                // Level 0 -> 1: 30 wood, 20 stone, 300 gold.
                NewGame(0, 1, 300, 30);
                Assert.True(pdm.CanBuildingUpgrade(BuildingType.Tavern));
                ItemManager.Instance.RemoveItem(Wood, 1, true);
                // One wood short (29 of 30) fails the material check; so does one gold short (299
                // of 300) below.
                Assert.False(pdm.CheckBuildingUpgradeHasMaterials(BuildingType.Tavern));
                NewGame(0, 1, 299, 30);
                Assert.False(pdm.CheckBuildingUpgradeHasMaterials(BuildingType.Tavern));
                // A building not yet built (-1) pays the level-0 row: 10 wood, 10 stone.
                NewGame(-1, 1, 0, 10);
                // Zero gold suffices for the unbuilt building, since its level-0 row asks only
                // wood and stone.
                Assert.True(pdm.CanBuildingUpgrade(BuildingType.Tavern));
                // Level 3 -> 4 also takes 2 magic crystals.
                NewGame(3, 4, 1e6, 1e3);
                // Removing 999 of the 1000 crystals leaves 1, short of 2; adding one back makes 2
                // and passes.
                ItemManager.Instance.RemoveItem(MagicCrystal, 999, true);
                Assert.False(pdm.CheckBuildingUpgradeHasMaterials(BuildingType.Tavern));
                ItemManager.Instance.AddItem(MagicCrystal, 1, true);
                Assert.True(pdm.CheckBuildingUpgradeHasMaterials(BuildingType.Tavern));
            }

            [Fact]
            public void ANewGameHasTheRankOneClassesUnlocked_SoRandomRecruitsHaveAClass()
            {
                NewGame(0, 0);
                var classes = LubanManager.Instance.GetAllCharacterDetails();
                // For every class, unlocked must match rank 1 exactly.
                foreach (var detail in classes)
                    Assert.Equal(detail.Rank == 1, PlayerDataManager.Instance.GetClassUnlockState(detail.IdChar));
                // Twenty random draws sample the generator; each must land on a rank-1 class, the
                // only ones unlocked.
                for (int i = 0; i < 20; i++)
                {
                    var type = RandomFighterGenerator.GenerateFighterClass();
                    Assert.Equal(1, LubanManager.Instance.GetCharacterDetail(type).Rank);
                }
                // A class unlocked later joins them.
                PlayerDataManager.Instance.UnlockClass((int)CharacterTypes.Knight);
                Assert.True(PlayerDataManager.Instance.GetClassUnlockState((int)CharacterTypes.Knight));
            }

            // Passengers walk the booted game's camp until one has bought from the board and one at the blacksmith.
            [Fact]
            public void PassengersPayWhatTheirPopUpsShow_AtTheBoardAndAtTheBlacksmith()
            {
                // The shop and blacksmith are built at level 0, and the board holds one entry of
                // 50 wood for passengers to buy.
                NewGame(0, 0);
                PlayerDataManager.Instance.SetBuildingLevel(BuildingType.Shop, 0);
                PlayerDataManager.Instance.SetBuildingLevel(BuildingType.BlackSmith, 0);
                ShopManager.Instance.LoadBoardFromSave(new List<ShopBoardItemSaveData> { new() { ItemId = Wood, Amount = 50 } });
                var pops = new List<(int cost, OptionalWaypoint at)>();
                // The handler keeps each pop-up's cost and waypoint and drops its position.
                EventManager.EventDelegate<(UnityEngine.Vector3, int, OptionalWaypoint)> onPop = pop => pops.Add((pop.Item2, pop.Item3));
                EventManager.Instance.RegisterEvent(EventType.PassengerPopUp, onPop);
                try
                {
                    // Up to 100 passengers are spawned, 5 seconds apart. The loop stops early once
                    // a paid shop pop-up and any blacksmith pop-up have been seen.
                    for (int i = 0; i < 100 && !(pops.Any(p => p.at == OptionalWaypoint.Shop && p.cost > 0) && pops.Any(p => p.at == OptionalWaypoint.BlackSmith)); i++)
                    {
                        PassengerManager.Instance.SpawnPassenger(CharacterTypes.Warrior);
                        Player.Program.Wait(5f);
                    }
                }
                finally
                {
                    // Unregistering and removing the passengers keep them from reaching later
                    // tests in this collection.
                    EventManager.Instance.RemoveEvent(EventType.PassengerPopUp, onPop);
                    PassengerManager.Instance.RemoveAllPassengers();
                }

                // The board's 50 wood must sell in one pop-up of exactly 750 gold at the shop.
                Assert.Contains((5 * 3 * 50, OptionalWaypoint.Shop), pops);
                Assert.Contains(pops, p => p.at == OptionalWaypoint.BlackSmith && p.cost > 0);
                // NewGame started gold at 0, so the gold held must equal the sum of all pop-ups.
                Assert.Equal(pops.Sum(p => p.cost), PlayerDataManager.Instance.GoldCurrency);
            }

            [Fact]
            public void TeamsOverTheCostLimitLoseTheirDearestMembers_DismissedFightersLeaveTheirSlots()
            {
                NewGame(0, 0);
                var fm = FighterManager.Instance;
                var warrior = Fighter(CharacterTypes.Warrior);
                var knight = Fighter(CharacterTypes.Knight);
                var crusader = Fighter(CharacterTypes.Crusader);
                fm.SetAllFighters(new Dictionary<string, FighterObject> { [warrior.id] = warrior, [knight.id] = knight, [crusader.id] = crusader });
                // Four slots; the last is an empty string, the form an empty slot takes.
                var team = new FighterTeam(0, new List<string> { warrior.id, knight.id, crusader.id, "" });
                fm.SetAllTeam(new Dictionary<string, FighterTeam> { ["0"] = team });
                // Each fighter is marked in team 0 at its slot index, matching the id list above.
                for (int i = 0; i < 3; i++) new[] { warrior, knight, crusader }[i].AddToTeam(0, i);
                // Warrior, knight and crusader cost 4, 5 and 8, so the team costs 17.
                Assert.Equal(4 + 5 + 8, team.TeamCostCalculate());

                PlayerDataManager.Instance.SetTeamCost(10);
                fm.ValidateAllTeamsCost();
                // With the limit at 10, dropping the crusader (8) brings 17 down to 9. So only the
                // costliest member leaves, its slot empties and its Team becomes -1.
                Assert.Equal(new[] { warrior.id, knight.id, "", "" }, team.TeamMembersId);
                Assert.Equal(-1, crusader.Team);

                fm.RemoveFighter(knight);
                // Removing the knight from the manager does not touch the team; the clean-up call
                // empties its slot, leaving the warrior at cost 4.
                fm.CleanInvalidFightersFromTeams();
                Assert.Equal(new[] { warrior.id, "", "", "" }, team.TeamMembersId);
                Assert.Equal(4, team.TeamCostCalculate());
            }
        }
    }

}
