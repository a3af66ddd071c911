/*
 * Builds the bag tab by merging stacked items and individual equipment into one sorted list,
 * filtering it by the "Type" controller and a multi-select rarity list, and feeding the result to
 * a virtual FairyGUI list. Hovering a cell shows a floating info window, and clicking one marks it
 * selected and opens a static info window. Closing that static window elsewhere clears the
 * selection through UIManager events. The renderer reads only _displayedItems, so every filter
 * change goes through RefreshItemList, which rebuilds it and resets numItems before redrawing.
 */
using System.Collections.Generic;
using FairyGUI;
using UnityEngine;
using System.Linq;
using cfg.Prop;
/// <summary>
/// 背包页签赋值类
/// </summary>
public class BagTab : TabBase
{
    private GList _itemList;
    private Controller _categoryController;
    private GList _filterRareList;
    private GButton _curSelectButton; // 全局当前选中背包格子按钮
    /// <summary>
    /// Selected rarity button indices, where 0 means "all" and lets every rarity through. Other
    /// indices are compared directly with the rarity value, so button 3 keeps rarity 3.
    /// OnClickRareFilter falls back to {0} whenever the list would become empty.
    /// </summary>
    private List<int> _filterRareIndexList = new List<int>();
    /// <summary>
    /// Filtered and sorted snapshot, where entry i is drawn into virtual row i by RenderBagItem.
    /// </summary>
    private List<BagItemData> _displayedItems = new List<BagItemData>();
    /// <summary>
    /// True only while ShowStaticDetail runs, so the close events raised by its own Hide calls do
    /// not clear the selection that was just made.
    /// </summary>
    private bool _suppressStaticCloseSync;

    
    public BagTab(GComponent panel)
    {
        _menu = panel;
        InitComponent();
        // This runs only after InitComponent, because it needs _itemList and both filters.
        RefreshItemList();
    }
    
    /// <summary>
    /// 初始化组件
    /// </summary>
    private void InitComponent()
    {
        _itemList = _menu.GetChild("List_Item").asList;
        // A virtual list creates objects only for visible rows and recycles them, so RenderBagItem
        // must reset every controller and handler on each call.
        _itemList.SetVirtual();
        _itemList.itemRenderer = RenderBagItem;
        _itemList.onClickItem.Add(OnItemClicked);
        _itemList.scrollPane.scrollStep = 20f;
        
        _categoryController = _menu.GetController("Type");
        _categoryController.onChanged.Add(OnCategoryChanged);
        
        _filterRareList = _menu.GetChild("List_RareFilter").asList;
        _filterRareList.onClickItem.Add(OnClickRareFilter);
        // The list starts with "all" selected, matching the 0 placed in the index list below.
        _filterRareList.GetChildAt(0).asButton.selected = true;
        _filterRareIndexList.Add(0);

        // Buttons 2 to 5 take their rarity colour, while 0 ("all") and 1 keep the package default.
        _filterRareList.GetChildAt(2).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(2);
        _filterRareList.GetChildAt(3).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(3);
        _filterRareList.GetChildAt(4).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(4);
        _filterRareList.GetChildAt(5).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(5);
    }

    protected override void RegisterListener()
    {
        // Removing before adding leaves a single subscription even if registration runs twice.
        UIManager.Instance.OnStaticEquipInfoClosed -= HandleStaticEquipInfoClosed;
        UIManager.Instance.OnStaticEquipInfoClosed += HandleStaticEquipInfoClosed;
        UIManager.Instance.OnStaticItemInfoClosed -= HandleStaticItemInfoClosed;
        UIManager.Instance.OnStaticItemInfoClosed += HandleStaticItemInfoClosed;
    }

    protected override void UnRegisterListener()
    {
        UIManager.Instance.OnStaticEquipInfoClosed -= HandleStaticEquipInfoClosed;
        UIManager.Instance.OnStaticItemInfoClosed -= HandleStaticItemInfoClosed;
    }

    /// <summary>
    /// 打开时执行
    /// </summary>
    public void Show()
    {
        RefreshItemList();
    }

    /// <summary>
    /// 关闭时执行
    /// </summary>
    public void Hide()
    {
        UIManager.Instance.HideStaticEquipInfoWindow();
        UIManager.Instance.HideStaticItemInfoWindow();
        // The hides above may already raise close events that clear the selection, and a second
        // ClearCurSelect does nothing once it is null.
        ClearCurSelect();
    }

    /// <summary>
    /// 刷新列表
    /// </summary>
    private void RefreshItemList()
    {
        var itemDict = ItemManager.Instance.GetAllItem();
        var equipList = ItemManager.Instance.GetAllEquipment();
        var allData = new List<BagItemData>();

        foreach (var (tableId, quantity) in itemDict)
        {
            // Stacks with a zero or negative count, and table ids without config, get no row.
            if (quantity <= 0) continue;
            var detail = LubanManager.Instance.GetItemDetail(tableId);
            if (detail == null) continue;
            allData.Add(new BagItemData
            {
                IsEquipment = false,
                TableId = tableId,
                Quantity = quantity,
                Detail = detail,
                UniqueId = tableId
            });
        }

        // Each equipment object becomes its own row with quantity 1, keyed by uuid, so two copies
        // of one table id appear separately.
        foreach (var equip in equipList)
        {
            var detail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
            if (detail == null) continue;
            allData.Add(new BagItemData
            {
                IsEquipment = true,
                TableId = equip.Id,
                Quantity = 1,
                Detail = detail,
                DataObject = equip,
                UniqueId = equip.uuid
            });
        }

        // Equipment comes first, then rows go by descending rarity within each group. Equipment
        // rarity comes from the instance and item rarity from config. For example, equip rare 2,
        // item rare 5 and equip rare 4 sort to equip 4, equip 2, item 5.
        allData = allData.OrderBy(d => d.IsEquipment ? 0 : 1)
                         .ThenByDescending(d => d.IsEquipment
                             ? ((EquipmentObject)d.DataObject).Rare
                             : ((ItemDetail)d.Detail).Rare)
                         .ToList();

        _displayedItems = allData.Where(IsMatchFilter).ToList();
        // numItems must match _displayedItems before the refresh, or the renderer's index guard
        // drops rows. ClearSelection resets only the list's own selection, not _curSelectButton.
        _itemList.numItems = _displayedItems.Count;
        _itemList.ClearSelection();
        _itemList.RefreshVirtualList();
    }

    /// <summary>
    /// 根据当前类型页签和稀有度筛选，判断数据是否匹配。
    /// </summary>
    private bool IsMatchFilter(BagItemData data)
    {
        if (data == null) return false;

        // Index 0 shows everything and 4 shows only non-equipment. Indices 1 to 3 show equipment
        // whose zero-based EqType plus one equals the index. For example, EqType 1 gives 2, so it
        // shows only under tab 2.
        int categoryIndex = _categoryController.selectedIndex;
        if (categoryIndex != 0)
        {
            if (categoryIndex == 4)
            {
                if (data.IsEquipment) return false;
            }
            else
            {
                if (!data.IsEquipment) return false;

                var equipDetail = (cfg.Item.EquipmentDetail)data.Detail;
                int eqType = LubanManager.Instance.GetEquipStatDetail(equipDetail.IdEqType).EqType + 1;
                if (categoryIndex == 1 && eqType != 1) return false;
                if (categoryIndex == 2 && eqType != 2) return false;
                if (categoryIndex == 3 && eqType != 3) return false;
            }
        }

        // When "all" is on, rarity is not checked.
        if (_filterRareIndexList.Contains(0)) return true;
        return _filterRareIndexList.Contains(GetRareValue(data));
    }

    private int GetRareValue(BagItemData data)
    {
        return data.IsEquipment ? ((EquipmentObject)data.DataObject).Rare : ((ItemDetail)data.Detail).Rare;
    }
    /// <summary>
    /// 类型页签切换时刷新列表
    /// </summary>
    private void OnCategoryChanged(EventContext context)
    {
        RefreshItemList();
    }

    /// <summary>
    /// FairyGUI 列表渲染器（必须签名：int index + GObject，0起始索引）
    /// </summary>
    private void RenderBagItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        // This guards calls whose index falls outside the current snapshot.
        if (index < 0 || index >= _displayedItems.Count) return;

        BagItemData itemData = _displayedItems[index];
        if (itemData.IsEquipment)
        {
            var detail = (cfg.Item.EquipmentDetail)itemData.Detail;
            var equip  = (EquipmentObject)itemData.DataObject;
            UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, detail);
            UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, equip.Rare);
            // Equip state 1 marks equipment worn by a fighter, meaning CurrentEquipFighterId is
            // not null.
            btn.GetController("Equip").selectedIndex = equip.CurrentEquipFighterId == null ? 0 : 1;
            btn.GetChild("TextCount").asTextField.text = "";
            btn.GetController("Lock").selectedIndex = equip.IsLock ? 1 : 0;
            btn.GetController("New").selectedIndex = equip.IsNew ? 1 : 0;
        }
        else
        {
            var detail = (ItemDetail)itemData.Detail;
            UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, detail);
            UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, detail.Rare);
            // Equip and Lock are reset here because a recycled button may last have shown
            // equipment.
            btn.GetController("Equip").selectedIndex = 0;
            btn.GetChild("TextCount").asTextField.text = itemData.Quantity.ToString();
            btn.GetController("Lock").selectedIndex = 0;
        }

        btn.data = itemData;
        // Clearing first stops recycled buttons from piling up handlers. The lambda reads btn.data
        // at hover time, so it sees whichever row is bound then.
        btn.onRollOver.Clear();
        btn.onRollOver.Add(() => { OnItemRollOver(btn); });
        btn.onRollOut.Clear();
        btn.onRollOut.Add(OnItemRollOut);
    }

    /// <summary>
    /// 背包格子点击
    /// </summary>
    private void OnItemClicked(EventContext context)
    {
        // context.data is the clicked child, and anything that is not a button is ignored.
        GButton clickedButton = (context.data as GObject)?.asButton;
        if (clickedButton == null) return;
        // Hover windows are closed so they do not sit over the static detail window.
        UIManager.Instance.HideEquipInfoWindow();
        UIManager.Instance.HideItemInfoWindow();

        var data = clickedButton.data as BagItemData;
        if (data != null && data.IsEquipment)
        {
            var equipData = (EquipmentObject)data.DataObject;
            // Clearing IsNew on the object as well as the controller keeps the badge off after the
            // row is re-rendered.
            if (equipData.IsNew)
            {
                equipData.IsNew = false;
                var newController = clickedButton.GetController("New");
                if (newController != null) newController.selectedIndex = 0;
            }
        }

        // 清理上一个选中
        if (_curSelectButton != null && _curSelectButton != clickedButton)
        {
            _curSelectButton.selected = false;
        }
        _curSelectButton = clickedButton;

        // With null data, ShowStaticDetail returns at once, but _curSelectButton has already
        // moved.
        ShowStaticDetail(data, clickedButton);
    }

    private void ShowStaticDetail(BagItemData data, GButton clickedButton)
    {
        if (data == null) return;

        // Set before any Hide call so HandleStatic*Closed ignores the events this swap raises.
        _suppressStaticCloseSync = true;

        // finally resets the flag even if a show call throws, so later real closes still clear the
        // selection.
        try
        {
            if (data.IsEquipment)
            {
                // Equipment hides only the item static window, then shows the equip window
                // anchored to the clicked button.
                UIManager.Instance.HideStaticItemInfoWindow();
                var equipData = (EquipmentObject)data.DataObject;
                UIManager.Instance.ShowStaticEquipInfoWindow(equipData, null, clickedButton);
            }
            else
            {
                // Items hide both static windows before opening the item window by table id.
                UIManager.Instance.HideStaticEquipInfoWindow();
                UIManager.Instance.HideStaticItemInfoWindow();
                UIManager.Instance.ShowStaticItemInfoWindow(data.TableId);
            }
        }
        finally
        {
            _suppressStaticCloseSync = false;
        }
    }

    /// <summary>
    /// When the static equip window closes for any reason other than a swap in ShowStaticDetail,
    /// the highlight is dropped.
    /// </summary>
    private void HandleStaticEquipInfoClosed()
    {
        if (_suppressStaticCloseSync) return;
        ClearCurSelect();
    }

    private void HandleStaticItemInfoClosed()
    {
        if (_suppressStaticCloseSync) return;
        ClearCurSelect();
    }

    /// <summary>
    /// Once _curSelectButton is null, further calls do nothing.
    /// </summary>
    private void ClearCurSelect()
    {
        if (_curSelectButton != null)
        {
            _curSelectButton.selected = false;
            _curSelectButton = null;
        }
    }

    /// <summary>
    /// Hovering clears the New flag the same way a click does, then shows a floating window
    /// anchored at the hovered button.
    /// </summary>
    private void OnItemRollOver(GButton btn)
    {
        var data = btn.data as BagItemData;
        if (data == null) return;

        if (data.IsEquipment)
        {
            var equipData = (EquipmentObject)data.DataObject;
            if (equipData.IsNew)
            {
                equipData.IsNew = false;
                var newController = btn.GetController("New");
                if (newController != null) newController.selectedIndex = 0;
            }
            UIManager.Instance.ShowEquipInfoWindow(equipData, btn);
        }
        else
        {
            UIManager.Instance.ShowItemInfoWindow(data.TableId, btn);
        }
    }

    /// <summary>
    /// Both floating windows are hidden whatever the row type.
    /// </summary>
    private void OnItemRollOut()
    {
        UIManager.Instance.HideEquipInfoWindow();
        UIManager.Instance.HideItemInfoWindow();
    }

    /// <summary>
    /// With {0} selected, clicking 3 turns "all" off and gives {3}. Clicking 3 again empties the
    /// set, which falls back to {0}. Clicking a selected "all" resets everything to {0}.
    /// </summary>
    private void OnClickRareFilter(EventContext context)
    {
        GButton btn = context.data as GButton;
        int index = _filterRareList.GetChildIndex(btn);

        if (index == 0 && _filterRareList.GetChildAt(index).asButton.selected)
        {
            ResetRareFilterItems();
            _filterRareList.GetChildAt(0).asButton.selected = true;
            _filterRareIndexList.Add(0);
        }
        else
        {
            if (index == 0)
            {
                // Otherwise clicking "all" only turns its button back on, and the index list is
                // left unchanged.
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

                // Any specific rarity toggles "all" off, so 0 leaves the list.
                _filterRareIndexList.Remove(0);
            }
        }

        // An empty set falls back to "all" so the list never shows nothing because of rarity
        // alone.
        if (_filterRareIndexList.Count == 0)
        {
            _filterRareList.GetChildAt(0).asButton.selected = true;
            _filterRareIndexList.Add(0);
        }
        RefreshItemList();
    }

    private void ResetRareFilterItems()
    {
        // The loop starts at 1 because the caller sets button 0 itself.
        for (int i = 1; i < _filterRareList.numItems; i++)
        {
            _filterRareList.GetChildAt(i).asButton.selected = false;
        }
        _filterRareIndexList.Clear();
    }
    
    /// <summary>
    /// Detail holds EquipmentDetail for equipment or ItemDetail for items. DataObject holds the
    /// EquipmentObject only for equipment and is left unset for items.
    /// </summary>
    private class BagItemData
    {
        public bool IsEquipment { get; set; }
        public int TableId { get; set; }      // 物品/装备唯一ID（直接存表ID）
        public int UniqueId { get; set; }    // 唯一ID（对象存UUID，物品存表ID）
        public double Quantity { get; set; }  // 物品数量
        public object Detail { get; set; } // 原始配置
        public object DataObject { get; set; } // 实际装备对象
    }
}
