/*
 * Runs the sell tab of the shop view. RefreshSellList gathers owned items and equipment that have
 * a positive sell cost, filters them by category and rarity, sorts them, and stores the result in
 * _displayedSellableItems. That list then drives rendering, price totals, selling and boarding.
 * Clicks fill a cart: _itemsToSell holds the amounts and _sellSelectionOrder holds the order of
 * picking. The cart is then either sold at once for gold, or moved onto the limited board list
 * kept by ShopManager. Every price is SellCost scaled by the shop building's SSellBonus, clamped
 * to 0..1, and each refresh drops cart entries that are no longer displayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.Prop;
using cfg.Building;
using FairyGUI;
using UnityEngine;
using cfg.Camp;
using cfg.Item;
using cfg;

/// <summary>
/// 卖出标签页组件
/// 支持统一排序（装备 → 锁定 → 稀有度 → 装备类型）
/// </summary>
public class TabSell : TabBase
{
    /// <summary>
    /// Owning view, stored at construction; nothing else in this class reads it.
    /// </summary>
    private ShopView _shopView;
    
    /// <summary>
    /// Virtual list; item i renders _displayedSellableItems[i], so its numItems must be reset
    /// whenever that list is replaced.
    /// </summary>
    private GList _sellItemList;
    /// <summary>
    /// Detail popup for plain items, created lazily by InitSellItemInfoWindow on first use; stays
    /// null until an item is clicked.
    /// </summary>
    private ShopSellItemInfoWindow _shopSellItemInfoWindow;
    /// <summary>
    /// The item button whose detail popup is open; AddItemsToSell marks this button as in the cart
    /// when the popup confirms an amount.
    /// </summary>
    private GButton _curSelectButton;
    
    // 卖出统计
    private GTextField _totalPriceText;
    /// <summary>
    /// Only ever cleared when the popup is hidden after boarding or unboarding.
    /// </summary>
    private object _selectedDetail;
    private SellableType _selectedType = SellableType.Item;
    private int _sellAmount;
    private int _maxSellAmount;
    private int _curItemSellPrice;
    /// <summary>
    /// Last cart total computed by UpdateTotalPrice, before formatting for display.
    /// </summary>
    private double _totalSellPrice;
    
    // 分类筛选
    private Controller _categoryController;
    
    // 物品详情
    private Controller _boardTipController;
    
    // 品质筛选
    private GList _filterRareList;
    /// <summary>
    /// Selected rarity filter indices; index 0 means all rarities, and the list is never left empty
    /// (it falls back to {0}).
    /// </summary>
    private List<int> _filterRareIndexList = new List<int>();
    
    // 上架列表
    private GList _boardSellingList;
    
    // 卖出列表：已选中要卖出的物品/装备
    private Dictionary<int, double> _itemsToSell = new Dictionary<int, double>();
    
    // 统一排序：记录物品/装备被选中上架的先后时间
    private List<int> _sellSelectionOrder = new List<int>();
    
    // 统一排序后的显示数据，用于价格计算
    private List<SellableData> _displayedSellableItems = new List<SellableData>();

    /// <summary>
    /// Distinguishes stackable items, keyed by table id, from individual equipment pieces, keyed by
    /// uuid.
    /// </summary>
    private enum SellableType
    {
        Item,
        Equipment
    }

    /// <summary>
    /// One displayed row, built fresh by each RefreshSellList and attached to its list button as
    /// data.
    /// </summary>
    private class SellableData
    {
        /// <summary>
        /// Selects how Detail and DataObject must be cast: ItemDetail for items; EquipmentDetail
        /// and EquipmentObject for equipment.
        /// </summary>
        public SellableType Type { get; set; }
        /// <summary>
        /// Table id: the item id for items and equip.Id for equipment.
        /// </summary>
        public int TableId { get; set; }
        /// <summary>
        /// Key used in _itemsToSell and _sellSelectionOrder: the item id for items and equip.uuid
        /// for equipment.
        /// </summary>
        public int UniqueId { get; set; }
        /// <summary>
        /// Owned count for items; always 1 for equipment.
        /// </summary>
        public double Quantity { get; set; }
        public object Detail { get; set; }
        /// <summary>
        /// The EquipmentObject for equipment; null for items.
        /// </summary>
        public object DataObject { get; set; }
        /// <summary>
        /// Set only for equipment that is worn, locked or enchant-locked; items keep false.
        /// </summary>
        public bool Locked { get; set; }
    }

    /// <summary>
    /// Builds every widget binding at once, so the panel must already contain all the named
    /// children and controllers.
    /// </summary>
    public TabSell(GComponent panel, ShopView view)
    {
        _menu = panel;
        _shopView = view;
        // Must run after _menu is assigned, because every lookup inside it goes through _menu.
        InitComponent();
    }

    /// <summary>
    /// Looks up every named child and controller, wires their events, sets the initial filter
    /// state, and shows the current board price.
    /// </summary>
    private void InitComponent()
    {
        _sellItemList = _menu.GetChild("SellItemList").asList;
        // Virtual mode reuses a small pool of buttons, so RenderSellItem must fully reset each
        // button it fills.
        _sellItemList.SetVirtual();
        _sellItemList.itemRenderer = RenderSellItem;
        _sellItemList.onClickItem.Add(OnSellItemClicked);
        
        // 卖出统计
        _totalPriceText = _menu.GetChild("TotalPrice").asTextField;
        GButton sellBtn = _menu.GetChild("SellButton").asButton;
        sellBtn.onClick.Add(OnSellButtonClicked);
        
        // 分类筛选
        _categoryController = _menu.GetController("ItemType");
        // A category change rebuilds the whole list, and that rebuild also drops cart entries the
        // new filter hides.
        _categoryController.onChanged.Add(OnCategoryChanged);
        
        // 品质筛选
        _filterRareList = _menu.GetChild("List_RareFilter").asList;
        _filterRareList.onClickItem.Add(OnClickRareFilter);
        // Starts with "all rarities" selected, kept in step with _filterRareIndexList below.
        _filterRareList.GetChildAt(0).asButton.selected = true;
        _filterRareIndexList.Add(0);
        // Buttons 2 through 5 tint their titles with the rare color for their own index; buttons 0
        // and 1 keep their default color.
        _filterRareList.GetChildAt(2).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(2);
        _filterRareList.GetChildAt(3).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(3);
        _filterRareList.GetChildAt(4).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(4);
        _filterRareList.GetChildAt(5).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(5);
        
        // 选择物品
        GButton selectAllBtn = _menu.GetChild("Btn_SelectAll").asButton;
        selectAllBtn.onClick.Add(SelectAllItems);
        GButton unSelectAllBtn = _menu.GetChild("Btn_UnSelectAll").asButton;
        unSelectAllBtn.onClick.Add(UnSelectAllItems);
        
        // 上架商品
        _boardSellingList = _menu.GetChild("List_BoardSelling").asList;
        // Right-clicking a board entry takes it back off the board.
        _boardSellingList.onRightClickItem.Add(OnBoardItemRightClicked);
        
        GButton onBoardBtn = _menu.GetChild("Btn_OnBoard").asButton;
        onBoardBtn.onClick.Add(OnOnBoardButtonClicked);
        
        _boardTipController = _menu.GetController("BoardTip");
        GButton hintBtn = _menu.GetChild("Btn_Hint").asButton;
        // While the pointer is over the hint button, the BoardTip controller shows the board tip;
        // it hides again on roll-out.
        hintBtn.onRollOver.Add(OnHintHover);
        hintBtn.onRollOut.Add(OnHintUnhover);
        
        // These two text fields are declared further down but are assigned here, before
        // UpdateBoardPrice first uses them.
        _boardPriceText = _menu.GetChild("Text_BoardPrice").asTextField;
        _boardLimitText = _menu.GetChild("Text_BoardLimit").asTextField;
        
        // On touch begin, so the click that opens the detail window is not taken for a click outside it.
        GRoot.inst.onTouchBegin.Add(OnRootClicked);
        
        UpdateBoardPrice();
    }

    /// <summary>
    /// Fills a pooled button from the row at the same index. The button may hold another row's
    /// state from earlier use, so every controller and text is set again on each call.
    /// </summary>
    private void RenderSellItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        SellableData sellableData = _displayedSellableItems[index];
        
        btn.grayed = false;
        
        GComponent iconComp = btn.GetChild("Comp_Icon").asCom;
        Controller lockCtrl = iconComp.asCom.GetController("Lock");
        // The lock controller on the icon is optional and is always cleared; the row's own Lock
        // controller below shows the lock state.
        if (lockCtrl != null) lockCtrl.selectedIndex = 0;
        
        if (sellableData.Type == SellableType.Item)
        {
            ItemDetail detail = (ItemDetail)sellableData.Detail;
            UIUtils.SetIcon(iconComp.asCom.GetChild("icon").asLoader, detail);
            UIUtils.SetRare(iconComp, true, detail.Rare);
            UIUtils.SetRank(iconComp, 0);
            
            btn.GetChild("TextCount").asTextField.text = sellableData.Quantity.ToString();
            btn.GetController("Equip").selectedIndex = 0;
            btn.GetController("Lock").selectedIndex = 0;
            // The cart mark is read from _itemsToSell rather than kept on the button, so it
            // survives pool reuse and list rebuilds.
            btn.GetController("inCart").selectedIndex = _itemsToSell.ContainsKey(sellableData.UniqueId) ? 1 : 0;
        }
        else
        {
            EquipmentDetail detail = (EquipmentDetail)sellableData.Detail;
            EquipmentObject equip = (EquipmentObject)sellableData.DataObject;
            
            UIUtils.SetIcon(iconComp.asCom.GetChild("icon").asLoader, detail);
            UIUtils.SetRare(iconComp, true, equip.Rare);
            UIUtils.SetLevelRange(iconComp, equip.Level);
            // A piece counts as worn when its CurrentEquipFighterId is not null.
            btn.GetController("Equip").selectedIndex = equip.CurrentEquipFighterId != null ? 1 : 0;
            btn.GetChild("TextCount").asTextField.text = "";
            btn.GetController("Lock").selectedIndex = equip.IsLock ? 1 : 0;
            
            // An enchant lock shows the same lock icon as a manual lock.
            if (equip.InEnchantLock)
            {
                btn.GetController("Lock").selectedIndex = 1;
            }
            
            btn.GetController("inCart").selectedIndex = _itemsToSell.ContainsKey(sellableData.UniqueId) ? 1 : 0;
        }
        
        // Later click and hover handlers read the row back from btn.data.
        btn.data = sellableData;
        
        // Handlers are cleared before adding, because a reused button would otherwise stack one
        // extra hover callback per render.
        btn.onRollOver.Clear();
        btn.onRollOver.Add(() => OnSellItemRollOver(btn));
        btn.onRollOut.Clear();
        btn.onRollOut.Add(OnSellItemRollOut);
    }

    /// <summary>
    /// Creates the item detail popup once, adds it under this panel, localizes its texts, and
    /// subscribes AddItemsToSell to its confirm event.
    /// </summary>
    private void InitSellItemInfoWindow()
    {
        if (_shopSellItemInfoWindow == null)
        {
            GComponent sellItemInfoWindow = UIPackage.CreateObject("MainPackage", "Window_ShopItemDetail").asCom;
            _shopSellItemInfoWindow = new ShopSellItemInfoWindow(sellItemInfoWindow);
            _shopSellItemInfoWindow.OnAddToSell += AddItemsToSell;
            _menu.AddChild(sellItemInfoWindow);
            LanguageManager.Instance.UpdateObjectText(sellItemInfoWindow);
        }
    }

    protected override void RegisterListener()
    {
        // The PassengerPopUp event refreshes the board list and board price, presumably because
        // board contents change elsewhere when it fires.
        EventManager.Instance.RegisterEvent(EventType.PassengerPopUp, OnShopBoardItemChanged);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.PassengerPopUp, OnShopBoardItemChanged);
    }

    /// <summary>
    /// Rebuilds both lists from the current inventory and board state every time the tab is shown.
    /// </summary>
    public void Show()
    {
        RefreshSellList();
        RefreshBoardList();
        UpdateBoardPrice();
    }

    public void Hide()
    {
        // Leaving the tab empties the cart and selection order, so no picks carry over to the next
        // visit.
        UnSelectAllItems();
    }

    /// <summary>
    /// Hides the item detail popup when a touch starts anywhere outside it; touches on the popup or
    /// its descendants leave it open.
    /// </summary>
    private void OnRootClicked(EventContext context)
    {
        if (_shopSellItemInfoWindow != null && _shopSellItemInfoWindow.menu.visible)
        {
            // The touched object; sender is the root itself.
            GObject sender = GRoot.inst.touchTarget;
            if (sender == null)
                return;
            if (sender == _shopSellItemInfoWindow.menu || _shopSellItemInfoWindow.menu.IsAncestorOf(sender))
                return;
            _shopSellItemInfoWindow.HideWindow();
        }
    }

    /// <summary>
    /// Board contents changed outside this tab, so the list and its price and slot counter are
    /// rebuilt.
    /// </summary>
    private void OnShopBoardItemChanged()
    {
        RefreshBoardList();
        UpdateBoardPrice();
    }

    /// <summary>
    /// Keeps each id at most once, so the first time it was picked decides its place in the
    /// boarding order.
    /// </summary>
    private void AddToSelectionOrder(int uniqueId)
    {
        if (!_sellSelectionOrder.Contains(uniqueId))
        {
            _sellSelectionOrder.Add(uniqueId);
        }
    }

    private void RemoveFromSelectionOrder(int uniqueId)
    {
        _sellSelectionOrder.Remove(uniqueId);
    }

    /// <summary>
    /// Category index 0 passes everything. Index 4 passes only items. Indices 1 to 3 pass only
    /// equipment whose stat EqType plus 1 equals the index; for example, EqType 0 matches category
    /// 1. The rarity check then runs unless "all" (index 0) is selected.
    /// </summary>
    private bool IsMatchFilter(SellableData data)
    {
        if (data == null) return false;
        
        int categoryIndex = _categoryController.selectedIndex;
        if (categoryIndex != 0)
        {
            if (categoryIndex == 4)
            {
                if (data.Type != SellableType.Item) return false;
            }
            else
            {
                if (data.Type != SellableType.Equipment) return false;
                
                EquipmentDetail equipDetail = (EquipmentDetail)data.Detail;
                // Throws if the stat row for IdEqType is missing, since EqType is read without a
                // null check.
                int equipType = LubanManager.Instance.GetEquipStatDetail(equipDetail.IdEqType).EqType + 1;
                
                if (categoryIndex == 1 && equipType != 1) return false;
                if (categoryIndex == 2 && equipType != 2) return false;
                if (categoryIndex == 3 && equipType != 3) return false;
            }
        }
        
        if (!_filterRareIndexList.Contains(0))
        {
            int rareValue = GetRareValue(data);
            bool match = _filterRareIndexList.Contains(rareValue);
            // Rarity 0 has no button of its own and is shown under filter button 1.
            if (!match && rareValue == 0 && _filterRareIndexList.Contains(1))
            {
                match = true;
            }
            if (!match) return false;
        }
        
        return true;
    }

    /// <summary>
    /// Items take rarity from their table row; equipment takes it from the owned instance, so two
    /// pieces of one table id can differ.
    /// </summary>
    private int GetRareValue(SellableData data)
    {
        if (data.Type == SellableType.Item)
            return ((ItemDetail)data.Detail).Rare;
        else
            return ((EquipmentObject)data.DataObject).Rare;
    }

    /// <summary>
    /// Rebuilds the displayed rows in four steps: collect, filter, sort, then prune the cart of
    /// rows no longer shown. It also recomputes the total, so it is the usual last step after any
    /// inventory change.
    /// </summary>
    private void RefreshSellList()
    {
        Dictionary<int, double> items = ItemManager.Instance.GetAllItem();
        List<EquipmentObject> equipments = ItemManager.Instance.GetAllEquipment();
        List<SellableData> allData = new List<SellableData>(items.Count + equipments.Count);
        
        if (items != null)
        {
            foreach (var kvp in items)
            {
                int itemId = kvp.Key;
                double quantity = kvp.Value;
                // Zero or negative stacks are skipped, so emptied items vanish from the list.
                if(quantity <= 0) continue;
                
                ItemDetail detail = LubanManager.Instance.GetItemDetail(itemId);
                // Items with no table row or with a SellCost of 0 or less cannot be sold and are
                // never shown.
                if (detail == null || detail.SellCost <= 0) continue;

                allData.Add(new SellableData
                {
                    Type = SellableType.Item,
                    TableId = itemId,
                    Quantity = quantity,
                    Detail = detail,
                    DataObject = null, // 物品在这里不需要 DataObject
                    UniqueId = itemId
                });
            }
        }
        
        if (equipments != null)
        {
            HashSet<int> seenEquipments = new HashSet<int>(equipments.Count);
            
            foreach (EquipmentObject equip in equipments)
            {
                EquipmentDetail detail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
                if (detail == null || detail.SellCost <= 0) continue;
                // Skips a second piece with an already-seen uuid, because uuid is the cart key and
                // must be unique among displayed rows.
                if (!seenEquipments.Add(equip.uuid)) continue;
                
                // A worn, manually locked or enchant-locked piece is shown but cannot be added to
                // the cart.
                bool isLocked = equip.CurrentEquipFighterId != null
                                || equip.IsLock
                                || equip.InEnchantLock;

                allData.Add(new SellableData
                {
                    Type = SellableType.Equipment,
                    TableId = equip.Id,
                    Quantity = 1,
                    Detail = detail,
                    DataObject = equip,
                    UniqueId = equip.uuid,
                    Locked = isLocked
                });
            }
        }
        
        List<SellableData> filtered = new List<SellableData>(allData.Count);
        foreach (SellableData data in allData)
        {
            if (IsMatchFilter(data)) filtered.Add(data);
        }

        // Builds one sort key per row up front, so the comparer does no table lookups.
        var sortKeys = new (int group, int lock_, int negRare, int equipBase)[filtered.Count];
        for (int i = 0; i < filtered.Count; i++)
        {
            var d = filtered[i];
            int group, lock_, negRare, equipBase;
            if (d.Type == SellableType.Equipment)
            {
                // Group 0 puts all equipment before all items; within equipment, unlocked pieces
                // come before locked ones.
                group = 0;
                lock_ = d.Locked ? 1 : 0;
                // Rarity is negated so that the ascending sort lists higher rarity first; for
                // example, rarity 4 gives -4, which sorts before rarity 2 at -2.
                negRare = -((EquipmentObject)d.DataObject).Rare;
                var ed = (EquipmentDetail)d.Detail;
                var stat = LubanManager.Instance.GetEquipStatDetail(ed.IdEqType);
                // Pieces with a missing stat row get int.MaxValue and sort last among equal
                // rarity; otherwise lower DetailType comes first.
                equipBase = stat != null ? stat.DetailType : int.MaxValue;
            }
            else
            {
                group = 1;
                lock_ = 0;
                negRare = -((ItemDetail)d.Detail).Rare;
                // Items all share one equipBase value, so among items only rarity decides the
                // order.
                equipBase = int.MaxValue;
            }
            sortKeys[i] = (group, lock_, negRare, equipBase);
        }

        var sortedIndices = new int[filtered.Count];
        for (int i = 0; i < sortedIndices.Length; i++) sortedIndices[i] = i;
        // Array.Sort is not stable, so rows with identical keys have no guaranteed relative order
        // between rebuilds.
        Array.Sort(sortedIndices, (a, b) =>
        {
            var ka = sortKeys[a];
            var kb = sortKeys[b];
            int result = ka.group.CompareTo(kb.group);
            if (result != 0) return result;
            result = ka.lock_.CompareTo(kb.lock_);
            if (result != 0) return result;
            result = ka.negRare.CompareTo(kb.negRare);
            if (result != 0) return result;
            return ka.equipBase.CompareTo(kb.equipBase);
        });

        List<SellableData> displayData = new List<SellableData>(filtered.Count);
        for (int s = 0; s < sortedIndices.Length; s++) displayData.Add(filtered[sortedIndices[s]]);
        
        _displayedSellableItems = displayData;
        // numItems must be set after _displayedSellableItems is replaced, because rendering
        // indexes into that list.
        _sellItemList.numItems = displayData.Count;
        _sellItemList.RefreshVirtualList();
        
        // Cart entries and selection order that are hidden by the current filter or no longer
        // owned are dropped, so only visible rows can be sold or boarded.
        if (_itemsToSell.Count > 0 || _sellSelectionOrder.Count > 0)
        {
            HashSet<int> displayedIds = new HashSet<int>(displayData.Count);
            foreach (SellableData d in displayData) displayedIds.Add(d.UniqueId);
            
            if (_itemsToSell.Count > 0)
            {
                List<int> toRemove = new List<int>();
                // Doomed ids are collected first, because removing keys while enumerating the
                // dictionary would throw.
                foreach (int id in _itemsToSell.Keys) if (!displayedIds.Contains(id)) toRemove.Add(id);
                for (int ri = 0; ri < toRemove.Count; ri++) _itemsToSell.Remove(toRemove[ri]);
            }
            if (_sellSelectionOrder.Count > 0)
            {
                _sellSelectionOrder.RemoveAll(id => !displayedIds.Contains(id));
            }
        }
        
        UpdateTotalPrice();
    }

    private void OnCategoryChanged(EventContext context)
    {
        RefreshSellList();
    }

    /// <summary>
    /// Locked equipment shows an error explaining why; unlocked equipment toggles in or out of the
    /// cart directly. An item already in the cart is removed from it. Any other item becomes the
    /// selected button and opens the detail popup, where the amount is chosen.
    /// </summary>
    private void OnSellItemClicked(EventContext context)
    {
        GButton btn = (context.data as GObject)?.asButton;
        SellableData sellableData = btn?.data as SellableData;
        if (sellableData == null) return;
        
        if (sellableData.Type == SellableType.Equipment)
        {
            if (sellableData.Locked)
            {
                EquipmentObject equip = (EquipmentObject)sellableData.DataObject;
                if (equip.InEnchantLock)
                {
                    // The enchant lock is reported first, then the manual lock, then being worn,
                    // so only one message ever shows.
                    UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Notice/InEnchant"));
                }
                else if (equip.IsLock)
                {
                    UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("BM/LockError"));
                }
                else if (equip.CurrentEquipFighterId != null)
                {
                    UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("BM/EquipedError"));
                }
            }
            else
            {
                ToggleEquipmentInCart(btn, sellableData);
            }
            // Equipment never opens the item popup.
            return;
        }
        
        Controller inCartCtrl = btn.GetController("inCart");
        if (inCartCtrl.selectedIndex == 1)
        {
            _itemsToSell.Remove(sellableData.UniqueId);
            RemoveFromSelectionOrder(sellableData.UniqueId);
            inCartCtrl.selectedIndex = 0;
            UpdateTotalPrice();

            // The popup can only be showing this button if the button was selected, and selecting
            // a button always creates the popup first.
            if (_curSelectButton == btn)
            {
                _shopSellItemInfoWindow.HideWindow();
            }
        }
        else
        {
            if (_curSelectButton != null)
            {
                _curSelectButton.selected = false;
            }
            _curSelectButton = btn;
            _curSelectButton.selected = true;
            
            // The item is not added to the cart here; that happens when the popup raises
            // OnAddToSell.
            ShowSellItemInfoWindow(sellableData);
        }
    }

    /// <summary>
    /// Opens the popup with the unit price SellCost × (1 + bonus), rounded and at least 1. For
    /// example, SellCost 10 with a bonus of 0.25 gives 12.5, which rounds to 12 (Mathf.RoundToInt
    /// rounds halves to even). No rarity factor is applied here.
    /// </summary>
    private void ShowSellItemInfoWindow(SellableData sellableData)
    {
        if (_shopSellItemInfoWindow == null)
        {
            InitSellItemInfoWindow();
        }

        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        float bonus = 0f;
        BuildingUpgradeDetail buildingDetail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        if (buildingDetail != null)
        {
            // The bonus is clamped to 0..1, so the shop at most doubles a base price.
            bonus = Mathf.Clamp(buildingDetail.SSellBonus, 0f, 1f);
        }

        object detail;
        ShopSellItemInfoWindow.SellableType type;
        double quantity;
        int sellPrice;
        string name;
        string desc;

        if (sellableData.Type == SellableType.Item)
        {
            ItemDetail itemDetail = (ItemDetail)sellableData.Detail;
            detail = itemDetail;
            type = ShopSellItemInfoWindow.SellableType.Item;
            // The quantity is read live from inventory rather than taken from the row, so it
            // matches the current stock.
            quantity = ItemManager.Instance.GetMaterialQuantity(itemDetail.Id);
            sellPrice = Mathf.Max(1, Mathf.RoundToInt(itemDetail.SellCost * (1f + bonus)));
            name = LanguageManager.Instance.GetText(itemDetail.NameKey);
            desc = LanguageManager.Instance.GetText(itemDetail.DescKey);
        }
        else
        {
            EquipmentDetail equipmentDetail = (EquipmentDetail)sellableData.Detail;
            detail = equipmentDetail;
            type = ShopSellItemInfoWindow.SellableType.Equipment;
            quantity = 1;
            sellPrice = Mathf.Max(1, Mathf.RoundToInt(equipmentDetail.SellCost * (1f + bonus)));
            name = LanguageManager.Instance.GetText(equipmentDetail.LangKey);
            desc = LanguageManager.Instance.GetText(equipmentDetail.Desc);
        }

        _shopSellItemInfoWindow.ShowWindow(detail, type, quantity, sellPrice, name, desc, null);
    }

    /// <summary>
    /// Adds a piece to the cart or takes it out, repeating the lock checks when adding, and always
    /// recomputes the total afterwards. Removing a piece does not touch _sellSelectionOrder; stale
    /// ids there are ignored later, because boarding also requires the id to be in _itemsToSell.
    /// </summary>
    private void ToggleEquipmentInCart(GButton btn, SellableData data)
    {
        Controller inCartCtrl = btn.GetController("inCart");
        
        if (inCartCtrl.selectedIndex == 1)
        {
            _itemsToSell.Remove(data.UniqueId);
            inCartCtrl.selectedIndex = 0;
        }
        else
        {
            EquipmentObject equip = (EquipmentObject)data.DataObject;
            if (data.Locked)
            {
                if (equip.InEnchantLock)
                {
                    UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Notice/InEnchant"));
                }
                else if (equip.IsLock)
                {
                    UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("BM/LockError"));
                }
                else if (equip.CurrentEquipFighterId != null)
                {
                    UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("BM/EquipedError"));
                }
                return;
            }
            if (equip.InEnchantLock)
            {
                UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Notice/InEnchant"));
                return;
            }
            // Equipment always goes into the cart with amount 1.
            _itemsToSell[data.UniqueId] = 1;
            inCartCtrl.selectedIndex = 1;
            AddToSelectionOrder(data.UniqueId);
        }
        UpdateTotalPrice();
    }

    /// <summary>
    /// Called by the popup's OnAddToSell. It ignores equipment, null details and non-positive
    /// amounts, and it overwrites any amount already in the cart rather than adding to it.
    /// </summary>
    private void AddItemsToSell(object detail, ShopSellItemInfoWindow.SellableType type, double amount)
    {
        if (type != ShopSellItemInfoWindow.SellableType.Item || detail == null || amount <= 0)
            return;

        int itemId = ((ItemDetail)detail).Id;
        double sellAmount = amount;

        double current = ItemManager.Instance.GetMaterialQuantity(itemId);
        if (sellAmount > current)
            sellAmount = (int)current;

        _itemsToSell[itemId] = sellAmount;
        AddToSelectionOrder(itemId);

        if (_curSelectButton != null)
            _curSelectButton.GetController("inCart").selectedIndex = 1;

        UpdateTotalPrice();
        _sellItemList.RefreshVirtualList();
    }

    /// <summary>
    /// 应用当前建筑等级的SSellBonus加成
    /// </summary>
    private void UpdateTotalPrice()
    {
        // If the shop level is negative, the method returns and leaves the previous total on
        // screen.
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        float bonus = 0f;
        if (shopLevel < 0) return;
        BuildingUpgradeDetail detail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        if (detail != null)
        {
            bonus = Mathf.Clamp(detail.SSellBonus, 0f, 1f);
        }

        _totalSellPrice = 0;

        double totalPriceDouble = 0;
        foreach (var kvp in _itemsToSell)
        {
            int uniqueId = kvp.Key;
            double amount = kvp.Value;
            // 从统一排序后的显示列表中查找（包含物品和装备）
            SellableData data = _displayedSellableItems.FirstOrDefault(d => d != null && d.UniqueId == uniqueId);
            
            if (data != null)
            {
                // Equipment base cost rises by 25% per rarity step above 1. For example, SellCost
                // 100 at rarity 3 gives 100 × 1.5 = 150, and a 0.2 bonus then makes 180.
                float baseCost = data.Type == SellableType.Item 
                    ? ((ItemDetail)data.Detail).SellCost 
                    : ((EquipmentDetail)data.Detail).SellCost * (1f + 0.25f * (GetRareValue(data) - 1));
                double sellPrice = Mathf.Max(1, Mathf.RoundToInt(baseCost * (1f + bonus)));
                totalPriceDouble += sellPrice * amount;
            }
        }
        _totalSellPrice = totalPriceDouble;
        _totalPriceText.text = TextUtil.FormatNumberToKm(_totalSellPrice);
    }

    /// <summary>
    /// Sells the whole cart at once. It removes stock, adds the summed price as gold, clears the
    /// cart, rebuilds the list, broadcasts refresh events, and finally reports the amounts split by
    /// kind.
    /// </summary>
    private void OnSellButtonClicked(EventContext context)
    {
        if (_itemsToSell.Count == 0) return;
        
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        float bonus = 0f;
        BuildingUpgradeDetail detail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        if (detail != null)
        {
            bonus = Mathf.Clamp(detail.SSellBonus, 0f, 1f);
        }
        
        double totalPrice = 0;
        // Iterates over a copy of the keys, so the cart is not enumerated while inventory calls
        // run.
        List<int> itemIds = new List<int>(_itemsToSell.Keys);
        
        double itemAmount = 0;
        double itemPrice = 0;
        double weaponAmount = 0;
        double weaponPrice = 0;
        double armorAmount = 0;
        double armorPrice = 0;
        double accessoryAmount = 0;
        double accessoryPrice = 0;
        
        foreach (int uniqueId in itemIds)
        {
            if (!_itemsToSell.TryGetValue(uniqueId, out double amount))
                continue;
            
            SellableData data = _displayedSellableItems.FirstOrDefault(d => d != null && d.UniqueId == uniqueId);
            
            // Ids not in the displayed rows are neither sold nor paid for.
            if (data == null) continue;

            if (data.Type == SellableType.Item)
            {
                ItemDetail itemDetail = (ItemDetail)data.Detail;
                ItemManager.Instance.RemoveItem(itemDetail.Id, amount, false);
                // The item price uses no rarity factor, the same as in UpdateTotalPrice.
                int sellPrice = Mathf.Max(1, Mathf.RoundToInt(itemDetail.SellCost * (1f + bonus)));
                totalPrice += sellPrice * amount;
                
                itemAmount += amount;
                itemPrice += sellPrice * amount;
            }
            else if (data.Type == SellableType.Equipment)
            {
                EquipmentObject equip = (EquipmentObject)data.DataObject;
                // Manually locked or enchant-locked pieces are skipped here, so their price is
                // neither added nor paid.
                if (!equip.IsLock && !equip.InEnchantLock)
                {
                    EquipmentDetail equipTableData = (EquipmentDetail)data.Detail;
                    EquipmentStatDetail equipStatData = LubanManager.Instance.GetEquipStatDetail(equipTableData.IdEqType);

                    ItemManager.Instance.RemoveEquipment(equip, false);
                    // Same formula as the equipment price in UpdateTotalPrice, so the gold paid
                    // matches the total shown.
                    int sellPrice = Mathf.Max(1, Mathf.RoundToInt(((EquipmentDetail)data.Detail).SellCost * (1f + 0.25f * (GetRareValue(data) - 1)) * (1f + bonus)));
                    totalPrice += sellPrice * amount;
                    // EqType 0, 1 and 2 feed the weapon, armor and accessory tallies; any other
                    // EqType is paid but not tallied.
                    switch (equipStatData.EqType)
                    {
                        case 0:
                            weaponAmount += amount;
                            weaponPrice += sellPrice * amount;
                            break;
                        case 1:
                            armorAmount += amount;
                            armorPrice += sellPrice * amount;
                            break;
                        case 2:
                            accessoryAmount += amount;
                            accessoryPrice += sellPrice * amount;
                            break;
                    }
                }
            }
        }
        
        // Gold is added once, as the summed total after all removals.
        PlayerDataManager.Instance.AddGold(totalPrice);
        
        _itemsToSell.Clear();
        // The rebuild also prunes _sellSelectionOrder of ids that are no longer owned.
        RefreshSellList();
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
        
        RecordSellEvent(itemAmount, itemPrice, weaponAmount, weaponPrice, armorAmount, armorPrice, accessoryAmount, accessoryPrice);
    }

    /// <summary>
    /// Publishes the sold counts and earnings per kind through OnSellEquipment, under the string
    /// keys listed below.
    /// </summary>
    private void RecordSellEvent(double itemAmount, double itemPrice, double weaponAmount, double weaponPrice, double armorAmount, double armorPrice, double accessoryAmount, double accessoryPrice)
    {
        EventManager.Instance.InvokeEvent(EventType.OnSellEquipment, new Dictionary<string, object>
        {
            { "ItemAmount", itemAmount },
            { "ItemPrice", itemPrice },
            { "WeaponAmount", weaponAmount },
            { "WeaponPrice", weaponPrice },
            { "ArmorAmount", armorAmount },
            { "ArmorPrice", armorPrice },
            { "AccessoryAmount", accessoryAmount },
            { "AccessoryPrice", accessoryPrice }
        });
    }

    /// <summary>
    /// Shows the equipment tooltip for the owned piece, or the item tooltip looked up by table id.
    /// </summary>
    private void OnSellItemRollOver(GButton btn)
    {
        SellableData data = btn.data as SellableData;
        if (data == null) return;
        
        if (data.Type == SellableType.Equipment)
        {
            EquipmentObject equip = (EquipmentObject)data.DataObject;
            UIManager.Instance.ShowEquipInfoWindow(equip, btn);
        }
        else
        {
            UIManager.Instance.ShowItemInfoWindow(data.TableId, btn);
        }
    }

    /// <summary>
    /// Hides both tooltip kinds, since the row that was hovered is not tracked.
    /// </summary>
    private void OnSellItemRollOut()
    {
        UIManager.Instance.HideEquipInfoWindow();
        UIManager.Instance.HideItemInfoWindow();
    }

    /// <summary>
    /// Button 0 means "all" and cannot be switched off by clicking it. Any other button toggles its
    /// own index and clears "all". If nothing is left selected, "all" comes back on. For example,
    /// turning button 3 on and then off again returns to {0}.
    /// </summary>
    private void OnClickRareFilter(EventContext context)
    {
        GButton button = context.data as GButton;
        int index = _filterRareList.GetChildIndex(button);
        
        // FairyGUI has already toggled the button when the click arrives, so selected here is its
        // new state.
        if (index == 0 && _filterRareList.GetChildAt(index).asButton.selected)
        {
            ResetRareFilterItems();
            _filterRareList.GetChildAt(0).asButton.selected = true;
            // ResetRareFilterItems cleared the list, so "all" is added back as the only entry.
            _filterRareIndexList.Add(0);
        }
        else if (index == 0)
        {
            _filterRareList.GetChildAt(0).asButton.selected = true;
        }
        else
        {
            _filterRareList.GetChildAt(0).asButton.selected = false;
            if (_filterRareIndexList.Contains(index))
            {
                _filterRareIndexList.Remove(index);
            }
            else
            {
                _filterRareIndexList.Add(index);
            }
            _filterRareIndexList.Remove(0);
        }
        
        if (_filterRareIndexList.Count == 0)
        {
            _filterRareList.GetChildAt(0).asButton.selected = true;
            _filterRareIndexList.Add(0);
        }
        
        RefreshSellList();
    }

    /// <summary>
    /// Deselects every rarity button except "all" and empties the selection list; the caller
    /// restores index 0.
    /// </summary>
    private void ResetRareFilterItems()
    {
        for (int i = 1; i < _filterRareList.numItems; i++)
        {
            _filterRareList.GetChildAt(i).asButton.selected = false;
        }
        _filterRareIndexList.Clear();
    }
    
    private GTextField _boardPriceText;
    private GTextField _boardLimitText;

    /// <summary>
    /// 获取当前店铺等级下的上架槽位上限
    /// </summary>
    private int GetShopBoardMaxSlots()
    {
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        if (shopLevel < 0) return 0;
        BuildingUpgradeDetail detail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        if (detail == null) return 0;
        return detail.SBoardSpace;
    }

    /// <summary>
    /// 计算上架物品总价，应用当前建筑等级的SSellBonus加成
    /// </summary>
    private void UpdateBoardPrice()
    {
        List<ShopBoardItemSaveData> boardItems = ShopManager.Instance.BoardItems;
        if (boardItems == null)
        {
            _boardPriceText.text = "0";
            _boardLimitText.text = string.Format("0/{0}", GetShopBoardMaxSlots());
            return;
        }
        int shopLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        if (shopLevel == -1)
        {
            return;
        }
        float bonus = 0f;
        BuildingUpgradeDetail detail = LubanManager.Instance.GetBuildingUpgradeDetail(shopLevel);
        if (detail != null)
        {
            bonus = Mathf.Clamp(detail.SSellBonus, 0f, 1f);
        }

        double totalPrice = 0;
        foreach (ShopBoardItemSaveData boardItem in boardItems)
        {
            if (boardItem == null) continue;
            
            if (boardItem.IsEquipment && boardItem.Equipment != null)
            {
                EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(boardItem.Equipment.Id);
                if (equipDetail != null)
                {
                    int equipRareValue = boardItem.Equipment.Rare;
                    float equipRareFactor = 1f;
                    float tempRareFactorE;
                    // Board equipment uses the EquipRareSellBonus table for its rarity factor,
                    // defaulting to 1, rather than the 25%-per-step factor used for the cart.
                    if (GlobalConfig.EquipRareSellBonus != null && GlobalConfig.EquipRareSellBonus.TryGetValue(equipRareValue, out tempRareFactorE))
                        equipRareFactor = tempRareFactorE;
                    float baseCost = equipDetail.SellCost * equipRareFactor;
                    // The board price is also multiplied by BoardSellingBonusMultiplier, so shown
                    // board values differ from immediate sell values.
                    double sellPrice = Mathf.Max(1, Mathf.RoundToInt(baseCost * (1f + bonus) * ShopManager.Instance.BoardSellingBonusMultiplier));
                    totalPrice += sellPrice * boardItem.Amount;
                }
            }
            else
            {
                ItemDetail itemDetail = LubanManager.Instance.GetItemDetail(boardItem.ItemId);
                if (itemDetail != null)
                {
                    float baseCost = itemDetail.SellCost;
                    double sellPrice = Mathf.Max(1, Mathf.RoundToInt(baseCost * (1f + bonus) * ShopManager.Instance.BoardSellingBonusMultiplier));
                    totalPrice += sellPrice * boardItem.Amount;
                }
            }
        }
        _boardPriceText.text = TextUtil.FormatNumberToKm(totalPrice);
        
        int currentCount = boardItems.Count;
        _boardLimitText.text = $"{currentCount}/{GetShopBoardMaxSlots()}";
    }

    private void OnHintHover()
    {
        _boardTipController.selectedIndex = 1;
    }

    private void OnHintUnhover()
    {
        _boardTipController.selectedIndex = 0;
    }

    /// <summary>
    /// Puts every displayed, eligible piece of equipment in the cart, replacing the previous cart;
    /// plain items are never selected this way. The selection order follows the displayed sort
    /// order.
    /// </summary>
    private void SelectAllItems()
    {
        _itemsToSell.Clear();
        _sellSelectionOrder.Clear();
        
        foreach (SellableData data in _displayedSellableItems)
        {
            if (data.Type == SellableType.Equipment)
            {
                EquipmentObject equip = (EquipmentObject)data.DataObject;
                // Locked already covers these three conditions; the extra checks read the live
                // object state.
                if (!data.Locked && equip.CurrentEquipFighterId == null 
                    && !equip.IsLock && !equip.InEnchantLock)
                {
                    _itemsToSell[data.UniqueId] = 1;
                    AddToSelectionOrder(data.UniqueId);
                }
            }
        }
        
        _sellItemList.RefreshVirtualList();
        UpdateTotalPrice();
    }

    private void UnSelectAllItems()
    {
        _itemsToSell.Clear();
        _sellSelectionOrder.Clear();
        _sellItemList.RefreshVirtualList();
        UpdateTotalPrice();
    }

    /// <summary>
    /// Moves cart entries onto the board until the free slots run out. Equipment goes first, lowest
    /// level first; OrderBy is stable, so equal levels keep the order they were picked in. Items
    /// follow in pick order. Stock is removed from inventory as each entry is placed.
    /// </summary>
    private void OnOnBoardButtonClicked()
    {
        if (_itemsToSell.Count == 0) return;

        List<ShopBoardItemSaveData> boardItems = ShopManager.Instance.BoardItems;
        if (boardItems == null) return;

        int maxSlots = GetShopBoardMaxSlots();
        int currentCount = boardItems.Count;
        int freeSlots = Mathf.Max(0, maxSlots - currentCount);
        // A full board, or one with no slot limit, leaves the cart untouched.
        if (freeSlots <= 0) return;

        // ToDictionary throws on a duplicate key, so it relies on UniqueId being unique among
        // displayed rows.
        var sellableDict = _displayedSellableItems.Where(d => d != null).ToDictionary(d => d.UniqueId, d => d);
        Dictionary<int, int> itemRecords = new Dictionary<int, int>();
        Dictionary<int, int> equipRecords = new Dictionary<int, int>();
        
        List<int> equipOrder = _sellSelectionOrder
            .Where(id =>
                _itemsToSell.ContainsKey(id) &&
                sellableDict.TryGetValue(id, out var d) &&
                d != null &&
                d.Type == SellableType.Equipment)
            .OrderBy(id => ((EquipmentObject)sellableDict[id].DataObject).Level)
            .ToList();
        List<int> itemOrder = _sellSelectionOrder
            .Where(id =>
                _itemsToSell.ContainsKey(id) &&
                sellableDict.TryGetValue(id, out var d) &&
                d != null &&
                d.Type == SellableType.Item)
            .ToList();

        foreach (int uniqueId in equipOrder.Concat(itemOrder))
        {
            if (freeSlots <= 0) break;
            if (!_itemsToSell.TryGetValue(uniqueId, out double totalAmount)) continue;
            if (!sellableDict.TryGetValue(uniqueId, out SellableData data)) continue;
    
            // Locked equipment stays in the cart but is never boarded.
            if (data.Locked) continue;

            if (data.Type == SellableType.Equipment)
            {
                if (freeSlots <= 0) break;
                
                EquipmentObject equip = (EquipmentObject)data.DataObject;
                if (equip == null) continue;

                // Equipment leaves the inventory before its board entry is added, using one slot
                // per piece.
                ItemManager.Instance.RemoveEquipment(equip, false);

                var boardItem = new ShopBoardItemSaveData
                {
                    IsEquipment = true,
                    ItemId = equip.Id,
                    Amount = 1,
                    Equipment = equip
                };
                boardItems.Add(boardItem);
                if (!equipRecords.ContainsKey(equip.Id))
                {
                    equipRecords[equip.Id] = 0;
                }
                equipRecords[equip.Id]++;
                freeSlots--;
            }
            else 
            {
                int tableId = data.TableId;
                double currentQuantity = ItemManager.Instance.GetMaterialQuantity(tableId);
                // Boards at most what is still owned, even if the cart amount is larger.
                double remainingAmount = Math.Min(totalAmount, currentQuantity);
                if (remainingAmount <= 0) continue;

                // Items are split into entries of at most 50, each taking a slot. For example, 120
                // units with 2 free slots become 50 + 50, and the remaining 20 stay in inventory.
                while (remainingAmount > 0 && freeSlots > 0)
                {
                    double thisAmount = Math.Min(50, remainingAmount);

                    ItemManager.Instance.RemoveItem(tableId, thisAmount, false);

                    var boardItem = new ShopBoardItemSaveData
                    {
                        IsEquipment = false,
                        ItemId = tableId,
                        Amount = thisAmount,
                        Equipment = null
                    };
                    boardItems.Add(boardItem);
                    if (!itemRecords.ContainsKey(tableId))
                    {
                        itemRecords[tableId] = 0;
                    }
                    // Counts are stored as int, so any fractional part of a stack is dropped from
                    // the record.
                    itemRecords[tableId] += (int)thisAmount;

                    remainingAmount -= thisAmount;
                    freeSlots--;
                }
            }
        }

        // Publishes the boarded item and equipment counts, keyed by table id, through OnBoardItem.
        RecordBoardItem(itemRecords, equipRecords);

        if (_shopSellItemInfoWindow != null && _shopSellItemInfoWindow.menu.visible)
        {
            _shopSellItemInfoWindow.HideWindow();
            _curSelectButton = null;
            _selectedDetail = null;
        }

        // The whole cart is cleared, including amounts that found no free slot.
        _itemsToSell.Clear();
        _sellSelectionOrder.Clear();
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
        RefreshSellList();
        RefreshBoardList();
        UpdateBoardPrice();
    }

    private void RecordBoardItem(Dictionary<int, int> itemRecords, Dictionary<int, int> equipRecords)
    {
        EventManager.Instance.InvokeEvent(EventType.OnBoardItem, new Dictionary<string, object>
        {
            { "BoardItems", itemRecords },
            { "BoardEquips", equipRecords }
        });
    }

    /// <summary>
    /// Returns every board button to the pool and rebuilds one button per board entry, then updates
    /// the price and slot counter.
    /// </summary>
    private void RefreshBoardList()
    {
        if (_boardSellingList == null) return;

        List<ShopBoardItemSaveData> boardItems = ShopManager.Instance.BoardItems;
        _boardSellingList.RemoveChildrenToPool();

        if (boardItems == null)
        {
            UpdateBoardPrice();
            return;
        }

        foreach (var boardItem in boardItems)
        {
            if (boardItem == null) continue;

            GButton btn = _boardSellingList.AddItemFromPool().asButton;
            if (btn == null) continue;

            GComponent iconComp = btn.GetChild("Comp_Icon").asCom;

            if (boardItem.IsEquipment && boardItem.Equipment != null)
            {
                EquipmentObject equip = boardItem.Equipment;
                EquipmentDetail equipDetail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
                // A button already taken from the pool keeps its previous contents when the detail
                // row is missing.
                if (equipDetail == null) continue;

                UIUtils.SetIcon(iconComp.GetChild("icon").asLoader, equipDetail);
                UIUtils.SetRare(iconComp, true, equip.Rare);
                UIUtils.SetLevelRange(iconComp, equip.Level);
                btn.GetController("Equip").selectedIndex = equip.CurrentEquipFighterId != null ? 1 : 0;
                btn.GetChild("TextCount").asTextField.text = "";
                btn.GetController("Lock").selectedIndex = equip.IsLock ? 1 : 0;
                btn.GetController("inCart").selectedIndex = 0;
            }
            else
            {
                ItemDetail itemDetail = LubanManager.Instance.GetItemDetail(boardItem.ItemId);
                if (itemDetail == null) continue;

                UIUtils.SetIcon(iconComp.GetChild("icon").asLoader, itemDetail);
                UIUtils.SetRare(iconComp, true, itemDetail.Rare);
                UIUtils.SetRank(iconComp, 0);
                btn.GetChild("TextCount").asTextField.text = boardItem.Amount.ToString();
                btn.GetController("Equip").selectedIndex = 0;
                btn.GetController("Lock").selectedIndex = 0;
                btn.GetController("inCart").selectedIndex = 0;
            }

            btn.data = boardItem;

            // Board buttons may come from the pool with older handlers, so they are cleared; board
            // entries have no hover tooltips.
            btn.onRollOver.Clear();
            btn.onRollOut.Clear();
        }

        UpdateBoardPrice();
    }

    /// <summary>
    /// Takes a board entry back into the inventory. Equipment that does not fit is put back on the
    /// board and a bag-full error is shown; items are added back with their amount truncated to an
    /// int.
    /// </summary>
    private void OnBoardItemRightClicked(EventContext context)
    {
        ShopBoardItemSaveData boardItem = (context.data as GButton)?.data as ShopBoardItemSaveData;
        if (boardItem == null) return;

        List<ShopBoardItemSaveData> boardItems = ShopManager.Instance.BoardItems;
        if (boardItems == null) return;

        boardItems.Remove(boardItem);

        if (boardItem.IsEquipment && boardItem.Equipment != null)
        {
            bool added = ItemManager.Instance.AddEquipment(boardItem.Equipment, false);
            if (!added)
            {
                // Re-adding appends the entry, so a failed return moves it to the end of the
                // board.
                boardItems.Add(boardItem);
                UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("BM/BagFull"));
                return;
            }
            EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        }
        else if (boardItem.ItemId > 0 && boardItem.Amount > 0)
        {
            ItemManager.Instance.AddItem(boardItem.ItemId, (int)boardItem.Amount);
            EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
        }

        if (_shopSellItemInfoWindow != null && _shopSellItemInfoWindow.menu.visible)
        {
            _shopSellItemInfoWindow.HideWindow();
            _curSelectButton = null;
            _selectedDetail = null;
        }
        // All three refreshes run, so the returned stock, the board buttons and the board totals
        // all match the new state.
        RefreshSellList();
        RefreshBoardList();
        UpdateBoardPrice();
    }
}
