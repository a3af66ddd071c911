/*
 * Drives an equipment salvage tab: a sorted, filtered view of the player's equipment goes into a
 * virtual list, the player marks pieces for salvage, sees the combined material yield, and
 * salvages them. RefreshItem and FilterItemList rebuild _displayedItems through IsFiltered, which
 * reads the category controller, _filterTypeIndex and the rarity and level-range index lists. The
 * list renderer then reads _displayedItems by index. Selection lives in _selectedUuids, which the
 * renderer, the detail panel, the material preview and the salvage step share. A selection
 * survives a rebuild while the item still exists. InitComponent must run before anything else,
 * because the handlers use the components and controllers it looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cfg.Craft;
using cfg.Fighter;
using FairyGUI;
using UnityEngine;
using List = FairyGUI.GList;
using static cfg.Prop.ItemDetail;
public class TabSalvage : TabBase
{
    // --- 状态和数据 Controller/List/Container/Loader等声明 ---
    private Controller _categoryController;
    /// <summary>
    /// Drives the lock indicator on the detail panel: index 1 when the shown equipment is locked, 0
    /// otherwise.
    /// </summary>
    private Controller _lockController;

    // --- 过滤面板 List/Container ---
    private List _filterWeaponList;
    private List _filterArmorList;
    private List _filterAccessoryList;

    // --- 中间物品列表 List ---
    private List _itemList;
    /// <summary>
    /// Backing data for the virtual _itemList: list index i renders _displayedItems[i], so numItems
    /// must be set from its Count after every rebuild.
    /// </summary>
    private List<EquipmentObject> _displayedItems;
    private List _materialList;
    /// <summary>
    /// Detail-type filter from the type option lists, computed as category offset plus option index
    /// minus one; -1 lets every detail type through.
    /// </summary>
    private int _filterTypeIndex = -1; // -1表示no filter, 其他=类型索引
    /// <summary>
    /// Uuids marked for salvage; the renderer uses it to restore the selected state on recycled
    /// buttons, and it feeds the material totals.
    /// </summary>
    private HashSet<int> _selectedUuids = new();
    /// <summary>
    /// Selected rarity buttons by child index; 0 means all rarities, and the click handlers keep it
    /// non-empty by falling back to {0}.
    /// </summary>
    private readonly List<int> _filterRareIndexList = new();
    /// <summary>
    /// Selected level-range buttons by child index, with the same 0-means-all rule as the rarity
    /// list.
    /// </summary>
    private readonly List<int> _filterLevelRangeIndexList = new();

    // --- 右侧区域 List/Loader/Text ---
    private List _equipInfoList;
    private GLoader _equipInfoIconLoader;
    private EquipmentObject _curEquipment;
    private List _filterRareList;
    private List _filterLevelRangeList;
    /// <summary>
    /// Localized prefix placed before the power number in the detail panel, fetched once at init.
    /// </summary>
    private string _powerTextPre;

    /// <summary>
    /// The panel is stored before InitComponent runs, because every child lookup goes through
    /// _menu.
    /// </summary>
    public TabSalvage(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    protected override void RegisterListener()
    {
    }

    protected override void UnRegisterListener()
    {
    }

    /// <summary>
    /// Rebuilds the list from current inventory each time the tab is shown, so changes made
    /// elsewhere appear.
    /// </summary>
    public void Show()
    {
        RefreshItem();
    }

    /// <summary>
    /// Clears the salvage selection and the material preview when the tab is hidden; the filters
    /// are kept.
    /// </summary>
    public void Hide()
    {
        UnSelectAllItems();
    }

    /// <summary>
    /// Looks up all components and binds handlers, then fills the list once. The category
    /// controller and filter lists are set before the final RefreshItem because IsFiltered reads
    /// them.
    /// </summary>
    private void InitComponent()
    {
        _itemList = _menu.GetChild("List_Item").asList;
        // Virtual mode creates buttons only for visible rows and recycles them, which is why
        // RenderSalvageItem resets every piece of state it touches.
        _itemList.SetVirtual();
        _itemList.itemRenderer = RenderSalvageItem;
        _itemList.onClickItem.Add(RefreshEquipInfo); // 左键点击：显示物品信息
        _itemList.onRightClickItem.Add(OnRightClickItem); // 右键点击：选择物品
        _itemList.scrollPane.scrollStep = 10;
        _materialList = _menu.GetChild("List_SalvageMat").asList;
        // 装备属性显示
        _equipInfoList = _menu.GetChild("EquipmentInfoList").asList;
        _equipInfoIconLoader = _menu.GetChild("Loader_Icon").asLoader;

        // 过滤按钮设置
        _categoryController = _menu.GetController("Category");
        _categoryController.onChanged.Add(OnCategoryChanged);
        _lockController = _menu.GetController("Lock");
        _menu.GetChild("CategoryButtonList").asList.onClickItem.Add(RefreshItem);

        // 稀有度过滤器
        _filterRareList = _menu.GetChild("List_RareFilter").asList;
        _filterRareList.onClickItem.Add(OnClickRareFilter);
        // Child 0 is the "All" button; it starts selected to match the initial {0} in
        // _filterRareIndexList added below.
        _filterRareList.GetChildAt(0).asButton.selected = true;
        // Rarity buttons 2 to 5 get their title tinted with the matching rarity colour; buttons 0
        // and 1 keep their default colour.
        _filterRareList.GetChildAt(2).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(2);
        _filterRareList.GetChildAt(3).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(3);
        _filterRareList.GetChildAt(4).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(4);
        _filterRareList.GetChildAt(5).asButton.GetChild("title").asTextField.color = EquipAttr.GetRareColor(5);
        _filterRareIndexList.Add(0);

        // 等级范围过滤器
        _filterLevelRangeList = _menu.GetChild("List_LevelFilter").asList;
        _filterLevelRangeList.onClickItem.Add(OnClickLevelRangeFilter);
        _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
        _filterLevelRangeIndexList.Add(0);

        _filterWeaponList = _menu.GetChild("List_FilterWeapon").asList;
        // Index 0 of each type list is the "All" option, which OnFilterButtonClick maps to
        // _filterTypeIndex -1.
        _filterWeaponList.selectedIndex = 0;
        _filterWeaponList.onClickItem.Add(OnFilterButtonClick);

        _filterArmorList = _menu.GetChild("List_FilterArmor").asList;
        _filterArmorList.selectedIndex = 0;
        _filterArmorList.onClickItem.Add(OnFilterButtonClick);

        _filterAccessoryList = _menu.GetChild("List_FilterAccess").asList;
        _filterAccessoryList.selectedIndex = 0;
        _filterAccessoryList.onClickItem.Add(OnFilterButtonClick);

        // 清除过滤按钮
        _menu.GetChild("Btn_ClearAllFilter").asButton.onClick.Add(ClearFilter);

        // 底部操作按钮绑定
        _menu.GetChild("Btn_SelectAll").asButton.onClick.Add(SelectAllItems);
        _menu.GetChild("Btn_CancelAll").asButton.onClick.Add(UnSelectAllItems);
        _menu.GetChild("Btn_Salvage").asButton.onClick.Add(SalvageSelectedItems);
        _powerTextPre = LanguageManager.Instance.GetText("BM/PowerDot");
        // 初始化物品列表
        RefreshItem();
    }

    #region Manage Item List Container

    /// <summary>
    /// Rebuilds _displayedItems from the full inventory and redraws the list, then prunes stale
    /// selections and clears the detail panel if its equipment is gone.
    /// </summary>
    private void RefreshItem()
    {
        // Sorted by GetEquipmentSortPriority and then by power, highest first. Example: unequipped
        // power 50, locked power 90, equipped power 100 list in that order, because priority wins
        // over power.
        var sortedEquipments = ItemManager.Instance.GetAllEquipment()
            .OrderBy(item => GetEquipmentSortPriority(item)) // 0=未装备, 1=未解锁, 2=已装备
            .ThenByDescending(item => item.Power) // 按power降序
            .ToList();

        // 根据过滤条件筛选列表
        _displayedItems = sortedEquipments
            .Select(item => (item, detail: LubanManager.Instance.GetEquipmentDetail(item.Id)))
            .Where(t => t.detail != null && !IsFiltered(t.item, t.detail))
            .Select(t => t.item)
            .ToList();
        _itemList.numItems = _displayedItems.Count;
        _itemList.RefreshVirtualList();

        // 刷新时移除已不存在的选中项
        _selectedUuids.RemoveWhere(uuid =>
            !_displayedItems.Any(it => it.uuid == uuid) && ItemManager.Instance.GetAllEquipment().All(it => it.uuid != uuid));

        // 如果当前右侧详情对应的装备已不存在，则清除信息
        if (_curEquipment != null && ItemManager.Instance.GetEquipmentByUuid(_curEquipment.uuid) == null)
            ClearEquipInfo();
    }

    /// <summary>
    /// ListItem的渲染器
    /// 回收时清除所有注册的事件和数值
    /// </summary>
    /// <param name="index"></param>
    /// <param name="obj"></param>
    private void RenderSalvageItem(int index, GObject obj)
    {
        GButton button = obj.asButton;
        EquipmentObject item = _displayedItems[index];
        var detail = LubanManager.Instance.GetEquipmentDetail(item.Id);

        // 基础信息
        GComponent iconComp = button.GetChild("Comp_Icon").asCom;
        UIUtils.SetIcon(iconComp.GetChild("icon").asLoader, detail);
        UIUtils.SetRare(iconComp, true, item.Rare);
        UIUtils.SetLevelRange(iconComp, item.Level);
        // 状态控制
        button.grayed = false;
        var lockController = iconComp.GetController("Lock");
        if (lockController != null) lockController.selectedIndex = 0;
        // Equip controller: 1 while the item is equipped on a fighter, 0 otherwise.
        button.GetController("Equip").selectedIndex = item.CurrentEquipFighterId == null ? 0 : 1;
        button.GetController("Lock").selectedIndex = item.IsLock ? 1 : 0;
        // An enchant lock shows the same lock indicator as a player lock.
        if (item.InEnchantLock)
            button.GetController("Lock").selectedIndex = 1;
        // 数据绑定
        button.data = item;

        // 清理旧事件避免回收复用时的重复绑定
        button.onRollOver.Clear();
        button.onRollOver.Add(OnItemRollOver);
        button.onRollOut.Clear();
        button.onRollOut.Add(OnItemRollOut);

        // 选中状态
        button.selected = _selectedUuids.Contains(item.uuid);
    }

    private void OnItemRollOver(EventContext context)
    {
        // Does nothing if the sender is not a button or carries no EquipmentObject.
        GButton button = (context.sender as GObject)?.asButton;
        if (button == null) return;
        if (button.data is EquipmentObject item) UIManager.Instance.ShowEquipInfoWindow(item, button);
    }

    private void OnItemRollOut(EventContext context)
    {
        UIManager.Instance.HideEquipInfoWindow();
    }


    /// <summary>
    /// Sort key: the equipped check comes first, so an item that is both equipped and locked gets
    /// 2.
    /// </summary>
    private int GetEquipmentSortPriority(EquipmentObject item)
    {
        if (item.CurrentEquipFighterId != null) return 2; // 已装备
        if (item.IsLock || item.InEnchantLock) return 1; // 未解锁
        return 0; // 未装备
    }

    /// <summary>
    /// 更新现有按钮的状态（复用逻辑，几乎不消耗性能）
    /// </summary>
    /// <param name="button"></param>
    /// <param name="item"></param>
    private void UpdateExistingButton(GButton button, EquipmentObject item)
    {
        var detail = LubanManager.Instance.GetEquipmentDetail(item.Id);
        string iconPath = detail.IconLocation;
        string iconURL = UIPackage.GetItemURL("MainPackage", iconPath);

        // 仅更新状态相关内容
        button.GetController("Equip").selectedIndex = item.CurrentEquipFighterId == null ? 0 : 1;
        button.GetController("Lock").selectedIndex = item.IsLock ? 1 : 0;
        UIUtils.SetIcon(button.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, detail);
        UIUtils.SetRare(button.GetChild("Comp_Icon").asCom, true, item.Rare);
        // 不更新 onClick，因为逻辑不变
    }

    #endregion

    #region Event

    private void OnFilterButtonClick(GButton btn)
    {
        // IsFiltered compares this category index with each item's type, so the value set here
        // decides which items pass.
        _categoryController.selectedIndex = -1;
        FilterItemList();
    }

    /// <summary>
    /// Same sort and filter pipeline as RefreshItem, but it leaves the detail panel untouched. The
    /// filter and category handlers use it.
    /// </summary>
    private void FilterItemList()
    {
        var sortedEquipments = ItemManager.Instance.GetAllEquipment()
            .OrderBy(item => GetEquipmentSortPriority(item)) // 0=未装备, 1=未解锁, 2=已装备
            .ThenByDescending(item => item.Power) // 按power降序
            .ToList();
        // 根据过滤条件筛选列表
        _displayedItems = sortedEquipments
            .Select(item => (item, detail: LubanManager.Instance.GetEquipmentDetail(item.Id)))
            .Where(t => t.detail != null && !IsFiltered(t.item, t.detail))
            .Select(t => t.item)
            .ToList();
        _itemList.numItems = _displayedItems.Count;
        _itemList.RefreshVirtualList();
        // 刷新时移除已不存在的选中项
        _selectedUuids.RemoveWhere(uuid =>
            !_displayedItems.Any(it => it.uuid == uuid) && ItemManager.Instance.GetAllEquipment().All(it => it.uuid != uuid));
    }

    /// <summary>
    /// Returns true to hide an item. Checks run in order: category, detail type, rarity, level
    /// range; the first failure hides the item.
    /// </summary>
    private bool IsFiltered(EquipmentObject item, cfg.Item.EquipmentDetail detail)
    {
        int tabIndex = _categoryController.selectedIndex;
        cfg.Item.EquipmentStatDetail equipCategory = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);

        // 根据当前选中的tab进行分类过滤
        if (tabIndex != equipCategory.EqType) return true;
        // Example: armor tab (offset 10), third type option selected gives _filterTypeIndex 12, so
        // only items whose DetailType is 12 pass.
        if (_filterTypeIndex != -1 && _filterTypeIndex != equipCategory.DetailType) return true;

        // 稀有度过滤
        if (!_filterRareIndexList.Contains(0))
        {
            int rare = item.Rare;
            // Rarity 0 counts as rarity 1 only when button 1 is selected. Example: filter {1, 3}:
            // rare 0 becomes 1 and passes, rare 2 is hidden.
            if (_filterRareIndexList.Contains(1) && item.Rare == 0) rare = 1; // 未鉴定归为白色
            if (!_filterRareIndexList.Contains(rare)) return true;
        }

        // 等级范围过滤
        if (!_filterLevelRangeIndexList.Contains(0))
        {
            // The item's level is mapped to a range index with EquipmentStat.GetLevelRange and
            // matched against the selected range buttons.
            if (!_filterLevelRangeIndexList.Contains(EquipmentStat.GetLevelRange(item.Level))) return true;
        }

        return false;
    }

    #endregion

    #region Top Container

    private void HoverEquipInfoWindow(GButton button)
    {
        // The cast throws if button.data is not an EquipmentObject.
        EquipmentObject equipment = (EquipmentObject)button.data;
        UIManager.Instance.ShowEquipInfoWindow(equipment, button);
    }

    private void UnHoverEquipInfoWindow()
    {
        UIManager.Instance.HideEquipInfoWindow();
    }
    #endregion

    #region Right Container

    /// <summary>
    /// Empties the icon, texts, attribute list and material list and forgets _curEquipment.
    /// _selectedUuids is left as it is.
    /// </summary>
    private void ClearEquipInfo()
    {
        _equipInfoIconLoader.url = null; // 清除图标

        _menu.GetChild("Text_Name").asTextField.text = "";
        _menu.GetChild("Text_WeaponCategory").asTextField.text = "";
        _menu.GetChild("Text_Level").asTextField.text = "";
        _menu.GetChild("Text_Power").asTextField.text = "";

        _equipInfoList.RemoveChildrenToPool(); // 清空属性显示
        _materialList.RemoveChildrenToPool(); // 清空材料显示
        _curEquipment = null;
    }

    /// <summary>
    /// Left click: shows the item's details and syncs its selection with the button's current
    /// selected state.
    /// </summary>
    private void RefreshEquipInfo(EventContext context)
    {
        var button = context.data as GButton;
        HandleItemSelect(button);
    }

    /// <summary>
    /// Right click flips the button's selection first, then runs the same checks as a left click,
    /// which may undo the flip.
    /// </summary>
    private void OnRightClickItem(EventContext context)
    {
        var button = context.data as GButton;
        button.selected = !button.selected;
        HandleItemSelect(button);
    }
    /// <summary>
    /// Refuses to select locked, enchant-locked or equipped items, with an error message and the
    /// button deselected, then fills the detail panel and updates _selectedUuids and the material
    /// preview.
    /// </summary>
    private void HandleItemSelect(GButton btn)
    {
        // 取消选择逻辑
        EquipmentObject equipment = (EquipmentObject)btn.data;
        if (btn.selected && equipment.IsLock)
        {
            UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("BM/LockError"));
            btn.selected = false;
            // Locked and enchant-locked items return here, so their details are not shown.
            return;
        }

        if (btn.selected && equipment.InEnchantLock)
        {
            UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Notice/InEnchant"));
            btn.selected = false;
            return;
        }

        // For an equipped item the button is deselected but there is no return. Its details are
        // still shown and its uuid goes through the removal branch below.
        if (btn.selected && equipment.CurrentEquipFighterId != null)
        {
            UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("BM/EquipedError"));
            btn.selected = false;
        }

        // 共用逻辑：显示装备属性，更新选择状态
        var detail = LubanManager.Instance.GetEquipmentDetail(equipment.Id);
        _curEquipment = equipment;

        string iconPath = detail.IconLocation;
        _equipInfoIconLoader.url = UIPackage.GetItemURL("MainPackage", iconPath);
        string name = LanguageManager.Instance.GetText(detail.LangKey);
        _menu.GetChild("Text_Name").asTextField.text = name;
        cfg.Item.EquipmentStatDetail weaponCategory = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
        string categoryLang = ItemManager.Instance.GetEquipTypeLangText(weaponCategory.DetailType);
        _menu.GetChild("Text_WeaponCategory").asTextField.text = categoryLang;
        _menu.GetChild("Text_Level").asTextField.text = "Lv." + equipment.Level;
        string powerText = _powerTextPre + equipment.Power;
        _menu.GetChild("Text_Power").asTextField.text = powerText;
        // The lock controller follows IsLock only; an enchant lock does not show here.
        _lockController.selectedIndex = equipment.IsLock ? 1 : 0;

        // Cleared first so attribute blocks from the previous item don't pile up;
        // RefreshAttributes and RefreshExtraAttributes each append one block.
        _equipInfoList.RemoveChildrenToPool();
        RefreshAttributes(equipment.BaseStat);
        RefreshExtraAttributes(equipment.BaseStat);

        // 切换选择状态
        if (btn.selected && !_selectedUuids.Contains(equipment.uuid))
            _selectedUuids.Add(equipment.uuid);
        else
            _selectedUuids.Remove(equipment.uuid);

        RefreshMaterialInfo();
    }

    /// <summary>
    /// 构建属性展示
    /// </summary>
    private void RefreshAttributes(EquipmentStat stats)
    {
        string headerTickURL = UIPackage.GetItemURL("MainPackage", "BM_PrefixTextItem");
        List headerTick = _equipInfoList.AddItemFromPool(headerTickURL).asCom.GetChild("List_Attr").asList;
        headerTick.RemoveChildrenToPool();

        for (int i = 0; i < stats.Attributes.Count; i++)
        {
            bool isPercent = stats.Attributes[i].IsPercent;
            float value = stats.Attributes[i].Value;
            string infoItemURL = UIPackage.GetItemURL("MainPackage", "EquipInfo");
            GComponent labelTick = headerTick.AddItemFromPool(infoItemURL).asCom;
            labelTick.GetChild("TopicText").asTextField.text = GetStatString(stats.Attributes[i].Type);
            labelTick.GetChild("ValueText").asTextField.text = GetStatValueString(value, isPercent);
            labelTick.GetChild("Image_ToolTip").asGraph.tooltips = GetStatInfoString(stats.Attributes[i].Type);
        }

        // Resizes the inner list to fit its rows so the block's height matches the number of
        // attributes.
        headerTick.ResizeToFit();
    }

    /// <summary>
    /// 构建额外属性展示
    /// </summary>
    private void RefreshExtraAttributes(EquipmentStat stats)
    {
        // With no extra attributes no second block is added.
        if (stats.ExtraAttr.Count <= 0) return;
        string headerTickURL = UIPackage.GetItemURL("MainPackage", "BM_PrefixTextItem");
        List headerTick = _equipInfoList.AddItemFromPool(headerTickURL).asCom.GetChild("List_Attr").asList;
        headerTick.RemoveChildrenToPool();

        for (int i = 0; i < stats.ExtraAttr.Count; i++)
        {
            bool isPercent = stats.ExtraAttr[i].IsPercent;
            float value = stats.ExtraAttr[i].Value;
            string infoItemURL = UIPackage.GetItemURL("MainPackage", "EquipInfo");
            GComponent labelTick = headerTick.AddItemFromPool(infoItemURL).asCom;
            labelTick.GetChild("TopicText").asTextField.text = GetStatString(stats.ExtraAttr[i].Type);
            labelTick.GetChild("ValueText").asTextField.text = GetStatValueString(value, isPercent);
            labelTick.GetChild("Image_ToolTip").asGraph.tooltips = GetStatInfoString(stats.ExtraAttr[i].Type);
        }

        headerTick.ResizeToFit();
    }

    /// <summary>
    /// Builds the language key from the enum member name, e.g. "Stat/" followed by the type's name.
    /// </summary>
    private string GetStatString(StatisticType type)
    {
        string langKey = $"Stat/{type}";
        return LanguageManager.Instance.GetText(langKey);
    }

    /// <summary>
    /// 根据语言表语言Key和词条ID获取描述字段
    /// </summary>
    /// <returns>词条的具体描述</returns>
    private string GetStatInfoString(StatisticType type)
    {
        string langKey = $"StatInfo/{type}";
        return LanguageManager.Instance.GetText(langKey);
    }

    /// <summary>
    /// Flat values are rounded to a whole number (12.6 gives "13"). Percent values are stored as
    /// fractions and scaled, so 0.1234 gives "12.34%".
    /// </summary>
    private string GetStatValueString(float val, bool isPercent)
    {
        if (!isPercent) return $"{val:0}";
        return $"{val * 100:F2}%";
    }

    #endregion

    #region Filter Container

    /// <summary>
    /// Type option indices depend on the category offset, so a category change resets every type
    /// list to "All", clears the selection and detail panel, and refilters.
    /// </summary>
    private void OnCategoryChanged()
    {
        _filterWeaponList.selectedIndex = 0;
        _filterArmorList.selectedIndex = 0;
        _filterAccessoryList.selectedIndex = 0;
        _filterTypeIndex = -1;
        _selectedUuids.Clear();
        _curEquipment = null;
        ClearEquipInfo();
        FilterItemList();
    }

    /// <summary>
    /// Maps the clicked type option to _filterTypeIndex. Index 0 means all; otherwise the offset of
    /// the current category is added. An out-of-range category uses offset 0.
    /// </summary>
    private void OnFilterButtonClick(EventContext context)
    {
        var clickedList = context.sender as List;
        if (clickedList == null) return;

        int selectedIndex = clickedList.selectedIndex;
        // Nothing is selected in the list, so the filter is left as it was.
        if (selectedIndex == -1) return; // 无选择

        if (selectedIndex == 0)
        {
            _filterTypeIndex = -1; // 查看全部，设置filterTypeIndex为-1
        }
        else
        {
            // 根据当前分类计算具体的filterTypeIndex
            int[] categoryOffsets = { 0, 10, 20 }; // 0=weapon, 10=armor, 20=accessory

            int currentCategoryIndex = _categoryController.selectedIndex;
            int offset = currentCategoryIndex >= 0 && currentCategoryIndex < categoryOffsets.Length
                ? categoryOffsets[currentCategoryIndex]
                : 0;

            _filterTypeIndex = offset + selectedIndex - 1; // -1是因为第一个option是"All"
        }

        FilterItemList();
    }

    /// <summary>
    /// Resets rarity and level-range filters to "All" only. The category and type filters stay, and
    /// so does the selection.
    /// </summary>
    private void ClearFilter()
    {
        // 重置稀有度过滤器
        for (int i = 0; i < _filterRareList.numItems; i++) _filterRareList.GetChildAt(i).asButton.selected = false;

        _filterRareList.GetChildAt(0).asButton.selected = true;
        _filterRareIndexList.Clear();
        _filterRareIndexList.Add(0);

        // 重置等级范围过滤器
        for (int i = 0; i < _filterLevelRangeList.numItems; i++) _filterLevelRangeList.GetChildAt(i).asButton.selected = false;

        _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
        _filterLevelRangeIndexList.Clear();
        _filterLevelRangeIndexList.Add(0);

        FilterItemList();
    }

    #endregion

    #region Bottom Container

    /// <summary>
    /// 刷新底部物品显示
    /// </summary>
    private void RefreshMaterialInfo()
    {
        // Uses a dictionary keyed by material id so the same material from several items appears
        // as one entry.
        Dictionary<int, int> combinedSalvageMaterials = new Dictionary<int, int>(); // 存储筛选后的分解材料数据
        foreach (int uuid in _selectedUuids)
        {
            EquipmentObject equipment = ItemManager.Instance.GetEquipmentByUuid(uuid);
            var detail = LubanManager.Instance.GetEquipmentDetail(equipment.Id);
            var salvageMaterial = detail.SalvageMaterial; // 获取分解材料列表
            foreach (cfg.Craft.List material in salvageMaterial)
                // 如果字典中已存在该材料ID，则累加数量
                if (combinedSalvageMaterials.ContainsKey(material.Id))
                    combinedSalvageMaterials[material.Id] += material.Num;
                else
                    // 否则添加到字典中
                    combinedSalvageMaterials.Add(material.Id, material.Num);
        }

        _materialList.RemoveChildrenToPool();
        foreach ((int materialId, int amount) in combinedSalvageMaterials)
        {
            // Pooled buttons are reused, so the rollover handlers are cleared before the new
            // closure, which captures this entry's materialId and button, is added.
            var button = _materialList.AddItemFromPool().asButton;
            var itemDetail = LubanManager.Instance.GetItemDetail(materialId);
            UIUtils.SetIcon(button, itemDetail);
            button.title = amount.ToString();
            button.onRollOver.Clear();
            button.onRollOver.Add(() => ShowItemInfoWindow(materialId, button));
            button.onRollOut.Clear();
            button.onRollOut.Add(() => HideItemInfoWindow());
        }
    }

    private void ShowItemInfoWindow(int itemIndex, GComponent btn)
    {
        UIManager.Instance.ShowItemInfoWindow(itemIndex, btn);
    }

    private void HideItemInfoWindow()
    {
        UIManager.Instance.HideItemInfoWindow();
    }

    /// <summary>
    /// Replaces the selection with every displayed item that is not equipped, locked or
    /// enchant-locked; items hidden by filters are dropped from the selection.
    /// </summary>
    private void SelectAllItems()
    {
        // 全选当前列表中满足分解条件的装备：
        // 未被装备(CurrentEquipFighterId == null)，未加锁(IsLock == false)，非附魔锁(InEnchantLock==false)
        _selectedUuids.Clear();

        if (_displayedItems != null)
        {
            for (int i = 0; i < _displayedItems.Count; i++)
            {
                var item = _displayedItems[i];
                if (item == null) continue;
                if (item.CurrentEquipFighterId != null) continue; // 已被装备，跳过
                if (item.IsLock || item.InEnchantLock) continue; // 锁定或附魔锁 -> 跳过
                _selectedUuids.Add(item.uuid);
            }
        }

        // 只刷新虚拟列表显示，避免重建整个列表以消除延迟
        _itemList.RefreshVirtualList();
        RefreshMaterialInfo();
    }

    private void UnSelectAllItems()
    {
        _selectedUuids.Clear();
        _itemList.RefreshVirtualList();
        RefreshMaterialInfo();
    }

    /// <summary>
    /// Checks each selected item again at the moment of salvage, because its state may have changed
    /// since it was selected. Missing, equipped, locked and enchant-locked items are skipped.
    /// </summary>
    private void SalvageSelectedItems()
    {
        // 分解物品逻辑
        List<EquipmentObject> itemsToRemove = new();
        foreach (int uuid in _selectedUuids)
        {
            EquipmentObject equipment = ItemManager.Instance.GetEquipmentByUuid(uuid);
            if (equipment == null) continue;
            // 已装备、锁定或附魔锁的装备跳过分解
            if (equipment.CurrentEquipFighterId != null || equipment.IsLock || equipment.InEnchantLock) continue;
            itemsToRemove.Add(equipment);
        }

        // Salvage runs on the whole batch first, then each item is removed from the inventory.
        ItemManager.Instance.SalvageEquipment(itemsToRemove);

        foreach (EquipmentObject item in itemsToRemove)
            ItemManager.Instance.RemoveEquipment(item, false);

        // RefreshItem runs after the removals, so salvaged uuids, no longer in the inventory, drop
        // out of _selectedUuids. ClearEquipInfo then empties the panel and the material list.
        RefreshItem();
        ClearEquipInfo();
        // Reports how many items were actually salvaged, which can be 0 when every selected item
        // was skipped.
        RecordSalvageEvent(itemsToRemove.Count);
        EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        EventManager.Instance.InvokeEvent(EventType.RefreshMaterial);
    }

    private void RecordSalvageEvent(int count)
    {
        // The payload is a dictionary with one "Amount" entry holding the count.
        EventManager.Instance.InvokeEvent(EventType.OnDismantleEquipment, new Dictionary<string, object>
        {
            ["Amount"] = count
        });
    }

    #endregion

    #region level and rare

    /// <summary>
    /// Keeps the rarity list and the button states in step. Example: from {0}, clicking button 3
    /// deselects All and gives {3}; clicking 3 again empties the list, which falls back to {0} with
    /// All selected.
    /// </summary>
    private void OnClickRareFilter(EventContext context)
    {
        var button = context.data as GButton;
        int rareIndex = _filterRareList.GetChildIndex(button);

        // 在0（全部）取消选中的状态下，点击0钮选中
        if (rareIndex == 0 && _filterRareList.GetChildAt(rareIndex).asButton.selected)
        {
            ResetRareFilterItems();
            _filterRareList.GetChildAt(0).asButton.selected = true;
            _filterRareIndexList.Add(0);
        }
        else if (rareIndex == 0)
        {
            // All cannot be turned off by clicking it, so it is reselected and the list is left as
            // it was.
            _filterRareList.GetChildAt(0).asButton.selected = true;
        }
        else
        {
            _filterRareList.GetChildAt(0).asButton.selected = false;
            if (_filterRareIndexList.Contains(rareIndex))
                _filterRareIndexList.Remove(rareIndex);
            else
                _filterRareIndexList.Add(rareIndex);
            // Any specific rarity turns off "All", so 0 is removed whether the clicked index was
            // added or removed.
            _filterRareIndexList.Remove(0);
        }

        // 如果点击其他标签后，全部列表的数量为空，则将全部设置为选中
        if (_filterRareIndexList.Count == 0)
        {
            _filterRareList.GetChildAt(0).asButton.selected = true;
            _filterRareIndexList.Add(0);
        }

        FilterItemList();
    }

    private void ResetRareFilterItems()
    {
        // Starts at 1 so the All button's own state is kept; the caller reselects it and adds 0.
        for (int i = 1; i < _filterRareList.numItems; i++)
            _filterRareList.GetChildAt(i).asButton.selected = false;
        _filterRareIndexList.Clear();
    }

    /// <summary>
    /// Same toggle rules as OnClickRareFilter, applied to the level-range buttons and
    /// _filterLevelRangeIndexList.
    /// </summary>
    private void OnClickLevelRangeFilter(EventContext context)
    {
        var button = context.data as GButton;
        int levelRangeIndex = _filterLevelRangeList.GetChildIndex(button);

        // 在0（全部）取消选中的状态下，点击0钮选中
        if (levelRangeIndex == 0 && _filterLevelRangeList.GetChildAt(levelRangeIndex).asButton.selected)
        {
            ResetLevelRangeFilterItems();
            _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
            _filterLevelRangeIndexList.Add(0);
        }
        else if (levelRangeIndex == 0)
        {
            _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
        }
        else
        {
            _filterLevelRangeList.GetChildAt(0).asButton.selected = false;
            if (_filterLevelRangeIndexList.Contains(levelRangeIndex))
                _filterLevelRangeIndexList.Remove(levelRangeIndex);
            else
                _filterLevelRangeIndexList.Add(levelRangeIndex);
            _filterLevelRangeIndexList.Remove(0);
        }

        // 恢复到默认选中第0钮
        if (_filterLevelRangeIndexList.Count == 0)
        {
            _filterLevelRangeList.GetChildAt(0).asButton.selected = true;
            _filterLevelRangeIndexList.Add(0);
        }

        FilterItemList();
    }

    private void ResetLevelRangeFilterItems()
    {
        for (int i = 1; i < _filterLevelRangeList.numItems; i++)
            _filterLevelRangeList.GetChildAt(i).asButton.selected = false;

        _filterLevelRangeIndexList.Clear();
    }

    #endregion

    #region 外部调用

    /// <summary>
    /// Clears the selection, the detail panel and the rarity and level filters, then redraws the
    /// visible rows. ClearFilter has already rebuilt the list.
    /// </summary>
    public void ResetState()
    {
        _selectedUuids.Clear();
        _curEquipment = null;

        ClearEquipInfo();
        ClearFilter();

        _itemList.RefreshVirtualList();
    }

    #endregion
}
