/*
 * Drives an auto-recruit settings tab with seven fixed slots, where slot index i stands for class
 * type i + 1. LoadSettings takes the settings from TavernManager.Instance.AutoRecruitSettings, and
 * SyncSettingItems binds each one to an AutoRecruitSettingItem that owns one row of
 * List_RecuritSetting. A row's buttons call back into the tab, which opens one shared passive
 * popup or one shared class popup. The tab records the slot being edited in
 * _editingPassiveSlotIndex or _editingClassSlotIndex and edits a scratch list. Confirm copies that
 * list into both Settings and the manager's list, refreshes the row and closes the popup, and
 * closing resets the slot index to -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FairyGUI;
using cfg.Camp;
using cfg.Fighter;
using cfg.Guild;
using UnityEngine;

/// <summary>
/// Built once from the panel component. ShowTab and HideTab toggle the panel and each row's auto
/// scrolling, and the registered events keep rows in step with settings refreshes and tavern level
/// changes.
/// </summary>
public class AutoRecruitTab : TabBase
{
    /// <summary>
    /// LoadSettings guarantees Settings holds at least this many entries. Because it also sets
    /// ClassType = index + 1, this fixes the slot-to-class mapping used by GetMainClassLangKey and
    /// the class popup.
    /// </summary>
    private const int RecruitSlotCount = 7;
    /// <summary>
    /// A row auto scrolls its passive icons only when it holds more than this many passives,
    /// because StartPassiveListAutoScrollIfNeeded compares with &gt;.
    /// </summary>
    private const int PassiveAutoScrollThreshold = 8;
    /// <summary>
    /// The fewest passives the popup accepts. With fewer, RefreshPassiveSelectCount grays out the
    /// confirm button and ConfirmPassiveFilters returns without saving.
    /// </summary>
    private const int MinPassiveSelectionCount = 1;

    private GList _recruitList;
    private GComponent _selectPassiveComp;
    private GList _passiveSkillList;
    private GButton _cancelAllPassiveButton;
    private GButton _selectAllPassiveButton;
    private GButton _confirmPassiveButton;
    private GComponent _selectClassComp;
    private GButton _cancelAllClassButton;
    private GButton _selectAllClassButton;
    private GButton _confirmClassButton;

    /// <summary>
    /// When the manager's list is non-empty, this is the same list object, so edits here also land
    /// in the manager. Otherwise it is a new list padded with seven defaults.
    /// </summary>
    public List<RecruitSetting> Settings { get; private set; } = new();
    public event Action<int> OnSelectPassive;
    public event Action<int> OnSelectClass;
    public event Action<int, int> OnRareChanged;
    /// <summary>
    /// One row wrapper per child of _recruitList, in child order, so the list index is also the
    /// slot index.
    /// </summary>
    private readonly List<AutoRecruitSettingItem> _settingItems = new();
    /// <summary>
    /// Scratch copy of the passive selection for the slot being edited; it is written to the
    /// settings only on confirm.
    /// </summary>
    private readonly List<int> _editingPassiveFilters = new();
    /// <summary>
    /// Filled alongside _editingPassiveFilters when the popup opens, holding the selection it
    /// opened with.
    /// </summary>
    private readonly List<int> _initialPassiveFilters = new();
    /// <summary>
    /// -1 while no passive popup is open; otherwise the index of the slot whose passive filters are
    /// being edited.
    /// </summary>
    private int _editingPassiveSlotIndex = -1;
    /// <summary>
    /// Class popup buttons by index. Missing ones are kept as null so that button i still matches
    /// UpgradeInfo[i].
    /// </summary>
    private readonly List<GButton> _classItemButtons = new();
    /// <summary>
    /// Scratch list of fighter ids chosen in the class popup. Unlike the passive list, it may be
    /// saved empty.
    /// </summary>
    private readonly List<int> _editingClassFilters = new();
    /// <summary>
    /// -1 while no class popup is open; otherwise the index of the slot whose class filters are
    /// being edited.
    /// </summary>
    private int _editingClassSlotIndex = -1;

    public AutoRecruitTab(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    private void InitComponent()
    {
        _recruitList = _menu.GetChild("List_RecuritSetting").asList;

        // Settings must be loaded before SyncSettingItems, which reads Settings by index.
        // BuildSettingItems relies on _recruitList being fetched just above.
        LoadSettings(TavernManager.Instance.AutoRecruitSettings);
        InitPassiveSelector();
        InitClassSelector();
        BuildSettingItems();
        SyncSettingItems();
    }

    protected override void RegisterListener()
    {
        // A settings refresh reloads and rebinds every row, while a building level change only
        // recomputes each row's rarity cap. The same handler references are passed to RemoveEvent
        // so both can be detached.
        EventManager.Instance.RegisterEvent(EventType.RefreshRecruitSettings, RefreshRecruitCons);
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, OnBuildingLevelChanged);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshRecruitSettings, RefreshRecruitCons);
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, OnBuildingLevelChanged);
    }

    public void ShowTab()
    {
        _menu.visible = true;
        // Reloads from the manager each time the tab is shown, so rows reflect changes made while
        // it was hidden. Then the rarity caps are recomputed for the current tavern level.
        RefreshRecruitCons();
        RefreshAllMaxRareControllers();
        // Each row decides for itself whether its passive icons need scrolling. The start method
        // stops any running scroll first, so repeated ShowTab calls don't stack coroutines.
        foreach (var item in _settingItems)
        {
            item.StartPassiveListAutoScrollIfNeeded();
        }
    }

    public void HideTab()
    {
        _menu.visible = false;
        // Closing the passive popup also drops the scratch selection and resets the row's
        // PassSelect controller.
        ClosePassiveSelector();
        foreach (var item in _settingItems)
        {
            item.StopAutoScroll();
        }
    }

    /// <summary>
    /// Called on RefreshRecruitSettings and from ShowTab. The row objects are reused; only the
    /// settings bound to them change.
    /// </summary>
    public void RefreshRecruitCons()
    {
        LoadSettings(TavernManager.Instance.AutoRecruitSettings);
        SyncSettingItems();
    }

    private void LoadSettings(List<RecruitSetting> savedSettings)
    {
        // A non-empty saved list is used as is, not copied, so the padding and defaults below are
        // written into the manager's own list.
        Settings = savedSettings != null && savedSettings.Count > 0
            ? savedSettings
            : new List<RecruitSetting>();

        // Example: a saved list of 3 entries gets 4 new RecruitSetting entries, bringing it to 7.
        while (Settings.Count < RecruitSlotCount)
        {
            Settings.Add(new RecruitSetting());
        }

        // Only the first seven entries are touched; any beyond them stay as saved.
        for (int i = 0; i < RecruitSlotCount; i++)
        {
            // ClassType is forced from the position, so any saved value is replaced: slot 0 gets 1
            // and slot 6 gets 7.
            Settings[i].ClassType = i + 1;
            // An empty passive filter is replaced with a new copy of every random passive, so the
            // default allows all passives and edits don't reach the config list.
            if (Settings[i].PassiveFilters == null || Settings[i].PassiveFilters.Count == 0)
            {
                Settings[i].PassiveFilters = new List<int>(GlobalConfig.FighterRandPassiveList);
            }
        }
    }

    private void BuildSettingItems()
    {
        // Clearing first keeps the _settingItems indexes equal to the list child indexes.
        _settingItems.Clear();
        if (_recruitList == null)
        {
            return;
        }

        // The row count comes from the UI list, not from RecruitSlotCount.
        for (int i = 0; i < _recruitList.numItems; i++)
        {
            GComponent item = _recruitList.GetChildAt(i).asCom;
            _settingItems.Add(new AutoRecruitSettingItem(item, i, this));
        }
    }

    private void SyncSettingItems()
    {
        for (int i = 0; i < _settingItems.Count; i++)
        {
            // A row beyond the end of Settings gets a throwaway setting that isn't stored
            // anywhere.
            RecruitSetting setting = i < Settings.Count ? Settings[i] : new RecruitSetting();
            _settingItems[i].Bind(setting);
        }
    }

    private void RaiseSelectPassive(int slotIndex, GObject anchor)
    {
        // External listeners are told first; then the shared popup opens, anchored at the row's
        // passive button.
        OnSelectPassive?.Invoke(slotIndex);
        OpenPassiveSelector(slotIndex, anchor);
    }

    private void RaiseSelectClass(int slotIndex, GObject anchor)
    {
        OnSelectClass?.Invoke(slotIndex);
        OpenClassSelector(slotIndex, anchor);
    }

    private void RaiseRareChanged(int slotIndex, int rare)
    {
        OnRareChanged?.Invoke(slotIndex, rare);
    }

    private void OnBuildingLevelChanged()
    {
        RefreshAllMaxRareControllers();
    }

    private void RefreshAllMaxRareControllers()
    {
        for (int i = 0; i < _settingItems.Count; i++)
        {
            _settingItems[i].RefreshMaxRareController();
        }
    }

    /// <summary>
    /// Maps class types 1 to 7 to language keys. Any other value gives an empty string, which
    /// callers turn into an empty class name.
    /// </summary>
    private static string GetMainClassLangKey(int classType)
    {
        switch (classType)
        {
            case 1:
                return "Char/Warrior";
            case 2:
                return "Char/Mage";
            case 3:
                return "Char/Priest";
            case 4:
                return "Char/Archer";
            case 5:
                return "Char/Thief";
            case 6:
                return "Char/Orcish";
            case 7:
                return "Char/Elf";
            default:
                return string.Empty;
        }
    }

    private void InitPassiveSelector()
    {
        // The panel may lack this popup. In that case every passive popup field stays null and
        // OpenPassiveSelector returns early.
        _selectPassiveComp = _menu.GetChild("Comp_SelectPassive")?.asCom;
        if (_selectPassiveComp == null)
        {
            return;
        }

        // Each lookup tries the names in order and keeps the first child of the right type.
        _passiveSkillList = GetChildAsList(_selectPassiveComp, "List_Passive", "ListPassive", "PassiveSkill");
        _cancelAllPassiveButton = GetChildAsButton(_selectPassiveComp, "CanceAllButton", "CancelAllButton", "Btn_CancelAll");
        _selectAllPassiveButton = GetChildAsButton(_selectPassiveComp, "Btn_SelectAll");
        _confirmPassiveButton = GetChildAsButton(_selectPassiveComp, "ConfirmButton", "Btn_Confirm");

        if (_passiveSkillList != null)
        {
            RebuildPassiveSelectorItems();
            // Clearing before adding keeps exactly one handler, even if this runs again.
            _passiveSkillList.onClick.Clear();
            // A click in the list rebuilds the scratch selection from the buttons' selected flags
            // through RefreshPassiveFilter.
            _passiveSkillList.onClick.Add(OnPassiveListClicked);
        }

        if (_cancelAllPassiveButton != null)
        {
            _cancelAllPassiveButton.onClick.Clear();
            _cancelAllPassiveButton.onClick.Add(CancelAllPassiveFilters);
        }

        if (_selectAllPassiveButton != null)
        {
            _selectAllPassiveButton.onClick.Clear();
            _selectAllPassiveButton.onClick.Add(SelectAllPassiveFilters);
        }

        if (_confirmPassiveButton != null)
        {
            _confirmPassiveButton.onClick.Clear();
            _confirmPassiveButton.onClick.Add(ConfirmPassiveFilters);
        }

        // The popup starts hidden; OpenPassiveSelector shows it.
        _selectPassiveComp.visible = false;
    }

    private void InitClassSelector()
    {
        _selectClassComp = _menu.GetChild("Comp_SelectClass")?.asCom;
        if (_selectClassComp == null)
        {
            return;
        }

        _cancelAllClassButton = GetChildAsButton(_selectClassComp, "Btn_CancelAll");
        _selectAllClassButton = GetChildAsButton(_selectClassComp, "Btn_SelectAll");
        _confirmClassButton = GetChildAsButton(_selectClassComp, "Btn_Confirm");

        _classItemButtons.Clear();
        // Buttons are looked up as Btn_ClaassItem0 to Btn_ClaassItem12. A missing button still
        // adds a null, which keeps the indexes aligned.
        for (int i = 0; i < 13; i++)
        {
            GButton btn = _selectClassComp.GetChild($"Btn_ClaassItem{i}")?.asButton;
            _classItemButtons.Add(btn);
        }

        if (_cancelAllClassButton != null)
        {
            _cancelAllClassButton.onClick.Clear();
            _cancelAllClassButton.onClick.Add(CancelAllClassFilters);
        }

        if (_selectAllClassButton != null)
        {
            _selectAllClassButton.onClick.Clear();
            _selectAllClassButton.onClick.Add(SelectAllClassFilters);
        }

        if (_confirmClassButton != null)
        {
            _confirmClassButton.onClick.Clear();
            _confirmClassButton.onClick.Add(ConfirmClassFilters);
        }

        foreach (GButton btn in _classItemButtons)
        {
            if (btn != null)
            {
                btn.onClick.Clear();
                // All class buttons share one handler, which tells them apart by their data.
                btn.onClick.Add(OnClassItemClicked);
            }
        }

        _selectClassComp.visible = false;
    }

    private void OpenPassiveSelector(int slotIndex, GObject anchor)
    {
        // Returns early if there is no popup, the anchor is null or the slot is outside Settings;
        // no editing state is reset in that case.
        if (_selectPassiveComp == null || anchor == null || slotIndex < 0 || slotIndex >= Settings.Count)
        {
            return;
        }

        _editingPassiveSlotIndex = slotIndex;
        _editingPassiveFilters.Clear();
        _initialPassiveFilters.Clear();

        // A slot with saved passives opens with exactly those; the else branch starts from every
        // random passive.
        if (Settings[slotIndex].PassiveFilters != null && Settings[slotIndex].PassiveFilters.Count > 0)
        {
            _editingPassiveFilters.AddRange(Settings[slotIndex].PassiveFilters);
            _initialPassiveFilters.AddRange(Settings[slotIndex].PassiveFilters);
        }
        else
        {
            // 默认全选：填充所有被动
            foreach (int passType in GlobalConfig.FighterRandPassiveList)
            {
                _editingPassiveFilters.Add(passType);
                _initialPassiveFilters.Add(passType);
            }
        }

        // Each popup button carries its passive id in data, set by ConfigurePassiveFilterButton.
        // Its selected flag is set from whether that id is in the scratch list.
        for (int i = 0; i < _passiveSkillList.numItems; i++)
        {
            GButton item = _passiveSkillList.GetChildAt(i).asButton;
            if (item == null)
            {
                continue;
            }

            item.selected = _editingPassiveFilters.Contains((int)item.data);
        }

        // Sets the confirm button state for the loaded selection before the popup appears.
        RefreshPassiveSelectCount();
        _selectPassiveComp.visible = true;
        GRoot.inst.ShowPopup(_selectPassiveComp, anchor);
        // Marks the row's PassSelect controller as open; ClosePassiveSelector sets it back.
        GetSettingItem(slotIndex)?.SetPassiveSelectOpened(true);
    }

    private void ClosePassiveSelector()
    {
        if (_selectPassiveComp != null)
        {
            GRoot.inst.HidePopup(_selectPassiveComp);
            _selectPassiveComp.visible = false;
        }

        // This must run before the index is reset, since GetSettingItem(-1) gives null.
        if (_editingPassiveSlotIndex >= 0)
        {
            GetSettingItem(_editingPassiveSlotIndex)?.SetPassiveSelectOpened(false);
        }

        _editingPassiveSlotIndex = -1;
        _editingPassiveFilters.Clear();
    }

    private void RefreshPassiveFilter()
    {
        _editingPassiveFilters.Clear();
        // The scratch list is rebuilt from every button's selected flag, in list order, rather
        // than being edited one item at a time.
        foreach (GObject child in _passiveSkillList.GetChildren())
        {
            GButton item = child.asButton;
            object value = item.data;
            if (item.selected)
            {
                _editingPassiveFilters.Add((int)value);
            }
        }

        RefreshPassiveSelectCount();
    }

    private void OnPassiveListClicked(EventContext context)
    {
        RefreshPassiveFilter();
    }

    private void CancelAllPassiveFilters()
    {
        if (_passiveSkillList == null)
        {
            return;
        }

        // Leaves zero passives, which disables confirm until at least one is picked again.
        _editingPassiveFilters.Clear();
        foreach (GObject child in _passiveSkillList.GetChildren())
        {
            GButton item = child.asButton;
            if (item != null)
            {
                item.selected = false;
            }
        }

        RefreshPassiveSelectCount();
    }

    private void SelectAllPassiveFilters()
    {
        if (_passiveSkillList == null)
        {
            return;
        }

        // Rebuilt from the buttons rather than copied from the config, so it matches what the
        // popup shows.
        _editingPassiveFilters.Clear();
        foreach (GObject child in _passiveSkillList.GetChildren())
        {
            GButton item = child.asButton;
            if (item != null)
            {
                item.selected = true;
                _editingPassiveFilters.Add((int)item.data);
            }
        }

        RefreshPassiveSelectCount();
    }

    private void ConfirmPassiveFilters()
    {
        // Without a valid slot there is nothing to save, so the popup is just closed.
        if (_editingPassiveSlotIndex < 0 || _editingPassiveSlotIndex >= Settings.Count)
        {
            ClosePassiveSelector();
            return;
        }

        // Below the minimum, the popup stays open and nothing is written.
        if (_editingPassiveFilters.Count < MinPassiveSelectionCount)
        {
            return;
        }

        // Each target gets its own copy, so clearing the scratch list in ClosePassiveSelector
        // doesn't empty the saved filters. When Settings is the manager's list, both writes hit
        // the same entry.
        Settings[_editingPassiveSlotIndex].PassiveFilters = new List<int>(_editingPassiveFilters);

        // Covers the case where Settings was built fresh because the manager's list was empty or
        // null. The manager's list is then written only at indexes it already has.
        List<RecruitSetting> realSettings = TavernManager.Instance.AutoRecruitSettings;
        if (realSettings != null && _editingPassiveSlotIndex < realSettings.Count)
        {
            realSettings[_editingPassiveSlotIndex].PassiveFilters = new List<int>(_editingPassiveFilters);
        }

        AutoRecruitSettingItem settingItem = GetSettingItem(_editingPassiveSlotIndex);
        settingItem?.RefreshPassiveDisplay();
        settingItem?.RefreshSelectController();
        // The new count may cross the auto scroll threshold of more than eight passives.
        settingItem?.StartPassiveListAutoScrollIfNeeded();

        // Deselects every popup button before closing; OpenPassiveSelector sets them again from
        // the next slot's filters.
        foreach (GObject child in _passiveSkillList.GetChildren())
        {
            child.asButton.selected = false;

        }
        ClosePassiveSelector();
    }

    private void RefreshPassiveSelectCount()
    {
        // Example: with MinPassiveSelectionCount at 1, zero picks grays the button and blocks
        // touches, while one pick enables it.
        bool confirmable = _editingPassiveFilters.Count >= MinPassiveSelectionCount;
        if (_confirmPassiveButton != null)
        {
            _confirmPassiveButton.grayed = !confirmable;
            _confirmPassiveButton.touchable = confirmable;
        }
    }

    private void RebuildPassiveSelectorItems()
    {
        // Pooled rebuild that adds one button per entry of GlobalConfig.FighterRandPassiveList, in
        // that order.
        _passiveSkillList.RemoveChildrenToPool();

        foreach (int passType in GlobalConfig.FighterRandPassiveList)
        {
            GButton btn = _passiveSkillList.AddItemFromPool().asButton;
            ConfigurePassiveFilterButton(btn, passType);
        }
    }

    private void ConfigurePassiveFilterButton(GButton btn, int passType)
    {
        if (btn == null)
        {
            return;
        }

        // The icon path is looked up in MainPackage. If no item matches, GetItemURL gives null and
        // icon_passive_01 is used instead.
        PassiveDetail passiveDetail = LubanManager.Instance.GetPassiveDetail(passType);
        string iconUrl = UIPackage.GetItemURL("MainPackage", passiveDetail.IconPath);
        if (iconUrl == null)
        {
            iconUrl = UIPackage.GetItemURL("MainPackage", "icon_passive_01");
        }

        // data holds the passive id as an int, and the popup's handlers cast it back with (int).
        btn.data = passType;
        btn.icon = iconUrl;
        GObject icon = btn.GetChild("icon");
        // The tooltip goes on the inner icon child when there is one, and on the button otherwise.
        if (icon != null)
        {
            icon.tooltips = LanguageManager.Instance.GetText(passiveDetail.DescKey);
        }
        else
        {
            btn.tooltips = LanguageManager.Instance.GetText(passiveDetail.DescKey);
        }
    }

    private void OpenClassSelector(int slotIndex, GObject anchor)
    {
        if (_selectClassComp == null || anchor == null || slotIndex < 0 || slotIndex >= Settings.Count)
        {
            return;
        }

        _editingClassSlotIndex = slotIndex;
        _editingClassFilters.Clear();

        // Unlike passives, no default is filled in, so a slot without class filters opens with
        // nothing selected.
        if (Settings[slotIndex].ClassFilters != null)
        {
            _editingClassFilters.AddRange(Settings[slotIndex].ClassFilters);
        }

        InitClassSelectorItems(slotIndex + 1);  // 固定槽位与职业映射
        // Must follow InitClassSelectorItems, because selection is matched against the fighter ids
        // that it writes into each button's data.
        RefreshClassItemSelectedState();
        // The row's class button page follows the slot's saved ClassFilters, not the scratch list.
        RefreshAnchorClassSelectController();
        _selectClassComp.visible = true;
        GRoot.inst.ShowPopup(_selectClassComp, anchor);
    }

    private void CloseClassSelector()
    {
        if (_selectClassComp != null)
        {
            GRoot.inst.HidePopup(_selectClassComp);
            _selectClassComp.visible = false;
        }

        // The row is fetched before the index is reset to -1, because GetSettingItem would give
        // null afterwards.
        AutoRecruitSettingItem settingItem = GetSettingItem(_editingClassSlotIndex);
        if (_editingClassSlotIndex >= 0)
        {
            // Redraws the row's class icons from its saved filters.
            settingItem?.RefreshClassDisplay();
        }

        _editingClassSlotIndex = -1;
        _editingClassFilters.Clear();
        // Runs after the reset but uses the row fetched above. The row's Select page ends as yes
        // or no depending on whether its saved ClassFilters has entries.
        settingItem?.RefreshClassSelectOpened();
    }

    private void CancelAllClassFilters()
    {
        // There is no slot check; with no popup open this only clears an already empty scratch
        // list.
        _editingClassFilters.Clear();
        RefreshClassItemSelectedState();
        RefreshAnchorClassSelectController();
    }

    private void SelectAllClassFilters()
    {
        if (_editingClassSlotIndex < 0)
        {
            return;
        }

        // The slot's class type is index + 1, the same mapping OpenClassSelector uses.
        ClassUpgradeDetail upgradeDetail = LubanManager.Instance.GetClassUpgradeDetail(_editingClassSlotIndex + 1);
        if (upgradeDetail?.UpgradeInfo == null)
        {
            return;
        }

        _editingClassFilters.Clear();
        // Every advanced class is added, including locked ones whose buttons are untouchable.
        foreach (UpgradeInfo info in upgradeDetail.UpgradeInfo)
        {
            _editingClassFilters.Add(info.FighterId);
        }

        RefreshClassItemSelectedState();
        RefreshAnchorClassSelectController();
    }

    private void ConfirmClassFilters()
    {
        if (_editingClassSlotIndex < 0 || _editingClassSlotIndex >= Settings.Count)
        {
            CloseClassSelector();
            return;
        }

        // 保存到当前设置
        Settings[_editingClassSlotIndex].ClassFilters = new List<int>(_editingClassFilters);

        // 保存到真实数据
        List<RecruitSetting> realSettings = TavernManager.Instance.AutoRecruitSettings;
        // Same guard as the passive path: the manager's list is written only where it already has
        // an entry.
        if (realSettings != null && _editingClassSlotIndex < realSettings.Count)
        {
            realSettings[_editingClassSlotIndex].ClassFilters = new List<int>(_editingClassFilters);
        }

        AutoRecruitSettingItem settingItem = GetSettingItem(_editingClassSlotIndex);
        settingItem?.RefreshClassDisplay();
        settingItem?.RefreshSelectController();

        // Empty lists are saved here, since classes have no minimum selection.
        CloseClassSelector();
    }

    private void InitClassSelectorItems(int classType)
    {
        // UpgradeInfo lists the advanced classes for this class type, and button i stands for
        // UpgradeInfo[i].
        ClassUpgradeDetail upgradeDetail = LubanManager.Instance.GetClassUpgradeDetail(classType);
        if (upgradeDetail == null || upgradeDetail.UpgradeInfo == null)
        {
            return;
        }

        // Only as many buttons as the class has advanced classes get set up. Any others are
        // hidden and their data is cleared, so no earlier slot's fighter id stays on them.
        for (int i = 0; i < _classItemButtons.Count && i < upgradeDetail.UpgradeInfo.Count; i++)
        {
            GButton btn = _classItemButtons[i];
            if (btn != null)
            {
                btn.visible = true;
                int fighterId = upgradeDetail.UpgradeInfo[i].FighterId;
                CharacterDetail charDetail = LubanManager.Instance.GetCharacterDetail(fighterId);
                if (charDetail != null)
                {
                    btn.data = fighterId;
                    string iconUrl = UIPackage.GetItemURL("MainPackage", charDetail.IconPath);
                    // On a null URL, the button keeps its previous icon.
                    if (iconUrl != null)
                    {
                        btn.icon = iconUrl;
                    }

                    // Locked fighters get a black icon tint and a grayed, untouchable button;
                    // unlocked ones get a white tint.
                    bool unlocked = PlayerDataManager.Instance.GetClassUnlockState(fighterId);
                    GLoader icon = btn.GetChild("icon") as GLoader;
                    if (icon != null)
                    {
                        icon.color = unlocked ? Color.white : Color.black;
                    }

                    btn.touchable = unlocked;
                    btn.grayed = !unlocked;
                }
            }
        }

        for (int i = upgradeDetail.UpgradeInfo.Count; i < _classItemButtons.Count; i++)
        {
            GButton btn = _classItemButtons[i];
            if (btn != null)
            {
                btn.data = null;
                btn.touchable = false;
                btn.visible = false;
            }
        }
    }

    private void OnClassItemClicked(EventContext context)
    {
        GButton btn = context.sender as GButton;
        if (btn == null)
        {
            return;
        }

        // data holds an int only on buttons set up by InitClassSelectorItems. The hidden buttons
        // are made untouchable there, so they don't reach this handler.
        int fighterId = (int)btn.data;
        // Works as a toggle: a second click on the same fighter removes it.
        if (_editingClassFilters.Contains(fighterId))
        {
            _editingClassFilters.Remove(fighterId);
        }
        else
        {
            _editingClassFilters.Add(fighterId);
        }

        RefreshClassItemSelectedState();
        RefreshAnchorClassSelectController();
    }

    private void RefreshAnchorClassSelectController()
    {
        // During editing this reads the row's saved ClassFilters, so toggling buttons doesn't
        // change the row's page until confirm.
        AutoRecruitSettingItem settingItem = GetSettingItem(_editingClassSlotIndex);
        settingItem?.RefreshClassSelectOpened();
    }

    private void RefreshClassItemSelectedState()
    {
        foreach (GButton btn in _classItemButtons)
        {
            if (btn != null)
            {
                // A button never set up by InitClassSelectorItems has no int in data and is shown
                // as not selected.
                bool selected = btn.data is int fighterId && _editingClassFilters.Contains(fighterId);
                btn.selected = selected;
            }
        }
    }

    /// <summary>
    /// Returns the first name whose child exists and converts to a list, or null when none do.
    /// </summary>
    private static GList GetChildAsList(GComponent parent, params string[] names)
    {
        foreach (string name in names)
        {
            GObject child = parent.GetChild(name);
            if (child?.asList != null)
            {
                return child.asList;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as GetChildAsList, but for buttons.
    /// </summary>
    private static GButton GetChildAsButton(GComponent parent, params string[] names)
    {
        foreach (string name in names)
        {
            GObject child = parent.GetChild(name);
            if (child?.asButton != null)
            {
                return child.asButton;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as GetChildAsList, but for text fields.
    /// </summary>
    private static GTextField GetChildAsTextField(GComponent parent, params string[] names)
    {
        foreach (string name in names)
        {
            GObject child = parent.GetChild(name);
            if (child?.asTextField != null)
            {
                return child.asTextField;
            }
        }

        return null;
    }

    /// <summary>
    /// Out-of-range indexes, including the -1 that means no popup is open, give null, so callers
    /// use ?. on the result.
    /// </summary>
    private AutoRecruitSettingItem GetSettingItem(int slotIndex)
    {
        if (slotIndex < 0 || slotIndex >= _settingItems.Count)
        {
            return null;
        }

        return _settingItems[slotIndex];
    }

    /// <summary>
    /// Wraps one row of the recruit list. It shows a slot's rarity, passive and class filters, and
    /// forwards its button clicks to the owning tab. Several refresh methods do nothing until Bind
    /// has set _setting.
    /// </summary>
    private sealed class AutoRecruitSettingItem
    {
        private readonly GComponent _item;
        private readonly int _slotIndex;
        private readonly AutoRecruitTab _owner;
        private readonly Controller _selectController;
        private readonly Controller _maxRareController;
        private readonly GTextField _classNameText;
        private readonly GSlider _rareSlider;
        private readonly GButton _selectPassiveButton;
        private readonly GButton _selectClassButton;
        private readonly Controller _passiveSelectController;
        private readonly GList _passiveIconList;
        private readonly Controller _classSelectController;
        private readonly GList _classIconList;
        private readonly GTextField _textBan;
        /// <summary>
        /// Set by Bind; it is either the tab's Settings entry or a throwaway one. The toggle and
        /// slider handlers write into it directly.
        /// </summary>
        private RecruitSetting _setting;
        /// <summary>
        /// At most one scroll coroutine runs per row, because starting a new one stops the old one.
        /// </summary>
        private Coroutine _autoScrollCoroutine;

        public AutoRecruitSettingItem(GComponent item, int slotIndex, AutoRecruitTab owner)
        {
            _item = item;
            _slotIndex = slotIndex;
            _owner = owner;
            _selectController = _item.GetController("Select");
            _maxRareController = _item.GetController("MaxRare");
            _classNameText = _item.GetChild("Text_ClassName").asTextField;
            _rareSlider = _item.GetChild("Slider_Rare").asSlider;
            _selectPassiveButton = _item.GetChild("Btn_SelectPassive").asButton;
            _selectClassButton = _item.GetChild("Btn_SelectClass").asButton;
            _passiveSelectController = _item.GetController("PassSelect");
            // The passive and class icon strips live inside their select buttons, so a missing
            // button leaves its strip null.
            _passiveIconList = _selectPassiveButton?.GetChild("PassiveList")?.asList;
            _classSelectController = _selectClassButton?.GetController("Select");
            _classIconList = _selectClassButton?.GetChild("List_Class")?.asList;
            _textBan = _item.GetChild("Text_Ban")?.asTextField;

            if (_selectController != null)
            {
                _selectController.onChanged.Add(OnSelectChanged);
            }

            if (_rareSlider != null)
            {
                // Whole numbers keep the slider on integer steps, each of which maps to a rarity.
                _rareSlider.wholeNumbers = true;
                _rareSlider.onChanged.Add(OnRareSliderChanged);
            }

            if (_selectPassiveButton != null)
            {
                _selectPassiveButton.onClick.Clear();
                _selectPassiveButton.onClick.Add(OnSelectPassiveClicked);
            }

            if (_selectClassButton != null)
            {
                _selectClassButton.onClick.Clear();
                _selectClassButton.onClick.Add(OnSelectClassClicked);
            }
        }

        public void Bind(RecruitSetting setting)
        {
            // The class type is fixed from the slot, as in LoadSettings.
            _setting = setting ?? new RecruitSetting();
            _setting.ClassType = _slotIndex + 1;
            if (_selectController != null)
            {
                // Settings from LoadSettings get default passives, so for them hasCondition holds
                // whenever the random passive list is non-empty. The row shows as selected only if
                // the setting is also active.
                bool hasCondition = _setting.MinTotalRare > 0
                    || _setting.ClassFilters?.Count > 0
                    || _setting.PassiveFilters?.Count > 0;
                _selectController.selectedIndex = _setting.IsActive && hasCondition ? 1 : 0;
            }

            if (_classNameText != null)
            {
                string classLangKey = GetMainClassLangKey(_slotIndex + 1);
                _classNameText.text = string.IsNullOrEmpty(classLangKey)
                    ? string.Empty
                    : LanguageManager.Instance.GetText(classLangKey);
            }

            if (_rareSlider != null)
            {
                _rareSlider.min = 0;
                int buildingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
                // A provisional cap from the tavern level; RefreshMaxRareController below replaces
                // it with the cap from the recruit data.
                _rareSlider.max = FighterTalent.GetDimensionLimit(buildingLevel) - 1;
                _rareSlider.wholeNumbers = true;
                // The slider value is MinTotalRare minus one: MinTotalRare 3 shows as 2, and 0
                // clamps to 0.
                _rareSlider.value = Mathf.Clamp(_setting.MinTotalRare - 1, 0, (int)_rareSlider.max);
            }

            // Recomputes the cap and re-clamps the value just set.
            RefreshMaxRareController();
            RefreshRareDisplay();
            RefreshPassiveDisplay();
            RefreshClassDisplay();

            if (_textBan != null)
            {
                string classLangKey = GetMainClassLangKey(_slotIndex + 1);
                string className = string.IsNullOrEmpty(classLangKey)
                    ? string.Empty
                    : LanguageManager.Instance.GetText(classLangKey);
                // The localized ban text receives the class name as its first format argument.
                _textBan.text = string.Format(LanguageManager.Instance.GetText("Tavern/BanClass"), className);
            }
        }

        private void OnSelectChanged()
        {
            if (_setting == null)
            {
                return;
            }

            bool hasCondition = _setting.MinTotalRare > 0
                || _setting.ClassFilters?.Count > 0
                || _setting.PassiveFilters?.Count > 0;
            // With no condition set, IsActive stays false whatever the toggle shows.
            _setting.IsActive = _selectController.selectedIndex == 1 && hasCondition;
        }

        private void OnRareSliderChanged(EventContext context)
        {
            GSlider slider = context.sender as GSlider;
            if (slider == null)
            {
                return;
            }

            if (_setting == null)
            {
                return;
            }

            // The inverse of Bind's mapping: slider 0 saves MinTotalRare 1 and slider 3 saves 4.
            // Any slider move therefore gives a nonzero rarity, and so a condition.
            _setting.MinTotalRare = Mathf.RoundToInt((float)slider.value) + 1;
            RefreshRareDisplay();
            // The tab forwards the new value through its OnRareChanged event.
            _owner.RaiseRareChanged(_slotIndex, _setting.MinTotalRare);
        }

        private void RefreshRareDisplay(){}

        /// <summary>
        /// 根据酒馆等级刷新最大稀有度标识。
        /// </summary>
        public void RefreshMaxRareController()
        {
            if (_maxRareController == null)
            {
                return;
            }

            // A negative level leaves the controller and slider as they were.
            int tavernLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
            if (tavernLevel < 0)
            {
                return;
            }

            // The level is clamped to between 0 and the highest level in the recruit data, so a
            // higher tavern level is looked up at that top level.
            int clampedLevel = Mathf.Clamp(tavernLevel, 0, GetMaxRecruitLevel());
            RecruitDetail recruitDetail = LubanManager.Instance.GetRecruitDetail(clampedLevel);
            // The highest talent total this level can roll, or 0 if the row or its values are
            // missing; GetTalentRare turns it into a rarity.
            int maxTotalTalent = recruitDetail?.Value?.Count > 0 ? recruitDetail.Value.Max() : 0;
            int maxRare = FighterTalent.GetTalentRare(maxTotalTalent);
            // Example: maxRare 4 selects controller index 3 and lets the slider run from 0 to 3,
            // which saves MinTotalRare 1 to 4.
            _maxRareController.selectedIndex = Mathf.Max(0, maxRare - 1);

            // 同时将滑块上限设置为最大稀有度 - 1
            if (_rareSlider != null)
            {
                int sliderMax = Mathf.Max(0, maxRare - 1);
                _rareSlider.max = sliderMax;
                // The current value is clamped in case the cap dropped, for example from 3 to 2.
                _rareSlider.value = Mathf.Clamp((float)_rareSlider.value, 0, sliderMax);
            }
        }
        
        /// <summary>
        /// Returns the highest Level among the non-null recruit entries. With no entries it returns
        /// 15, and if every entry is null it returns 0.
        /// </summary>
        private static int GetMaxRecruitLevel()
        {
            var details = LubanManager.Instance?.GetAllRecruitDetails();
            if (details == null || details.Count == 0)
                return 15;
            int max = 0;
            foreach (var d in details)
            {
                if (d != null && d.Level > max)
                    max = d.Level;
            }
            return max;
        }

        public void RefreshSelectController()
        {
            if (_setting == null || _selectController == null)
            {
                return;
            }

            // Same rule as in Bind: page 1 only for an active setting with a condition. Called
            // after a popup confirms.
            bool hasCondition = _setting.MinTotalRare > 0
                || _setting.ClassFilters?.Count > 0
                || _setting.PassiveFilters?.Count > 0;
            _selectController.selectedIndex = _setting.IsActive && hasCondition ? 1 : 0;
        }

        private void OnSelectPassiveClicked()
        {
            // Passes its own button as the popup anchor.
            _owner.RaiseSelectPassive(_slotIndex, _selectPassiveButton);
        }

        private void OnSelectClassClicked()
        {
            _owner.RaiseSelectClass(_slotIndex, _selectClassButton);
        }

        public void RefreshPassiveDisplay()
        {
            if (_selectPassiveButton == null || _passiveIconList == null || _setting == null)
            {
                return;
            }

            // The Select page, yes or no, marks whether the strip has any icons.
            Controller passiveController = _selectPassiveButton.GetController("Select");

            // Old icons go back to the pool before the strip is refilled from the saved filters.
            _passiveIconList.RemoveChildrenToPool();
            if (_setting.PassiveFilters != null && _setting.PassiveFilters.Count > 0)
            {
                if (passiveController != null)
                {
                    passiveController.selectedPage = "yes";
                }

                foreach (int passType in _setting.PassiveFilters)
                {
                    PassiveDetail passiveDetail = LubanManager.Instance.GetPassiveDetail(passType);
                    // Each icon is an OccupationButton item showing the passive's icon, falling
                    // back to icon_passive_01 as in the popup. Icons are made untouchable and
                    // carry the description as a tooltip.
                    string buttonUrl = UIPackage.GetItemURL("MainPackage", "OccupationButton");
                    GButton btn = _passiveIconList.AddItemFromPool(buttonUrl).asButton;
                    string iconUrl = UIPackage.GetItemURL("MainPackage", passiveDetail.IconPath);
                    if (iconUrl == null)
                    {
                        iconUrl = UIPackage.GetItemURL("MainPackage", "icon_passive_01");
                    }

                    btn.icon = iconUrl;
                    btn.touchable = false;
                    btn.tooltips = LanguageManager.Instance.GetText(passiveDetail.DescKey);
                }
            }
            else if (passiveController != null)
            {
                passiveController.selectedPage = "no";
            }
        }

        public void SetPassiveSelectOpened(bool opened)
        {
            if (_passiveSelectController != null)
            {
                // Index 1 while this row's passive popup is open, 0 otherwise.
                _passiveSelectController.selectedIndex = opened ? 1 : 0;
            }
        }

        public void RefreshClassSelectOpened()
        {
            // Yes when the saved ClassFilters has entries, so the page follows the saved state,
            // not the popup's scratch list.
            SetClassSelectOpened(_setting.ClassFilters != null && _setting.ClassFilters.Count > 0);
        }

        private void SetClassSelectOpened(bool opened)
        {
            if (_classSelectController != null)
            {
                _classSelectController.selectedPage = opened ? "yes" : "no";
            }
        }

        public void RefreshClassDisplay()
        {
            if (_selectClassButton == null || _classIconList == null || _setting == null)
            {
                return;
            }

            // Fighters without a character detail are skipped, so the strip may show fewer icons
            // than ClassFilters has.
            _classIconList.RemoveChildrenToPool();
            if (_setting.ClassFilters != null && _setting.ClassFilters.Count > 0)
            {
                if (_classSelectController != null)
                {
                    _classSelectController.selectedPage = "yes";
                }

                foreach (int fighterId in _setting.ClassFilters)
                {
                    CharacterDetail charDetail = LubanManager.Instance.GetCharacterDetail(fighterId);
                    if (charDetail != null)
                    {
                        string buttonUrl = UIPackage.GetItemURL("MainPackage", "OccupationButton");
                        GButton btn = _classIconList.AddItemFromPool(buttonUrl).asButton;
                        string iconUrl = UIPackage.GetItemURL("MainPackage", charDetail.IconPath);
                        btn.icon = iconUrl;
                        btn.touchable = false;
                    }
                }
            }
            else if (_classSelectController != null)
            {
                _classSelectController.selectedPage = "no";
            }
        }

        public void StartPassiveListAutoScrollIfNeeded()
        {
            if (_passiveIconList == null)
            {
                return;
            }

            // Stopping first means repeated calls, such as from ShowTab and ConfirmPassiveFilters,
            // leave only one coroutine.
            StopAutoScroll();

            // Only more than eight passives, so nine or more, start scrolling, and the strip
            // starts from the top.
            if (_setting?.PassiveFilters?.Count > PassiveAutoScrollThreshold)
            {
                _passiveIconList.scrollPane.posY = 0;
                _autoScrollCoroutine = CoroutineHelper.Instance.StartCoroutine(PassiveListAutoScrollCoroutine());
            }
        }

        public void StopAutoScroll()
        {
            if (_autoScrollCoroutine != null)
            {
                CoroutineHelper.Instance.StopCoroutine(_autoScrollCoroutine);
                _autoScrollCoroutine = null;
            }
        }

        /// <summary>
        /// Loops while the strip is visible: it waits 2 s, glides to the bottom over 4 s, waits 2
        /// s, then glides back to 0 over 4 s. Realtime waits and unscaled delta time keep it moving
        /// when Time.timeScale is 0.
        /// </summary>
        private IEnumerator PassiveListAutoScrollCoroutine()
        {
            const float stayDuration = 2f;
            const float scrollDuration = 4f;

            while (_passiveIconList != null && _passiveIconList.visible)
            {
                yield return new WaitForSecondsRealtime(stayDuration);

                if (_passiveIconList == null || !_passiveIconList.visible)
                {
                    yield break;
                }

                float startY = _passiveIconList.scrollPane.scrollingPosY;
                // The bottom position is the content height minus the view height. If that isn't
                // below the current position, there is nothing to scroll and the coroutine ends.
                float targetY = _passiveIconList.scrollPane.contentHeight - _passiveIconList.scrollPane.viewHeight;

                if (targetY - startY <= 0)
                {
                    yield break;
                }

                float elapsed = 0;
                while (elapsed < scrollDuration)
                {
                    if (_passiveIconList == null || !_passiveIconList.visible)
                    {
                        yield break;
                    }

                    elapsed += Time.unscaledDeltaTime;
                    // Example: with startY 0 and targetY 180, 1 s elapsed gives t 0.25 and posY
                    // 45.
                    float t = Mathf.Clamp01(elapsed / scrollDuration);
                    _passiveIconList.scrollPane.posY = Mathf.Lerp(startY, targetY, t);
                    yield return null;
                }

                _passiveIconList.scrollPane.posY = targetY;

                yield return new WaitForSecondsRealtime(stayDuration);

                if (_passiveIconList == null || !_passiveIconList.visible)
                {
                    yield break;
                }

                elapsed = 0;
                while (elapsed < scrollDuration)
                {
                    if (_passiveIconList == null || !_passiveIconList.visible)
                    {
                        yield break;
                    }

                    elapsed += Time.unscaledDeltaTime;
                    float t = Mathf.Clamp01(elapsed / scrollDuration);
                    // The return trip runs from targetY to 0, so the next pass starts again at the
                    // top.
                    _passiveIconList.scrollPane.posY = Mathf.Lerp(targetY, 0, t);
                    yield return null;
                }

                _passiveIconList.scrollPane.posY = 0;
            }
        }
    }
}
