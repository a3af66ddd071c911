/*
 * Drives the shop's purchase tab. It fills a list of buyable goods grouped by (item id, base
 * cost), a shopping cart, an optional auction list, an optional auto-buy selection list and an NPC
 * speech bubble. Stock, cart and auto-buy data live in ShopManager. Putting goods in the cart
 * takes them out of that stock at once, and removing them or hiding the tab refunds them, so the
 * cart total and the stock counts must change together. Cart totals, checkout and auto-buy all
 * price a unit as base cost times one minus the shop-level discount, rounded and kept at least 1.
 * EventManager events rebuild the lists when stock changes, and Show/Hide start and stop the
 * auction countdown, refresh tooltip and dialog loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using cfg.Camp;
using cfg.Prop;
using cfg.Shop;
using UnityEngine;

/// <summary>
/// 采购标签页管理脚本
/// 负责初始化采购界面，处理采购商品列表显示、购物车管理、商品点击等事件
/// </summary>
public class TabBuy : TabBase
{
    /// <summary>
    /// Parent view; its RefreshGoldCurrency is called after checkout, auction and auto-buy
    /// purchases so the shown gold balance matches the spent amount.
    /// </summary>
    private ShopView _shopView;

    #region GComponent

    /// <summary>
    /// 采购商品列表组件
    /// </summary>
    private GList _buyItemList;

    /// <summary>
    /// 购物车商品列表组件
    /// </summary>
    private GList _buyCartList;

    /// <summary>
    /// 拍卖商品列表组件
    /// </summary>
    private GList _auctionList;

    /// <summary>
    /// 购买按钮组件
    /// </summary>
    private GButton _buyButton;

    /// <summary>
    /// 购物车总价文本显示组件
    /// </summary>
    private GTextField _cartTotalPriceText;

    /// <summary>
    /// 拍卖刷新时间文本组件
    /// </summary>
    private GTextField _auctionTimeText;

    #endregion

    #region Window

    /// <summary>
    /// 聚合商品详情窗口实例
    /// </summary>
    private ShopItemInfoWindow _shopItemInfoWindow;

    /// <summary>
    /// 拍卖条目详情窗口实例
    /// </summary>
    private ShopAuctionItemInfoWindow _shopAuctionItemInfoWindow;

    /// <summary>
    /// 当前选中的商品按钮
    /// </summary>
    private GButton _curSelectButton;

    #endregion

    // 购物车（结构为：Key: (TableId 名称ID ,Cost 商品价格), Value = 购物数量）
    private Dictionary<(int, int), int> _shoppingCart => ShopManager.Instance != null ? ShopManager.Instance.ShoppingCart : _emptyCart;
    /// <summary>
    /// 购物车总价
    /// </summary>
    private int _cartTotalPrice;

    #region NPC对话

    /// <summary>
    /// 对话计时器协程
    /// </summary>
    private Coroutine _dialogTimerCoroutine;

    /// <summary>
    /// 打字机协程
    /// </summary>
    private Coroutine _typeWriterCoroutine;

    /// <summary>
    /// 拍卖刷新计时器协程
    /// </summary>
    private Coroutine _auctionTimerCoroutine;

    #region Transition

    /// <summary>
    /// 对话框打开动画
    /// </summary>
    private Transition _dialogOpenTran;

    /// <summary>
    /// 对话框关闭动画
    /// </summary>
    private Transition _dialogCloseTran;

    /// <summary>
    /// 金币不足动画
    /// </summary>
    private Transition _noEnoughGoldTran;

    #endregion

    /// <summary>
    /// NPC对话文本显示组件
    /// </summary>
    private GTextField _dialogText;

    #endregion

    #region 刷新

    /// <summary>
    /// 刷新按钮组件
    /// </summary>
    private GButton _btnRefresh;

    /// <summary>
    /// 刷新价格文本显示组件
    /// </summary>
    private GTextField _refreshPriceText;

    /// <summary>
    /// 刷新按钮冷却状态标志
    /// </summary>
    private bool _isRefreshOnCooldown;

    #endregion

    #region 自动购买

    /// <summary>
    /// 自动购买清单组件
    /// </summary>
    private GList _autoBuyList;

    /// <summary>
    /// 自动购买重置按钮
    /// </summary>
    private GButton _autoBuyResetBtn;

    /// <summary>
    /// 自动购买确认按钮
    /// </summary>
    private GButton _autoBuyConfirmBtn;

    /// <summary>
    /// 商店选项卡控制器
    /// </summary>
    private Controller _autoTabController;

    #endregion

    /// <summary>
    /// 采购标签页类构造函数
    /// </summary>
    /// <param name="panel">采购面板FairyGUI组件</param>
    /// <param name="shopView">所属商店视图</param>
    public TabBuy(GComponent panel, ShopView shopView)
    {
        // _menu must be assigned before InitComponent, which looks up every child by name on it.
        _menu = panel;
        _shopView = shopView;
        InitComponent(); // 初始化组件
    }

    /// <summary>
    /// 组件初始化方法
    /// 绑定采购界面各种按钮事件（采购列表、购物车列表、拍卖列表、购买按钮、NPC对话框）
    /// </summary>
    private void InitComponent()
    {
        #region 绑定事件

        // 绑定采购列表组件
        _buyItemList = _menu.GetChild("BuyItemList").asList;
        // BuyItemList, BuyCartList, BuyButton, Text_CartTotalPrice and Text_Dialog are read
        // without null checks, so the panel must contain them; the auction, refresh and auto-buy
        // children and the AutoTab controller are wired only when present.
        _buyItemList.onClickItem.Add(OnBuyItemClicked);
        _buyItemList.onRightClickItem.Add(OnBuyItemRightClicked);

        // 绑定购物车列表组件
        _buyCartList = _menu.GetChild("BuyCartList").asList;
        _buyCartList.onClickItem.Add(OnCartItemClicked);

        // 绑定拍卖列表组件
        _auctionList = _menu.GetChild("List_Auction")?.asList;
        if (_auctionList != null)
        {
            _auctionList.onClickItem.Add(OnAuctionItemClicked);
            _auctionList.onRightClickItem.Add(OnAuctionItemRightClicked);
        }

        // 绑定购买按钮
        _buyButton = _menu.GetChild("BuyButton").asButton;
        _buyButton.onClick.Add(OnBuyButtonClicked);

        // 绑定相关文本组件
        _cartTotalPriceText = _menu.GetChild("Text_CartTotalPrice").asTextField;
        _auctionTimeText = _menu.GetChild("Text_TimeRefresh")?.asTextField;
        _btnRefresh = _menu.GetChild("Btn_Refresh")?.asButton;
        if (_btnRefresh != null)
        {
            _btnRefresh.onClick.Add(OnRefreshButtonClicked);
        }
        _refreshPriceText = _menu.GetChild("Text_RefreshPrice")?.asTextField;
 
        _autoBuyList = _menu.GetChild("List_AutoBuy")?.asList;
        if (_autoBuyList != null)
        {
            _autoBuyList.onClickItem.Add(OnAutoBuyItemClicked);
        }
        _autoBuyResetBtn = _menu.GetChild("Btn_AutoReset")?.asButton;
        if (_autoBuyResetBtn != null)
        {
            _autoBuyResetBtn.onClick.Add(OnAutoResetClicked);
        }
        _autoBuyConfirmBtn = _menu.GetChild("Btn_AutoConfirm")?.asButton;
        if (_autoBuyConfirmBtn != null)
        {
            _autoBuyConfirmBtn.onClick.Add(OnAutoConfirmClicked);
        }
        // The AutoTab controller switches between the buying page (0) and the auto-buy selection
        // page (1); see OnAutoTabChanged.
        _autoTabController = _menu.GetController("AutoTab");
        if (_autoTabController != null)
        {
            _autoTabController.onChanged.Add(OnAutoTabChanged);
        }

        // 获取NPC对话框动画
        _dialogOpenTran = _menu.GetTransition("DialogOpen");
        _dialogCloseTran = _menu.GetTransition("DialogClose");
        // The not-enough-gold transition is played by each purchase path that fails for gold; call
        // sites stop it first so a repeated click restarts it from the beginning.
        _noEnoughGoldTran = _menu.GetTransition("NotEnoughtGold");
        _dialogText = _menu.GetChild("Text_Dialog").asTextField;

        #endregion

        // Both lists are built once here so the tab has content before its first Show; afterwards
        // events and timers rebuild them.
        RefreshBuyList(); // 刷新采购列表
        RefreshAuctionList(); // 刷新拍卖列表
    }

    /// <summary>
    /// 注册事件监听方法
    /// </summary>
    protected override void RegisterListener()
    {
        // ShopStockChanged rebuilds both the buy list and the auction list, ShopStockRestored runs
        // the auto-buy pass, and RefreshGoldCurrency recolours the refresh price and button.
        EventManager.Instance.RegisterEvent(EventType.ShopStockChanged, RefreshBuyList);
        EventManager.Instance.RegisterEvent(EventType.ShopStockChanged, RefreshAuctionList);
        EventManager.Instance.RegisterEvent(EventType.ShopCartDisposeRequest, DisposeShoppingCart);
        EventManager.Instance.RegisterEvent(EventType.AuctionTimerTick, UpdateAuctionTimeText);
        EventManager.Instance.RegisterEvent(EventType.RefreshGoldCurrency, UpdateRefreshPriceUI);
        EventManager.Instance.RegisterEvent(EventType.ShopStockRestored, OnShopStockRestored);
    }

    /// <summary>
    /// 反注册事件监听方法
    /// </summary>
    protected override void UnRegisterListener()
    {
        // Mirrors RegisterListener one for one, passing the same method groups so each removal
        // matches its registration.
        EventManager.Instance.RemoveEvent(EventType.ShopStockChanged, RefreshBuyList);
        EventManager.Instance.RemoveEvent(EventType.ShopStockChanged, RefreshAuctionList);
        EventManager.Instance.RemoveEvent(EventType.ShopCartDisposeRequest, DisposeShoppingCart);
        EventManager.Instance.RemoveEvent(EventType.AuctionTimerTick, UpdateAuctionTimeText);
        EventManager.Instance.RemoveEvent(EventType.RefreshGoldCurrency, UpdateRefreshPriceUI);
        EventManager.Instance.RemoveEvent(EventType.ShopStockRestored, OnShopStockRestored);
    }

    /// <summary>
    /// 显示采购标签页
    /// </summary>
    public void Show()
    {
        base.Show();
        // The auction is regenerated first if its period has passed, so the countdown and the list
        // below read the new slots.
        ShopManager.Instance.EnsureAuctionRefreshed();
        UpdateAuctionTimeText();
        RefreshAuctionList();
        StartAuctionRefreshTimer();
        RefreshBuyCart();
        UpdateRefreshPriceUI();
        // A repeat count of 0 makes the FairyGUI timer fire every second until Hide removes the
        // same callback.
        Timers.inst.Add(1f, 0, UpdateRefreshTimeTooltip);
        // A running dialog loop is stopped before a new one starts, so repeated Show calls leave
        // only one loop.
        if (_dialogTimerCoroutine != null)
        {
            StopCoroutine(_dialogTimerCoroutine);
        }
        _dialogTimerCoroutine = StartCoroutine(DialogTimerRoutine()); // 开始NPC对话计时
    }

    /// <summary>
    /// 隐藏采购标签页
    /// </summary>
    public void Hide()
    {
        base.Hide();
        StopAuctionRefreshTimer();
        Timers.inst.Remove(UpdateRefreshTimeTooltip);
        if (_dialogTimerCoroutine != null)
        {
            StopCoroutine(_dialogTimerCoroutine); // 停止NPC对话计时
            _dialogTimerCoroutine = null;
        }
        if (_typeWriterCoroutine != null)
        {
            StopCoroutine(_typeWriterCoroutine); // 停止打字机协程
            _typeWriterCoroutine = null;
        }

        // Hiding refunds every carted item to the stock and resets the total, so a cart never
        // outlives the visible tab.
        DisposeShoppingCart();
        _shopItemInfoWindow?.HideWindow(); // 隐藏聚合商品详情窗口
        _shopAuctionItemInfoWindow?.HideWindow(); // 隐藏拍卖详情窗口
        UIManager.Instance.HideItemInfoWindow();
    }

    /// <summary>
    /// 释放购物车所有商品
    /// </summary>
    private void DisposeShoppingCart()
    {
        // An empty cart needs no refunds and leaves the total text as it is.
        if (_shoppingCart == null || _shoppingCart.Count == 0)
            return;

        // The keys are copied first because RemoveItemFromCartAndRefund deletes each entry from
        // the dictionary, which would break an enumeration over the live key collection.
        foreach (var kv in new List<(int id, int cost)>(_shoppingCart.Keys))
        {
            RemoveItemFromCartAndRefund(kv.id, kv.cost);
        }

        // The explicit clear and reset to zero make the empty state hold regardless of what the
        // per-entry refunds left.
        _shoppingCart.Clear();
        _cartTotalPrice = 0;
        if (_cartTotalPriceText != null)
        {
            _cartTotalPriceText.text = TextUtil.FormatNumberWithCommas(_cartTotalPrice);
        }
    }

    /// <summary>
    /// 初始化商品详情窗口
    /// 单例加载购物商品详情窗口
    /// </summary>
    private void InitItemInfoWindow()
    {
        // Created on first use and then kept; the early return also keeps OnAddToCart from being
        // subscribed twice.
        if (_shopItemInfoWindow != null) return;

        GComponent panel = UIPackage.CreateObject("MainPackage", "Window_ShopItemDetail").asCom;
        _shopItemInfoWindow = new ShopItemInfoWindow(panel);
        // The window's add-to-cart callback goes straight to AddItemsToCart, which consumes stock
        // and updates the cart and total.
        _shopItemInfoWindow.OnAddToCart += AddItemsToCart;
        _menu.AddChild(panel);
        LanguageManager.Instance.UpdateObjectText(panel);
    }

    /// <summary>
    /// 初始化拍卖详情窗口
    /// 单例加载拍卖品详情窗口
    /// </summary>
    private void InitAuctionItemInfoWindow()
    {
        // Same lazy pattern; purchases confirmed in this window come back through
        // OnAuctionPurchaseConfirmed with the slot index.
        if (_shopAuctionItemInfoWindow != null) return;

        GComponent panel = UIPackage.CreateObject("MainPackage", "Window_ShopItemDetailSingle").asCom;
        _shopAuctionItemInfoWindow = new ShopAuctionItemInfoWindow(panel);
        _shopAuctionItemInfoWindow.OnPurchase += OnAuctionPurchaseConfirmed;
        _menu.AddChild(panel);
        LanguageManager.Instance.UpdateObjectText(panel);
    }

    /// <summary>
    /// 刷新采购商品列表
    /// 构建聚合采购清单，按配置 Key 排序，显示数量、购物车状态
    /// </summary>
    public void RefreshBuyList()
    {
        // Buttons come from a pool and are reused, so every per-item setting below (controller
        // page, data, hover handlers) is set again on each rebuild.
        _buyItemList.RemoveChildrenToPool();

        // Snapshot of the cart keys, used only to set the inCart marker on each entry.
        var currentCart = new HashSet<(int, int)>(_shoppingCart.Keys);

        var allDetails = LubanManager.Instance.GetAllShopDetails();
        var shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);

        // 构建一个大列表：把所有价格相同的商品合成一种
        var aggregatedBuyList = BuildAggregatedBuyList(allDetails, shopLevel);

        foreach (var aggregate in aggregatedBuyList)
        {
            // Cart goods were subtracted from this count when they were added, so it is what
            // remains buyable.
            var stock = ShopManager.Instance.GetAggregateStock(aggregate.TableId, aggregate.Cost, shopLevel);
            // The cart's goods were already taken out of the shop stock when they went into the
            // cart, so the stock is shown as is. An entry whose whole stock is in the cart is hidden.
            var displayStock = stock;
            if (displayStock <= 0) continue;

            var btn = _buyItemList.AddItemFromPool().asButton;

            // 控制器控制是否已加入购物车
            var ctrl = btn.GetController("inCart");
            if (ctrl != null)
            {
                // Page 1 of the inCart controller marks an entry that has goods in the cart; page
                // 0 is the normal look.
                ctrl.selectedIndex = currentCart.Contains((aggregate.TableId, aggregate.Cost)) ? 1 : 0;
            }

            var itemDetail = LubanManager.Instance.GetItemDetail(aggregate.TableId);
            var icon = btn.GetChild("Comp_Icon").asCom;
            UIUtils.SetIcon(icon.GetChild("icon").asLoader, itemDetail);
            UIUtils.SetRare(icon, true, itemDetail.Rare);
            btn.GetChild("TextCount").asTextField.text = displayStock.ToString();

            btn.enabled = true;
            // The aggregate struct is boxed into data; the click handlers read it back with an
            // as-nullable cast.
            btn.data = aggregate;

            // Handlers are cleared first because a pooled button keeps the handlers of its
            // previous use; without this each rebuild would stack another tooltip call.
            btn.onRollOver.Clear();
            btn.onRollOver.Add(() =>
            {
                // 购买单价 = 基础价 × (1 - 折扣)
                var displayPrice = CalculateBuyPrice(aggregate);
                // The discounted unit price is computed at hover time, so it follows the shop
                // level at that moment.
                UIManager.Instance.ShowItemInfoWindow(aggregate.TableId, btn, displayPrice);
            });

            btn.onRollOut.Clear();
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HideItemInfoWindow();
            });
        }
    }

    /// <summary>
    /// 按 <tableId, cost> 聚合出 UI 上的购买项：解锁等级取最小值
    /// </summary>
    private List<AggregateShopItem> BuildAggregatedBuyList(List<ShopDetail> allDetails, int shopLevel)
    {
        // Groups unlocked config rows by (TableId, Cost). Example: rows A (item 5, cost 100,
        // unlock 3) and B (item 5, cost 100, unlock 1) at shop level 3 give one entry with
        // UnlockLevel 1 and A as Representative, since the representative is the first row seen; a
        // row needing level 4 is skipped.
        var dict = new Dictionary<(int, int), AggregateShopItem>();

        for (var i = 0; i < allDetails.Count; i++)
        {
            var d = allDetails[i];


            // 只考虑已解锁的档位
            if (d.UnlockLevel <= shopLevel)
            {
                // The same item at two different base costs yields two separate entries, each with
                // its own stock and price.
                var key = (d.TableId, d.Cost);

                AggregateShopItem agg;
                if (dict.TryGetValue(key, out agg))
                {
                    // 重复的 <TableId, Cost>
                    // 聚合解锁等级取最小的那一个
                    if (d.UnlockLevel < agg.UnlockLevel)
                    {
                        agg.UnlockLevel = d.UnlockLevel;
                    }
                    // AggregateShopItem is a struct, so agg is a copy and the lowered level only
                    // takes effect once written back into the dictionary.
                    dict[key] = agg;
                }
                else
                {
                    // 第一次出现这个组合，新建一条聚合记录
                    dict[key] = new AggregateShopItem
                    {
                        TableId = d.TableId,
                        Cost = d.Cost,
                        UnlockLevel = d.UnlockLevel,
                        Representative = d // 保存详情
                    };
                }
            }
        }

        // Dictionary order carries no meaning, so the list is sorted by the representative row's
        // Key to give a fixed display order.
        var list = new List<AggregateShopItem>(dict.Values);

        // 按代表配置的 Key 排序
        list.Sort((a, b) =>
        {
            // Representative is set for every entry built here, so the comparison never meets a
            // null row.
            return a.Representative.Key.CompareTo(b.Representative.Key);
        });

        return list;
    }

    /// <summary>
    /// 刷新拍卖商品列表
    /// </summary>
    public void RefreshAuctionList()
    {
        // Without an auction list in the panel, all auction display is skipped.
        if (_auctionList == null) return;
        _auctionList.RemoveChildrenToPool();
        // Expired slots are regenerated before they are read.
        ShopManager.Instance.EnsureAuctionRefreshed();

        var auctionItems = ShopManager.Instance.AuctionItems;
        for (var slotIndex = 0; slotIndex < auctionItems.Count; slotIndex++)
        {
            var slot = auctionItems[slotIndex];
            var itemDetail = LubanManager.Instance.GetItemDetail(slot.TableId);
            // Slots whose item id has no config are not shown, but slotIndex still counts them, so
            // btn.data stays an index into ShopManager.AuctionItems.
            if (itemDetail == null) continue;

            var btn = _auctionList.AddItemFromPool().asButton;

            var icon = btn.GetChild("Comp_Icon").asCom;
            UIUtils.SetIcon(icon.GetChild("icon").asLoader, itemDetail);
            UIUtils.SetRare(icon, true, itemDetail.Rare);
            btn.GetChild("TextCount").asTextField.text = slot.Count.ToString();

            var costTf = btn.GetChild("Text_Cost").asTextField;
            // An auction slot shows its full price for the whole Count, not a unit price.
            costTf.text = TextUtil.FormatNumberToKm(slot.TotalCost);
            costTf.color = Color.white;

            // 控制器 "Status" 页面 0=可用, 1=已购买
            var statusCtrl = btn.GetController("Status");
            // Purchased slots stay listed under status page 1; both click handlers ignore them.
            statusCtrl.selectedIndex = slot.IsPurchased ? 1 : 0;

            // The index, not the slot, is stored; the handlers check it against the current
            // AuctionItems count because the list can be regenerated between building and
            // clicking.
            btn.data = slotIndex;
            btn.enabled = true;

            // 悬停显示：传入 "已打折总价"
            btn.onRollOver.Clear();
            btn.onRollOver.Add(() =>
            {
                // 为了兼容 UIManager.ShowItemInfoWindow 的第三个参数
                // 我们直接用 slot.TotalCost 作为最终单价
                UIManager.Instance.ShowItemInfoWindow(slot.TableId, btn, slot.TotalCost);
            });
            btn.onRollOut.Clear();
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HideItemInfoWindow();
            });
        }
        // The auction timer calls this method every second, so the countdown text is kept current
        // through this call.
        UpdateAuctionTimeText();
    }

    /// <summary>
    /// 根据等级拿到折扣，计算聚合商品的“实际单价”
    /// </summary>
    private int CalculateBuyPrice(AggregateShopItem aggregate)
    {
        // Same price rule as AddItemsToCart, RemoveItemFromCartAndRefund, checkout and auto-buy,
        // so the tooltip price matches what is charged.
        int level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        // Example: Cost 100 with SBuyDiscount 0.15 gives RoundToInt(85.0) = 85; Cost 1 with
        // discount 0.6 gives RoundToInt(0.4) = 0, which the Max raises to 1. With no upgrade row
        // the discount stays 0 and the base cost is charged.
        float discount = 0f;
        var upgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        if (upgradeDetail != null)
        {
            // Clamping to 0..1 keeps a config value from raising the price above base (below 0) or
            // making it negative (above 1).
            discount = Mathf.Clamp(upgradeDetail.SBuyDiscount, 0f, 1f);
        }

        // 聚合单价 = 原价 * (1 - 折扣)
        // 这里再加上一个 Mathf.Max(1, …) 确保不会出现 0 金币的情况
        var finalPrice = Mathf.Max(1, Mathf.RoundToInt(aggregate.Cost * (1f - discount)));
        return finalPrice;
    }


    /// <summary>
    /// 商品点击事件处理方法
    /// 若购物车未包含该商品，显示详情窗口并更新选中状态
    /// </summary>
    /// <param name="context">点击事件上下文</param>
    private void OnBuyItemClicked(EventContext context)
    {
        // 获取点击事件绑定数据
        var btn = (context.data as GObject)?.asButton;
        // Clicks whose sender is not a button are ignored.
        if (btn == null) return;

        // 取出该按钮绑定的聚合条目
        var aggOpt = btn.data as AggregateShopItem?;
        // The as-nullable cast yields null when the button's data is not an aggregate entry.
        if (!aggOpt.HasValue) return;
        var agg = aggOpt.Value;
        var key = (agg.TableId, agg.Cost);

        // 如果购物车里已有这个聚合项，就不开详情，直接退货
        if (_shoppingCart.ContainsKey(key))
        {
            // Clicking an entry already in the cart takes back its whole quantity instead of
            // opening the window, so the list acts as a toggle.
            RemoveItemFromCartAndRefund(agg.TableId, agg.Cost);
            return;
        }

        // 切换选中状态
        if (_curSelectButton != null)
        {
            // Only one button is shown selected at a time.
            _curSelectButton.selected = false;
        }

        _curSelectButton = btn;
        _curSelectButton.selected = true;

        // 弹出详情窗口
        InitItemInfoWindow();
        // The hover tooltip is hidden so it does not overlap the detail window.
        UIManager.Instance.HideItemInfoWindow();
        var usedQty = _shoppingCart.GetValueOrDefault(key, 0);
        // The window reports the chosen amount back through OnAddToCart.
        _shopItemInfoWindow.ShowWindow(agg, usedQty);
    }

    /// <summary>
    /// Right-click puts all remaining stock of the entry into the cart in one step, without the
    /// detail window; e.g. with 7 left, all 7 go in, the stock drops to 0 and the rebuilt list
    /// hides the entry.
    /// </summary>
    private void OnBuyItemRightClicked(EventContext context)
    {
        var btn = (context.data as GObject)?.asButton;
        if (btn == null) return;

        var aggOpt = btn.data as AggregateShopItem?;
        if (!aggOpt.HasValue) return;
        var agg = aggOpt.Value;
        var shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        // The cart's goods are already out of the stock.
        var remaining = ShopManager.Instance.GetAggregateStock(agg.TableId, agg.Cost, shopLevel);
        // Nothing is added once the stock is used up.
        if (remaining <= 0) return;

        AddItemsToCart(agg, remaining);
    }

    /// <summary>
    /// Left-click on an available auction slot opens the single-item window; buying then goes
    /// through OnAuctionPurchaseConfirmed.
    /// </summary>
    private void OnAuctionItemClicked(EventContext context)
    {
        var btn = (context.data as GObject)?.asButton;
        if (btn == null) return;

        // Data that is not an int becomes -1 and fails the range check below.
        int slotIndex = btn.data is int index ? index : -1;
        if (slotIndex < 0 || slotIndex >= ShopManager.Instance.AuctionItems.Count)
            return;

        var slot = ShopManager.Instance.AuctionItems[slotIndex];
        // Purchased slots cannot be opened again.
        if (slot == null || slot.IsPurchased) return;

        InitAuctionItemInfoWindow();
        UIManager.Instance.HideItemInfoWindow();
        _shopAuctionItemInfoWindow.ShowWindow(slotIndex, slot);
    }

    /// <summary>
    /// Right-click buys the slot at once, without the confirmation window.
    /// </summary>
    private void OnAuctionItemRightClicked(EventContext context)
    {
        var btn = (context.data as GObject)?.asButton;
        if (btn == null) return;

        int slotIndex = btn.data is int index ? index : -1;
        if (slotIndex < 0 || slotIndex >= ShopManager.Instance.AuctionItems.Count)
            return;

        var slot = ShopManager.Instance.AuctionItems[slotIndex];
        if (slot == null || slot.IsPurchased) return;

        // A false result from TryPurchaseAuctionItem is treated as lack of gold: the animation
        // plays and the list is left as is.
        if (!ShopManager.Instance.TryPurchaseAuctionItem(slotIndex))
        {
            _noEnoughGoldTran?.Stop();
            _noEnoughGoldTran?.Play();
            return;
        }

        // On success the gold display and the list, now showing the slot as bought, are refreshed.
        _shopView.RefreshGoldCurrency();
        RefreshAuctionList();
    }

    /// <summary>
    /// Callback from the auction window with the slot index it was opened for.
    /// </summary>
    private void OnAuctionPurchaseConfirmed(int slotIndex)
    {
        if (!ShopManager.Instance.TryPurchaseAuctionItem(slotIndex))
        {
            _noEnoughGoldTran?.Stop();
            _noEnoughGoldTran?.Play();
            // On failure the window stays open and re-reads its state.
            _shopAuctionItemInfoWindow?.RefreshState();
            return;
        }

        // On success the window closes before the gold and list are refreshed.
        _shopAuctionItemInfoWindow?.HideWindow();
        _shopView.RefreshGoldCurrency();
        RefreshAuctionList();
    }

    /// <summary>
    /// 购买按钮点击事件处理方法
    /// 计算经过折扣后的总价，检查金币是否足够，若足够则通过 ItemManager.AddItem 添加商品到背包并扣除金币，
    ///       随后记录购买事件，并清空购物车更新UI
    /// </summary>
    /// <param name="context">点击事件上下文</param>
    private void OnBuyButtonClicked(EventContext context)
    {
        // An empty cart makes the buy button do nothing.
        if (_shoppingCart.Count == 0)
            return;

        var level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        var discount = 0f;
        var upgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        if (upgradeDetail != null)
        {
            // The discount is read with the same rule used when the items entered the cart, so at
            // an unchanged shop level the charge equals the shown total.
            discount = Mathf.Clamp(upgradeDetail.SBuyDiscount, 0f, 1f);
        }


        // 计算总价。重要：这里要用和 UI 显示一样的折扣逻辑
        var totalCost = 0;
        foreach (var kv in _shoppingCart)
        {
            var key = kv.Key; // (itemId, baseCost)
            var itemId = key.Item1;
            var baseCost = key.Item2;
            var count = kv.Value;

            // 先乘折扣再四舍五入
            var unitFinalPrice = Mathf.Max(1, Mathf.RoundToInt(baseCost * (1f - discount)));

            // Example: cart {(7, 100): 3, (9, 40): 2} at discount 0.15 gives 85×3 + 34×2 = 255 +
            // 68 = 323.
            totalCost += unitFinalPrice * count;
        }

        // When gold is short nothing is granted or spent, and the cart stays filled so the player
        // can remove items.
        if (totalCost > PlayerDataManager.Instance.GoldCurrency)
        {
            _noEnoughGoldTran?.Stop();
            _noEnoughGoldTran?.Play();
            return;
        }

        // 真正添加物品
        foreach (var kv in _shoppingCart)
        {
            var (itemID, _) = kv.Key;
            var qty = kv.Value;
            // Stock was taken when the goods went into the cart, so checkout grants items and
            // spends gold without touching stock again.
            ItemManager.Instance.AddItem(itemID, qty, true);
        }

        // 扣除金币
        PlayerDataManager.Instance.MinusGold(totalCost);

        // 刷新金币显示
        _shopView.RefreshGoldCurrency();

        // 记录购买事件
        RecordPurchaseEvent(_shoppingCart);

        // 清空购物车
        _shoppingCart.Clear();
        // The cart is cleared without RefundAggregateStock because its goods were bought;
        // RecordPurchaseEvent ran first because it reads the cart.
        _cartTotalPrice = 0;
        _cartTotalPriceText.text = TextUtil.FormatNumberWithCommas(_cartTotalPrice);

        // 刷新UI
        RefreshBuyCart();
        RefreshBuyList();
    }

    /// <summary>
    /// 购物车商品点击事件处理方法
    /// 仅前端退回聚合项的全部数量，并刷新UI
    /// </summary>
    /// <param name="context">点击事件上下文</param>
    private void OnCartItemClicked(EventContext context)
    {
        // 获取点击事件绑定数据（聚合条目）
        var agg = (context.data as GObject)?.asButton?.data as AggregateShopItem?;
        // Cart buttons carry only TableId and Cost, which is all the refund needs.
        if (!agg.HasValue) return;

        // 等同于用户选择退回放弃购买该聚合项全部数量
        RemoveItemFromCartAndRefund(agg.Value.TableId, agg.Value.Cost);
    }

    /// <summary>
    /// Moves amount units of one entry from shop stock into the cart. Stock is consumed first; if
    /// TryConsumeAggregateStock refuses, the cart and total stay unchanged and an error is logged.
    /// </summary>
    private void AddItemsToCart(AggregateShopItem aggregate, int amount)
    {
        var level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);

        // 聚合库存扣减“amount”
        if (!ShopManager.Instance.TryConsumeAggregateStock(aggregate.TableId, aggregate.Cost, amount, level))
        {
            Debug.LogError($"聚合库存不足，TableId {aggregate.TableId} Cost {aggregate.Cost} 尝试购买 {amount}。");
            return;
        }

        // 计算单价
        var discount = 0f;
        var upgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        if (upgradeDetail != null)
        {
            discount = Mathf.Clamp(upgradeDetail.SBuyDiscount, 0f, 1f);
        }
        // Example: adding 4 units at cost 100 and discount 0.15 raises the total by 4 × 85 = 340.
        var finalPrice = Mathf.Max(1, Mathf.RoundToInt(aggregate.Cost * (1f - discount)));

        // 更新购物车：用 (TableId, Cost) 做 Key
        var key = (aggregate.TableId, aggregate.Cost);
        // A repeat (TableId, Cost) merges into one cart entry whose count grows, e.g. adding 2
        // then 3 leaves 5.
        if (_shoppingCart.ContainsKey(key))
        {
            _shoppingCart[key] += amount;
        }
        else
        {
            _shoppingCart.Add(key, amount);
        }

        // 价格累加
        _cartTotalPrice += amount * finalPrice;
        _cartTotalPriceText.text = TextUtil.FormatNumberWithCommas(_cartTotalPrice);

        // 标记 UI
        var btn = FindAggregateButtonInList(aggregate.TableId, aggregate.Cost);
        // The marker is set at once on the current button; the rebuild below sets it again from
        // the cart.
        if (btn != null)
        {
            var ctrl = btn.GetController("inCart");
            ctrl.selectedIndex = 1;
        }

        // Raised so every ShopStockChanged listener, including this tab's registered list
        // rebuilds, sees the new stock.
        EventManager.Instance.InvokeEvent(EventType.ShopStockChanged);

        // 刷新购物车和列表
        RefreshBuyCart();
        RefreshBuyList();
    }

    /// <summary>
    /// Undoes AddItemsToCart for one whole cart entry: the full count goes back to stock, its price
    /// comes off the total, the entry is deleted and the lists are rebuilt. A key not in the cart
    /// is ignored.
    /// </summary>
    private void RemoveItemFromCartAndRefund(int tableId, int cost)
    {
        // 构造购物车的 Key
        var key = (tableId, cost);

        // 如果购物车里没有该素材，直接 return
        if (!_shoppingCart.ContainsKey(key))
            return;

        // 只要该 Key 存在，先记录要退回的数量
        var removalCount = _shoppingCart[key];

        // 退回聚合库存
        var shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        // The count is read before the entry is removed because the refund needs it.
        ShopManager.Instance.RefundAggregateStock(tableId, cost, removalCount, shopLevel);

        float discount = 0f;
        var upgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        if (upgradeDetail != null)
        {
            discount = Mathf.Clamp(upgradeDetail.SBuyDiscount, 0f, 1f);
        }

        // The price uses the discount at removal time; if the shop level changed since the items
        // were added, the amount subtracted can differ from the amount added, and the clamp below
        // keeps the total from going under zero.
        var finalPrice = Mathf.Max(1, Mathf.RoundToInt(cost * (1f - discount)));

        // 金额回退
        _cartTotalPrice -= removalCount * finalPrice;
        if (_cartTotalPrice < 0)
        {
            _cartTotalPrice = 0;
        }

        _cartTotalPriceText.text = TextUtil.FormatNumberWithCommas(_cartTotalPrice);

        // 直接从购物车字典中删除该素材
        _shoppingCart.Remove(key);

        // 通知聚合库存发生变化，让UI改变颜色
        EventManager.Instance.InvokeEvent(EventType.ShopStockChanged);

        // 刷新 UI
        RefreshBuyCart();
        RefreshBuyList();

        // 隐藏详情窗口
        _shopItemInfoWindow?.HideWindow();
    }


    /// <summary>
    /// 刷新购物车列表
    /// 遍历 _shoppingCart（Tuple<int,int> 聚合 Key）并显示每个聚合项，设置数据以便后续删除及退货处理
    /// </summary>
    private void RefreshBuyCart()
    {
        // One button per (TableId, Cost) cart key, showing that key's total count.
        _buyCartList.RemoveChildrenToPool();

        // 遍历购物车中的聚合项
        foreach (var kvp in _shoppingCart)
        {
            // 购物车 Key 是聚合键 (TableId, Cost)
            var btn = _buyCartList.AddItemFromPool(UIPackage.GetItemURL("MainPackage", "InCartItem")).asButton;

            // 拿到物品详情，设置图标
            var itemDetail = LubanManager.Instance.GetItemDetail(kvp.Key.Item1);
            var icon = btn.GetChild("Comp_Icon").asCom;
            UIUtils.SetIcon(icon.GetChild("icon").asLoader, itemDetail);
            UIUtils.SetRare(icon, true, itemDetail.Rare);

            // 设置数量文本
            btn.GetChild("TextCount").asTextField.text = $"{kvp.Value}";

            // 将聚合 Key 存在 data 里，用于点击时退回
            var aggregate = new AggregateShopItem
            {
                TableId = kvp.Key.Item1,
                Cost = kvp.Key.Item2,
                UnlockLevel = 0,
                Representative = null
            };
            // Only TableId and Cost are filled; UnlockLevel and Representative stay blank because
            // the cart click path reads just those two.
            btn.data = aggregate;
        }
    }

    /// <summary>
    /// 根据TableId从聚合采购列表中查找对应的按钮 GButton
    /// </summary>
    private GButton FindAggregateButtonInList(int tableId, int cost)
    {
        // Linear search over the shown buy buttons; returns null when the entry is not shown, such
        // as when its stock is 0.
        foreach (var obj in _buyItemList.GetChildren())
        {
            var b = obj.asButton;
            if (b != null)
            {
                // 获取聚合项
                var aggOpt = b.data as AggregateShopItem?;
                if (aggOpt.HasValue &&
                    aggOpt.Value.TableId == tableId &&
                    aggOpt.Value.Cost == cost)
                {
                    return b;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 记录购买事件
    /// 汇总购买明细，并通过EventManager触发OnShopPurchase事件
    /// </summary>
    /// <param name="cart">购物车内容</param>
    private void RecordPurchaseEvent(Dictionary<(int, int), int> cart)
    {
        // Turns aggregate keys back into config rows for the OnShopPurchase event payload under
        // "Cart".
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);

        var purchaseDetails = new Dictionary<ShopDetail, int>();

        foreach (var kv in cart)
        {
            var list = ShopManager.Instance.GetShopDetailsByAggregate(kv.Key.Item1, kv.Key.Item2, shopLevel);
            // The first matching row stands for the whole aggregate; keys with no matching row at
            // this shop level are left out of the event.
            var detail = list.Count > 0 ? list[0] : null;
            // If two keys map to the same row their quantities are summed into one entry.
            if (detail != null)
            {
                if (purchaseDetails.ContainsKey(detail))
                    purchaseDetails[detail] += kv.Value;
                else
                    purchaseDetails.Add(detail, kv.Value);
            }
        }

        // 准备传递的数据包
        var eventData = new Dictionary<string, object>
        {
            ["Cart"] = purchaseDetails
        };

        // 通过EventManager触发事件
        EventManager.Instance.InvokeEvent(EventType.OnShopPurchase, eventData);
    }

    private void StartAuctionRefreshTimer()
    {
        // Stopping first guarantees a single countdown loop.
        StopAuctionRefreshTimer();
        _auctionTimerCoroutine = StartCoroutine(AuctionRefreshTimerRoutine());
    }

    private void StopAuctionRefreshTimer()
    {
        if (_auctionTimerCoroutine != null)
        {
            StopCoroutine(_auctionTimerCoroutine);
            _auctionTimerCoroutine = null;
        }
    }

    private IEnumerator AuctionRefreshTimerRoutine()
    {
        // 每隔 1 秒检查是否到达刷新时间
        while (true)
        {
            // Every real second the auction is regenerated if due and the list and countdown are
            // rebuilt. WaitForSecondsRealtime keeps ticking when Time.timeScale is 0; the loop
            // ends only through StopAuctionRefreshTimer.
            ShopManager.Instance.EnsureAuctionRefreshed();
            RefreshAuctionList();
            yield return new WaitForSecondsRealtime(1f); // 真实时间的 1 秒
        }
    }

    /// <summary>
    /// 更新拍卖刷新倒计时文本
    /// </summary>
    private void UpdateAuctionTimeText()
    {
        if (_auctionTimeText == null) return;

        // 使用 GetAuctionRemainingTime() 拿到一个 TimeSpan
        TimeSpan remain = ShopManager.Instance.GetAuctionRemainingTime();
        // A passed deadline shows 00:00 instead of a negative time.
        if (remain < TimeSpan.Zero)
            remain = TimeSpan.Zero;

        double totalSec = remain.TotalSeconds; // 可能含小数
        if (totalSec < 0) totalSec = 0;

        // 为了数字保持同步，我们向上取整到整数秒
        int wholeSec = (int)Math.Ceiling(totalSec);
        // Example: 61.2 s left → Ceiling 62 → "01:02"; 0.3 s left → "00:01", so "00:00" appears
        // only once time is up. D2 pads to two digits; minutes over 99 print more digits.
        int min = wholeSec / 60;
        int sec = wholeSec % 60;

        _auctionTimeText.text = $"{min:D2}:{sec:D2}";
    }

    #region NPC对话方法

    /// <summary>
    /// NPC对话计时线程
    /// </summary>
    /// <returns></returns>
    private IEnumerator DialogTimerRoutine()
    {
        while (true)
        {
            // Plays a line, then waits 15 scaled seconds; WaitForSeconds follows Time.timeScale,
            // so the loop pauses while the game is paused.
            PlayRandomDialog(); // 触发随机对话
            yield return new WaitForSeconds(15f); // 每隔15秒进行一次对话
        }
    }

    /// <summary>
    /// 随机选择NPC对话内容
    /// </summary>
    private void PlayRandomDialog()
    {
        // An unfinished line is stopped so two coroutines never write the bubble at once.
        if (_typeWriterCoroutine != null)
        {
            StopCoroutine(_typeWriterCoroutine);
        }
        // Dialog group 1; an empty list leaves the bubble unchanged for this cycle.
        List<string> dialogList = LubanManager.Instance.GetDialogDetail(1).List; // Stand类型对话
        if (dialogList.Count > 0)
        {
            // The integer Range excludes its upper bound, so index stays inside the list.
            int index = UnityEngine.Random.Range(0, dialogList.Count);
            string text = LanguageManager.Instance.GetText(dialogList[index]); // 获取随机对话文本
            _typeWriterCoroutine = StartCoroutine(ShowTypewriterDialog(text)); // 展示对话打字机协程
        }
    }

    /// <summary>
    /// 以打字机动画展示NPC对话文本
    /// </summary>
    /// <param name="fullText">需要动画展示的对话文本</param>
    /// <returns></returns>
    private IEnumerator ShowTypewriterDialog(string fullText)
    {
        // Text grows one character per 0.05 s; e.g. 40 characters take 2 s, then the bubble stays
        // 5 s before closing, 7 s in all within the 15 s cycle. Lines long enough to run past 15 s
        // are stopped by the next PlayRandomDialog.
        _dialogOpenTran.Play();
        _dialogText.text = "";

        foreach (var ch in fullText)
        {
            _dialogText.text += ch;
            yield return new WaitForSeconds(0.05f); // 每个字说话的时间间隔
        }

        yield return new WaitForSeconds(5f);
        _dialogCloseTran.Play();
        // Clearing the handle tells Hide and PlayRandomDialog that no typing is running.
        _typeWriterCoroutine = null;
    }

    #endregion

    /// <summary>
    /// 获取刷新费用
    /// </summary>
    /// <returns>刷新费用</returns>
    private int GetRefreshCost()
    {
        // Single source for the refresh price, read by the label, the button state and the click
        // handler.
        return ShopManager.Instance.GetShopRefreshCost();
    }

    /// <summary>
    /// 更新刷新价格UI
    /// </summary>
    private void UpdateRefreshPriceUI()
    {
        if (_refreshPriceText == null)
            return;

        var cost = GetRefreshCost();

        // Black when the player can afford the refresh, red when not.
        var colorHex = PlayerDataManager.Instance.GoldCurrency >= cost ? "#000000" : "#FF0000";
        _refreshPriceText.color = colorHex == "#000000" ? Color.black : Color.red;
        _refreshPriceText.text = TextUtil.FormatNumberToKm(cost);
        
        UpdateRefreshButtonState();
    }

    /// <summary>
    /// 更新刷新按钮状态
    /// </summary>
    private void UpdateRefreshButtonState()
    {
        if (_btnRefresh == null)
            return;
        var cost = GetRefreshCost();

        // Both the gold check and the cooldown must pass; touchable off blocks clicks and grayed
        // shows it.
        var canClick = PlayerDataManager.Instance.GoldCurrency >= cost && !_isRefreshOnCooldown;
        _btnRefresh.touchable = canClick;
        _btnRefresh.grayed = !canClick;
    }

    /// <summary>
    /// 更新刷新按钮冷却时间Tips
    /// </summary>
    private void UpdateRefreshTimeTooltip(object param)
    {
        if (_btnRefresh == null)
            return;
        TimeSpan left = ShopManager.Instance.GetShopRefreshRemainingTime();
        // Example: 125.4 s left → CeilToInt 126 → 2 min 6 s, passed as {0} and {1} to the
        // localized format string; a negative remainder becomes 0.
        int totalSeconds = Mathf.Max(0, Mathf.CeilToInt((float)left.TotalSeconds));
        int min = totalSeconds / 60;
        int sec = totalSeconds % 60;
        string text = LanguageManager.Instance.GetText("Tavern/RefreshTimeRemain");
        _btnRefresh.tooltips = string.Format(text, min, sec);
       
    }

    /// <summary>
    /// 刷新按钮点击
    /// </summary>
    private void OnRefreshButtonClicked()
    {
        // The cooldown blocks a second click within one second.
        if (_isRefreshOnCooldown)
            return;

        var cost = GetRefreshCost();
        // With too little gold the animation plays and the label and button state are
        // re-evaluated.
        if (PlayerDataManager.Instance.GoldCurrency < cost)
        {
            _noEnoughGoldTran?.Stop();
            _noEnoughGoldTran?.Play();
            UpdateRefreshPriceUI();
            return;
        }

        // The flag is set before any change so a repeated click cannot enter while the steps below
        // run.
        _isRefreshOnCooldown = true;
        // The cost was read before IncreaseShopRefreshCount, so this click pays the price it was
        // checked against.
        ShopManager.Instance.IncreaseShopRefreshCount();
        PlayerDataManager.Instance.MinusGold(cost);
        // The cart is refunded before ResetStock so no goods remain carted when the new stock is
        // set.
        DisposeShoppingCart();
        var now = DateTime.Now;
        ShopManager.Instance.ResetStock(); // 重置聚合库存
        // The auction is regenerated from the current local time.
        ShopManager.Instance.RefreshAuctionItems(now);
        UpdateRefreshPriceUI();
        EventManager.Instance.InvokeEvent(EventType.ShopStockChanged); // 通知库存刷新
        RefreshAuctionList();
        UpdateAuctionTimeText();
        // A one-shot timer (repeat 1) ends the cooldown after one second and re-evaluates the
        // button.
        Timers.inst.Add(1f, 1, ClearRefreshCooldown);
    }

    private void ClearRefreshCooldown(object param)
    {
        _isRefreshOnCooldown = false;
        UpdateRefreshButtonState();
    }

    private void OnShopStockRestored()
    {
        // Each stock restoration triggers the auto-buy pass.
        ExecuteAutoBuy();
    }

    /// <summary>
    /// Buys the whole remaining stock of every selected entry at once, all or nothing: if the
    /// summed price exceeds gold nothing is bought, and if any stock consumption fails the earlier
    /// ones are refunded. The cart is not involved.
    /// </summary>
    private void ExecuteAutoBuy()
    {
        var autoKeys = ShopManager.Instance.AutoBuyKeys;
        if (autoKeys.Count == 0)
            return;

        var shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        var discount = 0f;
        var upgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        if (upgradeDetail != null)
        {
            discount = Mathf.Clamp(upgradeDetail.SBuyDiscount, 0f, 1f);
        }

        var purchaseList = new List<(AggregateShopItem aggregate, int quantity)>();
        var totalCost = 0;

        foreach (var key in autoKeys)
        {
            var stock = ShopManager.Instance.GetAggregateStock(key.TableId, key.Cost, shopLevel);
            // Selected keys with no stock are skipped.
            if (stock <= 0)
                continue;

            // Each key is looked up among the unlocked aggregates, so a key not unlocked at the
            // current shop level is skipped.
            var aggregateList = BuildAggregatedBuyList(LubanManager.Instance.GetAllShopDetails(), shopLevel);
            var aggregateOpt = default(AggregateShopItem);
            var found = false;
            for (var i = 0; i < aggregateList.Count; i++)
            {
                if (aggregateList[i].TableId == key.TableId && aggregateList[i].Cost == key.Cost)
                {
                    aggregateOpt = aggregateList[i];
                    found = true;
                    break;
                }
            }

            if (!found)
                continue;

            // Example: key (5, 100) with 4 in stock at discount 0.15 adds 85 × 4 = 340 to
            // totalCost.
            var unitPrice = Mathf.Max(1, Mathf.RoundToInt(key.Cost * (1f - discount)));
            totalCost += unitPrice * stock;
            purchaseList.Add((aggregateOpt, stock));
        }

        if (purchaseList.Count == 0)
            return;

        // Too little gold cancels the whole pass without playing the gold animation.
        if (totalCost > PlayerDataManager.Instance.GoldCurrency)
        {
            return;
        }

        // 先尝试消耗库存，失败则全部退回
        var consumed = new List<(int tableId, int cost, int qty)>();
        var allSuccess = true;
        // Stock is consumed in list order and the loop stops at the first refusal.
        foreach (var (aggregate, qty) in purchaseList)
        {
            if (ShopManager.Instance.TryConsumeAggregateStock(aggregate.TableId, aggregate.Cost, qty, shopLevel))
            {
                consumed.Add((aggregate.TableId, aggregate.Cost, qty));
            }
            else
            {
                allSuccess = false;
                break;
            }
        }

        if (!allSuccess)
        {
            // Only the entries already consumed are refunded, leaving stock as it was before the
            // pass.
            foreach (var (tableId, cost, qty) in consumed)
            {
                ShopManager.Instance.RefundAggregateStock(tableId, cost, qty, shopLevel);
            }
            return;
        }

        // Items are granted and gold spent only after all stock was taken.
        foreach (var (aggregate, qty) in purchaseList)
        {
            ItemManager.Instance.AddItem(aggregate.TableId, qty, true);
        }

        PlayerDataManager.Instance.MinusGold(totalCost);
        _shopView.RefreshGoldCurrency();

        // A cart-shaped dictionary lets auto-buy reuse RecordPurchaseEvent.
        var cartDict = new Dictionary<(int, int), int>();
        foreach (var (aggregate, qty) in purchaseList)
        {
            cartDict[(aggregate.TableId, aggregate.Cost)] = qty;
        }
        RecordPurchaseEvent(cartDict);

        // Raised so the lists rebuild with the reduced stock.
        EventManager.Instance.InvokeEvent(EventType.ShopStockChanged);
    }

    #region 自动补货面板
    private void OnAutoTabChanged()
    {
        // Only switching to page 1 rebuilds the selection list.
        if (_autoTabController == null) return;

        // 切到“自动补货” 选项卡时刷新一次新的列表
        if (_autoTabController.selectedIndex == 1)
        {
            RefreshAutoBuyList();
        }
    }

    /// <summary>
    /// Unlike RefreshBuyList, every unlocked entry is shown, including ones at 0 stock, so any of
    /// them can be selected.
    /// </summary>
    private void RefreshAutoBuyList()
    {
        if (_autoBuyList == null) return;
        _autoBuyList.RemoveChildrenToPool();

        var shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);

        // 聚合
        var allDetails = LubanManager.Instance.GetAllShopDetails();
        var aggregateBuyList = BuildAggregatedBuyList(allDetails, shopLevel);

        // 逐个创建 UI 按钮，并根据 ShopManager.Instance.IsAutoBuySelected 设置高亮
        foreach (var aggregate in aggregateBuyList)
        {
            var stock = ShopManager.Instance.GetAggregateStock(aggregate.TableId, aggregate.Cost, shopLevel);

            var btn = _autoBuyList.AddItemFromPool().asButton;

            // 通过 Controller "inCart" 0/1 标记是否被添加到自动购买清单
            var ctrl = btn.GetController("inCart");
            if (ctrl != null)
            {
                // Here page 1 of inCart marks an auto-buy selection, not cart contents.
                ctrl.selectedIndex = ShopManager.Instance.IsAutoBuySelected(aggregate.TableId, aggregate.Cost) ? 1 : 0;
            }

            var itemDetail = LubanManager.Instance.GetItemDetail(aggregate.TableId);
            var icon = btn.GetChild("Comp_Icon").asCom;
            UIUtils.SetIcon(icon.GetChild("icon").asLoader, itemDetail);
            UIUtils.SetRare(icon, true, itemDetail.Rare);
            btn.GetChild("TextCount").asTextField.text = stock.ToString();

            btn.enabled = true;
            btn.data = aggregate;

            // 这里和原本的 RefreshBuyList 一样：鼠标 hover 显示 Tooltips
            var aggCopy = aggregate;
            // Local copies give each closure its own entry and button.
            var btnCopy = btn;
            btn.onRollOver.Clear();
            btn.onRollOver.Add(() =>
            {
                // 计算售价
                var displayPrice = CalculateBuyPrice(aggCopy);
                UIManager.Instance.ShowItemInfoWindow(aggCopy.TableId, btnCopy, displayPrice);
            });
            btn.onRollOut.Clear();
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HideItemInfoWindow();
            });
        }
    }

    private void OnAutoBuyItemClicked(EventContext context)
    {
        var btn = (context.data as GObject)?.asButton;
        if (btn == null) return;
        var obj = btn.data;
        // An exact type check on the boxed struct; any other data is ignored.
        if (obj == null || obj.GetType() != typeof(AggregateShopItem))
            return;

        var agg = (AggregateShopItem)obj;

        ShopManager.Instance.ToggleAutoBuySelection(agg.TableId, agg.Cost);

        // 直接从 ShopManager 里拿最新状态，来确保与“清单保存”对齐
        var ctrl = btn.GetController("inCart");
        if (ctrl != null)
        {
            // The marker is read back from ShopManager after toggling instead of flipped locally,
            // so it matches the stored selection.
            var nowSelected = ShopManager.Instance.IsAutoBuySelected(agg.TableId, agg.Cost);
            ctrl.selectedIndex = nowSelected ? 1 : 0;
        }
    }

    private void OnAutoResetClicked()
    {
        // Clears the selection and rebuilds so every marker returns to page 0.
        ShopManager.Instance.ClearAutoBuySelection();
        RefreshAutoBuyList();
    }

    private void OnAutoConfirmClicked()
    {
        // Setting selectedIndex to 0 fires onChanged, but OnAutoTabChanged rebuilds only on page
        // 1, so switching back does not rebuild the list.
        ShopManager.Instance.CommitAutoBuySelection();

        // 切回第一个选项卡：
        if (_autoTabController != null && _autoTabController.selectedIndex != 0)
        {
            _autoTabController.selectedIndex = 0;
        }
    }
    #endregion
    /// <summary>
    /// Shared empty cart returned by the _shoppingCart property when ShopManager.Instance is null,
    /// so cart reads get an empty dictionary instead of null.
    /// </summary>
    private static readonly Dictionary<(int, int), int> _emptyCart = new();
}
