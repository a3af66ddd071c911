/*
 * Lists equipment held in temporary storage and lets the player select items to move into the bag,
 * sell or salvage. RefreshTempStorage is the hub: it reads the storage, sorts by the combo box and
 * Order controller, drops items hidden by the rarity filter and sizes the virtual list, whose
 * renderer reads _displayedItems by index. Selection is kept as uuids, so it survives refreshes
 * and recycled list buttons. Sell and salvage first take the selected, currently displayed items
 * into pending lists and switch the SecondMenu controller to a confirm page; the confirm buttons
 * then act on those pending lists.
 */
using FairyGUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WindowTempStorage : Window
{
    private GComponent menu;
    private GList _itemList;
    private Controller _secondMenuController;
    private GTextField _textCost;
    private GList _salvageList;
    private Controller _orderController;
    private GComboBox _sortComboBox;
    private GList _filterList;

    // 展示的物品列表
    private List<EquipmentObject> _displayedItems;
    /// <summary>
    /// Holds the indices of the selected filter buttons. Index 0 means show all; any other index is
    /// compared directly with an item's Rare, so each button's position equals its rarity value.
    /// </summary>
    private List<int> _filterIndexList = new List<int>();

    // 确认卖出/分解时的物品列表
    private List<EquipmentObject> _toSellItemList = new List<EquipmentObject>();
    private List<EquipmentObject> _toSalvageItemList = new List<EquipmentObject>();

    // 选中状态（基于装备UUID）
    private HashSet<int> _selectedUuids = new HashSet<int>();

    // 排序索引：0-默认 1-词条数量 2-稀有度
    private int _sortIndex = 0;

    /// <summary>
    /// Initialisation runs at once and ends with a first refresh, so the panel must already contain
    /// every child looked up below.
    /// </summary>
    public WindowTempStorage(GComponent panel)
    {
        menu = panel;
        InitComponent();
    }

    /// <summary>
    /// 重置选中状态（窗口打开时调用）
    /// </summary>
    public void Reset()
    {
        // Filter and sort settings are kept; only selection and pending lists are cleared.
        _selectedUuids.Clear();
        _toSellItemList.Clear();
        _toSalvageItemList.Clear();
    }

    private void InitComponent()
    {
        _itemList = menu.GetChild("ItemList").asList;
        // As a virtual list it renders only visible rows and calls RenderStorageItem with an index
        // into _displayedItems, so _displayedItems must be set before numItems changes.
        _itemList.SetVirtual();
        _itemList.itemRenderer = RenderStorageItem;
        _itemList.onClickItem.Add(OnClickStorageItem);

        _secondMenuController = menu.GetController("SecondMenu");
        _orderController = menu.GetController("Order");
        // Flipping the order re-sorts through the normal refresh; SortItems reads the controller
        // directly.
        _orderController.onChanged.Add(SetSortAndRefresh);

        // 排序选择框
        _sortComboBox = menu.GetChild("Combo_Sort").asComboBox;
        _sortComboBox.onChanged.Add(OnSortComboBoxChanged);

        // 加载保存的排序设置
        LoadSortSettings();

        _filterList = menu.GetChild("List_Filter").asList;
        _filterList.onClickItem.Add(OnClickItem);
        // The "all" button starts selected, matching the 0 added to _filterIndexList below.
        _filterList.GetChildAt(0).asButton.selected = true;
        
        // Buttons 1 to 4, and 5 when present, are tinted with the colour of the rarity equal to
        // their index.
        _filterList.GetChildAt(1).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(1);
        _filterList.GetChildAt(2).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(2);
        _filterList.GetChildAt(3).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(3);
        _filterList.GetChildAt(4).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(4);
        if (_filterList.numItems > 5)
        {
            _filterList.GetChildAt(5).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(5);
        }
        
        _filterIndexList.Add(0);

        _textCost = menu.GetChild("Text_Cost").asTextField;
        _salvageList = menu.GetChild("List_SalvageMat").asList;

        // 绑定按钮事件
        menu.GetChild("Btn_Save").asButton.onClick.Add(SaveSelectedItems);
        menu.GetChild("Btn_Sell").asButton.onClick.Add(ShowConfirmSellWindow);
        menu.GetChild("Btn_Salvage").asButton.onClick.Add(ShowConfirmSalvageWindow);
        menu.GetChild("Btn_ConfirmSell").asButton.onClick.Add(SellSelectedItems);
        menu.GetChild("Btn_ConfirmBreak").asButton.onClick.Add(SelvageSelectedItems);
        menu.GetChild("Btn_SelectAll").asButton.onClick.Add(SelectAllItems);
        menu.GetChild("Btn_UnSelectAll").asButton.onClick.Add(UnSelectAllItems);

        // 刷新物品列表
        RefreshTempStorage();
    }

    /// <summary>
    /// 重写父类的事件注册方法，添加自定义事件
    /// </summary>
    protected override void RegisterListener()
    {
        // 注册临时库存刷新事件
        EventManager.Instance.RegisterEvent(EventType.RefreshTempStorageWindow, RefreshTempStorage);
    }

    /// <summary>
    /// 重写父类的事件解绑方法，移除自定义事件
    /// </summary>
    protected override void UnRegisterListener()
    {
        // 解绑自定义事件
        EventManager.Instance.RemoveEvent(EventType.RefreshTempStorageWindow, RefreshTempStorage);
        
        // 调用父类的解绑方法
        base.UnRegisterListener();
    }

    private void RefreshTempStorage()
    {
        List<EquipmentObject> items = ItemManager.Instance.GetAllTempStorageItems();
        // SortItems works on a copy, so the list returned by the storage is not reordered.
        var sortedItems = SortItems(items);

        // 过滤物品
        _displayedItems = sortedItems.Where(item => 
        {
            return !IsFiltered(item);
        }).ToList();

        // Setting numItems after _displayedItems keeps the renderer's indices inside the new list.
        _itemList.numItems = _displayedItems.Count;
        _itemList.RefreshVirtualList();
    }

    /// <summary>
    /// 筛选物品
    /// </summary>
    bool IsFiltered(EquipmentObject item)
    {
        // Example: with the filter list holding 2 and 4, an item of Rare 3 is hidden and one of
        // Rare 4 is shown; while 0 is present nothing is hidden.
        if (!_filterIndexList.Contains(0) && !_filterIndexList.Contains(item.Rare))
        {
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// 渲染临时库存物品条目
    /// </summary>
    private void RenderStorageItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        EquipmentObject equipmentObj = _displayedItems[index];
        
        // 获取装备配置信息
        cfg.Item.EquipmentDetail equipmentDetail = LubanManager.Instance.GetEquipmentDetail(equipmentObj.Id);

        // 获取装备图标
        UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, equipmentDetail);
        UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, equipmentObj.Rare);
        
        btn.data = equipmentObj;
        // Buttons are recycled between rows, so selection is restored from the uuid set on every
        // render.
        btn.selected = _selectedUuids.Contains(equipmentObj.uuid);
        
        // 绑定鼠标悬停事件
        btn.onRollOver.Clear();
        btn.onRollOver.Add(() => OnItemRollOver(btn));
        btn.onRollOut.Clear();
        btn.onRollOut.Add(() => OnItemRollOut(btn));
    }

    /// <summary>
    /// 点击临时库存物品（切换选中状态）
    /// </summary>
    private void OnClickStorageItem(EventContext context)
    {
        GButton btn = context.data as GButton;
        EquipmentObject equipmentObj = btn.data as EquipmentObject;
        if (equipmentObj == null)
        {
            return;
        }

        // Mirrors the clicked button's selected state into the uuid set.
        if (btn.selected)
        {
            _selectedUuids.Add(equipmentObj.uuid);
        }
        else
        {
            _selectedUuids.Remove(equipmentObj.uuid);
        }
    }

    /// <summary>
    /// 物品 hover 事件（显示装备信息窗口）
    /// </summary>
    private void OnItemRollOver(GObject btn)
    {
        // Data is the EquipmentObject set by RenderStorageItem.
        EquipmentObject equipmentObj = (EquipmentObject)btn.data;
        UIManager.Instance.ShowEquipInfoWindow(equipmentObj, btn.asButton);
    }

    /// <summary>
    /// 物品 hover 结束事件（隐藏装备信息窗口）
    /// </summary>
    private void OnItemRollOut(GObject btn)
    {
        UIManager.Instance.HideEquipInfoWindow();
    }

    /// <summary>
    /// 设置排序方式并刷新列表
    /// </summary>
    private void SetSortAndRefresh()
    {
        RefreshTempStorage();
    }

    /// <summary>
    /// 排序选择框变化事件
    /// </summary>
    private void OnSortComboBoxChanged()
    {
        // 保存排序设置到PlayerPrefs
        PlayerPrefs.SetInt("WindowTempStorage_SortIndex", _sortComboBox.selectedIndex);
        // Saves to PlayerPrefs at once, so the choice is kept even if the game closes without a
        // normal save.
        PlayerPrefs.Save();
        RefreshTempStorage();
    }

    /// <summary>
    /// 加载保存的排序设置
    /// </summary>
    private void LoadSortSettings()
    {
        // Without a saved value, the combo box keeps whatever index the component starts with.
        if (PlayerPrefs.HasKey("WindowTempStorage_SortIndex"))
        {
            _sortComboBox.selectedIndex = PlayerPrefs.GetInt("WindowTempStorage_SortIndex", 0);
        }
    }

    /// <summary>
    /// 对物品列表排序
    /// </summary>
    private List<EquipmentObject> SortItems(List<EquipmentObject> items)
    {
        List<EquipmentObject> sorted = new List<EquipmentObject>(items);
        int sortType = _sortComboBox.selectedIndex;
        // Order index 1 means ascending; any other index means descending.
        bool sortAscending = _orderController.selectedIndex == 1;

        switch (sortType)
        {
            // Storage order counts as ascending, so descending just reverses it: A, B, C becomes
            // C, B, A.
            case 0: // 默认（按添加顺序）
                if (!sortAscending)
                {
                    sorted.Reverse();
                }
                break;
            case 1: // 词条数量
                if (sortAscending)
                {
                    // Compares Power; List.Sort is not stable, so items with equal Power may come
                    // out in any order.
                    sorted.Sort((a, b) => a.Power.CompareTo(b.Power));
                }
                else
                {
                    sorted.Sort((a, b) => b.Power.CompareTo(a.Power));
                }
                break;
            case 2: // 稀有度
                if (sortAscending)
                {
                    sorted.Sort((a, b) => a.Rare.CompareTo(b.Rare));
                }
                else
                {
                    sorted.Sort((a, b) => b.Rare.CompareTo(a.Rare));
                }
                // A combo index outside 0 to 2 returns the copy unsorted.
                break;
        }

        return sorted;
    }

    /// <summary>
    /// 保存选中的物品（移动到背包）
    /// </summary>
    private void SaveSelectedItems()
    {
        List<EquipmentObject> selectedItems = new List<EquipmentObject>();
        // Only selected items that are currently displayed are moved; uuids hidden by the filter
        // are dropped by the Clear below.
        foreach (int uuid in _selectedUuids)
        {
            EquipmentObject item = _displayedItems.FirstOrDefault(i => i.uuid == uuid);
            if (item != null)
            {
                selectedItems.Add(item);
            }
        }
        foreach (EquipmentObject item in selectedItems)
        {
            // An item leaves temporary storage only if the bag accepts it; rejected items stay
            // there.
            if (ItemManager.Instance.AddEquipment(item,false))
            {
                ItemManager.Instance.RemoveEquipmentTempStorage(item);
            }
        }
        // Lets the bag views refresh after the moves.
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        _selectedUuids.Clear();
        RefreshTempStorage();
    }

    /// <summary>
    /// 显示确认卖出窗口（先计算总价）
    /// </summary>
    private void ShowConfirmSellWindow()
    {
        // Pending list taken now; confirming later acts on this list, not on the selection at that
        // time.
        _toSellItemList.Clear();
        foreach (int uuid in _selectedUuids)
        {
            EquipmentObject item = _displayedItems.FirstOrDefault(i => i.uuid == uuid);
            if (item != null)
            {
                _toSellItemList.Add(item);
            }
        }
        // With nothing selected among displayed items, the page does not change.
        if (_toSellItemList.Count == 0) return;

        // Page 1 of SecondMenu is the sell confirmation.
        _secondMenuController.selectedIndex = 1;
        RefreshConfirmSellWindow();
    }

    /// <summary>
    /// 刷新确认卖出窗口（计算总售价）
    /// </summary>
    private void RefreshConfirmSellWindow()
    {
        //加载要可以卖出的物品
        int totalCost = 0;
        foreach (var item in _toSellItemList)
        {
            var itemDetail = LubanManager.Instance.GetEquipmentDetail(item.Id);
            if (itemDetail != null)
            {
                // 计算稀有度加成
                float sellCost = itemDetail.SellCost;
                float rareBonus = 1f;
                if (GlobalConfig.EquipRareSellBonus != null && GlobalConfig.EquipRareSellBonus.TryGetValue(item.Rare, out float bonus))
                {
                    rareBonus = bonus;
                }
                // Example: SellCost 10 with bonus 1.5 gives 15; SellCost 1 with bonus 0.3 rounds
                // to 0 and is raised to the minimum of 1. Items without config add nothing.
                int finalCost = Mathf.Max(1, Mathf.RoundToInt(sellCost * rareBonus));
                totalCost += finalCost;
            }
        }

        _textCost.text = totalCost.ToString();
    }

    /// <summary>
    /// 确认卖出：移除物品并获取金币
    /// </summary>
    private void SellSelectedItems()
    {
        // Each pending item is sold and then removed from storage; its uuid stays in
        // _selectedUuids.
        foreach (var item in _toSellItemList)
        {
            ItemManager.Instance.SellEquipment(item);
            ItemManager.Instance.RemoveEquipmentTempStorage(item);
        }
        RefreshTempStorage();
        _toSellItemList.Clear();
    }

    /// <summary>
    /// 显示确认分解窗口（先计算产出的分解素材）
    /// </summary>
    private void ShowConfirmSalvageWindow()
    {
        _toSalvageItemList.Clear();
        foreach (int uuid in _selectedUuids)
        {
            EquipmentObject item = _displayedItems.FirstOrDefault(i => i.uuid == uuid);
            if (item != null)
            {
                _toSalvageItemList.Add(item);
            }
        }
        // With nothing selected among displayed items, the page does not change.
        if (_toSalvageItemList.Count == 0) return;

        // Page 2 of SecondMenu is the salvage confirmation.
        _secondMenuController.selectedIndex = 2;
        RefreshConfirmSalvageWindow();
    }

    /// <summary>
    /// 刷新确认分解窗口（计算总产出素材）
    /// </summary>
    private void RefreshConfirmSalvageWindow()
    {
        // Totals yield per material id; two items each giving 3 of material 7 produce one entry of
        // 7 with 6.
        Dictionary<int, int> getMaterialDict = new Dictionary<int, int>();
        foreach (var item in _toSalvageItemList)
        {
            // Unlike the sell total, a missing equipment detail is not checked here.
            List<cfg.Craft.List> materials = LubanManager.Instance.GetEquipmentDetail(item.Id).SalvageMaterial;
            foreach (cfg.Craft.List material in materials)
            {
                if (getMaterialDict.ContainsKey(material.Id))
                {
                    getMaterialDict[material.Id] += material.Num;
                }
                else
                {
                    getMaterialDict.Add(material.Id, material.Num);
                }
            }
        }

        // Icons are pooled by explicit URL, so the list works without a default item.
        _salvageList.RemoveChildrenToPool();
        foreach (var (matId, totalNum) in getMaterialDict)
        {
            string url = UIPackage.GetItemURL("MainPackage", "BM_SalvageMatIcon");
            GButton btn = _salvageList.AddItemFromPool(url).asButton;
            cfg.Prop.ItemDetail materialDetail = LubanManager.Instance.GetItemDetail(matId);
            UIUtils.SetIcon(btn, materialDetail);
            btn.title = totalNum.ToString();
        }
    }

    /// <summary>
    /// 确认分解：移除物品并发放分解产出
    /// </summary>
    private void SelvageSelectedItems()
    {
        // The whole pending list is salvaged in one call before each item is removed from storage.
        ItemManager.Instance.SalvageEquipment(_toSalvageItemList);
        foreach (var item in _toSalvageItemList)
        {
            ItemManager.Instance.RemoveEquipmentTempStorage(item);
        }
        RefreshTempStorage();
        // The count is read before the list is cleared below; swapping these would always report
        // 0.
        RecordSalvageEvent(_toSalvageItemList.Count);
        _toSalvageItemList.Clear();
    }

    private void RecordSalvageEvent(int count)
    {
        // Listeners get the number of salvaged items under the key "Amount".
        EventManager.Instance.InvokeEvent(
            EventType.OnDismantleEquipment,
            new Dictionary<string, object>
            {
                { "Amount", count }
            }
        );
    }

    private void OnClickItem(EventContext context)
    {
        GButton btn = context.data as GButton;
        // Position in the filter list is the filter index and, for rarity buttons, the rarity
        // value.
        int index = _filterList.GetChildIndex(btn);
        // Selecting "all" clears every rarity button and leaves 0 as the only entry.
        if (index == 0 && _filterList.GetChildAt(index).asButton.selected)
        {
            ResetFilterItems();
            _filterList.GetChildAt(0).asButton.selected = true;
            _filterIndexList.Add(0);
        }
        else if (index == 0)
        {
            // Clicking an already active "all" cannot turn it off; the button is forced back on
            // and the list keeps its 0.
            _filterList.GetChildAt(0).asButton.selected = true;
        }
        else
        {
            // 点击稀有度选项
            _filterList.GetChildAt(0).asButton.selected = false;
            // Membership in the list, not the button's state, decides whether this rarity is added
            // or removed.
            if (_filterIndexList.Contains(index))
            {
                _filterIndexList.Remove(index);
            }
            else
            {
                _filterIndexList.Add(index);
            }

            // Removing 0 makes the rarity choice take effect; while 0 is present, IsFiltered hides
            // nothing.
            _filterIndexList.Remove(0);

            // 如果没有选中任何过滤条件，恢复“全部”
            if (_filterIndexList.Count == 0)
            {
                _filterList.GetChildAt(0).asButton.selected = true;
                _filterIndexList.Add(0);
            }
        }

        RefreshTempStorage();
    }

    void ResetFilterItems()
    {
        // Starts at 1 because the caller sets the "all" button itself.
        for (int i = 1; i < _filterList.numItems; i++)
        {
            GButton btn = _filterList.GetChildAt(i).asButton;
            btn.selected = false;
        }
        _filterIndexList.Clear();
    }

    /// <summary>
    /// 全选当前列表
    /// </summary>
    private void SelectAllItems()
    {
        _selectedUuids.Clear();
        foreach (EquipmentObject item in _displayedItems)
        {
            // Only displayed items are selected, and those equipped on a fighter are skipped.
            if (item.CurrentEquipFighterId == null)
            {
                _selectedUuids.Add(item.uuid);
            }
        }
        // Re-renders visible rows so their buttons pick up the new selection.
        _itemList.RefreshVirtualList();
    }

    /// <summary>
    /// 取消全选
    /// </summary>
    private void UnSelectAllItems()
    {
        _selectedUuids.Clear();
        _itemList.RefreshVirtualList();
    }
}
