/*
 * Lists the player's equipment above rarity 1 for one category at a time, filtered and sorted, and
 * lets the player re-roll one extra attribute on a chosen piece. Clicking a row stores it in
 * _curEquipment and rebuilds the attribute slots, material rows and gold cost. Each enchant path
 * checks CanEnchant, pays through DeductNeededMaterial, then rolls with
 * EquipmentStat.GenSingleExtraAttr. The Mode controller steps through pages 0 normal, 1 manual
 * result, 2 auto setup, 3 auto running and 4 auto result. Auto enchant runs as a coroutine that
 * rolls until a wanted type and rarity appear, costs run out or the stop flag is set.
 */
using FairyGUI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cfg.Building;
using cfg.Camp;
using cfg.Fighter;
using cfg.Item;
using UnityEngine;

/// <summary>
/// Every UI element is found by child name on the panel given to the constructor, so renaming a
/// child in the UI package breaks the matching GetChild call here.
/// </summary>
public class TabEnchant : TabBase
{
    /// <summary>
    /// Rarity filter buttons: child 0 means any rarity and child i matches equipment of rarity i +
    /// 1, as checked in IsFiltered.
    /// </summary>
    private GList _filterRareList;
    /// <summary>
    /// Level range filter buttons: child 0 means any range and the other children are compared with
    /// EquipmentStat.GetLevelRange of the item level.
    /// </summary>
    private GList _filterLevelRangeList;

    /// <summary>
    /// One FilterState per page of the Category controller; CurrentFilter indexes by selectedIndex,
    /// so the controller must not have more pages than this.
    /// </summary>
    private const int CategoryCount = 3;
    /// <summary>
    /// Builds fresh per-category states where both index lists hold only 0, the any option, and
    /// FilterTypeIndex keeps its default of -1, meaning no type filter.
    /// </summary>
    private static FilterState[] CreateFiltersByCategory()
    {
        var arr = new FilterState[CategoryCount];
        for (int i = 0; i < CategoryCount; i++)
        {
            arr[i] = new FilterState();
            arr[i].RareIndexList.Add(0);
            arr[i].LevelRangeIndexList.Add(0);
        }
        return arr;
    }
    /// <summary>
    /// ResetState replaces the elements one by one instead of the array, because the field is
    /// readonly.
    /// </summary>
    private readonly FilterState[] _filtersByCategory = CreateFiltersByCategory();
    private Controller _categoryController;
    private Controller _sortController;
    /// <summary>
    /// Pages: 0 normal enchant, 1 manual result, 2 auto setup, 3 auto running, 4 auto result;
    /// RefreshSelectArrowState and IsEnchanting both read it.
    /// </summary>
    private Controller _modeController;
    /// <summary>
    /// Index 1 means descending; it is set to 1 before its listener is added, so that first
    /// assignment does not run SortList.
    /// </summary>
    private Controller _sortOrderController;
    /// <summary>
    /// Page 1 shows a hint arrow when the list belonging to the current mode page has no selection.
    /// </summary>
    private Controller _selectArrowController;
    
    /// <summary>
    /// Page 1 when the selected equipment is worn by a fighter, which reveals the fighter icon,
    /// level and team.
    /// </summary>
    private Controller _isEquipController;
    
    private GComponent _enchantIconComp;
    
    /// <summary>
    /// One button per existing extra attribute, plus one empty slot while there is room; its
    /// selectedIndex is the slot that an enchant replaces or fills.
    /// </summary>
    private GList _randAttrList;
    
    private GList _materialList;
    
    /// <summary>
    /// Manual roll result: child 0 holds the new attribute and child 1 keeps the old one;
    /// OnConfirmEnchantClick applies the roll only when child 0 is selected.
    /// </summary>
    private GList _enchantOptionList;
    
    /// <summary>
    /// Attribute types offered as auto enchant targets; each button's data holds its StatisticType.
    /// </summary>
    private GList _autoAttrList;
    
    /// <summary>
    /// Auto enchant result with the same layout as the manual one: child 0 is the new roll, child 1
    /// keeps the old attribute.
    /// </summary>
    private GList _autoOptionList;
    
    private GComponent _charIcon;
    private GTextField _charLevel;
    private GTextField _charTeam;
    /// <summary>
    /// Played once per roll inside the auto enchant coroutine.
    /// </summary>
    private Transition _enchantTransition;
    
    /// <summary>
    /// Equipment shown in the enchant panel; null until a row is clicked or SelectEquipment finds
    /// one, and cleared again by FilterItemList and ResetState.
    /// </summary>
    private EquipmentObject _curEquipment;
    /// <summary>
    /// Polled by AutoEnchantCoroutine before each paid roll; set by OnStopAutoEnchant and cleared
    /// when a new run starts.
    /// </summary>
    private bool _stopAutoEnchant;

    private GList _itemList;

    /// <summary>
    /// Backing data of the virtual list; RenderEnchantItem indexes into it, so numItems is set from
    /// its count after every rebuild.
    /// </summary>
    private List<EquipmentObject> _displayedItems;
    private List<GButton> _itemListButtons = new List<GButton>();

    /// <summary>
    /// Uuids whose rows render as selected in RenderEnchantItem; ResetState clears it.
    /// </summary>
    private HashSet<int> _selectedUuids = new HashSet<int>();

    /// <summary>
    /// Handle of the running auto enchant coroutine, kept so ResetState can stop it.
    /// </summary>
    private Coroutine _autoEnchantCoroutine;

    /// <summary>
    /// Auto enchant rarity buttons in rarity order: index i stands for rarity i + 1 in the lock,
    /// click and start logic.
    /// </summary>
    private List<GButton> _autoRareBtns = new List<GButton>();

    /// <summary>
    /// Created on the first filter button click and reused afterwards.
    /// </summary>
    private BagFilterPopup _filterPopup;
    /// <summary>
    /// Popup filters shared by all categories: lock keeps only locked items, equipped keeps only
    /// worn items, the attribute set requires every listed type on the item, and the passive id
    /// requires a matching PassiveIndex. They are cleared on hide, on category change and on
    /// ResetState.
    /// </summary>
    private bool _filterLockApplied;
    private bool _filterLockWantLocked;
    private bool _filterEquipedApplied;
    private HashSet<StatisticType> _filterAttrTypes = new HashSet<StatisticType>();
    private int? _filterPassiveId;

    /// <summary>
    /// Wires every child and listener once and fills the list straight away, so the panel must
    /// already contain all the named children.
    /// </summary>
    public TabEnchant(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    /// <summary>
    /// No external event listeners; all UI listeners are attached in InitComponent.
    /// </summary>
    protected override void RegisterListener()
    {
    }

    protected override void UnRegisterListener()
    {
    }

    /// <summary>
    /// Rebuilds the list from current inventory each time the tab opens and, if an item is still
    /// kept from before, redraws its panel without a context so the chosen slot survives.
    /// </summary>
    public void Show()
    {
        base.Show();
        RefreshItem();

        if (_curEquipment != null)
        {
            RefreshEnchantInfo();
        }
    }
    
    /// <summary>
    /// Clears the icon rarity frame, closes the popup and drops the popup filters so a reopen
    /// starts without them; per-category filters and the current equipment are kept.
    /// </summary>
    public void Hide()
    {
        if (_enchantIconComp != null)
        {
            UIUtils.SetRare(_enchantIconComp, true, 0);
        }

        HideFilterPopup();
        ResetPopupFilters();

        base.Hide();
    }

    // Init
    private void InitComponent()
    {
        // Virtual list: only visible rows exist and RenderEnchantItem fills them from
        // _displayedItems.
        _itemList = _menu.GetChild("List_Item").asList;
        _itemList.SetVirtual();
        _itemList.itemRenderer = RenderEnchantItem;
        // The click EventContext goes to RefreshEnchantInfo, which reads the clicked button's data
        // as the new current equipment and drops the old slot choice.
        _itemList.onClickItem.Add(RefreshEnchantInfo);
        _itemList.scrollPane.scrollStep = 10f;

        // Child 0 is the any option; children 1 to 4 are tinted with the colours of rarities 2 to
        // 5, each guarded in case the list is shorter.
        _filterRareList = _menu.GetChild("List_RareFilter").asList;
        _filterRareList.onClickItem.Add(OnClickRareFilter);
        // Any starts selected, matching the {0} lists of a fresh FilterState.
        _filterRareList.GetChildAt(0).asButton.selected = true;
        if (_filterRareList.numItems > 1) _filterRareList.GetChildAt(1).asButton.GetChild("title").asTextField.color =
            EquipAttr.GetRareColor(2);
        if (_filterRareList.numItems > 2) _filterRareList.GetChildAt(2).asButton.GetChild("title").asTextField.color =
            EquipAttr.GetRareColor(3);
        if (_filterRareList.numItems > 3) _filterRareList.GetChildAt(3).asButton.GetChild("title").asTextField.color =
            EquipAttr.GetRareColor(4);
        if (_filterRareList.numItems > 4) _filterRareList.GetChildAt(4).asButton.GetChild("title").asTextField.color =
            EquipAttr.GetRareColor(5);

        _filterLevelRangeList = _menu.GetChild("List_LevelFilter").asList;
        _filterLevelRangeList.onClickItem.Add(OnClickLevelRangeFilter);
        _filterLevelRangeList.GetChildAt(0).asButton.selected = true;

        // Category pages are compared with EquipmentStatDetail.EqType in IsFiltered.
        _categoryController = _menu.GetController("Category");
        _categoryController.onChanged.Add(OnCategoryControllerChanged);
        _sortController = _menu.GetController("Sort");
        _sortController.onChanged.Add(OnSortControllerChanged);
        // Runs after the sort listener is attached, so a restored index that differs from the
        // current one already triggers a refresh; GetSortedEquipmentList copes with the still-null
        // _sortOrderController by sorting descending.
        LoadSortSettings();
        _sortOrderController = _menu.GetController("SortOrder");
        _sortOrderController.selectedIndex = 1;
        _sortOrderController.onChanged.Add(OnSortOrderControllerChanged);
        _modeController = _menu.GetController("Mode");
        _selectArrowController = _menu.GetController("SelectArrow");

        _isEquipController = _menu.GetController("IsEquip");
        

        _randAttrList = _menu.GetChild("List_RandAttrBtn").asList;
        // Picking a slot decides whether the enchant, re-enchant and auto buttons are enabled.
        _randAttrList.onClickItem.Add((context) => { UpdateEnchantButtonState(); });
        

        _materialList = _menu.GetChild("List_RequirMaterial").asList;
        
        _enchantOptionList = _menu.GetChild("List_EnchantOption").asList;
        
        _autoOptionList = _menu.GetChild("List_AutoEndOptions").asList;

        _autoAttrList = _menu.GetChild("List_AutoAttrBtn").asList;
        // Picking target types decides whether the start button of auto enchant is enabled.
        _autoAttrList.onClickItem.Add(UpdateButtonStates);

        // Child 1 of each result list is the keep-old option; its text is fixed once here, while
        // child 0 is rewritten on every roll.
        GButton btn11 = _enchantOptionList.GetChildAt(1).asButton;
        btn11.GetChild("Text_Title").asTextField.text = LanguageManager.Instance.GetText("BM/RemainOld");
        btn11.GetChild("Text_Value").asTextField.text = "";
        btn11.GetChild("Text_Value").asTextField.color = EquipAttr.GetRareColor(0);

        GButton btn21 = _autoOptionList.GetChildAt(1).asButton;
        btn21.GetChild("Text_Title").asTextField.text = LanguageManager.Instance.GetText("BM/RemainOld");
        btn21.GetChild("Text_Value").asTextField.text = "";
        btn21.GetChild("Text_Value").asTextField.color = EquipAttr.GetRareColor(0);

        _enchantTransition = _menu.GetTransition("Enchant");

        // All three type lists share one handler, which reads the sender's own selectedIndex.
        _menu.GetChild("List_FilterWeapon").asList.onClickItem.Add(OnFilterButtonClick);
        _menu.GetChild("List_FilterArmor").asList.onClickItem.Add(OnFilterButtonClick);
        _menu.GetChild("List_FilterAccess").asList.onClickItem.Add(OnFilterButtonClick);
        // Added after OnClickRareFilter and OnClickLevelRangeFilter, so those update CurrentFilter
        // before this rebuild runs.
        _menu.GetChild("List_RareFilter").asList.onClickItem.Add(FilterItemList);
        _menu.GetChild("List_LevelFilter").asList.onClickItem.Add(FilterItemList);

        _menu.GetChild("Btn_Enchant").asButton.onClick.Add(OnEnchantClick);
        _menu.GetChild("Btn_ReEnchant").asButton.onClick.Add(OnReEnchantClick);
        _menu.GetChild("Btn_AutoEnchant").asButton.onClick.Add(OnAutoEnchantClick);
        _menu.GetChild("Btn_Filter").asButton.onClick.Add(OnBtnFilterClick);
        _menu.GetChild("Button_ConfirmAutoEnchant").asButton.onClick.Add(OnConfirmAutoEnchantClick);
        _menu.GetChild("Btn_StopAuto").asButton.onClick.Add(OnStopAutoEnchant);

        // The add order matters: position i is treated as rarity i + 1.
        _autoRareBtns.Add(_menu.GetChild("Btn_AutoWhite").asButton);
        _autoRareBtns.Add(_menu.GetChild("Btn_AutoBlue").asButton);
        _autoRareBtns.Add(_menu.GetChild("Btn_AutoPurple").asButton);
        _autoRareBtns.Add(_menu.GetChild("Btn_AutoOrange").asButton);
        _autoRareBtns.Add(_menu.GetChild("Btn_AutoRed").asButton);
        
        for (var i = 0; i < _autoRareBtns.Count; i++)
        {
            // Copied so each lambda captures its own index instead of the shared loop variable.
            var index = i;
            _autoRareBtns[i].onClick.Add(() => { OnAutoRareClick(index); });
            _autoRareBtns[i].GetController("isSelect").selectedIndex = 0;
            _autoRareBtns[i].GetController("Lock").selectedIndex = 0;
        }

        // Hovering the enchant icon shows details for _curEquipment and does nothing while none is
        // chosen.
        _enchantIconComp = _menu.GetChild("Loader_Icon").asCom;
        _enchantIconComp.onRollOver.Add(ShowCurrentEquipmentInfo);
        _enchantIconComp.onRollOut.Add(HideCurrentEquipmentInfo);

        _charIcon = _menu.GetChild("Comp_CharIcon").asCom;
        _charLevel = _menu.GetChild("Text_Level").asTextField;
        _charTeam = _menu.GetChild("Text_Team").asTextField;

       
        // The rarity probability texts are optional and stay hidden until an item is chosen.
        var t1 = _menu.GetChild("Text_EnchantRare1")?.asTextField;
        if (t1 != null) t1.visible = false;
        var t2 = _menu.GetChild("Text_EnchantRare2")?.asTextField;
        if (t2 != null) t2.visible = false;

        // Initial fill; the arrow state and the filter buttons are then synced with the fresh
        // filter state.
        RefreshItem();
        RefreshSelectArrowState();
        ApplyFilterStateToUI();
    }

    /// <summary>
    /// Filter state of the category page on screen; every filter read and write goes through it, so
    /// each category keeps separate choices.
    /// </summary>
    private FilterState CurrentFilter => _filtersByCategory[_categoryController.selectedIndex];

    /// <summary>
    /// Global type index matched against EquipmentStatDetail.DetailType: category 0 uses offset 0,
    /// category 1 offset 10, category 2 offset 20; -1 means all types.
    /// </summary>
    private int CurrentFilterTypeIndex
    {
        get => CurrentFilter.FilterTypeIndex;
        set => CurrentFilter.FilterTypeIndex = value;
    }

    /// <summary>
    /// The controller already points at the new category here, so it is the new category's state
    /// that is reset to any; the popup filters are dropped as well, and the list rebuild clears the
    /// current equipment.
    /// </summary>
    private void OnCategoryControllerChanged()
    {
        HideFilterPopup();
        ResetPopupFilters();
        CurrentFilter.FilterTypeIndex = -1;
        CurrentFilter.RareIndexList.Clear();
        CurrentFilter.RareIndexList.Add(0);
        CurrentFilter.LevelRangeIndexList.Clear();
        CurrentFilter.LevelRangeIndexList.Add(0);
        ApplyFilterStateToUI();
        FilterItemList();
    }

    /// <summary>
    /// 将当前分类的筛选状态应用到 UI（切换装备分类时调用，不触发列表）
    /// </summary>
    private void ApplyFilterStateToUI()
    {
        // Only the list of the shown category reflects its stored type; the other two type lists
        // go back to their all entry.
        var state = CurrentFilter;
        GList[] subLists = {
            _menu.GetChild("List_FilterWeapon").asList,
            _menu.GetChild("List_FilterArmor").asList,
            _menu.GetChild("List_FilterAccess").asList
        };
        for (int i = 0; i < subLists.Length; i++)
        {
            int subIndex;
            // For category 1 with FilterTypeIndex 12 this yields 12 - 10 + 1 = 3.
            if (i == _categoryController.selectedIndex)
                subIndex = state.FilterTypeIndex == -1 ? 0 : ResolveSubListIndexForTypeFilter(state.FilterTypeIndex, i);
            else
                subIndex = 0;
            subLists[i].selectedIndex = subIndex;
        }
        ApplyIndexListToButtons(_filterRareList, state.RareIndexList);
        ApplyIndexListToButtons(_filterLevelRangeList, state.LevelRangeIndexList);
    }

    /// <summary>
    /// TypeFilter 全局索引 -> 当前分类下的子 List 索引（0=全部, 1+=具体类型）
    /// </summary>
    private int ResolveSubListIndexForTypeFilter(int filterTypeIndex, int category)
    {
        // Inverse of the mapping in OnFilterButtonClick, where local index n becomes offset + n -
        // 1.
        int[] offset = { 0, 10, 20 }; // A=0, B=10, C=20
        int baseOffset = offset[category];
        return filterTypeIndex - baseOffset + 1; // 0 是"全部", 1+ 对应子列表
    }

    /// <summary>
    /// 按索引列表设置列表中各按钮的选中状态
    /// </summary>
    private void ApplyIndexListToButtons(GList list, List<int> indices)
    {
        // Buttons whose index is missing from the list are deselected, so stale selections are
        // cleared too.
        for (int i = 0; i < list.numItems; i++)
        {
            list.GetChildAt(i).asButton.selected = indices.Contains(i);
        }
    }

    /// <summary>
    /// 按当前排序获取装备，过滤后刷新虚拟列表
    /// </summary>
    private void RefreshItem()
    {
        // Unlike FilterItemList this keeps _curEquipment and the enchant panel, so re-sorting does
        // not drop the selection.
        List<EquipmentObject> sortedList = GetSortedEquipmentList();
        // Items without an equipment config entry are skipped before IsFiltered, which reads
        // fields of the detail.
        _displayedItems = sortedList
            .Select(item => new { Item = item, Detail = LubanManager.Instance.GetEquipmentDetail(item.Id) })
            .Where(t => t.Detail != null && !IsFiltered(t.Item, t.Detail))
            .Select(t => t.Item)
            .ToList();
        // numItems is set before RefreshVirtualList so the renderer never indexes past the new
        // list.
        _itemList.numItems = _displayedItems.Count;
        _itemList.RefreshVirtualList();
        UpdateEnchantButtonState();
    }

    /// <summary>
    /// Fills one recycled row: wearer portrait, lock mark, icon, rarity frame, level badge and
    /// selection.
    /// </summary>
    private void RenderEnchantItem(int index, GObject obj)
    {
        GButton btn = obj.asButton;
        EquipmentObject item = _displayedItems[index];
        EquipmentDetail itemDetail = LubanManager.Instance.GetEquipmentDetail(item.Id);
        
        if (item.CurrentEquipFighterId != null)
        {
            FighterObject fighter = FighterManager.Instance.GetFighter(item.CurrentEquipFighterId);
            if (fighter != null)
            {
                CharacterDetail fighterDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
                btn.GetController("Equip").selectedIndex = 1;
                btn.GetChild("Loader_EquipFighterIcon").asLoader.url = UIPackage.GetItemURL("MainPackage", fighterDetail.IconPath);
            }
        }
        else
        {
            btn.GetController("Equip").selectedIndex = 0;
            btn.GetChild("Loader_EquipFighterIcon").asLoader.url = null;
        }

        btn.GetController("Lock").selectedIndex = item.IsLock ? 1 : 0;
        // Icon, rarity frame and level badge are all set on the row's Comp_Icon child.
        UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemDetail);
        UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, item.Rare);
        UIUtils.SetLevelRange(btn.GetChild("Comp_Icon").asCom, item.Level);

        // data carries the item so hover handlers and RefreshEnchantInfo can read it back; the
        // handlers are cleared first because rows are reused and listeners would otherwise pile
        // up.
        btn.data = item;
        btn.onRollOver.Clear();
        btn.onRollOver.Add(OnItemRollOver);
        btn.onRollOut.Clear();
        btn.onRollOut.Add(OnItemRollOut);
        btn.selected = _selectedUuids.Contains(item.uuid);
    }
    
    /// <summary>
    /// Opens the equipment tooltip for the hovered row using the item stored in its data.
    /// </summary>
    private void OnItemRollOver(EventContext context)
    {
        if (context.sender is GObject senderObj)
        {
            GButton btn = senderObj.asButton;
            if (btn == null) return;
            EquipmentObject item = btn.data as EquipmentObject;
            if (item != null) UIManager.Instance.ShowEquipInfoWindow(item, btn);
        }
    }

    /// <summary>
    /// Any roll-out hides the single shared equipment window.
    /// </summary>
    private void OnItemRollOut(EventContext context)
    {
        UIManager.Instance.HideEquipInfoWindow();
    }

    /// <summary>
    /// Source of both list rebuilds; filtering happens afterwards in RefreshItem and
    /// FilterItemList.
    /// </summary>
    private List<EquipmentObject> GetSortedEquipmentList()
    {
        // Only equipment with rarity above 1 is offered for enchanting.
        List<EquipmentObject> allItem = ItemManager.Instance.GetAllEquipment().Where(item => item.Rare > 1).ToList();

        // A missing order controller counts as descending.
        bool desc = _sortOrderController == null || _sortOrderController.selectedIndex == 1;

        // Page 0 sorts by power, page 1 by level and then power, and any other page falls back to
        // power.
        switch (_sortController.selectedIndex)
        {
            case 0:
                if (!desc)
                    return allItem.OrderBy(item => item.Power).ToList();
                return allItem.OrderByDescending(item => item.Power).ToList();
            case 1:
                if (!desc)
                    return allItem.OrderBy(item => item.Level).ThenBy(item => item.Power).ToList();
                return allItem.OrderByDescending(item => item.Level).ThenByDescending(item => item.Power).ToList();
            default:
                if (!desc)
                    return allItem.OrderBy(item => item.Power).ToList();
                return allItem.OrderByDescending(item => item.Power).ToList();
        }
    }
    
    /// <summary>
    /// Same rebuild as RefreshItem, but it also drops the current equipment and clears the panel,
    /// since after a filter change the chosen item may no longer be listed.
    /// </summary>
    private void FilterItemList()
    {
        List<EquipmentObject> sortedList = GetSortedEquipmentList();
        _displayedItems = sortedList
            .Select(item => new { Item = item, Detail = LubanManager.Instance.GetEquipmentDetail(item.Id) })
            .Where(t => t.Detail != null && !IsFiltered(t.Item, t.Detail))
            .Select(t => t.Item)
            .ToList();
        _itemList.numItems = _displayedItems.Count;
        _itemList.RefreshVirtualList();
        _curEquipment = null;
        ClearEnchantInfo();
        UpdateEnchantButtonState();
    }
    
    /// <summary>
    /// Resets every element RefreshEnchantInfo fills; slot and material buttons go back to their
    /// pools.
    /// </summary>
    private void ClearEnchantInfo()
    {
        _enchantIconComp.GetChild("icon").asLoader.url = null;
        UIUtils.SetRare(_enchantIconComp, true, 0);
        _randAttrList.RemoveChildrenToPool();
        _materialList.RemoveChildrenToPool();
        _menu.GetChild("Text_GoldNum").asTextField.text = "";

        _isEquipController.selectedIndex = 0;
        _charIcon.GetChild("icon").asLoader.url = null;
        _charLevel.text = "";
        _charTeam.text = "";
        // 清除附魔预览稀有度概率文本
        var et1 = _menu.GetChild("Text_EnchantRare1")?.asTextField;
        if (et1 != null) et1.visible = false;
        var et2 = _menu.GetChild("Text_EnchantRare2")?.asTextField;
        if (et2 != null) et2.visible = false;
    }

    /// <summary>
    /// Returns true to hide the item. Checks run in order: category, type, rarity, level range,
    /// then the popup lock, worn, attribute and passive filters, stopping at the first miss.
    /// </summary>
    private bool IsFiltered(EquipmentObject item, EquipmentDetail detail)
    {
        int category = _categoryController.selectedIndex;
        EquipmentStatDetail baseStatDetail = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        if (category != baseStatDetail.EqType)
            return true;
        if (CurrentFilterTypeIndex != -1 && CurrentFilterTypeIndex != baseStatDetail.DetailType)
            return true;
        // Rarity button i matches item rarity i + 1, so a rarity 3 item passes when button 2 is on
        // or when 0 is in the list; level buttons match GetLevelRange directly.
        if (!CurrentFilter.RareIndexList.Contains(0) && !CurrentFilter.RareIndexList.Contains(item.Rare - 1))
            return true;
        if (!CurrentFilter.LevelRangeIndexList.Contains(0) && !CurrentFilter.LevelRangeIndexList.Contains(EquipmentStat.GetLevelRange(item.Level)))
            return true;
        // The lock filter keeps only locked items; the worn filter keeps only items that have a
        // wearer id.
        if (_filterLockApplied && !item.IsLock)
            return true;
        if (_filterEquipedApplied && item.CurrentEquipFighterId == null)
            return true;
        // An AND filter over base Attributes and ExtraAttr: with filter {A, B}, an item carrying
        // only A collects {A}, B is missing and the item is hidden; an item with none of the types
        // leaves set null and is hidden too.
        if (_filterAttrTypes != null && _filterAttrTypes.Count > 0)
        {
            bool hasAny = false;
            if (item.BaseStat != null)
            {
                HashSet<StatisticType> set = null;
                if (item.BaseStat.Attributes != null)
                {
                    for (int i = 0; i < item.BaseStat.Attributes.Count; i++)
                    {
                        if (_filterAttrTypes.Contains(item.BaseStat.Attributes[i].Type))
                        {
                            if (set == null) set = new HashSet<StatisticType>();
                            set.Add(item.BaseStat.Attributes[i].Type);
                        }
                    }
                }
                if (item.BaseStat.ExtraAttr != null)
                {
                    for (int i = 0; i < item.BaseStat.ExtraAttr.Count; i++)
                    {
                        if (_filterAttrTypes.Contains(item.BaseStat.ExtraAttr[i].Type))
                        {
                            if (set == null) set = new HashSet<StatisticType>();
                            set.Add(item.BaseStat.ExtraAttr[i].Type);
                        }
                    }
                }
                if (set != null)
                {
                    bool allPresent = true;
                    foreach (var t in _filterAttrTypes)
                    {
                        if (!set.Contains(t)) { allPresent = false; break; }
                    }
                    hasAny = allPresent;
                }
            }
            if (!hasAny) return true;
        }
        // The passive filter needs an exact PassiveIndex match.
        if (_filterPassiveId.HasValue && item.PassiveIndex != _filterPassiveId.Value)
            return true;
        return false;
    }

    // --- 筛选面板（BagFilterPopup，临时筛选，显示时从本窗口当前筛选读取）---

    private void OnBtnFilterClick()
    {
        // The popup is built on first use and keeps its callbacks; each show hands it the current
        // category and this tab's popup filters so it opens in sync.
        if (_filterPopup == null)
        {
            _filterPopup = new BagFilterPopup();
            _filterPopup.SetOnApply(OnFilterPopupApply);
            _filterPopup.SetOnReset(OnFilterPopupReset);
        }
        // 显示时始终从本窗口的临时筛选状态读取
        int category = _categoryController.selectedIndex;
        // Lock shows as selected only when it is both applied and set to locked.
        bool lockSel = _filterLockApplied && _filterLockWantLocked;
        bool equipedSel = _filterEquipedApplied;
        var attrs = _filterAttrTypes;
        var passive = _filterPassiveId;
        _filterPopup.Show(category, lockSel, equipedSel, attrs, passive);
    }

    /// <summary>
    /// The incoming set is copied so later changes inside the popup do not alter the active filter;
    /// the rebuild also clears the current equipment.
    /// </summary>
    private void OnFilterPopupApply(bool lockSelected, bool equipedSelected, HashSet<StatisticType> attrs, int? passive)
    {
        _filterLockApplied = lockSelected;
        _filterLockWantLocked = lockSelected;
        _filterEquipedApplied = equipedSelected;
        _filterAttrTypes = attrs != null ? new HashSet<StatisticType>(attrs) : new HashSet<StatisticType>();
        _filterPassiveId = passive;
        FilterItemList();
    }

    /// <summary>
    /// Clears every popup filter and rebuilds the list.
    /// </summary>
    private void OnFilterPopupReset()
    {
        _filterLockApplied = false;
        _filterLockWantLocked = false;
        _filterEquipedApplied = false;
        _filterAttrTypes.Clear();
        _filterPassiveId = null;
        FilterItemList();
    }

    /// <summary>
    /// 关闭筛选面板（切换根菜单按钮等时调用）
    /// </summary>
    public void HideFilterPopup()
    {
        if (_filterPopup != null) _filterPopup.Hide();
    }

    /// <summary>
    /// 重置本窗口内的筛选面板状态（关闭窗口时调用）
    /// </summary>
    private void ResetPopupFilters()
    {
        // Same resets as OnFilterPopupReset but without rebuilding, for callers that are hiding or
        // refresh on their own.
        _filterLockApplied = false;
        _filterLockWantLocked = false;
        _filterEquipedApplied = false;
        _filterAttrTypes.Clear();
        _filterPassiveId = null;
    }

    /// <summary>
    /// Sets the type filter of the current category from one of the three type lists.
    /// </summary>
    private void OnFilterButtonClick(EventContext context)
    {
        // Index 0 is all; -1 means nothing is selected and is ignored.
        GList sender = context.sender as GList;
        if (sender == null) return;
        int localIndex = sender.selectedIndex;
        if (localIndex == -1) return;

        if (localIndex == 0)
        {
            // Clears the type filter for this category only.
            CurrentFilterTypeIndex = -1;
            FilterItemList();
            return;
        }

        int[] offset = { 0, 10, 20 };
        int category = _categoryController.selectedIndex;
        // Local index to global type index: in category 2, local index 3 becomes 20 + 3 - 1 = 22;
        // categories outside 0 to 2 use offset 0.
        int baseOffset = category >= 0 && category < offset.Length ? offset[category] : 0;
        CurrentFilterTypeIndex = baseOffset + localIndex - 1;
        FilterItemList();
    }
    #region Sort

    /// <summary>
    /// Re-sorting keeps the current equipment, unlike filtering.
    /// </summary>
    private void SortList() => RefreshItem();

    private void OnSortControllerChanged()
    {
        // Only the sort key is saved; the direction starts as descending on every construction.
        PlayerPrefs.SetInt("TabEnchant_SortIndex", _sortController.selectedIndex);
        PlayerPrefs.Save();
        SortList();
    }

    /// <summary>
    /// The order direction is not saved.
    /// </summary>
    private void OnSortOrderControllerChanged()
    {
        SortList();
    }

    private void LoadSortSettings()
    {
        if (PlayerPrefs.HasKey("TabEnchant_SortIndex"))
        {
            int savedSort = PlayerPrefs.GetInt("TabEnchant_SortIndex", 0);
            // Saved values other than 0 or 1 fall back to 0, the power sort.
            _sortController.selectedIndex = (savedSort == 0 || savedSort == 1) ? savedSort : 0;
        }
        else
            _sortController.selectedIndex = 0;
    }

    #endregion
    

    #region filters

    /// <summary>
    /// Returns the rarity and level buttons and the current category's lists to any, then rebuilds,
    /// which also clears the current equipment.
    /// </summary>
    private void ClearFilter()
    {
        for (int i = 0; i < _filterRareList.numItems; i++)
        {
            _filterRareList.GetChildAt(i).asButton.selected = false;
        }

        _filterRareList.GetChildAt(0).asButton.selected = true;
        CurrentFilter.RareIndexList.Clear();
        CurrentFilter.RareIndexList.Add(0);

        for (int i = 0; i < _filterLevelRangeList.numItems; i++)
        {
            _filterLevelRangeList.GetChildAt(i).asButton.selected = false;
        }

        _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
        CurrentFilter.LevelRangeIndexList.Clear();
        CurrentFilter.LevelRangeIndexList.Add(0);
        
        FilterItemList();
    }
    #endregion

    #region Equipment
    /// <summary>
    /// 选中列表中的装备时刷新附魔界面：传入 context 时从 data 解析并覆盖 _curEquipment，否则使用 _curEquipment，避免重复和状态不一致
    /// </summary>
    private void RefreshEnchantInfo(EventContext context = null)
    {
        // With a context the clicked row replaces _curEquipment and the slot choice is dropped;
        // without one (show, confirm, SelectEquipment) the current slot index is kept if it still
        // exists. _curEquipment must be set when called without context.
        bool fromListSelection = context != null;
        if (context != null)
        {
            // context.data is the clicked button, whose data was set in RenderEnchantItem.
            EquipmentObject selected = (EquipmentObject)((GButton)context.data).data;
            _curEquipment = selected;
        }

        EquipmentDetail itemDetail = LubanManager.Instance.GetEquipmentDetail(_curEquipment.Id);
        UIUtils.SetIcon(_enchantIconComp.GetChild("icon").asLoader, itemDetail);
        UIUtils.SetRare(_enchantIconComp, true, _curEquipment.Rare);
        
        // 判断是否佩戴于角色
        if (_curEquipment.CurrentEquipFighterId != null)
        {
            FighterObject fighter = FighterManager.Instance.GetFighter(_curEquipment.CurrentEquipFighterId);
            if (fighter != null)
            {
                CharacterDetail fighterDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
                string iconPath = UIPackage.GetItemURL("MainPackage", fighterDetail.IconPath);
                _charIcon.GetChild("icon").asLoader.url = iconPath;
                UIUtils.SetRank(_charIcon, fighter.Rank);
                // The fighter frame colour comes from the talent total, not from the equipment.
                UIUtils.SetRare(_charIcon, false, FighterTalent.GetTalentRare(fighter.TalentStat.TotalTalent));
                _charLevel.text = fighter.Level.ToString();
                // Team -1 means no team; teams show one-based, so team 0 reads T1.
                if (fighter.Team != -1)
                    _charTeam.text = "T" + (fighter.Team + 1);
                else
                    _charTeam.text = "";
                _isEquipController.selectedIndex = 1;
            }
        }
        else
        {
            _isEquipController.selectedIndex = 0;
            _charIcon.GetChild("icon").asLoader.url = null;
            _charLevel.text = "";
            _charTeam.text = "";
        }

        // 刷新已开启属性按钮列表

        int savedPropIndex = fromListSelection ? -1 : _randAttrList.selectedIndex; // 仅静默刷新时保留词条选中，避免重复
        // The saved index is -1 after a new row click, so no slot stays highlighted from the
        // previous item.
        _randAttrList.RemoveChildrenToPool();

        foreach (var attr in _curEquipment.BaseStat.ExtraAttr)
        {
            // Integer Random.Range excludes its upper bound, so rare is 1 or 2 and only picks
            // between two button styles.
            int rare = Random.Range(1, 3);
            string eqitemIcon = UIPackage.GetItemURL("MainPackage", "Btn_EnchantItem" + rare);
            GButton btn1 = _randAttrList.AddItemFromPool(eqitemIcon).asButton;
            LanguageManager.Instance.UpdateObjectText(btn1);
            btn1.GetController("IsEmpty").selectedIndex = 0;
            btn1.GetChild("Text_Title").asTextField.text = GetStatString(attr.Type);
            btn1.GetChild("Text_Value").asTextField.text =
                attr.IsPercent ? string.Format(" +{0:P2}", attr.Value) : string.Format(" +{0:F2}", attr.Value);
            btn1.GetChild("Text_Value").asTextField.color = EquipAttr.GetRareColor(attr.Rare);
            btn1.GetChild("Image_ToolTip").asGraph.tooltips = GetStatInfoString(attr.Type);
            _randAttrList.AddChild(btn1);
        }

        // Capacity is the base extra count plus the build extra count for this rarity; while the
        // item has fewer attributes, an empty slot is appended whose index equals ExtraAttr.Count,
        // which the confirm handlers read as an add.
        int MAX_ENCHANT_LIST_COUNT = EquipmentStat.GetExtraAttrCount(_curEquipment.Rare) +
                                     EquipmentStat.GetBuildExtraAttrCount(_curEquipment.Rare);
        if (_curEquipment.BaseStat.ExtraAttr.Count < MAX_ENCHANT_LIST_COUNT)
        {
            int rare = Random.Range(1, 3);
            string eqitemIcon = UIPackage.GetItemURL("MainPackage", "Btn_EnchantItem" + rare);
            GButton btn11 = _randAttrList.AddItemFromPool(eqitemIcon).asButton;
            LanguageManager.Instance.UpdateObjectText(btn11);
            btn11.GetController("IsEmpty").selectedIndex = 1;
            _randAttrList.AddChild(btn11);
        }

        // Restores the saved slot only if it still exists: saved index 3 with three buttons
        // becomes -1.
        _randAttrList.selectedIndex = (savedPropIndex >= 0 && savedPropIndex < _randAttrList.numItems) ? savedPropIndex : -1;

        // 附魔预览：各稀有度概率（Text_EnchantRare1 和 Text_EnchantRare2）
        string enchantRareProbText = BuildRareProbText(_curEquipment.Rare);
        // Both optional texts show the same probability line for this item's rarity.
        var et1 = _menu.GetChild("Text_EnchantRare1")?.asTextField;
        if (et1 != null) { et1.text = enchantRareProbText; et1.visible = true; }
        var et2 = _menu.GetChild("Text_EnchantRare2")?.asTextField;
        if (et2 != null) { et2.text = enchantRareProbText; et2.visible = true; }

        // 刷新需求材料列表
        RefreshMaterial();

        // 刷新附魔按钮状态
        UpdateEnchantButtonState();

        // 刷新左侧锁定图标状态
        RefreshSelectArrowState();
    }

    /// <summary>
    /// 构建稀有度概率文本，如 "55% 45% 0% 0% 0%"，按稀有度着色（只显示 maxRare 范围内）
    /// </summary>
    private string BuildRareProbText(int maxRare)
    {
        // Clamped to 1 to 5 because the sums and percents arrays only use slots 1 to 5.
        if (maxRare < 1) maxRare = 1;
        if (maxRare > 5) maxRare = 5;

        // Each entry's Item3 is summed as a probability; rareGroups maps entry position to a
        // display rarity, so the first six entries count as rarity 1 and the last four as rarities
        // 2 to 5.
        var probList = EquipAttrProbCalculator.EquipAttrRareProb;
        // rareGroups: 白=1, 蓝=2, 紫=3, 橙=4, 红=5
        int[] rareGroups = { 1, 1, 1, 1, 1, 1, 2, 3, 4, 5 };

        // Sized 6 so rarities index it directly; slot 0 stays unused.
        float[] rareProbSums = new float[6]; // 索引1~5
        for (int i = 0; i < probList.Count; i++)
        {
            int group = rareGroups[i];
            // Groups above maxRare are dropped and the rest are renormalised by validTotal, so the
            // shown percentages cover only rarities the item can roll.
            if (group > maxRare) continue;
            rareProbSums[group] += probList[i].Item3;
        }

        float validTotal = 0f;
        for (int r = 1; r <= maxRare; r++) validTotal += rareProbSums[r];

        int[] percents = new int[6];
        int percentTotal = 0;
        for (int r = 1; r <= maxRare; r++)
        {
            // With group sums 0.6 and 0.4 and maxRare 2, this gives 60 and 40.
            percents[r] = (int)System.Math.Round(rareProbSums[r] / validTotal * 100);
            percentTotal += percents[r];
        }
        // 超过100时，从最高概率项扣除差额
        if (percentTotal > 100)
        {
            // Rounding can push the total over 100: 33.5, 33.5 and 33 round to 34, 34 and 33,
            // which is 101, so one is taken from the largest group, the first one on a tie. Totals
            // below 100 are left as they are.
            int maxIdx = 1;
            for (int r = 2; r <= maxRare; r++) if (rareProbSums[r] > rareProbSums[maxIdx]) maxIdx = r;
            percents[maxIdx] -= (percentTotal - 100);
        }

        var parts = new List<string>();
        for (int r = 1; r <= maxRare; r++)
        {
            // Each percentage is wrapped in a colour tag for its rarity, which the text field
            // renders.
            string hex = TextUtil.ColorToHex(EquipAttr.GetRareColor(r));
            parts.Add($"[color={hex}]{percents[r]}%[/color]");
        }
        return string.Join(" ", parts);
    }
    
    /// <summary>
    /// 刷新附魔/重附魔按钮是否可点击（不覆盖词条按钮的图片）
    /// </summary>
    private void UpdateEnchantButtonState()
    {
        // Forwards to UpdateButtonStates.
        UpdateButtonStates();
    }

    /// <summary>
    /// 更新按钮置灰状态：取消条件 属性未选、材料不足
    /// </summary>
    private void UpdateButtonStates()
    {
        // The arrow is refreshed even with no equipment; the buttons then keep their last state.
        RefreshSelectArrowState();
        if (_curEquipment == null)
            return;

        // 预计算材料是否满足，以下各按钮共用
        EquipmentDetail eqDetail = LubanManager.Instance.GetEquipmentDetail(_curEquipment.Id);
        EquipmentStatDetail statDetail = LubanManager.Instance.GetEquipStatDetail(eqDetail.IdEqType);
        EquipEnchantDetail curInfo = LubanManager.Instance.GetEquipEnchantDetail(statDetail.EqType, EquipmentStat.GetLevelRange(_curEquipment.Level));
        // Computed once from the enchant config for this item's category and level range and
        // shared by all four buttons.
        bool materialSufficient = CanEnchant(curInfo);

        // 附魔按钮 回到 准备附魔时状态
        GButton btnEnchant = _menu.GetChild("Btn_Enchant").asButton;
        // Enchant, re-enchant and auto all need a selected slot plus enough materials and gold.
        bool attrSelected = _randAttrList.selectedIndex != -1;
        btnEnchant.grayed = !attrSelected || !materialSufficient;
        btnEnchant.touchable = attrSelected && materialSufficient;

        // 重附魔按钮 回到 准备附魔时状态
        GButton btnReEnchant = _menu.GetChild("Btn_ReEnchant").asButton;
        btnReEnchant.grayed = !attrSelected || !materialSufficient;
        btnReEnchant.touchable = attrSelected && materialSufficient;

        // 自动附魔按钮 回到 准备附魔时状态
        GButton btnAutoEnchant = _menu.GetChild("Btn_AutoEnchant").asButton;
        btnAutoEnchant.grayed = !attrSelected || !materialSufficient;
        btnAutoEnchant.touchable = attrSelected && materialSufficient;

        // 开始自动附魔按钮
        GButton btnConfirmAutoEnchant = _menu.GetChild("Button_ConfirmAutoEnchant").asButton;
        // Start also needs at least one rarity toggled on and at least one target type picked.
        bool rareSelected = false;
        foreach (var btn in _autoRareBtns)
        {
            if (btn.GetController("isSelect").selectedIndex == 1)
            {
                rareSelected = true;
                break;
            }
        }
        bool hasTarget = GetAutoSelectedAttrTypes().Count > 0;
        btnConfirmAutoEnchant.grayed = !rareSelected || !materialSufficient || !hasTarget;
        btnConfirmAutoEnchant.touchable = rareSelected && materialSufficient && hasTarget;
    }
    
    /// <summary>
    /// Collects the picked target types from the button data set in ShowAutoEnchantOptions.
    /// </summary>
    private HashSet<StatisticType> GetAutoSelectedAttrTypes()
    {
        var result = new HashSet<StatisticType>();
        for (int i = 0; i < _autoAttrList.numItems; i++)
        {
            GButton btn = _autoAttrList.GetChildAt(i).asButton;
            if (btn.selected)
            {
                result.Add((StatisticType)btn.data);
            }
        }
        return result;
    }
    
    #endregion

    #region Material

    /// <summary>
    /// Looks up the localised name under a key built from the enum name.
    /// </summary>
    private string GetStatString(cfg.Fighter.StatisticType type)
    {
        string key = $"Stat/{type}";
        return LanguageManager.Instance.GetText(key);
    }
    
    private string GetStatInfoString(cfg.Fighter.StatisticType type)
    {
        string key = $"StatInfo/{type}";
        return LanguageManager.Instance.GetText(key);
    }

    /// <summary>
    /// Rebuilds the material rows and gold cost for the current equipment's category and level
    /// range, then refreshes the buttons.
    /// </summary>
    private void RefreshMaterial()
    {
        if (_curEquipment == null)
            return;
        
        EquipmentDetail itemDetail = LubanManager.Instance.GetEquipmentDetail(_curEquipment.Id);
        EquipmentStatDetail baseStatDetail = LubanManager.Instance.GetEquipStatDetail(itemDetail.IdEqType);

        _materialList.RemoveChildrenToPool();

        EquipEnchantDetail enchantDetail =
            LubanManager.Instance.GetEquipEnchantDetail(baseStatDetail.EqType,
                EquipmentStat.GetLevelRange(_curEquipment.Level));

        // 刷新材料显示
        foreach (var mat in enchantDetail.MaterialNeed)
        {
            // One pooled row per required material.
            string btnUrl1 = UIPackage.GetItemURL("MainPackage", "BM_EnchantIcon");
            GButton btn1 = _materialList.AddItemFromPool(btnUrl1).asButton;
            cfg.Prop.ItemDetail materialDetail = LubanManager.Instance.GetItemDetail(mat.Id);
            UIUtils.SetIcon(btn1.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, materialDetail);
            UIUtils.SetRare(btn1.GetChild("Comp_Icon").asCom, true, materialDetail.Rare);
            // Stock is a double and is compared with the integer need.
            double curNum = ItemManager.Instance.GetMaterialQuantity(mat.Id);
            int needNum = mat.Num;
            GTextField Text_Own = btn1.GetChild("Text_Own").asTextField;
            GTextField Text_Num = btn1.GetChild("Text_Num").asTextField;
            // An owned amount below the need turns red; the need is shown after a slash.
            if (curNum < needNum)
            {
                Text_Own.text = "[color=#FF0000]" + TextUtil.FormatNumberToKm(curNum) + "[/color]";
            }
            else
            {
                Text_Own.text = TextUtil.FormatNumberToKm(curNum);
            }

            Text_Num.text = "/" + TextUtil.FormatNumberToKm(mat.Num);
            // Rows come from a pool, so old hover handlers are cleared before new ones capture
            // this row's material id.
            btn1.onRollOver.Clear();
            btn1.onRollOver.Add(() => { ShowItemInfoWindow(mat.Id, btn1); });
            btn1.onRollOut.Clear();
            btn1.onRollOut.Add(() => { HideItemInfoWindow(); });            
        }

        // 刷新所需金币显示
        double curGold = PlayerDataManager.Instance.GoldCurrency;
        BuildingUpgradeDetail buildingUpgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(
            PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.BlackSmith));
        // The blacksmith building discount scales the gold need: 1000 with a discount of 0.2 shows
        // 800. CanEnchant and DeductNeededMaterial use the same formula.
        float disCount = buildingUpgradeDetail.BmEnchantDiscount;
        float goldNum = enchantDetail.GoldNeed * (1 - disCount);
        string goldNumStr = TextUtil.FormatNumberWithCommas(goldNum);
        string enoughGoldText;
        if (curGold >= goldNum)
        {
            enoughGoldText = "[color=#FFFFFF]" + goldNumStr + "[/color]";
        }
        else
        {
            enoughGoldText = "[color=#FF0000]" + goldNumStr + "[/color]";
        }

        _menu.GetChild("Text_GoldNum").asTextField.text = enoughGoldText;

        // 更新按钮状态
        UpdateButtonStates();
    }

    private void ShowItemInfoWindow(int itemIndex, GButton button)
    {
        UIManager.Instance.ShowItemInfoWindow(itemIndex, button);
    }

    #endregion

    private void HideItemInfoWindow()
    {
        UIManager.Instance.HideItemInfoWindow();
    }

    #region Enchant
    
    /// <summary>
    /// Starts a manual roll for the chosen slot: checks costs, pays, locks the item and opens
    /// result page 1. _curEquipment must be set, which holds once a slot can be selected.
    /// </summary>
    private void OnEnchantClick()
    {
        if (_randAttrList.selectedIndex == -1)
            return;
        
        EquipmentDetail itemDetail = LubanManager.Instance.GetEquipmentDetail(_curEquipment.Id);
        EquipmentStatDetail baseStatDetail = LubanManager.Instance.GetEquipStatDetail(itemDetail.IdEqType);
        EquipEnchantDetail curInfo =
            LubanManager.Instance.GetEquipEnchantDetail(baseStatDetail.EqType,
                EquipmentStat.GetLevelRange(_curEquipment.Level));

        if (!CanEnchant(curInfo))
        {
            // Guards direct calls; the button is disabled by UpdateButtonStates when costs are
            // short.
            Debug.LogError("You dont have enough material or gold.");
            return;
        }

        // 扣除所需数量的金币材料
        DeductNeededMaterial(curInfo);
        // InEnchantLock makes IsEnchanting true, so SelectEquipment cannot switch items while a
        // rolled result is pending.
        _curEquipment.InEnchantLock = true;
        ShowEnchantOptions();
    }

    /// <summary>
    /// Pays again and rolls a new attribute; unlike OnEnchantClick it neither sets InEnchantLock
    /// nor requires a selected slot.
    /// </summary>
    private void OnReEnchantClick()
    {
        if (_curEquipment == null)
            return;

        EquipmentDetail itemDetail = LubanManager.Instance.GetEquipmentDetail(_curEquipment.Id);
        EquipmentStatDetail baseStatDetail = LubanManager.Instance.GetEquipStatDetail(itemDetail.IdEqType);
        EquipEnchantDetail curInfo =
            LubanManager.Instance.GetEquipEnchantDetail(baseStatDetail.EqType,
                EquipmentStat.GetLevelRange(_curEquipment.Level));

        if (!CanEnchant(curInfo))
        {
            Debug.LogError("You dont have enough material or gold.");
            return;
        }

        // 扣除所需数量的金币材料
        DeductNeededMaterial(curInfo);
        ShowEnchantOptions();
    }

    /// <summary>
    /// True only if every material need is met and gold covers the discounted cost; it reads stock
    /// without changing it.
    /// </summary>
    private bool CanEnchant(EquipEnchantDetail enchantDetail)
    {
        double curGold = PlayerDataManager.Instance.GoldCurrency;

        foreach (var mat in enchantDetail.MaterialNeed)
        {
            if (ItemManager.Instance.GetMaterialQuantity(mat.Id) < mat.Num)
                return false;
        }

        // 检测金币足够
        BuildingUpgradeDetail buildingUpgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(
            PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.BlackSmith));
        return curGold >= enchantDetail.GoldNeed * (1 - buildingUpgradeDetail.BmEnchantDiscount);
    }

    /// <summary>
    /// Removes each material and the discounted gold, truncated to int so 799.9 becomes 799.
    /// Callers check CanEnchant first.
    /// </summary>
    private void DeductNeededMaterial(EquipEnchantDetail enchantDetail)
    {
        BuildingUpgradeDetail buildingUpgradeDetail = LubanManager.Instance.GetBuildingUpgradeDetail(
            PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.BlackSmith));

        // 移除材料
        foreach (var mat in enchantDetail.MaterialNeed)
        {
            ItemManager.Instance.RemoveItem(mat.Id, mat.Num, true);
        }

        // 移除金币
        PlayerDataManager.Instance.MinusGold((int)(enchantDetail.GoldNeed *
                                                   (1 - buildingUpgradeDetail.BmEnchantDiscount)));
    }

    #endregion

    #region EnchantOptions

    /// <summary>
    /// Rolls one new attribute and shows it as option 0. Types already on the item are excluded
    /// except the one in the slot being replaced, so a roll can bring back that type with new
    /// values.
    /// </summary>
    private void ShowEnchantOptions()
    {
        _modeController.selectedIndex = 1;

        EquipmentDetail itemDetail = LubanManager.Instance.GetEquipmentDetail(_curEquipment.Id);
        EquipmentStatDetail baseStatDetail = LubanManager.Instance.GetEquipStatDetail(itemDetail.IdEqType);

        GButton btn1 = _enchantOptionList.GetChildAt(0).asButton;

        // For the empty slot this equals ExtraAttr.Count.
        int propIndex = _randAttrList.selectedIndex;
        HashSet<StatisticType> ownedTypes = new HashSet<StatisticType>(
            _curEquipment.BaseStat.ExtraAttr.Select(a => a.Type)
        );
        // The empty slot has no type to release from the excluded set.
        if (propIndex < _curEquipment.BaseStat.ExtraAttr.Count)
        {
            ownedTypes.Remove(_curEquipment.BaseStat.ExtraAttr[propIndex].Type);
        }
        // 随机附魔属性
        EquipAttr singleExtraAttr =
            EquipmentStat.GenSingleExtraAttr(baseStatDetail.EqType, _curEquipment.Rare, _curEquipment.Level,
                ownedTypes);

        // The rolled Rare decides the text colour.
        btn1.GetChild("Text_Title").asTextField.text = GetStatString(singleExtraAttr.Type);
        btn1.GetChild("Text_Value").asTextField.text = singleExtraAttr.IsPercent
            ? string.Format(" +{0:P2}", singleExtraAttr.Value)
            : string.Format(" +{0:F2}", singleExtraAttr.Value);
        btn1.GetChild("Text_Value").asTextField.color = EquipAttr.GetRareColor(singleExtraAttr.Rare);
        btn1.GetChild("Image_ToolTip").asGraph.tooltips = GetStatInfoString(singleExtraAttr.Type);

        // 确认按钮仅失效直到选中新属性
        GButton btnConfirm = _menu.GetChild("Button_ConfirmEnchant").asButton;
        btnConfirm.onClick.Clear();
        // Cleared first so only this roll's attribute is applied on confirm.
        btnConfirm.onClick.Add(() => { OnConfirmEnchantClick(singleExtraAttr); });
        btnConfirm.grayed = true;
        btnConfirm.touchable = false;

        // 选择属性列表后的按钮状态
        _enchantOptionList.selectedIndex = 0;
        // Option 0, the new attribute, starts selected, and confirm ends up enabled, so confirming
        // at once applies the roll.
        _enchantOptionList.onClickItem.Clear();
        _enchantOptionList.onClickItem.Add(OnEnchantResultOptionClick);

         btnConfirm.grayed = false;
        btnConfirm.touchable = true;

        UpdateButtonStates();
        RefreshSelectArrowState();
    }

    /// <summary>
    /// Any option click enables confirm; which option was picked is read in OnConfirmEnchantClick.
    /// </summary>
    private void OnEnchantResultOptionClick(EventContext context)
    {
        GButton btnConfirm = _menu.GetChild("Button_ConfirmEnchant").asButton;
        btnConfirm.grayed = false;
        btnConfirm.touchable = true;
        RefreshSelectArrowState();
    }

    /// <summary>
    /// 确认用所选附魔词条替换原属性，并返回附魔界面
    /// </summary>
    private void OnConfirmEnchantClick(EquipAttr attr)
    {
        // Applies the roll only when option 0 is chosen: a slot index at or above ExtraAttr.Count
        // appends, anything lower replaces that slot. Keep-old changes nothing and records no
        // event.
        int propIndex = _randAttrList.selectedIndex;
        int optionIndex = _enchantOptionList.selectedIndex;
        bool isAdd = false;
        if (optionIndex == 0)
        {
            if (propIndex >= _curEquipment.BaseStat.ExtraAttr.Count)
            {
                _curEquipment.BaseStat.ExtraAttr.Add(attr);
                isAdd = true;
            }
            else
            {
                _curEquipment.BaseStat.ExtraAttr[propIndex] = attr;
            }
            
            RecordEnchantEvent(isAdd, attr.Type);
        }

        // The lock is released and page 0 shown before the redraw, so the arrow and buttons
        // reflect the normal page and the slot index is kept.
        _curEquipment.InEnchantLock = false;
        _modeController.selectedIndex = 0;
        RefreshEnchantInfo();
        RefreshSelectArrowState();
    }

    #endregion

    #region Auto Enchant

    /// <summary>
    /// Opens auto setup page 2 and lists the targets for the current equipment.
    /// </summary>
    private void OnAutoEnchantClick()
    {
        if (_curEquipment == null)
            return;
        
        _modeController.selectedIndex = 2;
        RefreshSelectArrowState();

        ShowAutoEnchantOptions();
    }

    private void ShowAutoEnchantOptions()
    {
        _autoAttrList.RemoveChildrenToPool();

        // Lowest and highest possible stats give each target's value range; both lists are read at
        // the same index, so they are expected to list the same types in the same order.
        EquipmentStat lowestBaseStat = EquipmentStat.GetLowestStat(_curEquipment.Id, _curEquipment.Level, _curEquipment.Rare);
        EquipmentStat highestBaseStat = EquipmentStat.GetHighestStat(_curEquipment.Id, _curEquipment.Level, _curEquipment.Rare);

        // Every attribute type already on the item.
        HashSet<StatisticType> ownedTypes = new HashSet<StatisticType>(
            _curEquipment.BaseStat.ExtraAttr.Select(a => a.Type)
        );

        // 当前选中的属性类型（用于显示优先删除提示，允许抵消后重新选回）
        StatisticType? currentSelectedType = null;
        // The type in the chosen slot stays pickable, because rolling it again replaces that same
        // slot.
        int curSel = _randAttrList.selectedIndex;
        if (curSel != -1 && curSel < _curEquipment.BaseStat.ExtraAttr.Count)
            currentSelectedType = _curEquipment.BaseStat.ExtraAttr[curSel].Type;

        for (int i = 0; i < lowestBaseStat.ExtraAttr.Count; i++)
        {
            int rare = Random.Range(1, 3);
            string eqitemIcon = UIPackage.GetItemURL("MainPackage", "Btn_EnchantItem" + rare);
            GButton btn2 = _autoAttrList.AddItemFromPool(eqitemIcon).asButton;
            var extraAttr = lowestBaseStat.ExtraAttr[i];
            var extraAttr2 = highestBaseStat.ExtraAttr[i];

            btn2.GetChild("Text_Title").asTextField.text = GetStatString(extraAttr.Type);
            btn2.GetChild("Text_Value").asTextField.text = extraAttr.IsPercent
                ? string.Format(" +{0:P2} ~ {1:P2}", extraAttr.Value, extraAttr2.Value)
                : string.Format(" +{0:F2} ~ {1:F2}", extraAttr.Value, extraAttr2.Value);
            btn2.GetChild("Text_Value").asTextField.color = EquipAttr.GetRareColor(extraAttr.Rare);
            btn2.GetChild("Image_ToolTip").asGraph.tooltips = GetStatInfoString(extraAttr.Type);
            // Stored so GetAutoSelectedAttrTypes can read targets without parsing text.
            btn2.data = extraAttr.Type;

            // 已拥有的属性（非当前选中撤销的）禁用并删除线
            bool isCurrentSelected = currentSelectedType.HasValue && currentSelectedType.Value == extraAttr.Type;
            // Types already on the item in other slots are greyed out, made untouchable and struck
            // through.
            if (ownedTypes.Contains(extraAttr.Type) && !isCurrentSelected)
            {
                btn2.grayed = true;
                btn2.touchable = false;
                btn2.GetChild("Text_Title").asTextField.textFormat.strikethrough = true;
            }
            else
            {
                btn2.grayed = false;
                btn2.touchable = true;
                btn2.GetChild("Text_Title").asTextField.textFormat.strikethrough = false;
            }

            _autoAttrList.AddChild(btn2);
        }

        // 自动附魔属性筛选：只设置选中状态，点击时不触发 FilterItemList
        for (int i = 0; i < _autoRareBtns.Count; i++)
        {
            // All rarity toggles start off each time the page opens.
            _autoRareBtns[i].GetController("isSelect").selectedIndex = 0;
        }

        // 稀有度筛选按钮：当前装备稀有度及以下可选，高于的永久锁定且不可点击
        int equipRare = _curEquipment != null ? _curEquipment.Rare : 5;
        for (int i = 0; i < _autoRareBtns.Count; i++)
        {
            // Rarities above the item's own are locked: for a rarity 3 item, buttons for 4 and 5
            // lock.
            bool isLocked = (i + 1) > equipRare;
            _autoRareBtns[i].GetController("Lock").selectedIndex = isLocked ? 1 : 0;
            // Locked buttons ignore touches and are forced off.
            _autoRareBtns[i].touchable = !isLocked;
            if (isLocked)
                _autoRareBtns[i].GetController("isSelect").selectedIndex = 0;
        }

        UpdateButtonStates();
    }

    /// <summary>
    /// 更新按选中状态，仅维护 GButton 选中状态与按钮可用性
    /// </summary>
    private void OnAutoRareClick(int index)
    {
        // Clicking button k turns on k and every higher unlocked button and turns off the lower
        // ones: for a rarity 4 item, clicking index 1 selects rarities 2 to 4. Locked buttons are
        // skipped.
        int equipRare = _curEquipment != null ? _curEquipment.Rare : 5;
        for (int i = 0; i < _autoRareBtns.Count; i++)
        {
            int btnOrder = i + 1;
            if (btnOrder > equipRare) continue; // 永久锁定的不参与点击选中
            var btn = _autoRareBtns[i];
            btn.GetController("isSelect").selectedIndex = btnOrder < (index + 1) ? 0 : 1;
        }

        UpdateButtonStates();
    }

    /// <summary>
    /// Hover on the enchant icon; does nothing until an item is chosen.
    /// </summary>
    private void ShowCurrentEquipmentInfo()
    {
        if (_curEquipment == null)
            return;

        UIManager.Instance.ShowEquipInfoWindow(_curEquipment, _enchantIconComp);
    }

    private void HideCurrentEquipmentInfo()
    {
        UIManager.Instance.HideEquipInfoWindow();
    }

    /// <summary>
    /// 点击自动附魔按钮，检查各rare等级选中情况及材料是否足够
    /// </summary>
    private void OnConfirmAutoEnchantClick()
    {
        // Requires _curEquipment. Takes the lowest selected rarity button as the minimum target
        // rarity, since OnAutoRareClick always selects an upward run.
        EquipmentDetail itemDetail = LubanManager.Instance.GetEquipmentDetail(_curEquipment.Id);
        EquipmentStatDetail baseStatDetail = LubanManager.Instance.GetEquipStatDetail(itemDetail.IdEqType);
        EquipEnchantDetail curInfo =
            LubanManager.Instance.GetEquipEnchantDetail(baseStatDetail.EqType,
                EquipmentStat.GetLevelRange(_curEquipment.Level));

        // Repeats the start button's enable checks before paying anything.
        HashSet<StatisticType> targetTypes = GetAutoSelectedAttrTypes();

        // 属性不足 or 材料不足，直接返回
        if (targetTypes.Count == 0 || !CanEnchant(curInfo)) return;

        // One-based: button 0 means rarity 1.
        int tarRareIndex = -1;
        for (int i = 0; i < _autoRareBtns.Count; i++)
        {
            if (_autoRareBtns[i].GetController("isSelect").selectedIndex == 1)
            {
                tarRareIndex = i + 1;
                break;
            }
        }

        if (tarRareIndex == -1)
        {
            Debug.LogError("Select rare auto enchant error");
            return;
        }

        // Page 3 shows the running rolls.
        _modeController.selectedIndex = 3;

        StartAutoEnchanting(tarRareIndex, targetTypes);
    }

    /// <summary>
    /// 开始自动附魔流程
    /// </summary>
    private void StartAutoEnchanting(int rareIndex, HashSet<StatisticType> targetTypes)
    {
        (string, UnityEngine.Color) tuple = GetTextAndColor(rareIndex);
        // The target rarity label uses fixed colours from GetTextAndColor rather than
        // EquipAttr.GetRareColor.
        string rareStr = tuple.Item1;
        UnityEngine.Color rareColor = tuple.Item2;
        GTextField Text_AutoRare = _menu.GetChild("Text_AutoRare").asTextField;
        Text_AutoRare.text = rareStr;
        Text_AutoRare.color = rareColor;
        
        // 显示目标属性名
        string targetName = targetTypes.Count == 1
            ? GetStatString(targetTypes.First())
            : LanguageManager.Instance.GetText("Enchant/MultipleAttr");
        // A single target shows its own name; several show a shared label.
        _menu.GetChild("Text_TarTitle").asTextField.text = targetName;
        
        // The coroutine runs on a helper object, since this tab is not a component; the handle is
        // kept for ResetState.
        _autoEnchantCoroutine = CoroutineHelper.Instance.StartCoroutine(AutoEnchantCoroutine(rareIndex, targetTypes));
    }

    /// <summary>
    /// 自动附魔流程：反复附魔直到得到目标属性且稀有度满足，或材料不足/手动停止
    /// </summary>
    private IEnumerator AutoEnchantCoroutine(int tarRareIndex, HashSet<StatisticType> targetTypes)
    {
        // Costs are looked up once for the whole run.
        EquipmentDetail itemDetail = LubanManager.Instance.GetEquipmentDetail(_curEquipment.Id);
        EquipmentStatDetail baseStatDetail = LubanManager.Instance.GetEquipStatDetail(itemDetail.IdEqType);
        EquipEnchantDetail curInfo =
            LubanManager.Instance.GetEquipEnchantDetail(baseStatDetail.EqType,
                EquipmentStat.GetLevelRange(_curEquipment.Level));

        int equipRare = _curEquipment.Rare;
        EquipAttr singleExtraAttr = null;

        // 使用临时标记区分手动与自动，避免 OnStopAutoEnchant 后协程继续扣费
        _stopAutoEnchant = false;
        // The lock keeps SelectEquipment from switching items while the loop runs.
        _curEquipment.InEnchantLock = true;

        // Target types are removed from the excluded set, so a target already on the item can
        // still be rolled; every other owned type is excluded.
        HashSet<StatisticType> ownedTypes = new HashSet<StatisticType>(
            _curEquipment.BaseStat.ExtraAttr.Select(a => a.Type)
        );
        foreach (var type in targetTypes)
        {
            ownedTypes.Remove(type);
        }

        // Keeps rolling while the player can pay and the last roll misses: no roll yet, rarity
        // below target, rarity above the item's own, or a non-target type. With target 3 and item
        // rarity 4, a rarity 2 roll continues and a rarity 3 target type stops.
        while (CanEnchant(curInfo) && (singleExtraAttr == null || 
                      singleExtraAttr.Rare < tarRareIndex || 
                      singleExtraAttr.Rare > equipRare || 
                      !targetTypes.Contains(singleExtraAttr.Type)))
        {
            // Checked before paying, so a stop request never charges another roll.
            if (_stopAutoEnchant) break;
            
            // The cost is paid before each roll, with the transition played alongside.
            _enchantTransition.Play();
            DeductNeededMaterial(curInfo);

            singleExtraAttr =
                EquipmentStat.GenSingleExtraAttr(baseStatDetail.EqType, _curEquipment.Rare, _curEquipment.Level,
                    ownedTypes);

            // 刷新介面文字
            _menu.GetChild("Text_Title").asTextField.text = GetStatString(singleExtraAttr.Type);
            // The latest roll is written to the running page's own title and value texts.
            _menu.GetChild("Text_Value").asTextField.text = singleExtraAttr.IsPercent
                ? string.Format(" +{0:P2}", singleExtraAttr.Value)
                : string.Format(" +{0:F2}", singleExtraAttr.Value);
            _menu.GetChild("Text_Value").asTextField.color = EquipAttr.GetRareColor(singleExtraAttr.Rare);

            // A realtime wait keeps the pace even when the time scale is zero.
            yield return new WaitForSecondsRealtime(0.6f);
        }

        // Reached when the target is met, costs run out or stop was pressed; the last roll is
        // shown in every case.
        ShowAutoResult(singleExtraAttr, tarRareIndex, targetTypes);
    }

    /// <summary>
    /// 手动停止，允许结算当前属性
    /// </summary>
    private void OnStopAutoEnchant()
    {
        // Only sets the flag and releases the lock; the coroutine sees the flag before its next
        // roll, up to 0.6 seconds later, and then shows the result.
        _stopAutoEnchant = true;
        if (_curEquipment != null)
            _curEquipment.InEnchantLock = false;
    }

    /// <summary>
    /// Label and colour for a one-based rarity; anything outside 1 to 5 falls back to white.
    /// </summary>
    private (string, Color) GetTextAndColor(int rareIndex)
    {
        switch (rareIndex)
        {
            case 1:
                return (LanguageManager.Instance.GetText("BM/FilterWhite"), new Color(1, 1, 1));
            case 2:
                return (LanguageManager.Instance.GetText("BM/FilterBlue"), new Color(0, 0, 1));
            case 3:
                return (LanguageManager.Instance.GetText("BM/FilterPurple"), new Color(0.5f, 0, 0.5f));
            case 4:
                return (LanguageManager.Instance.GetText("BM/FilterOrange"), new Color(1, 0.647f, 0));
            case 5:
                return (LanguageManager.Instance.GetText("BM/FilterRed"), Color.red);
            default:
                return (LanguageManager.Instance.GetText("BM/FilterWhite"), new Color(1, 1, 1));
        }
    }

    /// <summary>
    /// 自动附魔结束后，展示目标属性对比栏，并可选择替换，随后再次显示附魔栏
    /// </summary>
    private void ShowAutoResult(EquipAttr attr, int tarRareIndex, HashSet<StatisticType> targetTypes)
    {
        // 切换到自动附魔结果面板
        _modeController.selectedIndex = 4;

        // 成功体现：随机属性在目标属性列表中且稀有度≥指定稀有度
        bool isSuccess = targetTypes.Contains(attr.Type) && attr.Rare >= tarRareIndex;
        // Success means the last roll is a target type at or above the target rarity; otherwise
        // costs ran out or stop was pressed.
        string resultStr = isSuccess
            ? LanguageManager.Instance.GetText("BM/AutoEnchantSucc")
            : LanguageManager.Instance.GetText("BM/AutoEnchantFail");
        GTextField Text_Result = _menu.GetChild("Text_Result").asTextField;
        Text_Result.text = resultStr;
        Text_Result.color = isSuccess ? Color.green : Color.red;

        // 刷新目标属性列表
        GButton btn11 = _autoOptionList.GetChildAt(0).asButton;
        // Child 0 shows the final roll; child 1 keeps the keep-old text set in InitComponent.
        btn11.GetChild("Text_Title").asTextField.text = GetStatString(attr.Type);
        btn11.GetChild("Text_Value").asTextField.text = attr.IsPercent
            ? string.Format(" +{0:P2}", attr.Value)
            : string.Format(" +{0:F2}", attr.Value);
        btn11.GetChild("Text_Value").asTextField.color = EquipAttr.GetRareColor(attr.Rare);
        btn11.GetChild("Image_ToolTip").asGraph.tooltips = GetStatInfoString(attr.Type);

        // 设置确认按钮监听
        GButton btnConfirm = _menu.GetChild("Btn_AutoEndConform").asButton;
        // The handler captures this run's attribute; no option starts selected, so confirm stays
        // disabled until the player picks new or keep-old.
        btnConfirm.onClick.Clear();
        btnConfirm.onClick.Add(() => { OnConfirmAutoEnchantClick(attr); });
        btnConfirm.grayed = true;
        btnConfirm.touchable = false;
        
        // 选择属性列表后的按钮状态
        _autoOptionList.selectedIndex = -1;
        // Cleared first so option clicks from earlier runs do not stack.
        _autoOptionList.onClickItem.Clear();
        _autoOptionList.onClickItem.Add(OnAutoResultOptionClick);
        
        RefreshSelectArrowState();
    }
    
    /// <summary>
    /// Any option click enables confirm; the choice itself is read when confirming.
    /// </summary>
    private void OnAutoResultOptionClick(EventContext context)
    {
        GButton btnConfirm = _menu.GetChild("Btn_AutoEndConform").asButton;
        btnConfirm.grayed = false;
        btnConfirm.touchable = true;
        RefreshSelectArrowState();
    }

    /// <summary>
    /// Same apply rule as the manual confirm: option 0 appends to an empty slot or replaces the
    /// chosen one, keep-old changes nothing. Afterwards it unlocks, returns to page 0 and redraws
    /// with the slot kept.
    /// </summary>
    private void OnConfirmAutoEnchantClick(EquipAttr attr)
    {
        int propIndex = _randAttrList.selectedIndex;
        int optionIndex = _autoOptionList.selectedIndex;
        bool isAdd = false;
        if (optionIndex == 0)
        {
            if (propIndex >= _curEquipment.BaseStat.ExtraAttr.Count)
            {
                _curEquipment.BaseStat.ExtraAttr.Add(attr);
                isAdd = true;
            }
            else
            {
                _curEquipment.BaseStat.ExtraAttr[propIndex] = attr;
            }
        }

        _curEquipment.InEnchantLock = false;

        _modeController.selectedIndex = 0;
        RefreshEnchantInfo();
        RefreshSelectArrowState();
        // Recorded for both options, with isAdd false when keep-old is chosen.
        RecordEnchantEvent(isAdd, attr.Type);
    }
    #endregion

    /// <summary>
    /// 控制 SelectArrow 控制器：当前界面的列表未选中任何项时为 1，否则为 0。
    /// 在打开附魔、自动附魔等界面与按钮切换状态时调用。
    /// </summary>
    private void RefreshSelectArrowState()
    {
        // Returns early during construction, where a restored sort can refresh the list before
        // this controller is fetched.
        if (_selectArrowController == null) return;

        bool showSelectArrow = false;
        // No arrow without equipment or on pages 2 and 3.
        if (_modeController != null && _curEquipment != null)
        {
            switch (_modeController.selectedIndex)
            {
                case 0: // 正常附魔界面
                    // 词条列表
                    showSelectArrow = _randAttrList != null && _randAttrList.selectedIndex == -1;
                    break;
                case 1: // 附魔结果界面
                    // 附魔结果列表
                    showSelectArrow = _enchantOptionList != null && _enchantOptionList.selectedIndex == -1;
                    break;
                case 4: // 自动附魔结果界面
                    // 自动附魔结果列表
                    showSelectArrow = _autoOptionList != null && _autoOptionList.selectedIndex == -1;
                    break;
                default:
                    break;
            }
        }

        _selectArrowController.selectedIndex = showSelectArrow ? 1 : 0;
    }

    /// <summary>
    /// 记录附魔事件
    /// </summary>
    /// <param name="isAdd">是否是add</param>
    /// <param name="statType">统计类型</param>
    private void RecordEnchantEvent(bool isAdd, StatisticType statType)
    {
        // Raises the lifetime enchant count and broadcasts OnEnchantEquipment with the keys Add
        // and StatType.
        PlayerDataManager.Instance.SafeIncTotalEnchantCount();
        var evtDict = new Dictionary<string, object> { { "Add", isAdd }, { "StatType", statType } };
        EventManager.Instance.InvokeEvent(EventType.OnEnchantEquipment, evtDict);
    }

    #region Rare Filter Listener
    /// <summary>
    /// Keeps the rarity list and buttons in step. If button 0 reads selected after the click,
    /// everything resets to {0}; if it reads unselected it is forced back on. A specific index
    /// toggles and removes 0: {0}, click 2 gives {2}, click 2 again gives {}, which falls back to
    /// {0}.
    /// </summary>
    private void OnClickRareFilter(EventContext context)
    {
        GButton item = context.data as GButton;
        // The clicked button's position is its rarity index.
        int index = _filterRareList.GetChildIndex(item);
    
        // 特殊处理索引0 - "任意"
        if (index == 0 && _filterRareList.GetChildAt(index).asButton.selected)
        {
            // 如果当前是索引0且已经被选中，保持选中状态
            ResetRareFilterItems();
            _filterRareList.GetChildAt(0).asButton.selected = true;
            CurrentFilter.RareIndexList.Add(0);
        }
        
        else if(index == 0)
        {
            // 如果当前是索引0但之前未选中，则保持索引0选中
            _filterRareList.GetChildAt(0).asButton.selected = true;
        }
        else
        {
            // 选择具体属性时，取消"任意"选项
            _filterRareList.GetChildAt(0).asButton.selected = false;
        
            // 切换当前项目的选中状态
            if (CurrentFilter.RareIndexList.Contains(index))
            {
                CurrentFilter.RareIndexList.Remove(index);
            }
            else
            {
                CurrentFilter.RareIndexList.Add(index);
            }
            
            CurrentFilter.RareIndexList.Remove(0);
        }

        // 如果没有选中任何项目，选中索引0（"任意"）
        if (CurrentFilter.RareIndexList.Count == 0)
        {
            // Falls back to any, since an empty list would make IsFiltered hide every item by
            // rarity.
            _filterRareList.GetChildAt(0).asButton.selected = true;
            CurrentFilter.RareIndexList.Add(0);
        }
        
        FilterItemList();
    }

    /// <summary>
    /// 重置所有过滤项目的选中状态
    /// </summary>
    private void ResetRareFilterItems()
    {
        // 重置所有项目的选中状态（除了索引0）
        for (int i = 1; i < _filterRareList.numItems; i++)
        {
            // Button 0 is left as is; the caller selects it again.
            _filterRareList.GetChildAt(i).asButton.selected = false;
        }

        // Emptied fully; the caller re-adds 0.
        CurrentFilter.RareIndexList.Clear();
    }
    #endregion

    #region Level Range Filter Listener
    /// <summary>
    /// Mirrors OnClickRareFilter for LevelRangeIndexList, whose indices are compared with
    /// GetLevelRange.
    /// </summary>
    private void OnClickLevelRangeFilter(EventContext context)
    {
        GButton item = context.data as GButton;
        int index = _filterLevelRangeList.GetChildIndex(item);
    
        // 特殊处理索引0 - "任意"
        if (index == 0 && _filterLevelRangeList.GetChildAt(index).asButton.selected)
        {
            // 如果当前是索引0且已经被选中，保持选中状态
            ResetLevelRangeFilterItems();
            _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
            CurrentFilter.LevelRangeIndexList.Add(0);
        }
        
        else if(index == 0)
        {
            // 如果当前是索引0但之前未选中，则保持索引0选中
            _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
        }
        else
        {
            // 选择具体属性时，取消"任意"选项
            _filterLevelRangeList.GetChildAt(0).asButton.selected = false;
        
            // 切换当前项目的选中状态
            if (CurrentFilter.LevelRangeIndexList.Contains(index))
            {
                CurrentFilter.LevelRangeIndexList.Remove(index);
            }
            else
            {
                CurrentFilter.LevelRangeIndexList.Add(index);
            }
            
            CurrentFilter.LevelRangeIndexList.Remove(0);
        }

        // 如果没有选中任何项目，选中索引0（"任意"）
        if (CurrentFilter.LevelRangeIndexList.Count == 0)
        {
            // Falls back to any, since an empty list would hide every item by level.
            _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
            CurrentFilter.LevelRangeIndexList.Add(0);
        }
        
        FilterItemList();
    }

    /// <summary>
    /// 重置所有过滤项目的选中状态
    /// </summary>
    private void ResetLevelRangeFilterItems()
    {
        // 重置所有项目的选中状态（除了索引0）
        for (int i = 1; i < _filterLevelRangeList.numItems; i++)
        {
            // Button 0 is left as is; the caller selects it again.
            _filterLevelRangeList.GetChildAt(i).asButton.selected = false;
        }

        // Emptied fully; the caller re-adds 0.
        CurrentFilter.LevelRangeIndexList.Clear();
    }
    #endregion

    /// <summary>
    /// 选择指定装备：根据类型筛选后刷新附魔界面（供锻造界面材料跳转使用）
    /// </summary>
    /// <param name="equip">要选中的装备實例</param>
    public void SelectEquipment(EquipmentObject equip)
    {
        // Jumps to an item: switches to its category, finds it by uuid, scrolls to it, selects it
        // and redraws the panel. Refused while a roll is pending or any non-normal page shows.
        if (equip == null)
            return;

        // 附魔中禁止选择其他装备
        if (IsEnchanting())
        {
            return;
        }

        // 先筛选到该装备所属类型
        EquipmentDetail eqDetail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        // The category page equals the item's EqType, matching the category check in IsFiltered.
        int targetCategory = LubanManager.Instance.GetEquipStatDetail(eqDetail.IdEqType).EqType;
        // When the page actually changes, its change handler resets that category's filters and
        // the popup filters and rebuilds the list.
        _categoryController.selectedIndex = targetCategory;
        RefreshItem();

        // 查找装备在列表中的索引（使用 uuid 比较）
        int index = _displayedItems.FindIndex(item => item.uuid == equip.uuid);
        // Compared by uuid, so a different instance of the same item is still found.
        if (index >= 0)
        {
            _itemList.ScrollToView(index);
            _itemList.selectedIndex = index;
            // The passed instance becomes current, and the redraw keeps the slot index if it is
            // still valid.
            _curEquipment = equip;
            RefreshEnchantInfo(); // 静默刷新，不覆盖已选属性
            return;
        }

        // 当前类型下未找到，放宽筛选条件再试一次
        CurrentFilter.FilterTypeIndex = -1;
        // Retry: drops the type, rarity and level filters of this category and syncs the buttons;
        // popup filters are not touched, so the item can still stay hidden.
        CurrentFilter.RareIndexList.Clear();
        CurrentFilter.RareIndexList.Add(0);
        CurrentFilter.LevelRangeIndexList.Clear();
        CurrentFilter.LevelRangeIndexList.Add(0);
        ApplyFilterStateToUI();
        RefreshItem();

        index = _displayedItems.FindIndex(item => item.uuid == equip.uuid);
        if (index >= 0)
        {
            _itemList.ScrollToView(index);
            _itemList.selectedIndex = index;
            _curEquipment = equip;
            RefreshEnchantInfo(); // 静默刷新，不覆盖已选属性
        }
    }

    /// <summary>
    /// 判断是否正在附魔（自动附魔中 或 锁定词条中）
    /// </summary>
    private bool IsEnchanting()
    {
        // 自动附魔中或锁定词条中
        if (_curEquipment != null && _curEquipment.InEnchantLock)
        {
            // A pending manual roll or a running auto run holds the lock.
            return true;
        }
        
        // ModeController选中状态不是 0 (正常附魔界面)
        if (_modeController == null)
        {
            return false;
        }
        
        // Any page other than normal, including auto setup and both result pages, counts as
        // enchanting.
        return _modeController.selectedIndex != 0;
    }
    
    /// <summary>
    /// Returns the tab to its starting state: unlocks and drops the current equipment, clears the
    /// panel and target list, shows page 0, replaces every category filter, resets the filter
    /// buttons, closes the popup and stops any auto run.
    /// </summary>
    public void ResetState()
    {
        _selectedUuids.Clear();
        if (_curEquipment != null)
            _curEquipment.InEnchantLock = false;
        _curEquipment = null;
        ClearEnchantInfo();
        _autoAttrList.RemoveChildrenToPool();
        _enchantTransition?.Stop();

        _modeController.selectedIndex = 0;
        // 清除数据
        var fresh = CreateFiltersByCategory();
        // Elements are replaced in place because the array field is readonly.
        for (int i = 0; i < _filtersByCategory.Length; i++)
            _filtersByCategory[i] = fresh[i];
        // Also rebuilds the list through FilterItemList.
        ClearFilter();
        HideFilterPopup();
        ResetPopupFilters();
        // Sets the stop flag, then the coroutine is stopped outright, so it ends without reaching
        // ShowAutoResult.
        OnStopAutoEnchant();
        if (_autoEnchantCoroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(_autoEnchantCoroutine);
            _autoEnchantCoroutine = null;
        }
        
        // Redraws rows so their selection marks match the cleared uuid set.
        _itemList.RefreshVirtualList();
        UpdateButtonStates();
        RefreshSelectArrowState();
    }

    /// <summary>
    /// Per-category list filter: FilterTypeIndex -1 means all types; in each index list 0 means
    /// any, and the click handlers remove 0 whenever a specific index is added.
    /// </summary>
    private class FilterState
    {
        public int FilterTypeIndex = -1;
        public List<int> RareIndexList = new List<int>();
        public List<int> LevelRangeIndexList = new List<int>();
    }

}
