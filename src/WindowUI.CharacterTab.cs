/*
 * Drives the character panel: a virtual list of the player's fighters, filtered by role and
 * sorted, plus a detail view of the selected fighter's stats, talents, equipment, skills and
 * level-up controls. RefreshFighterList rebuilds _fighterList from FighterManager, applies the
 * role filter and the sort, and LoadFighterList hands it to the virtual list. The list's renderer
 * and a next-frame coroutine then restore the selection by fighter id. RefreshWindow reads the
 * fighter named by _curSelectFighterId, fills every detail widget and caches the three equipped
 * items that the bag, unequip, tooltip and auto-equip handlers act on. Actions such as level-up,
 * delete, rename, favorite and talent sacrifice change the fighter through the managers, then run
 * the list and detail refresh again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using cfg.Camp;
using cfg.Fighter;
using cfg.Item;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;

/// <summary>
/// Selection is tracked twice: _curSelectButton is the list item marked as selected, and
/// _curSelectFighterId is the key that finds the fighter again. Virtual list items are reused as
/// the list scrolls or rebuilds, so the id, not the button, decides what RefreshWindow shows.
/// </summary>
public class CharacterTab : TabBase
{
    /// <summary>
    /// Colours for the physical damage label: the highlight is used when the fighter's DamageType
    /// list contains 1, the dim colour otherwise. _magTextDim plays the same role for the magic
    /// label when no magic type is found.
    /// </summary>
    private static readonly Color _phyTextHighlight = new(0.4f, 0f, 0f);
    private static readonly Color _phyTextDim = new(0.2509804f, 0.1254902f, 0.1254902f);
    /// <summary>
    /// _magElementColors below is indexed by magic DamageType minus two, so its six entries cover
    /// types 2 to 7, which are the only values RefreshWindow accepts as magic.
    /// </summary>
    private static readonly Color _magTextDim = new(0.1254902f, 0.1254902f, 0.2509804f);
    
    // 元素颜色数组，与 Controller 中的 pages 一一对应
    private static readonly Color[] _magElementColors = new Color[]
    {
        new(0.7490196f, 0.007843138f, 0.007843138f),
        new(0.73333335f, 0.9411765f, 1f),
        new(0.12941177f, 0.9137255f, 1f),
        new(1f, 0.9019608f, 0f),
        new(1f, 0.16078432f, 0.30588236f),
        new(0.16078432f, 0.8745098f, 0f),
    };

    private GList _charList;
    /// <summary>
    /// Can be null even while a fighter is shown, because the item for that fighter may not be
    /// created yet or may have been recycled for another fighter.
    /// </summary>
    private GButton _curSelectButton;
    private GComponent _charListComp;
    private GComponent _charBaseComp;
    private GComponent _charInfoComp;
    private BagWindow _bagWindow;
    private Controller _bagController;
    private Controller _sortController;
    private Controller _sortOrderController;
    private Controller _deleteMenuController;
    private Controller _changeNameController;
    private Controller _magicTypeController;
    private WindowTalentUpgrade _talentUpgradeWindow;

    private GObject _phyBg;
    private GObject _phyLogo;
    private GTextField _phyText;
    private GObject _magBg;
    private GObject _magIcon;
    private GTextField _magText;
    private GComponent _loaderWeapon;
    private GComponent _loaderArmor;
    private GComponent _loaderAccessory;
    private GTextField _strengthText;
    private GTextField _staminaText;
    private GTextField _intelligenceText;
    private GTextField _spiritText;
    private GTextField _agilityText;
    private GTextField _luckText;
    private GTextField _weaponLevelText;
    private GTextField _weaponPowerText;
    private GTextField _amorLevelText;
    private GTextField _amorPowerText;
    private GTextField _accessoryLevelText;
    private GTextField _accessoryPowerText;
    /// <summary>
    /// Set by RefreshWindow and cleared by RemoveAllInfo; every action handler reads it and returns
    /// early when it is null.
    /// </summary>
    private FighterObject _curSelectFighterObj;
    private List<FighterObject> _fighterList = new();
    /// <summary>
    /// Cast straight from the combo box index, so the combo entries must follow the order of the
    /// SortType enum values.
    /// </summary>
    private SortType _sortIndex;
    /// <summary>
    /// false means descending, matching the start index 1 that InitComponent gives the SortOrder
    /// controller.
    /// </summary>
    private bool _isSortAscend = false;
    /// <summary>
    /// Compared by reference in RefreshWindow; only a different fighter object makes an open bag
    /// reload its item list.
    /// </summary>
    private FighterObject _curFighterObjForRender; // 当前渲染的Fighter对象，避免重复渲染
    /// <summary>
    /// These three hold the equipped items of the fighter last drawn by RefreshWindow, including
    /// null for empty slots. Unequip, tooltip and auto-equip read them instead of the fighter, so
    /// they only change on the next redraw.
    /// </summary>
    private EquipmentObject _weaponObj;
    private EquipmentObject _armorObj;
    private EquipmentObject _accessoryObj;

    private Controller _charPosController;
    private GComboBox _sortComboBox;
    private GList _uiFilterList;
    /// <summary>
    /// Holds FilterType values, which are matched against CharacterDetail.Role; an empty list means
    /// no filter, and every fighter is kept.
    /// </summary>
    private List<int> _selectedFilterTypes = new(); // 存储选中的CharacterTypes ID
    /// <summary>
    /// The key used to find the selected fighter again after each list rebuild; RefreshWindow looks
    /// the fighter up by this id alone.
    /// </summary>
    private string _curSelectFighterId;

    /// <summary>
    /// All wiring happens in InitComponent, which also builds the list once. The panel must already
    /// contain every named child and controller, because each lookup result is used without a null
    /// check.
    /// </summary>
    public CharacterTab(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    protected override void RegisterListener()
    {
        // Any RefreshCharacterBaseInfo event redraws the detail view. The level-up handlers raise
        // this event after their own refresh, so while the listener is registered the view is
        // drawn twice.
        EventManager.Instance.RegisterEvent(EventType.RefreshCharacterBaseInfo, RefreshWindow);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshCharacterBaseInfo, RefreshWindow);
    }

    /// <summary>
    /// Looks up children by name and attaches handlers. The saved sort setting is loaded before the
    /// first RefreshFighterList at the end, so the first list already uses it.
    /// </summary>
    private void InitComponent()
    {
        _charListComp = _menu.GetChild("CharListComp").asCom;
        _charBaseComp = _menu.GetChild("CharBaseComp").asCom;
        _charInfoComp = _menu.GetChild("CharInfoComp").asCom;
        var bagWindow = _charBaseComp.GetChild("BagWindow").asCom;
        _bagWindow = new BagWindow(bagWindow);
        // Closing from inside the bag only switches the BagOn controller back to 0.
        _bagWindow.SetOnCloseHandler(CloseBag);

        _bagController = _charBaseComp.GetController("BagOn");
        var buttonWeapon = _charBaseComp.GetChild("Btn_Weapon").asButton;
        // Left click opens the bag on filter 0, 1 or 2 for weapon, armor or accessory. Right click
        // removes the cached item in that slot.
        buttonWeapon.onClick.Add(() => OpenBag(0));
        buttonWeapon.onRightClick.Add(() => UnEquipCurrentSlot(EquipmentGroup.Weapon));
        
        var buttonArmor = _charBaseComp.GetChild("Btn_Amor").asButton;
        buttonArmor.onClick.Add(() => OpenBag(1));
        buttonArmor.onRightClick.Add(() => UnEquipCurrentSlot(EquipmentGroup.Armor));
        
        var buttonAccessory = _charBaseComp.GetChild("Btn_Accessory").asButton;
        buttonAccessory.onClick.Add(() => OpenBag(2));
        buttonAccessory.onRightClick.Add(() => UnEquipCurrentSlot(EquipmentGroup.Accessory));
        _charBaseComp.GetChild("Btn_AutoEquip").asButton.onClick.Add(AutoEquipCurrentFighter);
        _charBaseComp.GetChild("Btn_UnEquipAll").asButton.onClick.Add(UnEquipAllCurrentFighter);

        _charList = _charListComp.GetChild("CharList").asList;
        // Virtual mode creates items only for visible rows and reuses them. RenderCharItem must
        // therefore set every field of a button each time, and item buttons cannot be kept as
        // lasting references.
        _charList.SetVirtual();
        _charList.itemRenderer = RenderCharItem;
        _charList.onClickItem.Add(OpenCharDetail);
        _charList.scrollPane.scrollStep = 10;

        var levelUpButton = _charBaseComp.GetChild("Button_LevelUp").asButton;
        var levelUp10Button = _charBaseComp.GetChild("Button_LevelUp10").asButton;
        levelUpButton.onClick.Add(LevelUpCharacter);
        levelUp10Button.onClick.Add(LevelUp10Character);
        // The cost tips are computed on hover, so they reflect the experience currency at that
        // moment.
        levelUpButton.onRollOver.Add(RefreshLevelTips);
        levelUp10Button.onRollOver.Add(RefreshLevel10Tips);

        var deleteCharButton = _charBaseComp.GetChild("Button_DeleteChar").asButton;
        var changeNameButton = _charBaseComp.GetChild("Button_ChangeName").asButton;
        deleteCharButton.onClick.Add(DeleteCharacter);
        changeNameButton.onClick.Add(RenameCharacter);

        var favoriteButton = _charBaseComp.GetChild("Button_FavOff").asButton;
        var unFavoriteButton = _charBaseComp.GetChild("Button_FavOn").asButton;
        // Two buttons: the off-state button sets Favorite to true, and the on-state button clears
        // it.
        favoriteButton.onClick.Add(() => ToggleFavorite(true));
        unFavoriteButton.onClick.Add(() => ToggleFavorite(false));

        _deleteMenuController = _charBaseComp.GetController("DeleteMenu");
        _changeNameController = _charBaseComp.GetController("ChangeName");

        _sortComboBox = _charListComp.GetChild("Combo_Sort").asComboBox;
        _sortComboBox.onChanged.Add(OnSortComboBoxChanged);
        // Runs before any list build, so _sortIndex already holds the saved value.
        LoadSortSettings();

        // 获取控制器
        _sortController = _charListComp.GetController("Sort");

        _sortOrderController = _charListComp.GetController("SortOrder");
        _sortOrderController.onChanged.Add(SetSortOrder);
        // Index 1 is descending, matching the default _isSortAscend = false.
        _sortOrderController.selectedIndex = 1;

        _uiFilterList = _charListComp.GetChild("List_Filter").asList;
        _uiFilterList.onClickItem.Add(OnFilterItemClick);
        
        // 确保初始状态正确：选中"全部"按钮
        if (_uiFilterList.numItems > 0)
        {
            _uiFilterList.GetChildAt(0).asButton.selected = true;
        }

        _loaderWeapon = _charBaseComp.GetChild("Comp_Weapon").asCom;
        _loaderArmor = _charBaseComp.GetChild("Comp_Amor").asCom;
        _loaderAccessory = _charBaseComp.GetChild("Comp_Accessory").asCom;
        // The same slot buttons show an info window for the cached equipped item on hover and hide
        // it on roll-out.
        var weaponButton = buttonWeapon;
        weaponButton.onRollOver.Add(() => ShowEquipInfo(weaponButton, EquipmentGroup.Weapon));
        weaponButton.onRollOut.Add(RemoveEquipInfo);
        var armorButton = buttonArmor;
        armorButton.onRollOver.Add(() => ShowEquipInfo(armorButton, EquipmentGroup.Armor));
        armorButton.onRollOut.Add(RemoveEquipInfo);
        var accessoryButton = buttonAccessory;
        accessoryButton.onRollOver.Add(() => ShowEquipInfo(accessoryButton, EquipmentGroup.Accessory));
        accessoryButton.onRollOut.Add(RemoveEquipInfo);
        _weaponLevelText = _charBaseComp.GetChild("Text_WeaponLevel").asTextField;
        _weaponPowerText = _charBaseComp.GetChild("Text_WeaponPower").asTextField;
        _amorLevelText = _charBaseComp.GetChild("Text_AmorLevel").asTextField;
        _amorPowerText = _charBaseComp.GetChild("Text_AmorPower").asTextField;
        _accessoryLevelText = _charBaseComp.GetChild("Text_AccessoryLevel").asTextField;
        _accessoryPowerText = _charBaseComp.GetChild("Text_AccessoryPower").asTextField;

        _strengthText = _charInfoComp.GetChild("Text_Strength").asTextField;
        _staminaText = _charInfoComp.GetChild("Text_Stamina").asTextField;
        _intelligenceText = _charInfoComp.GetChild("Text_Knowledge").asTextField;
        _spiritText = _charInfoComp.GetChild("Text_Spirit").asTextField;
        _agilityText = _charInfoComp.GetChild("Text_Agility").asTextField;
        _luckText = _charInfoComp.GetChild("Text_Luck").asTextField;

        _charInfoComp.GetChild("HealthHoverIm").tooltips =  LanguageManager.Instance.GetText("StatInfo/Hp");
        _charInfoComp.GetChild("EnergyHoverIm").tooltips = LanguageManager.Instance.GetText("StatInfo/Energy");
        // Six talent hover areas named TalentHoverImm0 to TalentHoverImm5 get text keys
        // Stat/Talent/1 to Stat/Talent/6.
        for (var i = 0; i < 6; i++)
        {
            _charInfoComp.GetChild($"TalentHoverImm{i}").asGraph.tooltips =
                LanguageManager.Instance.GetText($"Stat/Talent/{i+1}");
        }

        // Block index 1 is the state for "no fighter shown". RefreshWindow switches it to 0, and
        // RemoveAllInfo sets it back to 1.
        _charBaseComp.GetController("Block").SetSelectedIndex(1);
        _charPosController = _charBaseComp.GetChild("Comp_CharPos").asCom.GetController("Pos");

        _magicTypeController = _charInfoComp.GetController("MagicType");
        _phyBg = _charInfoComp.GetChild("Image_PhyBg");
        _phyLogo = _charInfoComp.GetChild("Image_PhyLogo");
        _phyText = _charInfoComp.GetChild("Text_PhyText").asTextField;
        _magBg = _charInfoComp.GetChild("Image_MagBg");
        _magIcon = _charInfoComp.GetChild("Loader_MagType");
        _magText = _charInfoComp.GetChild("Text_MagText").asTextField;
        
        // 初始化天赋升级按钮
        var btnTalentUp = _charInfoComp.GetChild("Btn_TalentUp").asButton;
        btnTalentUp.onClick.Add(OpenTalentUpgradeWindow);
        
        // 初始化转职按钮
        var btnClassChange = _charBaseComp.GetChild("Btn_ClassChange").asButton;
        btnClassChange.onClick.Add(OnClickClassChange);
        
        // First build of the list; the selection is restored one frame later by the coroutine.
        RefreshFighterList();
    }

    /// <summary>
    /// Clears the selection, the filters and the cached equipment, and blanks the view through
    /// RemoveAllInfo, which also drops _curSelectFighterId. Unlike Hide, it does not rebuild the
    /// list.
    /// </summary>
    public void Reset()
    {
        _charList.ClearSelection();
        
        // 重置筛选按钮状态
        for (var i = 0; i < _uiFilterList.numItems; i++)
        {
            _uiFilterList.GetChildAt(i).asButton.selected = i == 0;
        }
        _selectedFilterTypes.Clear();
        
        // 重置筛选物品选中状态，确保下次进入时没有筛选残留
        _weaponObj = null;
        _armorObj = null;
        _accessoryObj = null;
        _bagWindow.ResetAllFilters(); // 重置 BagWindow 的所有筛选状态
        
        _curSelectButton = null;
        RemoveAllInfo();
        CloseBag();
    }
    
    /// <summary>
    /// Applies the current filter buttons, then selects the first list item; if that item's button
    /// exists, its fighter replaces any stored id. The second RefreshFighterList rebuilds again so
    /// that data changed while the tab was hidden is shown.
    /// </summary>
    public void Show()
    {
        // 页面打开时同步筛选列表并刷新
        SyncFilterListAndRefresh();
        
        OpenCharDetail(null);
        
        // 强制刷新以确保天赋升级后的变化被立即显示
        RefreshFighterList();
    }
    
    /// <summary>
    /// Jumps to a fighter by id. The id is stored before the rebuild so that the renderer and the
    /// coroutine also restore it. If the fighter is not in the filtered list, nothing is selected
    /// here; unless the renderer already marked a button, the view is blanked and the id cleared.
    /// </summary>
    public void SelectFighter(string fighterId)
    {
        if (string.IsNullOrEmpty(fighterId))
        {
            return;
        }
        
        _curSelectFighterId = fighterId;
        RefreshFighterList();
        
        var index = _fighterList.FindIndex(fighter => fighter.id == fighterId);
        if (index >= 0)
        {
            // Scrolling is guarded because the virtual list may not have laid out its items yet; a
            // failure only logs, and the selection still proceeds.
            try
            {
                if (index < _charList.numItems)
                {
                    _charList.ScrollToView(index);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning($"[CharacterTab] SelectFighter ScrollToView({index}) failed: {ex.Message}");
            }
            
            _charList.selectedIndex = index;
            // The button is null if the item's child is not created yet; in that case the detail
            // view is cleared below.
            _curSelectButton = SafeGetCharItemButton(_charList.selectedIndex);
        }
        
        if (_curSelectButton != null)
        {
            RefreshWindow();
        }
        else
        {
            RemoveAllInfo();
        }
    }

    /// <summary>
    /// Resets the filters to All and closes the delete and rename menus, but keeps
    /// _curSelectFighterId so reopening returns to the same fighter. The list is rebuilt with no
    /// filter.
    /// </summary>
    public void Hide()
    {
        // 重置筛选按钮状态
        for (var i = 0; i < _uiFilterList.numItems; i++)
        {
            _uiFilterList.GetChildAt(i).asButton.selected = i == 0;
        }
        _selectedFilterTypes.Clear();
        
        _deleteMenuController.selectedIndex = 0;
        _changeNameController.selectedIndex = 0;
        
        // 页面关闭前清空星标效果
        var iconComp = _charBaseComp?.GetChild("Comp_CharIcon")?.asCom;
        if (iconComp != null)
        {
            iconComp.SetRare(false, 0);
        }
        
        // 不重置选中的角色ID，保留角色选择状态
        RefreshFighterList();
        
        // 关闭天赋升级窗口
        if (_talentUpgradeWindow != null)
        {
            _talentUpgradeWindow.Close();
        }
    }

    /// <summary>
    /// Handles list clicks and direct calls with a null context. A null context selects item 0 and
    /// takes its fighter id, and does nothing at all when the list is empty. Clicking the button
    /// that is already selected only refreshes. Clicking another button moves the selected flag and
    /// the stored id to it.
    /// </summary>
    private void OpenCharDetail(EventContext context)
    {
        if (context == null)
        {
            if (_charList.numItems == 0)
            {
                return;
            }
            
            _charList.selectedIndex = 0;
            _curSelectButton = SafeGetCharItemButton(0);
            
            if (_curSelectButton != null)
            {
                var fighter = _curSelectButton.data as FighterObject;
                if (fighter != null)
                {
                    _curSelectFighterId = fighter.id;
                }
            }
            
            RefreshWindow();
            return;
        }

        var obj = context.data as GObject;
        var clickButton = obj?.asButton;
        // Same button clicked again: the id is read from the button's data anew, so the view
        // follows whatever fighter that item currently holds.
        if (_curSelectButton == clickButton)
        {
            if (clickButton?.data is FighterObject clickedFighter)
            {
                _curSelectFighterId = clickedFighter.id;
            }
            RefreshWindow();
            return;
        }

        if (_curSelectButton != null)
        {
            _curSelectButton.selected = false;
        }

        _curSelectButton = clickButton;
        if (_curSelectButton != null)
        {
            _curSelectButton.selected = true;
            var fighter = _curSelectButton.data as FighterObject;
            if (fighter != null)
            {
                _curSelectFighterId = fighter.id;
            }
        }

        RefreshWindow();
    }

    /// <summary>
    /// Rebuilds _fighterList from all fighters, keeping one only when the filter is empty or
    /// contains its configured Role; for example, filter [1, 2] keeps roles 1 and 2. The order of
    /// the manager's collection does not matter, because the list is sorted afterwards.
    /// </summary>
    private void RefreshFighterList()
    {
        var allFighters = FighterManager.Instance.GetAllFighters();
        _fighterList.Clear();
        foreach (var (uuid, fighter) in allFighters)
        {
            var fighterJsonCfg = LubanManager.Instance.GetCharacterDetail(fighter.Type);
            var role = fighterJsonCfg.Role;
            
            if (_selectedFilterTypes.Count == 0 || _selectedFilterTypes.Contains(role))
            {
                _fighterList.Add(fighter);
            }
        }

        SortFighterList();
        LoadFighterList();
    }

    /// <summary>
    /// The selected button is reset because every item will be rendered again. Setting numItems and
    /// calling RefreshVirtualList runs RenderCharItem for the visible rows, which marks the stored
    /// fighter's button again if it is on screen.
    /// </summary>
    private void LoadFighterList()
    {
        _curSelectButton = null;
        _charList.ClearSelection();
        _charList.numItems = _fighterList.Count;
        _charList.RefreshVirtualList();
        _charList.ScrollToView(0);
        
        // The selection by index is restored one frame later, once the virtual list has created
        // its items, so ItemIndexToChildIndex can find the button.
        StartCoroutine(RestoreSelectionNextFrame());
    }
    
    /// <summary>
    /// Finds the stored id in the new list, then selects, scrolls to and caches its button; if the
    /// id is absent, nothing is selected. It ends by raising RefreshExpCurrency whether or not a
    /// fighter was found.
    /// </summary>
    private IEnumerator RestoreSelectionNextFrame()
    {
        yield return null;
        
        if (!string.IsNullOrEmpty(_curSelectFighterId))
        {
            for (var i = 0; i < _fighterList.Count; i++)
            {
                if (_fighterList[i].id == _curSelectFighterId)
                {
                    _charList.selectedIndex = i;
                    
                    try
                    {
                        if (i < _charList.numItems)
                        {
                            _charList.ScrollToView(i);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogWarning($"[CharacterTab] ScrollToView({i}) failed: {ex.Message}");
                    }
                    
                    _curSelectButton = SafeGetCharItemButton(i);
                    break;
                }
            }
        }
        
        EventManager.Instance.InvokeEvent(EventType.RefreshExpCurrency);
    }
    
    /// <summary>
    /// 安全地获取列表项按钮，防止 FairyGUI 的 UpdateItems 异常导致崩溃
    /// </summary>
    private GButton SafeGetCharItemButton(int index)
    {
        // Negative indices, such as a failed FindIndex result, give null without touching the
        // list.
        if (index < 0)
        {
            return null;
        }
        
        try
        {
            // In a virtual list only the created items are children, so the item index is mapped
            // to a child index; an item without a created child gives null.
            var childIndex = _charList.ItemIndexToChildIndex(index);
            if (childIndex < 0 || childIndex >= _charList.numChildren)
            {
                return null;
            }
            
            var child = _charList.GetChildAt(childIndex);
            return child?.asButton;
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning($"[CharacterTab] SafeGetCharItemButton({index}) failed: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Called by the virtual list for each visible row with a recycled button, so it sets title,
    /// level, data, favorite state, icon, rarity and rank every time. An index outside _fighterList
    /// is ignored.
    /// </summary>
    private void RenderCharItem(int index, GObject obj)
    {
        if (index < 0 || index >= _fighterList.Count)
        {
            return;
        }

        var fighter = _fighterList[index];
        var button = obj.asButton;
        if (button == null) return;

        // Team -1 means no team and gives an empty title; team 0 shows as T1, team 2 as T3.
        button.title = fighter.Team == -1 ? "" : $"T{fighter.Team + 1}";
        var levelText = button.GetChild("Level").asTextField;
        levelText.text = fighter.Level.ToString();
        // data carries the fighter so that OpenCharDetail can read it back from a clicked button.
        button.data = fighter;
        var controller = button.GetController("Fav");
        controller.selectedIndex = fighter.Favorite ? 1 : 0;

        var charDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
        var fighterIcon = charDetail.Path;
        var charIcon = button.GetChild("Comp_Icon").asCom;
        charIcon.GetChild("icon").asLoader.SetIcon("Icon_" + fighterIcon);

        var talentTotal = fighter.TalentStat.TotalTalent;
        // The rarity shown by the star effect is derived from the summed talent value by
        // FighterTalent.GetTalentRare.
        var rare = FighterTalent.GetTalentRare(talentTotal);
        charIcon.SetRare(false, rare);
        charIcon.SetRank(fighter.Rank);

        // 优先使用fighter.id设置选中状态
        if (!string.IsNullOrEmpty(_curSelectFighterId) && fighter.id == _curSelectFighterId)
        {
            // This lets the selection survive rebuilds: whichever recycled button ends up holding
            // the stored id becomes _curSelectButton.
            _curSelectButton = button;
            button.selected = true;
        }
    }

    /// <summary>
    /// Redraws the whole detail view for the fighter with _curSelectFighterId. A stored button
    /// without an id is not enough, because the fighter is only looked up by id. A missing or
    /// removed fighter blanks the view and clears the id through RemoveAllInfo.
    /// </summary>
    private void RefreshWindow()
    {
        if (_curSelectButton == null && string.IsNullOrEmpty(_curSelectFighterId))
        {
            RemoveAllInfo();
            return;
        }

        FighterObject fighter = null;
        
        // 优先使用选中的角色ID获取fighter
        if (!string.IsNullOrEmpty(_curSelectFighterId))
        {
            fighter = FighterManager.Instance.GetFighter(_curSelectFighterId);
        }
        
        if (fighter == null)
        {
            RemoveAllInfo();
            return;
        }

        // Block index 0 is the state for "fighter shown".
        _charBaseComp.GetController("Block").selectedIndex = 0;
        _curSelectFighterObj = fighter;
        _curSelectFighterId = fighter.id; // 更新角色ID
        
        // 判断角色对象是否变化，避免重复渲染
        var charChanged = _curFighterObjForRender != fighter;
        _curFighterObjForRender = fighter;
        
        _bagWindow.SetCurrentFighter(_curSelectFighterObj);
        // An open bag reloads its item list only when the fighter changed, not on every redraw.
        if (charChanged && _bagController.selectedIndex == 1)
        {
            _bagWindow.LoadItemList();
        }

        var charInfoList = _charInfoComp.GetChild("List_Attribute").asList;
        var charJsonCfg = LubanManager.Instance.GetCharacterDetail(fighter.Type);
        var charDetails = GenerateFighterStat(fighter);

        // Attribute rows go back to the pool and are added again, one per entry from
        // FighterStat.GetStatDisplayInfo, so the row count follows that method.
        charInfoList.RemoveChildrenToPool();
        var healthText = _charInfoComp.GetChild("Text_Health").asTextField;
        // Health and mana come from the combined stats (base, talents and equipment) and are shown
        // with F0, so 1234.6 shows as 1235.
        healthText.text = charDetails.MaxHealth.ToString("F0");
        var energyText = _charInfoComp.GetChild("Text_Mana").asTextField;
        energyText.text = charDetails.MaxMana.ToString("F0");
        var statDisplayInfoList = FighterStat.GetStatDisplayInfo(charDetails);
        foreach (var statDisplayInfo in statDisplayInfoList)
        {
            var itemUrl = UIPackage.GetItemURL("MainPackage", "CharInfoItem");
            var com = charInfoList.AddItemFromPool(itemUrl).asCom;
            var topic = LanguageManager.Instance.GetText("Stat/" + statDisplayInfo.Name);
            com.GetChild("Text_Topic").asTextField.text = topic;
            com.GetChild("Text_Value").asTextField.text = statDisplayInfo.Value;
            com.GetChild("Image_ToolTip").asGraph.tooltips =
                LanguageManager.Instance.GetText("StatInfo/" + statDisplayInfo.Name);
        }

        SetTalentTextWithGrade(_strengthText, fighter.TalentStat.Strength, GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_intelligenceText, fighter.TalentStat.Knowledge, GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_staminaText, fighter.TalentStat.Stamina, GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_agilityText, fighter.TalentStat.Agility, GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_spiritText, fighter.TalentStat.Spirit, GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_luckText, fighter.TalentStat.Luck, GlobalConfig.GradeColorMap);

        // The base class text uses the Role number mapped through GetBaseClass, so Role 1 gives
        // key Char/Warrior. The current class uses the configured NameKey.
        var mainClass = LanguageManager.Instance.GetText($"Char/{GetBaseClass(charJsonCfg.Role)}");
        var curClass = LanguageManager.Instance.GetText(charJsonCfg.NameKey);
        _charBaseComp.GetChild("TextMainClass").asTextField.text = mainClass;
        _charBaseComp.GetChild("TextCurClass").asTextField.text = curClass;

        // 获取当前部门AC下的最大等级限制
        var currentLevelCap = GetCurrentLevelCap();
        // Shows level over cap, for example Lv.45/60 when the BoneFire cap is 60.
        _charBaseComp.GetChild("TextLv").asTextField.text = $"Lv.{fighter.Level.ToString()}/{currentLevelCap}";

        _charBaseComp.GetChild("TextRank").asTextField.text = "Rank " + charJsonCfg.Rank.ToString();
        _charBaseComp.GetChild("TextCost").asTextField.text = "Cost " + charJsonCfg.Cost.ToString();

        _charBaseComp.GetChild("TextName").asTextField.text = fighter.Name;

        // 计算并显示战力
        var fighterPower = FighterPowerCalculator.CalculateTotalFighterPower(fighter);
        _charBaseComp.GetChild("TextPoint").asTextField.text = TextUtil.FormatNumberWithCommas(fighterPower);

        // With an empty slot the level text is just "Lv.", because concatenating null adds
        // nothing, and the power falls back to 0.
        _weaponLevelText.text = "Lv." + fighter.Weapon?.Level;
        _weaponPowerText.text = TextUtil.FormatNumberToKm(fighter.Weapon?.Power ?? 0);
        _amorLevelText.text = "Lv." + fighter.Armor?.Level;
        _amorPowerText.text = TextUtil.FormatNumberToKm(fighter.Armor?.Power ?? 0);
        _accessoryLevelText.text = "Lv." + fighter.Accessory?.Level;
        _accessoryPowerText.text = TextUtil.FormatNumberToKm(fighter.Accessory?.Power ?? 0);

        var charRes = LubanManager.Instance.GetCharacterDetail(fighter.Type).Path;
        var url = UIPackage.GetItemURL("MainPackage", charRes);
        var loaderChar = _charBaseComp.GetChild("Loader_Char").asLoader;
        loaderChar.url = url;

        var controller = _charBaseComp.GetController("Fav");
        controller.selectedIndex = fighter.Favorite ? 1 : 0;

        // 设置人物图标
        var iconPath = charJsonCfg.IconPath;
        var charIconCom = _charBaseComp.GetChild("Comp_CharIcon").asCom;
        var charIconLoader = charIconCom.GetChild("icon").asLoader;
        charIconLoader.url = FairyGUI.UIPackage.GetItemURL("MainPackage", iconPath);
        
        // 设置星形特效
        var iconTalentTotal = fighter.TalentStat.TotalTalent;
        var iconRare = FighterTalent.GetTalentRare(iconTalentTotal);
        charIconCom.SetRare(false, iconRare);

        // 设置武器的icon和星形特效
        if (fighter.Weapon != null)
        {
            var detail = LubanManager.Instance.GetEquipmentDetail(fighter.Weapon.Id);
            _loaderWeapon.GetChild("icon").asLoader.SetIcon(detail);
            _loaderWeapon.SetRare(true, fighter.Weapon.Rare);
        }
        else
        {
            _loaderWeapon.GetChild("icon").asLoader.url = "";
            _loaderWeapon.SetRare(true, 0);
        }

        // The cached slot items are replaced on every redraw, with null for empty slots.
        _weaponObj = fighter.Weapon;

        // 设置防具的icon和星形特效
        if (fighter.Armor != null)
        {
            var detail = LubanManager.Instance.GetEquipmentDetail(fighter.Armor.Id);
            _loaderArmor.GetChild("icon").asLoader.SetIcon(detail);
            _loaderArmor.SetRare(true, fighter.Armor.Rare);
        }
        else
        {
            _loaderArmor.GetChild("icon").asLoader.url = "";
            _loaderArmor.SetRare(true, 0);
        }

        _armorObj = fighter.Armor;

        // 设置饰品的icon和星形特效
        if (fighter.Accessory != null)
        {
            var detail = LubanManager.Instance.GetEquipmentDetail(fighter.Accessory.Id);
            _loaderAccessory.GetChild("icon").asLoader.SetIcon(detail);
            _loaderAccessory.SetRare(true, fighter.Accessory.Rare);
        }
        else
        {
            _loaderAccessory.GetChild("icon").asLoader.url = "";
            _loaderAccessory.SetRare(true, 0);
        }

        _accessoryObj = fighter.Accessory;
        // DamageType may hold several entries. A 1 enables the physical panel, and the first value
        // from 2 to 7 selects the magic type; if none is found, magType stays -1 and the magic
        // panel is grayed.
        var phyAb = charJsonCfg.DamageType != null && charJsonCfg.DamageType.Contains(1);
        var magType = -1;
        if (charJsonCfg.DamageType != null)
        {
            foreach (var t in charJsonCfg.DamageType)
            {
                if (t is >= 2 and <= 7)
                {
                    magType = t;
                    break;
                }
            }
        }
        var magAb = magType >= 2;
        _phyBg.grayed = !phyAb;
        _phyLogo.grayed = !phyAb;
        _phyText.color = phyAb ? _phyTextHighlight : _phyTextDim;
        _magBg.grayed = !magAb;
        _magIcon.grayed = !magAb;
        if (magAb)
        {
            // Controller page 0 is the "none" state, so magic types 2 to 7 use pages 1 to 6 and
            // colour indices 0 to 5. For example, magType 7 gives page 6 and colour index 5.
            var controllerIndex = magType - 1;
            _magicTypeController.selectedIndex = controllerIndex;
            // 使用对应的颜色
            _magText.color = _magElementColors[controllerIndex - 1];
        }
        else
        {
            _magicTypeController.selectedIndex = 0;
            _magText.color = _magTextDim;
        }

        // 刷新攻击技能和能力技能的UI
        RefreshAbilityUI(charJsonCfg, fighter);

        // SpawnPoint is split into three positions: up to 3.3 gives 0, up to 6.6 gives 1, and
        // anything above gives 2. So 5.0 gives 1, and exactly 6.6 still gives 1.
        var spawnSort = charJsonCfg.SpawnPoint;
        int posIndex;
        if (spawnSort <= 3.3f)
        {
            posIndex = 0;
        }
        else if (spawnSort <= 6.6f)
        {
            posIndex = 1;
        }
        else
        {
            posIndex = 2;
        }

        _charPosController.selectedIndex = posIndex;
        
        // 更新升级按钮状态（等级达到上限时灰显）
        RefreshLevelButtonsState();
        
        // 更新转职按钮状态（无训练所时灰显）
        RefreshClassChangeButtonState();
    }

    /// <summary>
    /// 刷新攻击技能和能力技能的UI显示
    /// 包括图标和提示信息的加载
    /// </summary>
    /// <param name="detail">角色详细信息配置</param>
    /// <param name="fighter">角色对象</param>
    private void RefreshAbilityUI(CharacterDetail detail, FighterObject fighter)
    {
        // 加载被动技能图标
        if (fighter.PassiveSkillConfigs != 0)
        {
            // A non-zero PassiveSkillConfigs is a passive id looked up in the config. The else
            // branch clears both icon and tooltip so nothing from the previous fighter remains.
            var passiveSkf = LubanManager.Instance.GetPassiveDetail(fighter.PassiveSkillConfigs);
            var iconPath = passiveSkf.IconPath;
            var url = UIPackage.GetItemURL("MainPackage", iconPath);
            var loaderPassive = _charBaseComp.GetChild("Loader_PassiveIcon").asLoader;
            loaderPassive.url = url;
            loaderPassive.tooltips = LanguageManager.Instance.GetText(passiveSkf.DescKey);
        }
        else
        {
            var loaderPassive = _charBaseComp.GetChild("Loader_PassiveIcon").asLoader;
            loaderPassive.url = "";
            loaderPassive.tooltips = "";
        }

        // 使用LubanManager直接获取技能详细信息
        var iconPathAttack = LubanManager.Instance.GetSkillDetail(detail.AttSkill).IconPath;
        var urlAttack = UIPackage.GetItemURL("MainPackage", iconPathAttack);
        var loaderAttack = _charBaseComp.GetChild("Loader_AttackIcon").asLoader;
        loaderAttack.url = urlAttack;
        loaderAttack.tooltips = LanguageManager.Instance.GetText("BasicAttack/" + detail.Path);

        // 加载能力技能图标
        var iconPathAbility = LubanManager.Instance.GetSkillDetail(detail.AbiSkill).IconPath;
        var urlAbility = UIPackage.GetItemURL("MainPackage", iconPathAbility);
        var loaderAbility = _charBaseComp.GetChild("Loader_AbilityIcon").asLoader;
        loaderAbility.url = urlAbility;
        loaderAbility.tooltips = LanguageManager.Instance.GetText("Ability/" + detail.Path);
    }

    /// <summary>
    /// Blanks every detail widget and clears both the selected fighter object and the id, so the
    /// action handlers do nothing until a new selection. Talents show grade F, and the class change
    /// button is grayed and made untouchable.
    /// </summary>
    private void RemoveAllInfo()
    {
        var attributeList = _charInfoComp.GetChild("List_Attribute").asList;
        _curSelectFighterObj = null;
        _curSelectFighterId = null; // 重置角色ID
        
        attributeList.RemoveChildrenToPool();
        var healthText = _charInfoComp.GetChild("Text_Health").asTextField;
        healthText.text = "0";
        var energyText = _charInfoComp.GetChild("Text_Mana").asTextField;
        energyText.text = "0";

        SetTalentTextWithGrade(_charInfoComp.GetChild("Text_Strength").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfoComp.GetChild("Text_Knowledge").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfoComp.GetChild("Text_Stamina").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfoComp.GetChild("Text_Agility").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfoComp.GetChild("Text_Spirit").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfoComp.GetChild("Text_Luck").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);

        _charBaseComp.GetChild("TextMainClass").asTextField.text = "";
        _charBaseComp.GetChild("TextCurClass").asTextField.text = "";
        _charBaseComp.GetChild("TextLv").asTextField.text = "";
        _charBaseComp.GetChild("TextRank").asTextField.text = "";
        _charBaseComp.GetChild("TextCost").asTextField.text = "";

        _charBaseComp.GetChild("TextName").asTextField.text = "";
        _charBaseComp.GetChild("TextPoint").asTextField.text = "";

        _weaponLevelText.text = "";
        _weaponPowerText.text = "";
        _amorLevelText.text = "";
        _amorPowerText.text = "";
        _accessoryLevelText.text = "";
        _accessoryPowerText.text = "";

        _charBaseComp.GetChild("Loader_Char").asLoader.url = null;
        
        // 清除人物图标
        _charBaseComp.GetChild("Comp_CharIcon").asCom.GetChild("icon").asLoader.url = "";
        _charBaseComp.GetChild("Comp_CharIcon").asCom.SetRare(false, 0);
        
        //清除装备icon和星形特效
        _loaderWeapon.GetChild("icon").asLoader.url = "";
        _loaderArmor.GetChild("icon").asLoader.url = "";
        _loaderAccessory.GetChild("icon").asLoader.url = "";
        _loaderWeapon.SetRare(true, 0);
        _loaderArmor.SetRare(true, 0);
        _loaderAccessory.SetRare(true, 0);
        
        // 清除技能图标
        _charBaseComp.GetChild("Loader_PassiveIcon").asLoader.url = "";
        _charBaseComp.GetChild("Loader_AttackIcon").asLoader.url = "";
        _charBaseComp.GetChild("Loader_AbilityIcon").asLoader.url = "";

        _charBaseComp.GetController("Block").selectedIndex = 1;
        _charPosController.selectedIndex = 0;

        // 重置武器类型图标和颜色
        _phyBg.grayed = true;
        _phyLogo.grayed = true;
        _phyText.color = _phyTextDim;
        _magBg.grayed = true;
        _magIcon.grayed = true;
        _magText.color = _magTextDim;
        _magicTypeController.selectedIndex = 0;
        
        // 转职按钮保持灰显
        var btnClassChange = _charBaseComp.GetChild("Btn_ClassChange").asButton;
        btnClassChange.grayed = true;
        btnClassChange.touchable = false;
    }

    /// <summary>
    /// Builds display stats in a fixed order: class base at the fighter's level, then the talent
    /// adjustment, then each equipped item. AddEquipmentStats is also called for empty slots, with
    /// null.
    /// </summary>
    private FighterStat GenerateFighterStat(FighterObject fighter)
    {
        var charDetails = new FighterStat(fighter.Type, fighter.Level);
        charDetails.AdjustStatsWithTalent(fighter.TalentStat);
        charDetails.AddEquipmentStats(fighter.Weapon);
        charDetails.AddEquipmentStats(fighter.Armor);
        charDetails.AddEquipmentStats(fighter.Accessory);
        return charDetails;
    }

    /// <summary>
    /// Raises one level if the fighter is below the cap and the player has enough experience
    /// currency. The cost is the next level's ExpRequired minus the fighter's stored Experience, so
    /// 500 required with 120 stored costs 380, after which Experience is set to 0. ClickBFLevelUp
    /// is raised before any check, so it fires even with no fighter selected.
    /// </summary>
    private void LevelUpCharacter()
    {
        EventManager.Instance.InvokeEvent(EventType.ClickBFLevelUp);
        if (_curSelectFighterObj == null) return;
        var fighter = _curSelectFighterObj;
        
        // 获取当前部门AC下的最大等级限制
        var currentLevelCap = GetCurrentLevelCap();
        if (fighter.Level >= currentLevelCap) return;
        var playerExp = PlayerDataManager.Instance.ExperienceCurrency;
        var needExp = LubanManager.Instance.GetExpDetail(fighter.Level + 1).ExpRequired - fighter.Experience;
        if (playerExp < needExp)
        {
            Debug.Log("You do not have enough experience to level up.");
            EventManager.Instance.InvokeEvent(EventType.NotEnoughExp);
            return;
        }

        PlayerDataManager.Instance.MinusExp(needExp);
        fighter.Experience = 0;
        // Mathf.Min keeps the level within the cap, in addition to the earlier check.
        fighter.Level = Mathf.Min(currentLevelCap, fighter.Level + 1);
        FighterManager.Instance.UpdateFighter(fighter);

        RefreshFighterList();
        RefreshWindow();
        RefreshLevelTips();
        LevelUpAnimation();
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
    }

    /// <summary>
    /// Repeats the single-level step up to ten times, stopping at the cap or when the currency runs
    /// short, and charges each step separately. Only the first step uses the stored Experience;
    /// later steps start from 0. Example: level 10, cap 13, enough currency buys levels 11, 12 and
    /// 13, then the loop stops. The fighter is saved and the view refreshed only if at least one
    /// level was gained.
    /// </summary>
    private void LevelUp10Character()
    {
        EventManager.Instance.InvokeEvent(EventType.ClickBFLevelUp);
        if (_curSelectFighterObj == null) return;
        var fighter = _curSelectFighterObj;
        
        // 获取当前部门AC下的最大等级限制
        var currentLevelCap = GetCurrentLevelCap();
        // 记录升级前的等级
        var originalLevel = fighter.Level;
        
        // 升10级
        for (var i = 0; i < 10; i++)
        {
            // 达到等级上限时停止
            if (fighter.Level >= currentLevelCap) break;
            
            // 计算升级所需经验
            var needExp = LubanManager.Instance.GetExpDetail(fighter.Level + 1).ExpRequired - fighter.Experience;
            
            // 经验不足时停止
            if (PlayerDataManager.Instance.ExperienceCurrency < needExp) break;
            
            // 执行升级
            PlayerDataManager.Instance.MinusExp(needExp);
            fighter.Experience = 0;
            fighter.Level = Mathf.Min(currentLevelCap, fighter.Level + 1);
        }
        
        // 如果等级没有变化（没能升级），直接返回
        if (fighter.Level == originalLevel) return;
        
        FighterManager.Instance.UpdateFighter(fighter);

        RefreshFighterList();
        RefreshWindow();
        RefreshLevel10Tips();
        RefreshLevelButtonsState();
        LevelUpAnimation();
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacterBaseInfo);
    }

    private void LevelUpAnimation()
    {
        // Plays the level-up sound and the LevelUp transition on both the info and base
        // components; both components must define that transition.
        AudioManager.Instance.PlayEffect("Audio/Effect/level_up",1);
        _charInfoComp.GetTransition("LevelUp").Play();
        _charBaseComp.GetTransition("LevelUp").Play();
    }

    /// <summary>
    /// Looks up the grade name, such as F, in the colour map. A hit sets the text and the parsed
    /// HTML colour; a miss sets only the text and leaves the previous colour in place.
    /// </summary>
    private void SetTalentTextWithGrade(GTextField textField, TalentLevel value,
        Dictionary<string, string> gradeColorMap)
    {
        if (gradeColorMap.TryGetValue(value.ToString(), out var color))
        {
            textField.text = $"{value}";
            textField.color = ToolSet.ConvertFromHtmlColor(color);
        }
        else
        {
            textField.text = value.ToString();
        }
    }

    /// <summary>
    /// Deletes the selected fighter unless its team is in Battle or Explore. It refunds 70% of the
    /// fighter's total experience, truncated to int, so 1,005 refunds 703. After removal, missing
    /// members are cleaned out of the teams and the view moves to the first list item.
    /// </summary>
    private void DeleteCharacter()
    {
        if (_curSelectButton == null)
        {
            return;
        }
        
        var fighter = _curSelectFighterObj;
        if (fighter == null)
        {
            return;
        }
        
        // 检查角色是否在编队中
        if (fighter.Team != -1)
        {
            // Teams are looked up with the team number as a string key; an unknown team does not
            // block deletion.
            var team = FighterManager.Instance.GetTeam(fighter.Team.ToString());
            if (team != null)
            {
                // 战斗和探索状态下不能剔除角色
                if (team.State == TeamState.Battle || team.State == TeamState.Explore)
                {
                    UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Team/CannotAddTeam"));
                    return;
                }
            }
        }
        
        PlayerDataManager.Instance.AddExp((int)(fighter.GetTotalExperience() * 0.7f));
        FighterManager.Instance.RemoveFighter(fighter);
        FighterManager.Instance.CleanInvalidFightersFromTeams();
        RemoveAllInfo();
        RefreshFighterList();
        OpenCharDetail(null);
    }

    /// <summary>
    /// Takes whatever text is in the input, with no checks, saves it on the fighter and then clears
    /// the input.
    /// </summary>
    private void RenameCharacter()
    {
        if (_curSelectButton == null)
        {
            return;
        }

        var fighter = _curSelectFighterObj;
        var name = _charBaseComp.GetChild("NameInput").asTextInput.text;
        fighter.Name = name;
        FighterManager.Instance.UpdateFighter(fighter);
        RefreshWindow();
        _charBaseComp.GetChild("NameInput").asTextInput.text = "";
    }

    /// <summary>
    /// Sets the list item's Fav controller directly, then saves the fighter. The list is not sorted
    /// again, so the favorites-first order only applies after the next rebuild.
    /// </summary>
    private void ToggleFavorite(bool status)
    {
        if (_curSelectButton == null)
        {
            return;
        }

        var fighter = _curSelectFighterObj;
        fighter.Favorite = status;
        _curSelectButton.GetController("Fav").selectedIndex = status ? 1 : 0;
        FighterManager.Instance.UpdateFighter(fighter);
        RefreshWindow();
    }

    /// <summary>
    /// Shows the experience still needed for the next level, formatted with thousands separators,
    /// in a white tag if the player can pay and a red tag otherwise. The tag is inserted into the
    /// localized UpLevelTip text with string.Format. At the cap, or with no fighter, the tip is
    /// empty.
    /// </summary>
    private void RefreshLevelTips()
    {
        var levelTips = _charBaseComp.GetChild("Button_LevelUp").asButton.GetChild("Text_UpLevelTip")
            .asRichTextField;
        if (_curSelectFighterObj == null)
        {
            levelTips.text = "";
            return;
        }

        var fighter = _curSelectFighterObj;
        var currentLevelCap = GetCurrentLevelCap();
        // 已达当前部门Cap上限
        if (fighter.Level >= currentLevelCap)
        {
            levelTips.text = "";
            return;
        }

        var expDifference = LubanManager.Instance.GetExpDetail(fighter.Level + 1).ExpRequired - fighter.Experience;
        var playerExp = PlayerDataManager.Instance.ExperienceCurrency;
        var upLevelTips = LanguageManager.Instance.GetText("CharacterUI/UpLevelTip");
        var needExp = TextUtil.FormatNumberWithCommas(expDifference);
        
        var needExpColorful = playerExp >= expDifference ? "[color=#FFFFFF]" + needExp + "[/color]" :
            "[color=#FF0000]" + needExp + "[/color]";
        levelTips.text = string.Format(upLevelTips, needExpColorful);
    }

    /// <summary>
    /// Sums the cost of up to ten levels without passing the cap: the next level's cost minus
    /// stored Experience, then the full ExpRequired of each further level. Example: level 5 with
    /// cap 8 gives Exp(6) − Experience + Exp(7) + Exp(8); level 9 would pass the cap and stops the
    /// loop. Unlike LevelUp10Character, the total is not limited to what the player can afford.
    /// </summary>
    private void RefreshLevel10Tips()
    {
        var levelTips = _charBaseComp.GetChild("Button_LevelUp10").asButton.GetChild("Text_UpLevelTip")
            .asRichTextField;
        if (_curSelectFighterObj == null)
        {
            levelTips.text = "";
            return;
        }

        var fighter = _curSelectFighterObj;
        var currentLevelCap = GetCurrentLevelCap();
        
        // 已达当前部门Cap上限
        if (fighter.Level >= currentLevelCap)
        {
            levelTips.text = "";
            return;
        }

        // 计算前10级的总经验需求
        var expDifference = LubanManager.Instance.GetExpDetail(fighter.Level + 1).ExpRequired - fighter.Experience;
        for (var i = 2; i <= 10; i++)
        {
            // 达到等级上限时停止
            if (fighter.Level + i > currentLevelCap) break;
            
            var nextLevelExp = LubanManager.Instance.GetExpDetail(fighter.Level + i).ExpRequired;
            expDifference += nextLevelExp;
        }

        var upLevelTips = LanguageManager.Instance.GetText("CharacterUI/UpLevelTip");
        var playerExp = PlayerDataManager.Instance.ExperienceCurrency;
        var needExp = TextUtil.FormatNumberWithCommas(expDifference);
        
        var needExpColorful = playerExp >= expDifference ? "[color=#FFFFFF]" + needExp + "[/color]" :
            "[color=#FF0000]" + needExp + "[/color]";
        levelTips.text = string.Format(upLevelTips, needExpColorful);
    }

    /// <summary>
    /// 刷新升级按钮的显示状态
    /// 当角色等级达到当前部门AC最大限制时，按钮灰显
    /// </summary>
    private void RefreshLevelButtonsState()
    {
        var levelUpButton = _charBaseComp.GetChild("Button_LevelUp").asButton;
        var levelUp10Button = _charBaseComp.GetChild("Button_LevelUp10").asButton;
        
        if (_curSelectFighterObj == null)
        {
            levelUpButton.grayed = true;
            levelUp10Button.grayed = true;
            return;
        }

        var fighter = _curSelectFighterObj;
        var currentLevelCap = GetCurrentLevelCap();
        
        // 检查角色是否达到当前部门AC的最大等级
        var isMaxLevel = fighter.Level >= currentLevelCap;
        
        levelUpButton.grayed = isMaxLevel;
        levelUp10Button.grayed = isMaxLevel;
        
        // 当达到最大等级时，隐藏差值显示
        var level1DiffGroup = levelUpButton.GetChild("Group_Hint").asGroup;
        var level10DiffGroup = levelUp10Button.GetChild("Group_Hint").asGroup;
        
        // 只有在未达到最大等级时才显示差值
        level1DiffGroup.visible = !isMaxLevel;
        level10DiffGroup.visible = !isMaxLevel;
    }

    /// <summary>
    /// Building level 0 counts as built here; the button is disabled only for a negative Training
    /// level or when no fighter is selected.
    /// </summary>
    private void RefreshClassChangeButtonState()
    {
        var btnClassChange = _charBaseComp.GetChild("Btn_ClassChange").asButton;
        var hasTrainingCenter = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training) >= 0;
        var hasFighter = _curSelectFighterObj != null;
        
        // 只有训练所建成且有选中角色时才启用转职按钮
        var canInteract = hasTrainingCenter && hasFighter;
        btnClassChange.grayed = !canInteract;
        btnClassChange.touchable = canInteract;
    }

    /// <summary>
    /// 获取当前部门AC的等级上限
    /// </summary>
    /// <returns>当前部门AC的最大等级限制，如果获取失败返回默认值250</returns>
    private int GetCurrentLevelCap()
    {
        // The cap comes from the BoneFire building's upgrade row for its current level. A missing
        // row or a negative BfTeamNum falls back to 250, and so does an exception while reading
        // BfLevelCap.
        var bfLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BoneFire);
        var buildingInfo = LubanManager.Instance.GetBuildingUpgradeDetail(bfLevel);
        int levelCap;
        if (buildingInfo != null && buildingInfo.BfTeamNum >= 0)
        {
            try
            {
                levelCap = buildingInfo.BfLevelCap;
            }
            catch
            {
                levelCap = 250;
            }
        }
        else
        {
            // 如果无法获取部门等级信息，使用默认值250
            return 250;
        }
        return levelCap;
    }
    

    // 添加排序方法
    private void SetSortType()
    {
        // The combo index is cast straight to SortType, so index 2 becomes the enum member with
        // value 2.
        _sortIndex = (SortType)_sortComboBox.selectedIndex;
        RefreshFighterList();
    }
    
    private void OnSortComboBoxChanged()
    {
        // Saved under CharacterTab_SortIndex so that LoadSortSettings can restore it in a later
        // session.
        PlayerPrefs.SetInt("CharacterTab_SortIndex", _sortComboBox.selectedIndex);
        PlayerPrefs.Save();
        SetSortType();
    }
    
    /// <summary>
    /// Without a saved key, the combo box and _sortIndex keep their default values.
    /// </summary>
    private void LoadSortSettings()
    {
        if (PlayerPrefs.HasKey("CharacterTab_SortIndex"))
        {
            _sortComboBox.selectedIndex = PlayerPrefs.GetInt("CharacterTab_SortIndex", 0);
            _sortIndex = (SortType)_sortComboBox.selectedIndex;
        }
    }

    // 添加设置升序/降序的方法
    private void SetSortOrder()
    {
        _isSortAscend = _sortOrderController.selectedIndex == 0; // 0=正序, 1=反序
        RefreshFighterList();
    }

    // 添加排序实现方法
    private void SortFighterList()
    {
        // 先按照收藏状态排序(收藏的排在前面)
        _fighterList.Sort((a, b) =>
        {
            // 收藏状态排序(收藏的在前面)
            var favComparison = b.Favorite.CompareTo(a.Favorite);
            // Order is: favorites before non-favorites, then the chosen key, then reversed when
            // descending. The favorite split returns before the reversal, so it holds in both
            // directions; descending by level puts favorites first, highest level first within
            // each group. List.Sort is not stable, so fighters with equal keys may swap places
            // between rebuilds.
            if (favComparison != 0)
            {
                return favComparison;
            }
            
            // 然后按指定的排序条件排序
            var comparison = 0;
            // A SortType with no branch below leaves comparison at 0, so only the favorite split
            // applies.
            if (_sortIndex == SortType.Level)
            {
                comparison = a.Level.CompareTo(b.Level);
            }
            else if (_sortIndex == SortType.Team)
            {
                // 按队伍排序时，将没有小队的角色放到最后
                var aHasTeam = a.Team != -1;
                var bHasTeam = b.Team != -1;
                
                // This also returns before the reversal, so fighters with a team stay ahead of
                // those without in both directions.
                if (aHasTeam != bHasTeam)
                {
                    // 有小队的排在前面，没有小队的排在后面
                    return aHasTeam ? -1 : 1;
                }
                
                // 如果都有小队或都没有小队，按小队id排序
                if (!aHasTeam) return 0; // 都没有小队时相等
                
                comparison = a.Team.CompareTo(b.Team);
            }
            else if (_sortIndex == SortType.Power)
            {
                comparison = a.Power.CompareTo(b.Power);
            }
            else if (_sortIndex == SortType.Strength)
            {
                comparison = a.TalentStat.Strength.CompareTo(b.TalentStat.Strength);
            }
            else if (_sortIndex == SortType.Stamina)
            {
                comparison = a.TalentStat.Stamina.CompareTo(b.TalentStat.Stamina);
            }
            else if (_sortIndex == SortType.Knowledge)
            {
                comparison = a.TalentStat.Knowledge.CompareTo(b.TalentStat.Knowledge);
            }
            else if (_sortIndex == SortType.Spirit)
            {
                comparison = a.TalentStat.Spirit.CompareTo(b.TalentStat.Spirit);
            }
            else if (_sortIndex == SortType.Agility)
            {
                comparison = a.TalentStat.Agility.CompareTo(b.TalentStat.Agility);
            }
            else if (_sortIndex == SortType.Luck)
            {
                comparison = a.TalentStat.Luck.CompareTo(b.TalentStat.Luck);
            }

            // 根据正序或反序调整结果
            if (!_isSortAscend)
            {
                return -comparison; // 反序
            }

            return comparison;
        });
    }

    /// <summary>
    /// Item 0 is the All button. Clicking it clears every class button. Clicking a class button
    /// reads the selection states as they stand when the handler runs, and keeps All selected only
    /// if no class button is selected. The fighter list is then rebuilt from the new button states.
    /// </summary>
    private void OnFilterItemClick(EventContext context)
    {
        var button = context.data as GObject;
        if (_uiFilterList.GetChildIndex(button) == 0)
        {
            // "全部"按钮被点击，清除其他按钮选中状态，只保留"全部"按钮
            for (var i = 1; i < _uiFilterList.numItems; i++)
            {
                _uiFilterList.GetChildAt(i).asButton.selected = false;
            }
            _uiFilterList.GetChildAt(0).asButton.selected = true;
        }
        else
        {
            // 职业按钮被点击，检查是否还有其他按钮被选中
            var hasOtherSelection = false;
            for (var i = 1; i < _uiFilterList.numItems; i++)
            {
                if (_uiFilterList.GetChildAt(i).asButton.selected)
                {
                    hasOtherSelection = true;
                    break;
                }
            }
            
            if (!hasOtherSelection)
            {
                // 没有其他按钮被选中，强制选中"全部"按钮
                _uiFilterList.GetChildAt(0).asButton.selected = true;
            }
            else
            {
                _uiFilterList.GetChildAt(0).asButton.selected = false;
            }
        }
        
        SyncFilterListAndRefresh();
    }
    
    /// <summary>
    /// Collects the FilterType value of each selected class button. Child i is mapped through
    /// GetClassByIndex(i + 1), so child 1 gives Warrior (1) and child 3 gives Priest (3). Child 0,
    /// the All button, is skipped, so All on its own yields an empty filter that keeps every
    /// fighter.
    /// </summary>
    private void SyncFilterListAndRefresh()
    {
        _selectedFilterTypes.Clear();
        
        for (var i = 1; i < _uiFilterList.numItems; i++)
        {
            var button = _uiFilterList.GetChildAt(i).asButton;
            if (button.selected)
            {
                var classType = GetClassByIndex(i + 1);
                if (classType != null)
                {
                    _selectedFilterTypes.Add((int)classType.Value);
                }
            }
        }
        
        RefreshFighterList();
    }

    /// <summary>
    /// Receives the child index plus one: values 2 to 8 map to the seven class values, and anything
    /// else gives null, which the caller skips.
    /// </summary>
    private CharacterTab.FilterType? GetClassByIndex(int index)
    {
        switch (index)
        {
            case 2: return CharacterTab.FilterType.Warrior;
            case 3: return CharacterTab.FilterType.Mage;
            case 4: return CharacterTab.FilterType.Priest;
            case 5: return CharacterTab.FilterType.Archer;
            case 6: return CharacterTab.FilterType.Thief;
            case 7: return CharacterTab.FilterType.Orc;
            case 8: return CharacterTab.FilterType.Elf;
            default: return null;
        }
    }

    /// <summary>
    /// Maps a Role number from 1 to 7 to CharacterTypes for the class text key; any other value
    /// gives None.
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        switch (index)
        {
            case 1: return CharacterTypes.Warrior;
            case 2: return CharacterTypes.Mage;
            case 3: return CharacterTypes.Priest;
            case 4: return CharacterTypes.Archer;
            case 5: return CharacterTypes.Thief;
            case 6: return CharacterTypes.Orcish;
            case 7: return CharacterTypes.Elf;
        }

        return CharacterTypes.None;
    }

    /// <summary>
    /// Does nothing without a selected fighter. Otherwise it loads the bag for that fighter on the
    /// given filter tab and shows it through BagOn index 1.
    /// </summary>
    private void OpenBag(int filterIndex)
    {
        if (_curSelectFighterObj == null) return;
        _bagWindow.SetCurrentFighter(_curSelectFighterObj);
        _bagWindow.LoadItemList(filterIndex);

        _bagController.selectedIndex = 1;
        EventManager.Instance.InvokeEvent(EventType.ClickBFBag);
    }

    private void CloseBag()
    {
        _bagController.selectedIndex = 0;
    }

    /// <summary>
    /// Uses the slot item cached by the last RefreshWindow, and an empty slot does nothing. The
    /// equipment info window is hidden afterwards.
    /// </summary>
    private void UnEquipCurrentSlot(EquipmentGroup group)
    {
        if (_curSelectFighterObj == null) return;
        EquipmentObject equipment = null;
        switch (group)
        {
            case EquipmentGroup.Weapon:
                equipment = _weaponObj;
                break;
            case EquipmentGroup.Armor:
                equipment = _armorObj;
                break;
            case EquipmentGroup.Accessory:
                equipment = _accessoryObj;
                break;
        }

        if (equipment == null) return;
        ItemManager.Instance.UnEquipEquipment(equipment, true);
        RemoveEquipInfo();
    }

    /// <summary>
    /// Removes the cached equipped items one by one, passing true as the second argument only for
    /// the last one. Nothing happens when all three slots are empty.
    /// </summary>
    private void UnEquipAllCurrentFighter()
    {
        if (_curSelectFighterObj == null) return;

        var equippedItems = new List<EquipmentObject>();

        if (_weaponObj != null)
            equippedItems.Add(_weaponObj);
        if (_armorObj != null)
            equippedItems.Add(_armorObj);
        if (_accessoryObj != null)
            equippedItems.Add(_accessoryObj);

        if (equippedItems.Count == 0) return;

        for (var i = 0; i < equippedItems.Count; i++)
        {
            ItemManager.Instance.UnEquipEquipment(equippedItems[i], i == equippedItems.Count - 1);
        }

        RemoveEquipInfo();
    }

    /// <summary>
    /// For each of the three slots, picks the best free candidate and equips it when the slot is
    /// empty or the candidate ranks ahead of the current item. If any slot has no candidate, the
    /// NoEquip transition plays once, even when other slots were filled. The current items are the
    /// cached ones, so this depends on RefreshWindow having run for this fighter.
    /// </summary>
    private void AutoEquipCurrentFighter()
    {
        if (_curSelectFighterObj == null) return;

        var fighterDetail = LubanManager.Instance.GetCharacterDetail(_curSelectFighterObj.Type);
        if (fighterDetail == null) return;

        var equipGroups = new[] { EquipmentGroup.Weapon, EquipmentGroup.Armor, EquipmentGroup.Accessory };
        var equipped = false;
        var hasEmptyGroup = false;

        foreach (var group in equipGroups)
        {
            var bestEquip = FindBestEquipmentForGroup(_curSelectFighterObj, group);
            if (bestEquip == null)
            {
                hasEmptyGroup = true;
                continue;
            }

            var currentEquip = GetCurrentEquipmentForGroup(group);
            // CompareAutoEquipPriority ranks by dedication, level and power, not by the
            // target-stat score used to choose bestEquip. A candidate can therefore still lose to
            // a higher-ranked current item.
            if (currentEquip == null || CompareAutoEquipPriority(bestEquip, currentEquip, fighterDetail.Role, group) < 0)
            {
                ItemManager.Instance.EquipEquipment(bestEquip, _curSelectFighterObj);
                equipped = true;
            }
        }

        if (hasEmptyGroup)
        {
            _charBaseComp.GetTransition("NoEquip").Play();
        }

        if (equipped)
        {
            RemoveEquipInfo();
        }
    }

    /// <summary>
    /// Items dedicated to the fighter's role are tried first; the wider candidate set is used only
    /// when there are none.
    /// </summary>
    private EquipmentObject FindBestEquipmentForGroup(FighterObject fighter, EquipmentGroup group)
    {
        if (fighter == null) return null;

        var fighterDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
        if (fighterDetail == null) return null;

        var bestRedEquip = FindBestRedEquipmentForGroup(fighter, fighterDetail, group);
        if (bestRedEquip != null) return bestRedEquip;

        return FindBestAlternativeEquipmentForGroup(fighter, fighterDetail, group);
    }

    /// <summary>
    /// 自动装备优先推荐专属装备。
    /// </summary>
    private EquipmentObject FindBestRedEquipmentForGroup(FighterObject fighter, CharacterDetail fighterDetail,
        EquipmentGroup group)
    {
        if (fighter == null || fighterDetail == null) return null;

        var redEquips = new List<EquipmentObject>();
        var allEquipment = ItemManager.Instance.GetAllEquipment();
        // A candidate must be unequipped, allowed for the fighter's role, dedicated to its Role,
        // of the slot's EqType and, for weapons, must match the physical or magic preference.
        foreach (var equip in allEquipment)
        {
            if (equip == null) continue;
            if (equip.CurrentEquipFighterId != null) continue;
            if (equip.IsRestrictedByRole(fighter)) continue;
            if (!IsDedicatedRedEquip(equip, fighterDetail.Role)) continue;

            var detail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
            if (detail == null) continue;

            var equipStat = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
            if (equipStat == null || equipStat.EqType != (int)group) continue;
            if (group == EquipmentGroup.Weapon && !MatchesWeaponPreference(fighter, equip)) continue;

            redEquips.Add(equip);
        }

        if (redEquips.Count == 0) return null;

        // The branch is the character id divided by ten, and its AutoEquip config lists the stat
        // types to favour for this slot. Without such a list, items are ranked by level, then
        // power, then uuid, highest first.
        var branch = GetFighterBranch(fighterDetail.IdChar);
        var targetStats = GetTargetStatsForBranch(branch, group);
        if (targetStats == null || targetStats.Count == 0)
        {
            return redEquips
                .OrderByDescending(equip => equip.Level)
                .ThenByDescending(equip => equip.Power)
                .ThenByDescending(equip => equip.uuid)
                .FirstOrDefault();
        }

        return redEquips
            .OrderByDescending(equip => CalculateTargetStatPower(equip, targetStats))
            .ThenByDescending(equip => equip.Level)
            .ThenByDescending(equip => equip.Power)
            .ThenByDescending(equip => equip.uuid)
            .FirstOrDefault();
    }

    /// <summary>
    /// 基于属性的装备选择逻辑；没有专属装备时回退到这里。
    /// </summary>
    private EquipmentObject FindBestAlternativeEquipmentForGroup(FighterObject fighter, CharacterDetail fighterDetail,
        EquipmentGroup group)
    {
        if (fighter == null || fighterDetail == null) return null;

        var candidates = new List<EquipmentObject>();
        var allEquipment = ItemManager.Instance.GetAllEquipment();
        // Same filters as the dedicated search, except that rarity 6 items are excluded and an
        // item passes if it is dedicated to the role or its JobFit list contains the fighter's
        // branch.
        foreach (var equip in allEquipment)
        {
            if (equip == null) continue;
            if (equip.CurrentEquipFighterId != null) continue;
            if (equip.IsRestrictedByRole(fighter)) continue;
            // 红装不参与自动推荐
            if (equip.Rare == 6) continue;

            var detail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
            if (detail == null) continue;

            var equipStat = LubanManager.Instance.GetEquipStatDetail(detail.IdEqType);
            if (equipStat == null || equipStat.EqType != (int)group) continue;
            if (group == EquipmentGroup.Weapon && !MatchesWeaponPreference(fighter, equip)) continue;
            if (!IsDedicatedEquipForRole(equip, fighterDetail.Role) && !IsJobFit(equip, fighterDetail.IdChar)) continue;

            candidates.Add(equip);
        }

        if (candidates.Count == 0) return null;

        var branch = GetFighterBranch(fighterDetail.IdChar);
        var targetStats = GetTargetStatsForBranch(branch, group);
        if (targetStats == null || targetStats.Count == 0)
        {
            return candidates
                .OrderByDescending(equip => IsDedicatedEquipForRole(equip, fighterDetail.Role))
                .ThenByDescending(equip => equip.Level)
                .ThenByDescending(equip => equip.Power)
                .ThenByDescending(equip => equip.uuid)
                .FirstOrDefault();
        }

        // Dedicated items still sort ahead of everything else, before the stat score is
        // considered.
        return candidates
            .OrderByDescending(equip => IsDedicatedEquipForRole(equip, fighterDetail.Role))
            .ThenByDescending(equip => CalculateTargetStatPower(equip, targetStats))
            .ThenByDescending(equip => equip.Level)
            .ThenByDescending(equip => equip.Power)
            .ThenByDescending(equip => equip.uuid)
            .FirstOrDefault();
    }

    /// <summary>
    /// The preference is computed from the fighter's current total stats, including the weapon it
    /// already wears.
    /// </summary>
    private bool MatchesWeaponPreference(FighterObject fighter, EquipmentObject equip)
    {
        if (fighter == null || equip == null) return false;

        var stats = new FighterStat(fighter.Type, fighter.Level);
        stats.AdjustStatsWithTalent(fighter.TalentStat);
        stats.AddEquipmentStats(fighter.Weapon);
        stats.AddEquipmentStats(fighter.Armor);
        stats.AddEquipmentStats(fighter.Accessory);

        // When physical attack is at least magic attack, only weapons carrying a physical attribute
        // pass, otherwise only ones with a magic attribute. A tie counts as physical.
        var prefersPhysical = stats.PhysicalAttack >= stats.ApAttack;
        var hasMagicAttribute = HasEquipAttribute(equip, StatisticType.ApAtt, StatisticType.ApAttPer);
        var hasPhysicalAttribute = HasEquipAttribute(equip, StatisticType.PhyAtt, StatisticType.PhyAttPer);

        return prefersPhysical ? hasPhysicalAttribute : hasMagicAttribute;
    }

    /// <summary>
    /// Only the BaseStat attributes are checked, and either the flat type or the percent type
    /// counts as a match.
    /// </summary>
    private bool HasEquipAttribute(EquipmentObject equip, StatisticType mainType, StatisticType percentType)
    {
        if (equip?.BaseStat == null) return false;

        if (ContainsAttributeType(equip.BaseStat.Attributes, mainType, percentType)) return true;
        return false;
    }

    private bool ContainsAttributeType(List<EquipAttr> attributes, StatisticType mainType, StatisticType percentType)
    {
        if (attributes == null) return false;

        foreach (var attr in attributes)
        {
            if (attr == null) continue;
            if (attr.Type == mainType || attr.Type == percentType) return true;
        }

        return false;
    }

    /// <summary>
    /// A negative result means a ranks ahead: dedicated first, then higher level, then higher
    /// power, then smaller uuid. Example: both not dedicated, same level, powers 300 for a and 250
    /// for b; b.Power.CompareTo(a.Power) is negative, so a wins.
    /// </summary>
    private int CompareAutoEquipPriority(EquipmentObject a, EquipmentObject b, int fighterRole, EquipmentGroup group)
    {
        var aDedicated = IsDedicatedEquipForRole(a, fighterRole);
        var bDedicated = IsDedicatedEquipForRole(b, fighterRole);
        if (aDedicated != bDedicated) return aDedicated ? -1 : 1;

        var levelCompareResult = b.Level.CompareTo(a.Level);
        if (levelCompareResult != 0) return levelCompareResult;

        var powerCompareResult = b.Power.CompareTo(a.Power);
        if (powerCompareResult != 0) return powerCompareResult;

        var uniqueIdCompareResult = a.uuid.CompareTo(b.uuid);

        return uniqueIdCompareResult;
    }

    /// <summary>
    /// Dedicated means rarity value 5 and a required role equal to the fighter's Role; a null item
    /// is never dedicated.
    /// </summary>
    private bool IsDedicatedEquipForRole(EquipmentObject equip, int fighterRole)
    {
        return equip != null && equip.Rare == 5 && equip.GetRequiredRole() == fighterRole;
    }

    /// <summary>
    /// 判断装备是否为该职业的专属装备。
    /// </summary>
    private bool IsDedicatedRedEquip(EquipmentObject equip, int fighterRole)
    {
        return IsDedicatedEquipForRole(equip, fighterRole);
    }

    private AutoEquipDetail GetAutoEquipDetailForBranch(int branch)
    {
        return LubanManager.Instance.GetAutoEquipDetail(branch);
    }

    /// <summary>
    /// Selects the stat list for the slot from the branch's AutoEquip config. A missing config row
    /// or an unknown slot gives null, which callers treat the same as an empty list.
    /// </summary>
    private List<int> GetTargetStatsForBranch(int branch, EquipmentGroup group)
    {
        var autoEquipDetail = GetAutoEquipDetailForBranch(branch);
        if (autoEquipDetail == null) return null;

        switch (group)
        {
            case EquipmentGroup.Weapon:
                return autoEquipDetail.WeaponStat;
            case EquipmentGroup.Armor:
                return autoEquipDetail.ArmorStat;
            case EquipmentGroup.Accessory:
                return autoEquipDetail.AccessoryStat;
            default:
                return null;
        }
    }

    /// <summary>
    /// Sums the values of attributes whose type number is in targetStats, truncating each value to
    /// int. Example: with PhyAtt among the targets, an item with PhyAtt 12.7 and another type at 30
    /// scores 12. Any missing input scores 0.
    /// </summary>
    private int CalculateTargetStatPower(EquipmentObject equip, List<int> targetStats)
    {
        if (equip == null || equip.BaseStat == null || targetStats == null || targetStats.Count == 0) return 0;

        var score = 0;
        if (equip.BaseStat.Attributes != null)
        {
            foreach (var attr in equip.BaseStat.Attributes)
            {
                if (attr == null) continue;
                var attrType = (int)attr.Type;
                if (targetStats.Contains(attrType))
                {
                    score += (int)attr.Value;
                }
            }
        }

        return score;
    }

    /// <summary>
    /// Integer division drops the last digit, so id 1234 gives branch 123.
    /// </summary>
    private static int GetFighterBranch(int idChar)
    {
        return idChar / 10;
    }

    /// <summary>
    /// 判断装备的适用流派是否包含角色流派。
    /// </summary>
    private static bool IsJobFit(EquipmentObject equip, int idChar)
    {
        if (equip == null) return false;
        var equipDetail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        if (equipDetail == null) return false;

        // Other ids compare their branch against JobFit; an item with no stat row or no JobFit
        // list never fits.
        var equipStat = LubanManager.Instance.GetEquipStatDetail(equipDetail.IdEqType);
        if (equipStat == null || equipStat.JobFit == null) return false;

        // id 1001 的角色按流派 10 匹配
        if (idChar == 1001) return equipStat.JobFit.Contains(10);

        var branch = GetFighterBranch(idChar);
        return equipStat.JobFit.Contains(branch);
    }

    /// <summary>
    /// Returns the item cached by the last RefreshWindow, not a fresh read of the fighter.
    /// </summary>
    private EquipmentObject GetCurrentEquipmentForGroup(EquipmentGroup group)
    {
        switch (group)
        {
            case EquipmentGroup.Weapon: return _weaponObj;
            case EquipmentGroup.Armor: return _armorObj;
            case EquipmentGroup.Accessory: return _accessoryObj;
            default: return null;
        }
    }
    
    /// <summary>
    /// Stores the slot's cached item in the button's data, then shows the info window anchored at
    /// the button; an empty slot shows nothing.
    /// </summary>
    private void ShowEquipInfo(GButton button, EquipmentGroup group)
    {
        switch (group)
        {
            case EquipmentGroup.Weapon:
                button.data = _weaponObj;
                break;
            case EquipmentGroup.Armor:
                button.data = _armorObj;
                break;
            case EquipmentGroup.Accessory:
                button.data = _accessoryObj;
                break;
        }

        if ((EquipmentObject)button.data == null) return;
        UIManager.Instance.ShowEquipInfoWindow((EquipmentObject)button.data, button);
    }

    private void RemoveEquipInfo()
    {
        UIManager.Instance.HideEquipInfoWindow();
    }

    /// <summary>
    /// The window is created on first use and reused afterwards; its sacrifice callback rebuilds
    /// the list and the view.
    /// </summary>
    private void OpenTalentUpgradeWindow()
    {
        if (_curSelectFighterObj == null)
            return;

        if (_talentUpgradeWindow == null)
        {
            var windowObj = UIPackage.CreateObject("MainPackage", "Window_TalentUpgrade").asCom;
            LanguageManager.Instance.UpdateObjectText(windowObj);
            _talentUpgradeWindow = new WindowTalentUpgrade(windowObj);
            _talentUpgradeWindow.OnSacrificeDone = OnSacrificeDone;
        }
        _talentUpgradeWindow.Open(_curSelectFighterObj);
    }

    /// <summary>
    /// After a sacrifice, fighters that no longer exist are dropped from teams before the list and
    /// view are rebuilt, and the experience display is refreshed.
    /// </summary>
    private void OnSacrificeDone()
    {
        FighterManager.Instance.CleanInvalidFightersFromTeams();
        RefreshFighterList();
        RefreshWindow();
        EventManager.Instance.InvokeEvent(EventType.RefreshExpCurrency);
    }

    /// <summary>
    /// Passes only the fighter id to the class change tab.
    /// </summary>
    private void OnClickClassChange()
    {
        if (_curSelectFighterObj == null)
            return;

        UIManager.Instance.ShowClassChangeTabWithFighter(_curSelectFighterObj.id);
    }

    /// <summary>
    /// The values are the Role numbers used by the filter; All (0) is never added to the filter
    /// list.
    /// </summary>
    private enum FilterType
    {
        All = 0,       // 全部
        Warrior = 1,   // 战士
        Mage = 2,      // 法师
        Priest = 3,    // 牧师
        Archer = 4,    // 射手
        Thief = 5,     // 盗贼
        Orc = 6,       // 兽人
        Elf = 7        // 精灵
    }

    /// <summary>
    /// 关闭天赋献祭窗口
    /// </summary>
    public void CloseTalentUpgradeWindow()
    {
        if (_talentUpgradeWindow != null)
        {
            _talentUpgradeWindow.Close();
        }
    }
}
