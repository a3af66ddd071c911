// Jobs 35-38 (blacksmith: forge, the temporary chest, salvage, enchant) run through the Player, then the
// ForgeManager, ItemManager and EquipmentStat rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using cfg.Camp;
using cfg.Fighter;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    /// <summary>
    /// Each job test drives one GameProcess with a command script, then reads the widget dumps in
    /// the output through Screen and Text, and the save in slot 0 through game.Save. A later Run on
    /// the same GameProcess starts from the save the earlier Run left.
    /// </summary>
    public class BlacksmithTests
    {
        /// <summary>
        /// Every path constant ends in "/", so a widget name is appended directly; Craft, Chest,
        /// Salvage and Enchant are all built on View.
        /// </summary>
        private const string View = "Panel_MainFront/BlackSmithView/";
        private const string Craft = View + "Window_Craft/";
        private const string Chest = Craft + "Window_TempStorage/";
        private const string Salvage = View + "Window_Salvage/";
        private const string Enchant = View + "Window_Enchant/";
        /// <summary>
        /// The ids match the keys of MaterialObjects and the "Id" of equipment in the save. The
        /// icons in the dumps carry the same numbers, for example Icon_Eq11001 for WoodenStaff and
        /// Icon_Eq10001 for WoodenSword.
        /// </summary>
        private const int IronOre = 101, MagicCrystal = 103, WoodenSword = 10001, WoodenStaff = 11001, ClothArmor = 20001;
        /// <summary>
        /// Job35 adds it once for each sold common sword, and the Rules multiply it by the rarity
        /// and blacksmith factors.
        /// </summary>
        private const int SwordPrice = 40;   // a wooden sword's SellCost

        // A new game brought to title 2 with the debug menu (followers, with or without every material at
        // 999, the main quests with the quest tab open), the tutorial skipped, then the blacksmith built
        // through its upgrade window: it opens on the forge.
        private static List<string> NewGameWithBlacksmith(bool allMaterials, int upgrades = 0)
        {
            // The debug menu is opened before the first DebugItem click and stays open until the
            // toggle at the start of the last AddRange.
            var cmds = new List<string> { StartGame, "wait 1", ToggleDebugMenu, "wait 0.1", DebugItem(2) };
            // Only Job35 and Job38 pass true. Job36 and Job37 depend on the title reward's 10 iron
            // ore alone, so that the ore runs out after five swords.
            if (allMaterials)
                cmds.Add(DebugItem(4));
            // The waits give each debug click and the quest tab time to take effect before the
            // next step. The loop below repeats the same entry ten more times, 0.3 s apart.
            cmds.AddRange(new[] { DebugItem(10), "wait 0.5", DebugItem(10), "wait 0.5", OpenQuests, "wait 1" });
            for (int i = 0; i < 10; i++)
                cmds.AddRange(new[] { DebugItem(10), "wait 0.3" });
            // The bonfire is closed and the guide skipped before the camp's blacksmith button is
            // clicked. The first upgrade confirm builds the building.
            cmds.AddRange(new[] { "wait 1", ToggleDebugMenu, "wait 0.1", CloseBonfire, "wait 4",
                SkipGuide, "wait 0.5",
                "click Panel_Main/Panel_Camp/Btn_BlackSmith", "wait 1", "click Window_Upgrade_Stone/Btn_Confirm", "wait 1" });
            // Each pass clicks the view's upgrade button and confirms, one level at a time. Job37
            // passes 1 and Job38 passes 2.
            for (int i = 0; i < upgrades; i++)
                cmds.AddRange(new[] { "click " + View + "Btn_Upgrade", "wait 0.5", "click Window_Upgrade_Stone/Btn_Confirm", "wait 0.5" });
            // The list is returned open-ended: callers append their own steps and wrap everything
            // in Commands.
            return cmds;
        }

        /// <summary>
        /// Calls StartGame again on the same GameProcess, so the game resumes the save written by
        /// CloseViewSaveAndExit, then reopens the blacksmith on its forge window.
        /// </summary>
        private static readonly string[] Continue = { StartGame, "wait 1", "click Panel_Main/Panel_Camp/Btn_BlackSmith", "wait 0.5" };

        /// <summary>
        /// A missing key yields null from the indexer, and the nullable cast turns it into 0, so a
        /// material used up and a material never owned both read 0.
        /// </summary>
        private static double Material(JsonNode save, int id) => (double?)save["MaterialObjects"][id.ToString()] ?? 0;

        /// <summary>
        /// Rarities are string keys with a count per rarity. An absent rarity counts 0, so summing
        /// rarities 1 to 6 gives the total forged.
        /// </summary>
        private static int Forged(JsonNode save, int rare) => (int?)save["playerData"]["TotalEquipForgedRare"][rare.ToString()] ?? 0;

        private static JsonArray Bag(JsonNode save) => save["EquipmentObjects"].AsArray();

        /// <summary>
        /// The temporary chest is saved as its own array, apart from the bag in EquipmentObjects.
        /// </summary>
        private static JsonArray TempChest(JsonNode save) => save["TempStorageObject"].AsArray();

        /// <summary>
        /// Matches on Id only, so items of the same kind but of different rarity or uuid all count.
        /// </summary>
        private static int CountOf(JsonArray items, int id) => items.Count(e => (int)e["Id"] == id);

        /// <summary>
        /// The first Run fills the queue and exits while four swords are still waiting. The second
        /// Run resumes the save and finishes them. The auto-sell and auto-salvage toggles then
        /// decide where each sword ends up.
        /// </summary>
        [Fact]
        public void Job35_ForgeByCount_ToTheBagTheChestOrAutoSellAndSalvage_TheQueueGoesOnAfterLoading()
        {
            var game = new GameProcess();
            string output = game.Run(Commands(NewGameWithBlacksmith(allMaterials: true),
                // Closed, opened and closed again, then gold from the debug menu: the gold shows when it reopens.
                "click " + View + "closeButton", "wait 0.5", "click Panel_Main/Panel_Camp/Btn_BlackSmith", "wait 0.5",
                "click " + View + "closeButton", "wait 0.5", ToggleDebugMenu, DebugItem(0), ToggleDebugMenu, "wait 0.5",
                "click Panel_Main/Panel_Camp/Btn_BlackSmith", "wait 0.5",
                "screen " + View + "Text_GoldCurrency",
                // Wooden Staff: +1 +10 -1 +100, Max, then the slider to 0.6% of the most (504).
                "click " + Craft + "EquipmentList/1",
                "click " + Craft + "PlusButton", "click " + Craft + "+10Button", "click " + Craft + "MinusButton",
                "click " + Craft + "+100Button",
                "screen " + Craft + "Slider_Build",
                "click " + Craft + "MaxButton",
                "screen " + Craft + "Slider_Build",
                "set " + Craft + "Slider_Build 0.6",
                "screen " + Craft + "Slider_Build",
                "click " + Craft + "ForgeButton", "wait 1",
                "screen " + Craft + "ForgingList/0",
                "screen " + Craft + "SmithProgressBar",
                "wait 15",
                "screen " + Craft + "ForgingList/0",
                // Two Cloth Armors into the temporary chest.
                "click " + Craft + "Btn_TempChest", "click " + Chest + "Btn_AutoSendBag",
                "click " + Craft + "CategoryButtonList/1",
                "screen " + Craft + "Text_Name",
                "click " + Craft + "PlusButton", "click " + Craft + "ForgeButton", "wait 11",
                "screen " + Chest + "ItemList",
                // Common sold, uncommon and rare salvaged: four Wooden Swords queued, then save and exit.
                "click " + Craft + "Btn_AutoProcess",
                "click " + Craft + "Btn_TickSellWhite", "click " + Craft + "Btn_TickSalvageBlue", "click " + Craft + "Btn_TickSalvagePurple",
                "click " + Craft + "CategoryButtonList/0", "click " + Craft + "EquipmentList/0",
                "click " + Craft + "PlusButton", "click " + Craft + "PlusButton", "click " + Craft + "PlusButton",
                "click " + Craft + "ForgeButton", "wait 1",
                "screen " + Craft + "ForgingList/0", CloseViewSaveAndExit));

            // The gold from DebugItem(0) shows in the text only after the view is reopened.
            Assert.Equal("10.0B", Text(Screen(output, View + "Text_GoldCurrency"), "Text_GoldCurrency"));
            // The count starts at 1, so the clicks go 1+1=2, +10=12, -1=11, +100=111.
            Assert.Contains("x 111", Screen(output, Craft + "Slider_Build"));
            // Max puts the slider at the top of its 0..100 range, and the label shows the largest
            // count the materials allow.
            Assert.Contains("value=100 [0..100]", Screen(output, Craft + "Slider_Build", 1));
            Assert.Contains("x 504", Screen(output, Craft + "Slider_Build", 1));
            // Setting 0.6 on the 0..100 slider means 0.6% of 504, about 3.02, which is shown as 3.
            Assert.Contains("x 3", Screen(output, Craft + "Slider_Build", 2));
            // The first queue slot holds the staff batch, with its remaining count as the title.
            string forging = Screen(output, Craft + "ForgingList/0");
            Assert.Contains("Icon_Eq11001", forging);
            Assert.Equal("3", Text(forging, "title"));
            // After about one second the bar must read from 20 up to just under 30, with an
            // optional fraction, which leaves room for frame timing.
            Assert.Matches(@"value=2\d(\.\d+)?/100", Screen(output, Craft + "SmithProgressBar"));
            // After 15 s the slot's title is empty, so all three staffs have finished.
            Assert.Equal("", Text(Screen(output, Craft + "ForgingList/0", 1), "title"));
            Assert.Equal("Cloth Armor", Text(Screen(output, Craft + "Text_Name"), "Text_Name"));
            // Two armors reach the chest only because Btn_AutoSendBag switched sending to the bag
            // off before the forge.
            Assert.Equal(2, CountLines(Screen(output, Chest + "ItemList"), "Icon_Eq20001"));
            // One plus three PlusButton clicks gives 4, which is the title of the queue entry
            // being saved.
            Assert.Equal("4", Text(Screen(output, Craft + "ForgingList/0", 2), "title"));

            // Read after the first Run exits, so this is the state that the second Run loads.
            var before = game.Save(0);
            Assert.Equal(3, CountOf(Bag(before), WoodenStaff));
            Assert.Equal(2, CountOf(TempChest(before), ClothArmor));
            // The queue persists as CraftId and Number pairs: the four swords under craft 1, the
            // same id that StartForge(1) uses in the Rules.
            Assert.Equal("[{\"CraftId\":1,\"Number\":4}]", before["ForgeQueueSaveDatas"].ToJsonString());
            // AutoToBag 0 is what sent the armors to the chest, and it still holds for the swords.
            Assert.Equal(0, (int)before["playerData"]["AutoToBag"]);
            // Btn_TickSellWhite stored rarity 1, and the two salvage ticks stored rarities 2 and
            // 3.
            Assert.Equal("[1]", before["playerData"]["AutoSellRares"].ToJsonString());
            Assert.Equal("[2,3]", before["playerData"]["AutoSalvageRares"].ToJsonString());

            // Continue: the queue kept in the save goes on forging.
            output = game.Run(Commands(Continue,
                "screen " + Craft + "ForgingList/0",
                "wait 21",
                "screen " + Craft + "ForgingList/0", CloseViewSaveAndExit));
            // The loaded queue still shows all four swords, so none was lost or finished while the
            // game was closed.
            Assert.Equal("4", Text(Screen(output, Craft + "ForgingList/0"), "title"));
            // Four swords at 5 s each take 20 s, so the 21 s wait empties the slot.
            Assert.Equal("", Text(Screen(output, Craft + "ForgingList/0", 1), "title"));

            var after = game.Save(0);
            Assert.Empty(after["ForgeQueueSaveDatas"].AsArray());
            // 3 staffs + 2 armors + 4 swords = 9 forged across all rarities.
            Assert.Equal(9, Enumerable.Range(1, 6).Sum(r => Forged(after, r)));
            // No sword reached the bag (beyond the two of the title reward); only an epic one could reach the chest.
            Assert.Equal(2, CountOf(Bag(after), WoodenSword));
            // A sword neither sold nor salvaged goes to the chest, because AutoToBag is 0. Only
            // rarity 4 falls under neither list here.
            var chestSwords = TempChest(after).Where(e => (int)e["Id"] == WoodenSword).ToList();
            Assert.All(chestSwords, e => Assert.Equal(4, (int)e["Rare"]));
            // Only swords were forged in the second Run, so the rise in the common counter is the
            // number of swords sold.
            int sold = Forged(after, 1) - Forged(before, 1);
            int salvaged = 4 - sold - chestSwords.Count;
            // Each common sword sold by the forge at this level must add exactly SwordPrice.
            Assert.Equal((double)before["playerData"]["GoldCurrency"] + sold * SwordPrice, (double)after["playerData"]["GoldCurrency"]);
            // Each salvaged sword gives back its 2 iron ore.
            Assert.Equal(Material(before, IronOre) + 2 * salvaged, Material(after, IronOre));
        }

        /// <summary>
        /// The first Run uses up the ore and fills the chest. The second Run empties the chest by
        /// moving one item to the bag, selling two and salvaging two.
        /// </summary>
        [Fact]
        public void Job36_TheChestKeepsTheForgedItems_SaveSellSalvage_SelectAllAndNone_TooLittleOreForMore()
        {
            var game = new GameProcess();
            // The title reward's 10 iron ore make five swords; then the ore runs out and the forge refuses.
            string output = game.Run(Commands(NewGameWithBlacksmith(allMaterials: false),
                "click " + Craft + "Btn_TempChest", "click " + Chest + "Btn_AutoSendBag",
                "click " + Craft + "MaxButton",
                "screen " + Craft + "Slider_Build",
                "click " + Craft + "ForgeButton", "wait 0.5",
                "click " + Craft + "+10Button",
                "screen " + Craft + "MaterialRequireList",
                "screen " + Craft + "ForgeButton",
                "click " + Craft + "ForgeButton",
                "wait 26",
                "screen " + Chest + "ItemList", CloseViewSaveAndExit));

            // 10 ore at 2 per sword allows at most 5.
            Assert.Contains("x 5", Screen(output, Craft + "Slider_Build"));
            // The +10 raises the count again with no ore left. The material row shows the owned 0
            // inside red color tags.
            Assert.Equal("[color=#FF0000]0[/color]", Text(Screen(output, Craft + "MaterialRequireList"), "Text1"));
            Assert.Contains("grayed", Screen(output, Craft + "ForgeButton"));
            Assert.Contains("error: not touchable", output);
            // Five swords at 5 s each finish within the 26 s wait.
            Assert.Equal(5, CountLines(Screen(output, Chest + "ItemList"), "BM_StorageItem"));
            var before = game.Save(0);
            Assert.Equal(5, TempChest(before).Count);
            Assert.Equal(0, Material(before, IronOre));
            Assert.Empty(before["ForgeQueueSaveDatas"].AsArray());

            output = game.Run(Commands(Continue,
                "click " + Craft + "Btn_TempChest",
                "screen " + Chest + "ItemList",
                "click " + Chest + "ItemList/0", "click " + Chest + "Btn_Save",
                "screen " + Chest + "ItemList",
                "click " + Chest + "Btn_SelectAll",
                "screen " + Chest + "ItemList",
                "click " + Chest + "Btn_UnSelectAll",
                "screen " + Chest + "ItemList",
                "click " + Chest + "ItemList/0", "click " + Chest + "ItemList/1", "click " + Chest + "Btn_Sell",
                "screen " + Chest + "Text_Cost",
                "click " + Chest + "Btn_ConfirmSell",
                "screen " + Chest + "ItemList",
                "click " + Chest + "Btn_SelectAll", "click " + Chest + "Btn_Salvage",
                "screen " + Chest + "List_SalvageMat",
                "click " + Chest + "Btn_ConfirmBreak",
                "screen " + Chest + "ItemList", CloseViewSaveAndExit));

            // The list is traced as 5 items, then 4 after Btn_Save moves item 0 to the bag, 4
            // selected, 0 selected, 2 after selling two, and 0 after salvaging the rest.
            Assert.Equal(5, CountLines(Screen(output, Chest + "ItemList"), "BM_StorageItem"));
            Assert.Equal(4, CountLines(Screen(output, Chest + "ItemList", 1), "BM_StorageItem"));
            Assert.Equal(4, CountLines(Screen(output, Chest + "ItemList", 2), "BM_StorageItem GButton selected"));
            Assert.Equal(0, CountLines(Screen(output, Chest + "ItemList", 3), "selected"));
            int cost = int.Parse(Text(Screen(output, Chest + "Text_Cost"), "Text_Cost"));
            Assert.Equal(2, CountLines(Screen(output, Chest + "ItemList", 4), "BM_StorageItem"));
            string salvage = Screen(output, Chest + "List_SalvageMat");
            Assert.Contains("Icon_IronOre", salvage);
            // Two swords at 2 ore each make the "4" on the salvage icon.
            Assert.Contains("BM_SalvageMatIcon GButton \"4\"", salvage);
            Assert.Contains("items=0", Screen(output, Chest + "ItemList", 5));

            var after = game.Save(0);
            Assert.Empty(TempChest(after));
            // Matching by uuid shows that the moved item kept its identity when it went from the
            // chest into the bag.
            var kept = Bag(after).Select(e => (int)e["uuid"]).Intersect(TempChest(before).Select(e => (int)e["uuid"]));
            Assert.Single(kept);
            // Sold and salvaged chest items never pass through the bag, so the bag grows by just
            // one.
            Assert.Equal(Bag(before).Count + 1, Bag(after).Count);
            Assert.Equal((double)before["playerData"]["GoldCurrency"] + cost, (double)after["playerData"]["GoldCurrency"]);
            // Ore was 0 after forging, so all 4 comes from the two salvaged swords.
            Assert.Equal(4, Material(after, IronOre));
        }

        /// <summary>
        /// The five forged swords take all the ore, so every ore counted at the end comes from
        /// salvage.
        /// </summary>
        [Fact]
        public void Job37_SalvageTheFilteredEquipment_IntoIronOre()
        {
            var game = new GameProcess();
            // Level 1 opens the salvage tab; five swords join the two of the title reward (uncommon, level 5).
            string output = game.Run(Commands(NewGameWithBlacksmith(allMaterials: false, upgrades: 1),
                "click " + Craft + "MaxButton", "click " + Craft + "ForgeButton", "wait 24",
                "click " + View + "List_TabBtn/1", "wait 0.1",
                "screen " + Salvage + "List_Item",
                "click " + Salvage + "List_Item/0",
                "screen " + Salvage + "Text_Name",
                "click " + Salvage + "Btn_CancelAll",
                "click " + Salvage + "List_RareFilter/2",
                "screen " + Salvage + "List_Item",
                "click " + Salvage + "List_LevelFilter/2",
                "screen " + Salvage + "List_Item",
                "click " + Salvage + "List_LevelFilter/2",
                "click " + Salvage + "List_FilterWeapon/2",
                "screen " + Salvage + "List_Item",
                "click " + Salvage + "List_FilterWeapon/1",
                "click " + Salvage + "Btn_SelectAll",
                "screen " + Salvage + "List_Item",
                "screen " + Salvage + "List_SalvageMat",
                "click " + Salvage + "Btn_Salvage",
                "screen " + Salvage + "List_Item",
                "click " + Salvage + "Btn_ClearAllFilter",
                "screen " + Salvage + "List_Item", CloseViewSaveAndExit));

            // 5 forged swords plus the 2 from the title reward make 7.
            Assert.Equal(7, CountLines(Screen(output, Salvage + "List_Item"), "BM_SalvageItem"));
            Assert.Equal("Wooden Sword", Text(Screen(output, Salvage + "Text_Name"), "Text_Name"));
            string uncommon = Screen(output, Salvage + "List_Item", 1);
            int n = CountLines(uncommon, "BM_SalvageItem");
            // At least the two uncommon reward swords match, and the forged ones add any that also
            // rolled uncommon.
            Assert.InRange(n, 2, 7);
            // Rarity filter index 2 keeps only Rare=2 items.
            Assert.Equal(n, CountLines(uncommon, "Rare=2"));
            Assert.Contains("items=0", Screen(output, Salvage + "List_Item", 2));   // level 51-100
            Assert.Contains("items=0", Screen(output, Salvage + "List_Item", 3));   // daggers
            // Level filter 2 was clicked twice, which switches it off again, and the weapon filter
            // moved to index 1. The list then shows the same n uncommon swords, and Btn_SelectAll
            // selects them all.
            Assert.Equal(n, CountLines(Screen(output, Salvage + "List_Item", 4), "BM_SalvageItem GButton selected"));
            // The salvage preview shows 2 ore per selected sword.
            Assert.Contains("BM_SalvageMatIcon GButton \"" + 2 * n + "\"", Screen(output, Salvage + "List_SalvageMat"));
            Assert.Contains("items=0", Screen(output, Salvage + "List_Item", 5));
            // After Btn_ClearAllFilter the list shows whatever was not salvaged, and none of it is
            // uncommon.
            string left = Screen(output, Salvage + "List_Item", 6);
            Assert.Equal(7 - n, CountLines(left, "BM_SalvageItem"));
            Assert.Equal(0, CountLines(left, "Rare=2"));

            var save = game.Save(0);
            Assert.Equal(7 - n, Bag(save).Count);
            Assert.DoesNotContain(Bag(save), e => (int)e["Rare"] == 2);
            // Ore was 0 before salvage, so the total is exactly 2 per salvaged sword.
            Assert.Equal(2 * n, Material(save, IronOre));
        }

        /// <summary>
        /// The first Run enchants a slot, re-enchants it and keeps the new roll, runs auto enchant
        /// for a single roll, then reopens the enchant tab from the bag's detail window.
        /// </summary>
        [Fact]
        public void Job38_EnchantReEnchantAndAutoEnchant_AlsoFromAnItemsDetailWindow()
        {
            var game = new GameProcess();
            // Level 2 opens the enchant tab. The title reward's uncommon swords have no extra attribute yet.
            string output = game.Run(Commands(NewGameWithBlacksmith(allMaterials: true, upgrades: 2),
                "click " + View + "List_TabBtn/2", "wait 0.1",
                "click " + Enchant + "List_Item/0",
                "screen " + Enchant + "Btn_Enchant",
                "click " + Enchant + "List_RandAttrBtn/0",
                "click " + Enchant + "Btn_Enchant", "wait 0.2",
                "screen " + Enchant + "List_EnchantOption",
                "click " + Enchant + "Btn_ReEnchant", "wait 0.2",
                "screen " + Enchant + "List_EnchantOption",
                "click " + Enchant + "List_EnchantOption/0", "click " + Enchant + "Button_ConfirmEnchant", "wait 0.2",
                "screen " + Enchant + "List_RandAttrBtn",
                // Auto: the first two attributes, at least uncommon; stopped at once, after its first roll.
                "click " + Enchant + "Btn_AutoEnchant", "wait 0.1",
                "click " + Enchant + "List_AutoAttrBtn/0", "click " + Enchant + "List_AutoAttrBtn/1",
                "click " + Enchant + "Btn_AutoBlue",
                "click " + Enchant + "Button_ConfirmAutoEnchant",
                "screen " + Enchant,
                "click " + Enchant + "Btn_StopAuto", "wait 1",
                "screen " + Enchant,
                "click " + Enchant + "List_AutoEndOptions/0", "click " + Enchant + "Btn_AutoEndConform", "wait 0.2",
                "screen " + Enchant,
                // From the bag: an item's detail window opens the enchant tab on it.
                "click " + View + "closeButton", "click Panel_MainFront/Btn_QuickBag", "wait 0.5",
                "click Panel_MainFront/BoneFireView/Tab_Bag/List_Item/0", "wait 0.1",
                "screen Window_EquipDetail/Text_Name",
                "click Window_EquipDetail/Btn_Enchant", "wait 0.2",
                "screen " + View + "List_TabBtn",
                "screen " + Enchant + "Loader_Icon", CloseViewSaveAndExit));

            // Picking List_RandAttrBtn/0 later is what enables the button.
            Assert.Contains("grayed", Screen(output, Enchant + "Btn_Enchant"));   // no attribute slot picked yet
            string first = Text(Screen(output, Enchant + "List_EnchantOption"), "Text_Title");
            string rolled = Screen(output, Enchant + "List_EnchantOption", 1);
            string second = Text(rolled, "Text_Title");
            Assert.NotEqual("", first);
            // The re-enchant options list the old attribute alongside the new roll.
            Assert.Contains("Keep the old attribute", rolled);
            // Option 0 is the new roll, so confirming it puts the second title on the slot.
            Assert.Equal(second, Text(Screen(output, Enchant + "List_RandAttrBtn"), "Text_Title"));
            string running = Screen(output, Enchant);
            Assert.Contains("Mode=AutoRunning", running);
            // Btn_AutoBlue sets the minimum rarity, and choosing two attribute buttons turns the
            // target text to "Several attributes".
            Assert.Equal("Blue", Text(running, "Text_AutoRare"));
            Assert.Equal("Several attributes", Text(running, "Text_TarTitle"));
            string result = Screen(output, Enchant, 1);
            Assert.Contains("Mode=AutoResult", result);
            // A single roll may or may not hit a target, so either message is accepted.
            Assert.Contains(Text(result, "Text_Result"), new[] { "Auto enchant stopped: target not reached.", "Auto enchant succeeded!" });
            // The substring skips the dump up to List_AutoEndOptions, so Text reads the first
            // option's title and not an earlier one.
            string auto = Text(result.Substring(result.IndexOf("List_AutoEndOptions", StringComparison.Ordinal)), "Text_Title");
            string idle = Screen(output, Enchant, 2);
            Assert.Contains("Mode=Idle", idle);
            // End option 0 is the auto roll, and confirming it leaves that attribute on the slot.
            Assert.Equal(auto, Text(idle.Substring(idle.IndexOf("List_RandAttrBtn", StringComparison.Ordinal)), "Text_Title"));
            Assert.Equal("996", Text(idle, "Text_Own"));   // three rolls, a crystal each
            Assert.Equal("Wooden Sword", Text(Screen(output, "Window_EquipDetail/Text_Name"), "Text_Name"));
            // The detail window's enchant button switches the view to the Enchant tab with that
            // sword loaded.
            Assert.Contains("BM_TabBtn GButton \"Enchant\" selected", Screen(output, View + "List_TabBtn"));
            Assert.Contains("Icon_Eq10001", Screen(output, Enchant + "Loader_Icon"));

            var save = game.Save(0);
            // Single: only one item in the bag carries any extra attribute, so every roll landed
            // on the same sword.
            var enchanted = Bag(save).Single(e => e["BaseStat"]["ExtraAttr"].AsArray().Count > 0);
            var attr = enchanted["BaseStat"]["ExtraAttr"].AsArray().Single();
            // The saved Type is cast to StatisticType and looked up as "Stat/<name>" to compare
            // with the English title shown.
            Assert.Equal(auto, English("Stat/" + (StatisticType)(int)attr["Type"]));
            // The lock is off once the auto result has been confirmed.
            Assert.False((bool)enchanted["InEnchantLock"]);
            Assert.Equal(996, Material(save, MagicCrystal));
            Assert.Equal(2, (int)save["playerData"]["TotalEnchantCount"]);
        }

        /// <summary>
        /// Reads and parses the localization file next to the test binaries on every call. First
        /// throws if no row has the key.
        /// </summary>
        private static string English(string key)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "DataConfigs", "Data", "localizationkey.json");
            return (string)JsonNode.Parse(File.ReadAllText(path)).AsArray().First(r => (string)r["key"] == key)["en"];
        }

        // The rules the jobs rest on, on the game's singletons in this process (kept out of parallel runs).
        [Collection("InProcessGame")]
        public class Rules
        {
            // A level-`level` blacksmith, the given iron ore, an empty bag, chest and queue.
            private static ForgeManager Forge(double ore, int level = 0)
            {
                // A fresh PlayerData replaces the singleton's, which resets gold, counters and the
                // auto-sell, salvage and bag settings between tests.
                var data = new PlayerData();
                data.BuildingLevels[BuildingType.BlackSmith] = level;
                PlayerDataManager.Instance.PlayerData = data;
                // SetAllItem replaces every material, so only iron ore is left.
                ItemManager.Instance.SetAllItem(new Dictionary<int, double> { [IronOre] = ore });
                ItemManager.Instance.SetAllEquipment(new List<EquipmentObject>());
                ItemManager.Instance.SetAllTempStorageItems(new List<EquipmentObject>());
                // Loading an empty queue clears anything an earlier test left in the shared
                // singleton.
                ForgeManager.Instance.LoadForgeQueue(new List<ForgeQueueSaveData>());
                return ForgeManager.Instance;
            }

            // Runs frames until the queue is empty (a wooden sword takes 5 s).
            private static void RunQueue(ForgeManager forge)
            {
                // The 2000-frame cap makes a stuck queue fail the assertion below instead of
                // hanging the run.
                for (int i = 0; i < 2000 && forge.ForgeQueue.Count > 0; i++)
                    EngineLoop.RunFrame();
                Assert.Empty(forge.ForgeQueue);
            }

            [Fact]
            public void ForgingNeedsTheMaterialsOfTheWholeCountAndAFreeSlot_ACancelRefundsWhatIsLeft()
            {
                var forge = Forge(ore: 10);
                // Six swords need 12 ore against the 10 owned. The refusal takes nothing, as the
                // next line checks.
                Assert.False(forge.StartForge(1, 6));
                Assert.Equal(10, ItemManager.Instance.GetMaterialQuantity(IronOre));

                forge = Forge(ore: 100);
                // Counts 1 to 6 fill six slots with 21 swords, which costs 42 ore.
                for (int i = 0; i < 6; i++)
                    Assert.True(forge.StartForge(1, 1 + i));
                // A seventh entry is refused even with ore left.
                Assert.False(forge.StartForge(1, 1));
                Assert.Equal(100 - 2 * 21, ItemManager.Instance.GetMaterialQuantity(IronOre));

                // Cancelling index 5 (count 6) and then index 0 (count 1) leaves four entries, so
                // index 4 no longer exists.
                Assert.True(forge.CancelForgeAt(5));
                Assert.True(forge.CancelForgeAt(0));
                Assert.False(forge.CancelForgeAt(4));
                Assert.Equal(new[] { 2, 3, 4, 5 }, forge.ForgeQueue.Select(f => f.Number));
                // The 7 cancelled swords refund 14 ore, which leaves the charge for the 14 still
                // queued.
                Assert.Equal(100 - 2 * 14, ItemManager.Instance.GetMaterialQuantity(IronOre));
                // Emptying the queue keeps later frames from finishing these swords in another
                // test.
                forge.LoadForgeQueue(new List<ForgeQueueSaveData>());
            }

            [Fact]
            public void AFinishedItemGoesToTheBagOrTheChest_UnlessItsRarityIsSalvagedOrElseSold()
            {
                var forge = Forge(ore: 100);
                var data = PlayerDataManager.Instance.PlayerData;
                // With the default settings of the fresh PlayerData the sword goes to the bag.
                forge.StartForge(1);
                RunQueue(forge);
                Assert.Single(ItemManager.Instance.GetAllEquipment());

                // Once AutoToBag is 0, the next sword goes to the chest and the bag stays at one.
                PlayerDataManager.Instance.SetAutoToBag(0);
                forge.StartForge(1);
                RunQueue(forge);
                Assert.Single(ItemManager.Instance.GetAllEquipment());
                Assert.Single(ItemManager.Instance.GetAllTempStorageItems());

                // Every rarity both salvaged and sold: salvage wins, the sword's 2 ore come back.
                for (int rare = 1; rare <= 6; rare++)
                {
                    forge.ToggleAutoSalvage(rare);
                    forge.ToggleAutoSell(rare);
                }
                forge.StartForge(1);
                RunQueue(forge);
                // Three forges cost 2 ore each, and the salvaged third sword returns 2: 100-6+2 =
                // 96.
                Assert.Equal(100 - 2 - 2, ItemManager.Instance.GetMaterialQuantity(IronOre));
                Assert.Equal(0, PlayerDataManager.Instance.GoldCurrency);

                for (int rare = 1; rare <= 6; rare++)
                    forge.DisableAutoSalvage(rare);
                var forgedBefore = new Dictionary<int, int>(data.TotalEquipForgedRare);
                forge.StartForge(1);
                RunQueue(forge);
                int soldRare = data.TotalEquipForgedRare.Single(kv => kv.Value != forgedBefore.GetValueOrDefault(kv.Key)).Key;
                // The gold is the truncated price times that rarity's bonus. At level 0 the test
                // expects nothing more on top.
                Assert.Equal((int)(SwordPrice * GlobalConfig.EquipRareSellBonus[soldRare]), PlayerDataManager.Instance.GoldCurrency);
                Assert.Single(ItemManager.Instance.GetAllEquipment());
                Assert.Single(ItemManager.Instance.GetAllTempStorageItems());
                // All four forged swords are counted, whatever became of them.
                Assert.Equal(4, data.TotalEquipForgedRare.Values.Sum());
            }

            [Fact]
            public void SalvageSkipsEquippedItems_OnlyTheForgesAutoSaleGetsTheBlacksmithBonus()
            {
                Forge(ore: 0, level: 2);
                var free = new EquipmentObject(WoodenSword, 5, 3);
                var worn = new EquipmentObject(WoodenSword, 5, 3) { CurrentEquipFighterId = "someone" };
                // Only the item with no fighter is salvaged, so 2 ore and not 4.
                ItemManager.Instance.SalvageEquipment(new List<EquipmentObject> { free, worn });
                Assert.Equal(2, ItemManager.Instance.GetMaterialQuantity(IronOre));

                // A rare sword: 40 x 2; the level-2 blacksmith adds 4% to its own sales.
                ItemManager.Instance.SellEquipment(free);
                // The plain sale uses only the rarity factor: 40 x 2 = 80.
                Assert.Equal(80, PlayerDataManager.Instance.GoldCurrency);
                ItemManager.Instance.BlackSmithAutoSellEquipment(free);
                // The same object is sold again through the forge's path: 40 x 1.04 x 2 = 83.2,
                // truncated to 83, for 163 in all.
                Assert.Equal(80 + (int)(SwordPrice * 1.04f * 2f), PlayerDataManager.Instance.GoldCurrency);
            }

            [Fact]
            public void AnEnchantNeverRollsAnOwnedAttributeOrAboveTheItemsRarity_ItsPriceFollowsTheLevelRange()
            {
                var owned = new HashSet<StatisticType> { StatisticType.PhyAtt, StatisticType.ApAtt };
                for (int i = 0; i < 200; i++)
                {
                    // Over 200 random rolls, none may return an attribute in owned or a rarity
                    // outside 0 to 2.
                    var attr = EquipmentStat.GenSingleExtraAttr(0, 2, 6, owned);
                    Assert.DoesNotContain(attr.Type, owned);
                    Assert.InRange(attr.Rare, 0, 2);
                }

                // Levels 0 and 50 share range 1. Range 2 starts at 51, 120 falls in range 3 and
                // 300 in range 5.
                Assert.Equal(new[] { 1, 1, 2, 3, 5 }, new[] { 0, 50, 51, 120, 300 }.Select(EquipmentStat.GetLevelRange));
                // The price row is chosen by that range, here range 3.
                var price = LubanManager.Instance.GetEquipEnchantDetail(0, EquipmentStat.GetLevelRange(120));
                Assert.Equal(600, price.GoldNeed);
                Assert.Equal(new[] { (MagicCrystal, 3), (104, 1) }, price.MaterialNeed.Select(m => (m.Id, m.Num)));
            }

            [Fact]
            public void TheBlacksmithsRarityOddsAreShares_ARarityWithoutOddsIsNeverForged()
            {
                // The upgrade button shows them times 100 as percents.
                for (int level = 0; LubanManager.Instance.GetBuildingUpgradeDetail(level) is var detail && detail != null; level++)
                    Assert.InRange(detail.BmRareProb.Sum(), 0.5f, 1.0001f);

                var start = LubanManager.Instance.GetBuildingUpgradeDetail(0);
                // With entry 4 at 0, the 500 rolls at level 0 must always stay within rarities 1
                // to 4.
                Assert.Equal(0f, start.BmRareProb[4]);
                for (int i = 0; i < 500; i++)
                    Assert.InRange(EquipAttrProbCalculator.GetEquipRare(start), 1, 4);
            }
        }
    }

}
