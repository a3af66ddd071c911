// Jobs 39-41 (shop: buy with a cart, refresh, auto-buy; the hourly auction; sell and consign) run through
// the Player, then the ShopManager rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.Camp;
using FairyGUI;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Prefixes of the buy and sell windows' paths; each click or screen command appends a
        /// child such as BuyItemList/0 to reach one row of a list.
        /// </summary>
        private const string Buy = "Panel_MainFront/ShopView/Window_Buy/";
        private const string Sell = "Panel_MainFront/ShopView/Window_Sell/";

        // A new game brought to title 2 with the debug menu (followers, materials, main quests; the quest
        // tab promotes), the tutorial skipped, then the shop built through its upgrade window: it opens.
        private static readonly string[] NewGameWithShop = Commands(TitleTwo(2, 4),
            "click Panel_Main/Panel_Camp/Btn_Shop", "wait 0.5", "click Window_Upgrade_Wood/Btn_Confirm", "wait 0.5");

        /// <summary>
        /// Refreshes once, fills the cart beyond the gold so the purchase is refused, then pays for
        /// the wood alone. It also sets one auto-buy good and checks all of it again in the save
        /// the run wrote.
        /// </summary>
        [Fact]
        public void Job39_CartRefreshAndAutoBuy_NotEnoughGoldKeepsTheCart()
        {
            // A fresh GameProcess for each job; the same object runs the script and afterwards
            // reads back the save it wrote through Save(0).
            var game = new GameProcess();
            // The whole script runs as one process and prints every screen dump into one output,
            // so the asserts below pick the dumps out by path; Text_GoldCurrency is printed three
            // times, which is why the later reads cut the output first.
            string output = game.Run(Commands(NewGameWithShop,
                "click Panel_MainFront/ShopView/Btn_TabSell", "wait 0.1",
                "screen " + Sell + "SellItemList",
                "click Panel_MainFront/ShopView/Btn_TabBuy", "wait 0.1",
                // Refresh for gold: about 10.5K - 10K leaves a few hundred.
                "click " + Buy + "Btn_Refresh", "wait 0.5",
                "screen " + Buy + "Text_RefreshPrice",
                "screen Panel_MainFront/ShopView/Text_GoldCurrency",
                // Wood: as many as the gold pays for (the slider at its far right); then stone the same: together more than the gold.
                "click " + Buy + "BuyItemList/0", "set Window_ShopItemDetail/BuySlider 100",
                "screen Window_ShopItemDetail",
                "click Window_ShopItemDetail/SelectButton",
                "screen " + Buy + "BuyItemList/0",
                "click " + Buy + "BuyItemList/1", "click Window_ShopItemDetail/MaxButton", "click Window_ShopItemDetail/SelectButton",
                "click " + Buy + "BuyButton", "wait 0.2",
                "screen " + Buy + "BuyCartList",
                "screen Panel_MainFront/ShopView/Text_GoldCurrency",
                // Stone out of the cart, then pay for the wood.
                "click " + Buy + "BuyCartList/1",
                "click " + Buy + "BuyButton", "wait 0.2",
                "screen " + Buy + "BuyItemList",
                "screen Panel_MainFront/ShopView/Text_GoldCurrency",
                // Auto-buy: pick wood and stone, reset, pick stone, confirm.
                "click " + Buy + "Btn_TabAutoBuy",
                "click " + Buy + "List_AutoBuy/0", "click " + Buy + "List_AutoBuy/1",
                "click " + Buy + "Btn_AutoReset",
                "screen " + Buy + "List_AutoBuy",
                "click " + Buy + "List_AutoBuy/1", "click " + Buy + "Btn_AutoConfirm",
                "screen " + Buy + "Btn_TabShop", CloseViewSaveAndExit));

            // Read before any purchase, so the save check can add the bought wood to what the
            // player already had.
            double woodBefore = double.Parse(TextAfter(Screen(output, Sell + "SellItemList"), "Icon_Wood", "TextCount"));
            // After one refresh the next one costs 20.0K: the Rules test shows the price rising by
            // 10000 per refresh, 10000 then 20000.
            Assert.Equal("20.0K", TextAfter(Screen(output, Buy + "Text_RefreshPrice"), "Text_RefreshPrice", "Text_RefreshPrice"));
            int gold = int.Parse(TextAfter(Screen(output, "Panel_MainFront/ShopView/Text_GoldCurrency"), "Text_GoldCurrency", "Text_GoldCurrency"));
            // The refresh took 10000 from a little over 10000, so only a few hundred gold can
            // remain; the bounds keep the division below meaningful.
            Assert.InRange(gold, 1, 999);
            // Wood costs 20, and the slider at its far right offers as many as the gold pays for,
            // rounded down: 487 gold gives 24 wood.
            int wood = gold / 20;
            string detail = Screen(output, "Window_ShopItemDetail");
            Assert.Equal("Wood", TextAfter(detail, "Text_Name", "Text_Name"));
            Assert.Equal("20", TextAfter(detail, "Text_Price", "Text_Price"));
            // The amount is printed beside the slider's grip as "x" and the count.
            Assert.Equal("x" + wood, TextAfter(detail, "grip", "Text_Amount"));
            // In the cart the wood is out of the shop's stock (shown once, not twice).
            string inCart = Screen(output, Buy + "BuyItemList/0");
            Assert.Contains("inCart=1", inCart);
            // The shop's row shows its stock of 50 minus what sits in the cart: with 24 wood in
            // the cart it reads 26.
            Assert.Equal((50 - wood).ToString(), TextAfter(inCart, "Icon_Wood", "TextCount"));

            // Not enough gold: both goods stay in the cart and no gold is taken.
            string refused = output.Substring(output.IndexOf("> screen " + Buy + "BuyCartList\n", StringComparison.Ordinal));
            // Cut the output at the cart's screen command so the gold read next is the dump
            // printed after the refused purchase, not the first one.
            Assert.Contains("BuyCartList GList items=2", refused);
            // The gold is unchanged by the refused purchase.
            Assert.Equal(gold.ToString(), TextAfter(refused, "Text_GoldCurrency", "Text_GoldCurrency"));

            // Paid: the wood left the shop's list count and the gold went.
            string bought = Screen(output, Buy + "BuyItemList");
            // Stone was taken out of the cart before paying, so its stock is back at the full 50.
            Assert.Equal((50 - wood).ToString(), TextAfter(bought, "Icon_Wood", "TextCount"));
            Assert.Equal("50", TextAfter(bought, "Icon_Stone", "TextCount"));
            // Cut again at the item list's screen command to reach the third gold dump, printed
            // after paying.
            string after = output.Substring(output.IndexOf("> screen " + Buy + "BuyItemList\n", StringComparison.Ordinal));
            // Gold left is the gold minus the wood's price: 487 - 24 × 20 = 7.
            Assert.Equal((gold - wood * 20).ToString(), TextAfter(after, "Text_GoldCurrency", "Text_GoldCurrency"));
            // The reset cleared both picks; the later pick of stone comes after this dump.
            Assert.DoesNotContain("inCart=1", Screen(output, Buy + "List_AutoBuy"));
            // Confirming auto-buy returns the view to the shop tab.
            Assert.Contains("selected", Screen(output, Buy + "Btn_TabShop"));

            var save = game.Save(0);
            Assert.Equal(gold - wood * 20, (double)save["playerData"]["GoldCurrency"]);
            // Material 5 is the wood the Rules tests call Wood; the bought amount is added to the
            // stock held before.
            Assert.Equal(woodBefore + wood, (double)save["MaterialObjects"]["5"]);
            // The save keeps the shop's stock under its own keys, 1 for wood and 2 for stone here,
            // not under the table ids.
            Assert.Equal(50 - wood, (int)save["ShopDynamicStock"]["1"]);
            Assert.Equal(50, (int)save["ShopDynamicStock"]["2"]);
            // Paying emptied the cart, so nothing is saved in it.
            Assert.Empty(save["ShopCartTableIds"].AsArray());
            Assert.Equal(1, (int)save["ShopRefreshCount"]);
            // Auto-buy is saved as two parallel arrays, the goods' table ids and their costs:
            // stone, 6 at 30, is the one left picked.
            Assert.Equal("[6]", save["ShopAutoBuyTableIds"].ToJsonString());
            Assert.Equal("[30]", save["ShopAutoBuyCosts"].ToJsonString());
        }

        /// <summary>
        /// Buys the first auction offer, checks it cannot be opened again, then moves the saved
        /// refresh time into the past and restarts to see the offers renewed without costing gold.
        /// </summary>
        [Fact]
        public void Job40_BuyAnAuctionOffer_TheHourRenewsTheOffers()
        {
            var game = new GameProcess();
            string output = game.Run(Commands(NewGameWithShop,
                "screen " + Buy + "List_Auction",
                "click " + Buy + "List_Auction/0", "wait 0.1",
                "screen Window_ShopItemDetailSingle",
                "click Window_ShopItemDetailSingle/SelectButton", "wait 0.2",
                "screen " + Buy + "List_Auction/0",
                // A bought offer opens nothing more.
                "click " + Buy + "List_Auction/0", "wait 0.1",
                "screen Window_ShopItemDetailSingle", CloseViewSaveAndExit));

            // The offer's window gives its name, its total price and how many of the good are
            // already owned.
            string offer = Screen(output, "Window_ShopItemDetailSingle");
            Assert.NotEqual("", TextAfter(offer, "Text_Name", "Text_Name"));
            int cost = int.Parse(TextAfter(offer, "Text_TotalPrice", "Text_TotalPrice"));
            // The owned count is printed as "Owned: " followed by the number; only the number is
            // kept.
            double owned = double.Parse(TextAfter(offer, "Text_OwnNumber", "Text_OwnNumber").Replace("Owned: ", ""));
            Assert.Contains("Status=Purchased", Screen(output, Buy + "List_Auction/0"));
            // A bought offer opens no window, so the later screen command on that window reports
            // nothing there.
            Assert.Contains("error: nothing at Window_ShopItemDetailSingle", output);

            var save = game.Save(0);
            var slot = save["ShopAuctionData"]["Slots"][0];
            Assert.True((bool)slot["IsPurchased"]);
            Assert.Equal(cost, (int)slot["TotalCost"]);
            // The bought count is added to what was owned, under the offer's table id in the saved
            // materials.
            Assert.Equal(owned + (int)slot["Count"], (double)save["MaterialObjects"][((int)slot["TableId"]).ToString()]);
            Assert.Equal(1, (int)save["playerData"]["TotalAuctionPurchases"]);
            // Kept to show below that renewing the offers costs no gold.
            double gold = (double)save["playerData"]["GoldCurrency"];

            // The offers are renewed on the hour of the wall clock: come back as if that hour had passed.
            var due = DateTime.Parse((string)save["ShopAuctionData"]["NextRefreshTime"]).AddHours(-1);
            // The "s" format writes a sortable date and time that DateTime.Parse reads back in the
            // next run.
            save["ShopAuctionData"]["NextRefreshTime"] = due.ToString("s");
            // The edited save is written back before the second run so the game loads it.
            game.WriteSave(0, save);
            output = game.Run(Commands(StartGame, "wait 1",
                "click Panel_Main/Panel_Camp/Btn_Shop", "wait 0.5",
                "screen " + Buy + "List_Auction", "screen " + Buy + "Text_TimeRefresh", CloseViewSaveAndExit));

            string renewed = Screen(output, Buy + "List_Auction");
            // Renewing replaces the bought slot with three fresh offers.
            Assert.Contains("List_Auction GList items=3", renewed);
            Assert.DoesNotContain("Purchased", renewed);
            // The countdown to the next renewal shows minutes and seconds under an hour.
            Assert.Matches(@"^[0-5]\d:[0-5]\d$", TextAfter(Screen(output, Buy + "Text_TimeRefresh"), "Text_TimeRefresh", "Text_TimeRefresh"));
            save = game.Save(0);
            Assert.All(save["ShopAuctionData"]["Slots"].AsArray(), s => Assert.False((bool)s["IsPurchased"]));
            // The renewal moved the next refresh time into the future.
            Assert.True(DateTime.Parse((string)save["ShopAuctionData"]["NextRefreshTime"]) > DateTime.Now);
            Assert.Equal(gold, (double)save["playerData"]["GoldCurrency"]);
        }

        /// <summary>
        /// Sells both pieces of equipment and some gemstones for gold, puts one piece and eleven
        /// gemstones on the board, then waits in camp for passengers to buy the board empty.
        /// </summary>
        [Fact]
        public void Job41_SellForGold_ConsignToTheBoardThatPassengersBuyFrom()
        {
            var game = new GameProcess();
            // Passengers come once the tavern stands: build it too.
            var start = Commands(NewGameWithShop, "click Panel_MainFront/ShopView/closeButton", "click Panel_Main/Panel_Camp/Btn_Tavern", "wait 0.5",
                "click Window_Upgrade_Wood/Btn_Confirm", "wait 3", SkipGuide, "wait 0.1",
                "click Panel_Main/Panel_Camp/Btn_Shop", "wait 0.5");
            // The sell list: equipment first, then items by rarity (Badge 6, Dragon Scale 5, Master Manual 4, Gemstone 3, ...).
            string output = game.Run(Commands(start,
                "click Panel_MainFront/ShopView/Btn_TabSell", "wait 0.1",
                "screen " + Sell + "SellItemList",
                "click " + Sell + "SellItemList/0",
                "click " + Sell + "SellItemList/5", "wait 0.1",
                "screen Window_ShopItemDetail",
                // The slider at its far right offers every gemstone; at its far left one, and ten more.
                "set Window_ShopItemDetail/BuySlider 100", "screen Window_ShopItemDetail/BuySlider", "set Window_ShopItemDetail/BuySlider 0",
                "click Window_ShopItemDetail/+10Button", "click Window_ShopItemDetail/SelectButton",
                "screen " + Sell + "TotalPrice",
                "click " + Sell + "SellButton", "wait 0.1",
                "screen " + Sell + "SellItemList/4",
                "click " + Sell + "SellItemList/0",
                "click " + Sell + "SellItemList/4",
                "click Window_ShopItemDetail/+10Button", "click Window_ShopItemDetail/SelectButton",
                "click " + Sell + "Btn_OnBoard", "wait 0.1",
                "screen " + Sell + "List_BoardSelling",
                "screen " + Sell + "Text_BoardLimit", CloseViewSaveAndExit));

            string list = Screen(output, Sell + "SellItemList");
            // Two equipment rows head the sell list.
            Assert.Equal(2, list.Split('\n').Count(l => l.Contains("Icon_Eq")));
            double gems = double.Parse(TextAfter(list, "Icon_Gemstone", "TextCount"));
            string detail = Screen(output, "Window_ShopItemDetail");
            Assert.Equal("Gemstone", TextAfter(detail, "Text_Name", "Text_Name"));
            int price = int.Parse(TextAfter(detail, "Text_Price", "Text_Price"));
            // The detail window opens at one gemstone, so its total equals the unit price.
            Assert.Equal(price.ToString(), TextAfter(detail, "Text_TotalPrice", "Text_TotalPrice"));   // one gemstone's worth on opening
            // Pushing the slider to 100 offers every gemstone owned.
            Assert.Equal("x" + gems, TextAfter(Screen(output, "Window_ShopItemDetail/BuySlider"), "grip", "Text_Amount"));
            int total = int.Parse(TextAfter(Screen(output, Sell + "TotalPrice"), "TotalPrice", "TotalPrice"));
            // The total holds the first equipment row as well as the 11 gemstones, one from the
            // slider's far left plus ten, so it is more than 11 × price.
            Assert.True(total > 11 * price);
            // With one equipment row sold, the gemstones move up to row 4, and their count is down
            // by the 11 sold.
            Assert.Equal((gems - 11).ToString(), TextAfter(Screen(output, Sell + "SellItemList/4"), "Icon_Gemstone", "TextCount"));
            string board = Screen(output, Sell + "List_BoardSelling");
            Assert.Contains("List_BoardSelling GList items=2", board);
            // The second 11 gemstones went to the board, beside the remaining piece of equipment.
            Assert.Equal("11", TextAfter(board, "Icon_Gemstone", "TextCount"));
            // Two of the board's three places are taken.
            Assert.Equal("2/3", TextAfter(Screen(output, Sell + "Text_BoardLimit"), "Text_BoardLimit", "Text_BoardLimit"));

            var save = game.Save(0);
            // Neither piece of equipment is left with the player: one was sold and one is on the
            // board.
            Assert.Empty(save["EquipmentObjects"].AsArray());
            // Material 104 holds the gemstones: 11 sold and 11 on the board, 22 fewer in all.
            Assert.Equal(gems - 22, (double)save["MaterialObjects"]["104"]);
            Assert.Equal(2, save["ShopBoardItems"].AsArray().Count);
            // Kept as the base for the board's earnings checked after the second run.
            double gold = (double)save["playerData"]["GoldCurrency"];

            // Later, in camp, passers-by buy what is on the board.
            output = game.Run(Commands(StartGame, "wait 600",
                "click Panel_Main/Panel_Camp/Btn_Shop", "wait 0.5", "click Panel_MainFront/ShopView/Btn_TabSell", "wait 0.1",
                "screen " + Sell + "Text_BoardLimit", CloseViewSaveAndExit));
            // Ten minutes in camp emptied the board.
            Assert.Equal("0/3", TextAfter(Screen(output, Sell + "Text_BoardLimit"), "Text_BoardLimit", "Text_BoardLimit"));
            save = game.Save(0);
            Assert.Empty(save["ShopBoardItems"].AsArray());
            // The board pays three times the sell price: 11 gemstones alone bring 33 x their price.
            Assert.True((double)save["playerData"]["GoldCurrency"] >= gold + 33 * price);
        }

        // The rules the jobs rest on, on the game's singletons in this process (kept out of parallel runs).
        [Collection("InProcessGame")]
        public class Rules
        {
            /// <summary>
            /// Table ids and unit costs of wood and stone; the shop keys its aggregate stock, cart
            /// and auto-buy by the pair of id and cost.
            /// </summary>
            private const int Wood = 5, WoodCost = 20, Stone = 6, StoneCost = 30;

            // A level-0 shop with full stock, a fresh auction and refresh count, and the given gold.
            private static ShopManager Shop(double gold = 0, double playMinutes = 10)
            {
                // PlayTime sets the game minutes that restock times and the refresh reset are
                // measured in; ten minutes by default.
                var data = new PlayerData { GoldCurrency = gold, StartTime = DateTime.Now, PlayTime = TimeSpan.FromMinutes(playMinutes) };
                data.BuildingLevels[BuildingType.Shop] = 0;
                // Every test replaces the singleton's player data, so no state from an earlier
                // test reaches the shop.
                PlayerDataManager.Instance.PlayerData = data;
                // An empty inventory, so material quantities count only what a test buys.
                ItemManager.Instance.SetAllItem(new Dictionary<int, double>());
                var shop = ShopManager.Instance;
                // No saved stock and no cart: the shop starts from full stock.
                shop.LoadFromSave(null, 0, null);
                shop.LoadBoardFromSave(null);
                shop.LoadAuctionFromSave(new ShopAuctionSaveData());
                shop.LoadShopRefreshCount(0, 0);
                shop.LoadAutoBuySelection(null, null);
                return shop;
            }

            /// <summary>
            /// Taking stock is all or nothing, a refund returns it, and a cart loaded from a save
            /// goes back into the stock.
            /// </summary>
            [Fact]
            public void CartStockIsTakenWholeOrNotAtAll_AndComesBackOnRefundOrLoad()
            {
                var shop = Shop();
                // 51 is more than the 50 in stock, so the call fails and leaves the stock whole.
                Assert.False(shop.TryConsumeAggregateStock(Wood, WoodCost, 51, 0));
                Assert.Equal(50, shop.GetAggregateStock(Wood, WoodCost, 0));
                Assert.True(shop.TryConsumeAggregateStock(Wood, WoodCost, 30, 0));
                // 50 - 30 = 20 left.
                Assert.Equal(20, shop.GetAggregateStock(Wood, WoodCost, 0));
                shop.RefundAggregateStock(Wood, WoodCost, 30, 0);
                Assert.Equal(50, shop.GetAggregateStock(Wood, WoodCost, 0));

                // A cart kept in a save was already out of the stock: loading puts it back and empties the cart.
                Assert.True(shop.TryConsumeAggregateStock(Wood, WoodCost, 30, 0));
                // The saved tuple holds the stock, the next restock minute and a third value not
                // used here.
                var (stock, next, _) = shop.GetSaveData();
                // The stock saved still lacks the 30 in the cart; loading the cart of 30 with it
                // adds them back to 50 and leaves the cart empty.
                shop.LoadFromSave(stock, next, new Dictionary<(int, int), int> { [(Wood, WoodCost)] = 30 });
                Assert.Equal(50, shop.GetAggregateStock(Wood, WoodCost, 0));
                Assert.Empty(shop.ShoppingCart);
            }

            /// <summary>
            /// Reading the countdown of an overdue restock neither moves the due time nor restocks.
            /// </summary>
            [Fact]
            public void AnOverdueRestockStaysDue_WhenTheCountdownIsRead()
            {
                var shop = Shop();
                // Emptying the wood makes the restock visible: only a restock can bring it back.
                Assert.True(shop.TryConsumeAggregateStock(Wood, WoodCost, 50, 0));
                // A save whose restock fell due at minute 5 of the 10 played: the countdown reads zero until the tick restocks.
                shop.LoadFromSave(shop.GetSaveData().DynamicStock, 5, null);
                // Overdue by five minutes, the remaining time is zero, not negative.
                Assert.Equal(TimeSpan.Zero, shop.GetRefillRemainingTime());
                // The due minute stays at 5, not pushed ahead by the read.
                Assert.Equal(5, shop.NextRefillGameMinutes);
                // Still empty: reading the countdown does not restock.
                Assert.Equal(0, shop.GetAggregateStock(Wood, WoodCost, 0));
            }

            [Fact]
            public void RefreshCostRisesByTenThousand_AndFallsBackAtTheTwoHourMark()
            {
                var shop = Shop();
                // With no refresh yet the cost is 10000; it grows by 10000 per refresh, so two
                // refreshes make it 30000.
                Assert.Equal(10000, shop.GetShopRefreshCost());
                shop.IncreaseShopRefreshCount();
                shop.IncreaseShopRefreshCount();
                Assert.Equal(30000, shop.GetShopRefreshCost());
                // Play time passes the 120-minute mark, which resets the count, so the cost falls
                // back to 10000 without any other call.
                PlayerDataManager.Instance.PlayerData.PlayTime = TimeSpan.FromMinutes(121);
                Assert.Equal(10000, shop.GetShopRefreshCost());
                // After the reset at 120 minutes the next one comes at 240.
                Assert.Equal(240d, shop.GetShopNextResetMinutes());
            }

            [Fact]
            public void AutoBuySelectionToggles_Resets_AndLoadsOnlyGoodsTheShopSells()
            {
                var shop = Shop();
                shop.ToggleAutoBuySelection(Wood, WoodCost);
                shop.ToggleAutoBuySelection(Stone, StoneCost);
                // A second toggle of wood removes it, leaving only stone.
                shop.ToggleAutoBuySelection(Wood, WoodCost);
                Assert.Equal(new[] { (Stone, StoneCost) }, shop.GetAutoBuySaveData());
                shop.ClearAutoBuySelection();
                // Clearing empties the selection.
                Assert.Empty(shop.AutoBuyKeys);

                // Magic crystal (103) is sold from shop level 1; the unpaired cost is dropped.
                shop.LoadAutoBuySelection(new List<int> { Wood, 103, Stone }, new List<int> { WoodCost, 150 });
                // 103 is not sold at level 0 and is dropped; stone has no cost paired with it in
                // the second list and is dropped too, leaving wood.
                Assert.Equal(new[] { (Wood, WoodCost) }, shop.GetAutoBuySaveData());
            }

            /// <summary>
            /// At a restock auto-buy takes the whole stock of every chosen good, and only when the
            /// gold pays for all of them together.
            /// </summary>
            [Fact]
            public void AtRestockAutoBuyTakesAllTheChosenStock_OnlyWhenTheGoldPaysForAll()
            {
                // Gold is 50 × 20 + 50 × 30 - 1 = 2499, one short of buying both full stocks.
                var shop = Shop(gold: 50 * WoodCost + 50 * StoneCost - 1);
                UIPackage.AddPackage("FGUI/MainPackage");
                // The restock below runs with a ShopView created from the MainPackage; the finally
                // block disposes its two tabs and the view.
                var view = new ShopView(UIPackage.CreateObject("MainPackage", "ShopView").asCom);
                try
                {
                    shop.ToggleAutoBuySelection(Wood, WoodCost);
                    shop.ToggleAutoBuySelection(Stone, StoneCost);
                    // 2499 is less than the 2500 both stocks cost, so nothing is bought: wood
                    // stock stays at 50 and none is owned.
                    shop.ResetStock();
                    Assert.Equal(50, shop.GetAggregateStock(Wood, WoodCost, 0));
                    Assert.Equal(0, ItemManager.Instance.GetMaterialQuantity(Wood));

                    // Stone is toggled off, so wood alone, at 1000, is within the gold.
                    shop.ToggleAutoBuySelection(Stone, StoneCost);
                    shop.ResetStock();
                    Assert.Equal(0, shop.GetAggregateStock(Wood, WoodCost, 0));
                    Assert.Equal(50, ItemManager.Instance.GetMaterialQuantity(Wood));
                    // 2499 - 1000 = 1499, which is 50 × 30 - 1.
                    Assert.Equal(50 * StoneCost - 1, PlayerDataManager.Instance.GoldCurrency);
                }
                finally
                {
                    view.GetTab(TabType.Buy).Dispose();
                    view.GetTab(TabType.Sell).Dispose();
                    view.Dispose();
                }
            }

            [Fact]
            public void AuctionOfferIsRefusedWithoutTheGold_ThenBoughtOnce()
            {
                // With no gold the purchase is refused and changes nothing.
                var shop = Shop(gold: 0);
                var slot = shop.AuctionItems[0];
                Assert.False(shop.TryPurchaseAuctionItem(0));
                Assert.False(slot.IsPurchased);
                Assert.Equal(0, PlayerDataManager.Instance.GoldCurrency);

                // Exactly the offer's price, so a purchase leaves the gold at zero.
                PlayerDataManager.Instance.AddGold(slot.TotalCost);
                Assert.True(shop.TryPurchaseAuctionItem(0));
                Assert.True(slot.IsPurchased);
                Assert.Equal(0, PlayerDataManager.Instance.GoldCurrency);
                Assert.Equal(slot.Count, ItemManager.Instance.GetMaterialQuantity(slot.TableId));
                Assert.Equal(1, PlayerDataManager.Instance.PlayerData.TotalAuctionPurchases);
                PlayerDataManager.Instance.AddGold(slot.TotalCost);
                // A bought offer is refused even when the gold is there.
                Assert.False(shop.TryPurchaseAuctionItem(0));
            }

            [Fact]
            public void AuctionOffersStayUntilTheirHour_ThenAreRenewed()
            {
                var shop = Shop();
                // A slot saved as already bought, used to tell a kept offer from a renewed one.
                var bought = new ShopAuctionSlotSaveData { AuctionKey = 1, TableId = 103, Count = 3, TotalCost = 360, IsPurchased = true };
                var nextHour = shop.AuctionNextRefreshTime;
                // A fresh auction is due to renew within the coming hour.
                Assert.True(nextHour > DateTime.Now && nextHour <= DateTime.Now.AddHours(1));

                shop.LoadAuctionFromSave(new ShopAuctionSaveData { Slots = { bought }, NextRefreshTime = nextHour });
                // Its refresh time has not passed, so the saved slot is kept as it is, still
                // bought.
                Assert.True(shop.AuctionItems.Single().IsPurchased);

                // An hour earlier the refresh time has passed, so loading renews the slots.
                shop.LoadAuctionFromSave(new ShopAuctionSaveData { Slots = { bought }, NextRefreshTime = nextHour.AddHours(-1) });
                Assert.Equal(3, shop.AuctionItems.Count);
                Assert.DoesNotContain(shop.AuctionItems, s => s.IsPurchased);
                // After renewal the next refresh is again the coming hour, the one read above.
                Assert.Equal(nextHour, shop.AuctionNextRefreshTime);
            }

            [Fact]
            public void ABoardItemPaysThreeTimesItsSellPrice_Once()
            {
                var shop = Shop(gold: 0);
                var wood = new ShopBoardItemSaveData { ItemId = Wood, Amount = 50 };
                shop.LoadBoardFromSave(new List<ShopBoardItemSaveData> { wood });
                // Kept to try to buy the same item again once it has left the board.
                var boardItem = shop.BoardItems[0];

                // Wood sells for 5; a level-0 shop adds no bonus.
                Assert.Equal(5 * 3 * 50, shop.PurchaseRandomBoardItem());
                // 5 × 3 × 50 = 750 gold paid for the board's wood.
                Assert.Equal(750, PlayerDataManager.Instance.GoldCurrency);
                Assert.Empty(shop.BoardItems);
                // An item already sold from the board pays nothing again.
                Assert.Equal(0, shop.PurchaseBoardItem(boardItem));
                // With the board empty a random purchase pays nothing.
                Assert.Equal(0, shop.PurchaseRandomBoardItem());
            }
        }
    }

}
