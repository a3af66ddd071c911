/*
 * Runs the team tab of a FairyGUI menu: a virtual list of all fighters that FighterManager
 * returns, a detail panel for one selected fighter, and a TeamBuildWindow that shares the
 * team-edit area. Fighters are copied into _fighterList, ordered by SortFighterList, and handed to
 * the virtual list by LoadFighterList, whose RenderCharItem draws each visible row. The selection
 * is kept as _curSelectFighterId and can be set by a list click or by team-member events.
 * RefreshWindow turns that id into the detail panel, and RemoveAllInfo blanks the panel when there
 * is no id. Favorite, rename, delete and recall actions go through the managers and then rebuild
 * the list, so the order and team badges stay current.
 */
using System;
using System.Collections.Generic;
using cfg.Building;
using FairyGUI;
using FairyGUI.Utils;
using UnityEngine;
using cfg.Fighter;
using cfg.Item;

/// <summary>
/// Keeps a fighter id and a fighter object as separate selection state: the id survives list
/// rebuilds, and the object is what the favorite, delete and rename actions act on.
/// </summary>
public class TeamTab : TabBase
{
    /// <summary>
    /// Virtual list whose item indices map one-to-one onto _fighterList, so the two must change
    /// together.
    /// </summary>
    private GList _charList;
    private GList _teamList;
    /// <summary>
    /// Points at a pooled child of the virtual list, so it goes stale whenever the list re-renders;
    /// LoadFighterList nulls it and RenderCharItem sets it again.
    /// </summary>
    private GButton _curSelectCharButton;
    private GComponent _teamMemberComp;
    private GComponent _teamEditComp;
    private GComponent _teamCharInfoComp;
    private TeamBuildWindow _teamBuildComp;
    private EquipmentObject _weaponObj;
    private EquipmentObject _armorObj;
    private EquipmentObject _accessoryObj;
    private GComponent _compWeapon;
    private GComponent _compArmor;
    private GComponent _compAccessory;
    private GLoader _passiveLoader;
    private GLoader _attackLoader;
    private GLoader _abilityLoader;
    private GTextField _weaponLevelText;
    private GTextField _weaponPowerText;
    private GTextField _amorLevelText;
    private GTextField _amorPowerText;
    private GTextField _accessoryLevelText;
    private GTextField _accessoryPowerText;
    private GComponent _charInfo;
    /// <summary>
    /// Sorted copy of the manager's fighters that backs the virtual list; RenderCharItem reads it
    /// by item index.
    /// </summary>
    private readonly List<FighterObject> _fighterList = new List<FighterObject>();
    private Controller _favController;
    private Controller _deleteController;
    private Controller _changeNameController;
    private Controller _lockController;
    private GTextInput _nameInput;
    /// <summary>
    /// Team index that the default sort floats to the top; -1 until InitComponent calls
    /// SetSortTeam(0), and afterwards changed by PickTeam events.
    /// </summary>
    private int _currTeam = -1;
    /// <summary>
    /// Set only by RefreshWindow and cleared by RemoveAllInfo and ClearCurrentSelection; the
    /// favorite, delete, rename and recall handlers return early while it is null.
    /// </summary>
    private FighterObject _curSelectFighterObj;
    /// <summary>
    /// Id of the fighter shown in the panel; it stays set even when the selection came from a team
    /// member rather than from the list.
    /// </summary>
    private string _curSelectFighterId;
    /// <summary>
    /// True only while the selection came from a click in the list; LoadFighterList and
    /// RenderCharItem restore the list highlight only while it is true.
    /// </summary>
    private bool _isListSelectionActive;
    private bool _inPickStatus;

    // Sort
    private GComboBox _sortComboBox;
    private Controller _sortController;
    private Controller _sortOrderController;
    /// <summary>
    /// Cast straight from the combo box index, so the combo entries must follow the order of
    /// SortType's values.
    /// </summary>
    private SortType _sortIndex;
    /// <summary>
    /// Starts false, which gives a descending order; SetSortOrder treats controller page 0 as
    /// ascending.
    /// </summary>
    private bool _isSortAscend;

    /// <summary>
    /// The panel must be assigned before InitComponent runs, because every lookup in it goes
    /// through _menu.
    /// </summary>
    public TeamTab(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    /// <summary>
    /// Each registration here is mirrored in UnRegisterListener with the same event type and the
    /// same handler, so that removal matches.
    /// </summary>
    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent<int>(EventType.PickTeam, SetSortTeam);
        EventManager.Instance.RegisterEvent(EventType.ClearSelectionOnly, ClearSelectionOnly);
        EventManager.Instance.RegisterEvent(EventType.RemoveAllInfo, RemoveAllInfo);
        EventManager.Instance.RegisterEvent(EventType.ClickBFTeamClickBuildBtn, OnClickBFTeamClickBuildBtn);
        EventManager.Instance.RegisterEvent<bool>(EventType.MemberSelectArrow, OnMemberSelectArrow);
        EventManager.Instance.RegisterEvent<string>(EventType.ClickBFTeamMember, OnClickBFTeamMember);
        EventManager.Instance.RegisterEvent(EventType.RefreshTeam, OnRefreshTeam);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent<int>(EventType.PickTeam, SetSortTeam);
        EventManager.Instance.RemoveEvent(EventType.ClearSelectionOnly, ClearSelectionOnly);
        EventManager.Instance.RemoveEvent(EventType.RemoveAllInfo, RemoveAllInfo);
        EventManager.Instance.RemoveEvent(EventType.ClickBFTeamClickBuildBtn, OnClickBFTeamClickBuildBtn);
        EventManager.Instance.RemoveEvent<bool>(EventType.MemberSelectArrow, OnMemberSelectArrow);
        EventManager.Instance.RemoveEvent<string>(EventType.ClickBFTeamMember, OnClickBFTeamMember);
        EventManager.Instance.RemoveEvent(EventType.RefreshTeam, OnRefreshTeam);
    }

    /// <summary>
    /// Rebuilds the list, which may redraw the panel, and then re-checks the lock overlay for the
    /// fighter still selected by id; a missing fighter yields null, which clears the lock.
    /// </summary>
    private void OnRefreshTeam()
    {
        RefreshFighterList();
        if (!string.IsNullOrEmpty(_curSelectFighterId))
        {
            var fighter = FighterManager.Instance.GetFighter(_curSelectFighterId);
            UpdateLockState(fighter);
        }
    }

    /// <summary>
    /// Looks up all child components once and keeps them in fields; later code uses these fields
    /// and does not look the children up again, except that _charInfo is looked up again.
    /// </summary>
    private void InitComponent()
    {
        _teamEditComp = _menu.GetChild("TeamEditComp").asCom;
        _teamMemberComp = _menu.GetChild("TeamMemberComp").asCom;
        _teamCharInfoComp = _menu.GetChild("TeamCharInfoComp").asCom;
        _teamBuildComp = new TeamBuildWindow(_teamEditComp, _menu);

        _charList = _teamMemberComp.GetChild("CharList").asList;
        // The list is virtual, so it creates only the rows that are visible and recycles them,
        // which is why button references are re-derived after every refresh.
        _charList.SetVirtual();
        _charList.itemRenderer = RenderCharItem;
        // Clicks carry the clicked row in context.data; OpenDetail reads the fighter back from the
        // button's data, which RenderCharItem set.
        _charList.onClickItem.Add(OpenDetail);
        _charList.scrollPane.scrollStep = 10f;

        _charInfo = _teamCharInfoComp.GetChild("TeamCharInfo").asCom;
        _compWeapon = _charInfo.GetChild("Loader_Weapon").asCom;
        _compArmor = _charInfo.GetChild("Loader_Amor").asCom;
        _compAccessory = _charInfo.GetChild("Loader_Accessory").asCom;
        _passiveLoader = _charInfo.GetChild("Loader_PassiveIcon").asLoader;
        _attackLoader = _charInfo.GetChild("Loader_AttackIcon").asLoader;
        _abilityLoader = _charInfo.GetChild("Loader_AbilityIcon").asLoader;
        _favController = _charInfo.GetController("Fav");
        // A change on the Fav page writes the favorite flag, whether the user makes it or code
        // changes the page.
        _favController.onChanged.Add(() => ToggleFavorite());
        _deleteController = _teamCharInfoComp.GetController("DeleteMenu");
        _charInfo.GetChild("Button_Delete").asButton.onClick.Add(() => OpenDeleteCharMenu());
        _changeNameController = _teamCharInfoComp.GetController("ChangeName");
        _charInfo.GetChild("Button_EditName").asButton.onClick.Add(() => OpenRenameCharMenu());
        _lockController = _teamCharInfoComp.GetController("Lock");
        // _curSelectFighterObj is still null here, so this puts the Lock controller on its
        // unlocked page 0.
        UpdateLockState(_curSelectFighterObj);
        
        // Btn_Cancel is treated as optional in this layout, unlike the other buttons, which are
        // used without a check.
        var cancelBtn =  _teamCharInfoComp.GetChild("Btn_Cancel").asButton;
        if (cancelBtn != null)
        {
            cancelBtn.onClick.Add(OnClickCancelBtn);
        }
        _teamCharInfoComp.GetChild("Button_DeleteChar").asButton.onClick.Add(ConfirmDeleteChar);
        _teamCharInfoComp.GetChild("Button_ChangeName").asButton.onClick.Add(ConfirmRenameChar);
        _nameInput = _teamCharInfoComp.GetChild("NameInput").asTextInput;
        _weaponLevelText = _charInfo.GetChild("Text_WeaponLevel").asTextField;
        _weaponPowerText = _charInfo.GetChild("Text_WeaponPower").asTextField;
        _amorLevelText = _charInfo.GetChild("Text_AmorLevel").asTextField;
        _amorPowerText = _charInfo.GetChild("Text_AmorPower").asTextField;
        _accessoryLevelText = _charInfo.GetChild("Text_AccessoryLevel").asTextField;
        _accessoryPowerText = _charInfo.GetChild("Text_AccessoryPower").asTextField;

        // Sort
        _sortComboBox = _teamMemberComp.GetChild("Combo_Sort").asComboBox;
        _sortComboBox.onChanged.Add(OnSortComboBoxChanged);
        // Runs before the Sort controllers are fetched, and it sets _sortIndex itself, so the
        // first RefreshFighterList already uses the saved sort.
        LoadSortSettings();
        _sortController = _teamMemberComp.GetController("Sort");
        _sortOrderController = _teamMemberComp.GetController("SortOrder");
        _sortOrderController.onChanged.Add(SetSortOrder);
        // Page 1 is descending, which agrees with the default false value of _isSortAscend.
        _sortOrderController.selectedIndex = 1; // Set initial sort order to Descending

        // Selects team 0 for the default sort and builds the list a first time; the
        // RefreshFighterList call below builds it a second time.
        SetSortTeam(0);
        RefreshFighterList();
    }

    /// <summary>
    /// Returns the tab to a neutral state: no selection, both SelectArrow indicators off, build
    /// window pick state cleared, and a blank detail panel.
    /// </summary>
    public void Reset()
    {
        ClearCurrentSelection();
        _inPickStatus = false;
        _weaponObj = null;
        _armorObj = null;
        _accessoryObj = null;
        _teamEditComp.GetController("SelectArrow").selectedIndex = 0;
        _teamMemberComp.GetController("SelectArrow").selectedIndex = 0;
        _teamBuildComp.ClearPickStatus();
        RemoveAllInfo();
    }

    /// <summary>
    /// Subscribes the build window's listeners and rebuilds the list, so any fighter changes made
    /// while the tab was hidden appear.
    /// </summary>
    public void Show()
    {
        _teamBuildComp.SubRegisterListener();
        _teamBuildComp.Show();
        RefreshFighterList();
    }

    /// <summary>
    /// Reset runs before the build window unsubscribes, so the ClearPickStatus call inside Reset
    /// still reaches a subscribed window.
    /// </summary>
    public void Hide()
    {
        Reset();
        _teamBuildComp.SubUnRegisterListener();
        OnHide();
    }

    /// <summary>
    /// Drops only the list highlight and the edit arrow; the id remains, so the detail panel keeps
    /// showing that fighter.
    /// </summary>
    private void ClearSelectionOnly()
    {
        ClearListSelectionState();
        _teamEditComp.GetController("SelectArrow").selectedIndex = 0;
    }

    /// <summary>
    /// Opening the build flow drops every selection and blanks the panel, so no stale fighter
    /// remains shown during the edit.
    /// </summary>
    private void OnClickBFTeamClickBuildBtn()
    {
        ClearCurrentSelection();
        _teamEditComp.GetController("SelectArrow").selectedIndex = 0;
        _teamMemberComp.GetController("SelectArrow").selectedIndex = 0;
        RemoveAllInfo();
    }

    /// <summary>
    /// The two arrows are kept exclusive: turning the member arrow on always turns the edit arrow
    /// off.
    /// </summary>
    private void OnMemberSelectArrow(bool isSelected)
    {
        _teamMemberComp.GetController("SelectArrow").selectedIndex = isSelected ? 1 : 0;
        _teamEditComp.GetController("SelectArrow").selectedIndex = 0;
    }

    /// <summary>
    /// An empty id from the team panel means nothing is selected, so both the selection and the
    /// panel are cleared.
    /// </summary>
    private void OnClickBFTeamMember(string fighterId)
    {
        if (string.IsNullOrEmpty(fighterId))
        {
            ClearCurrentSelection();
            RemoveAllInfo();
            return;
        }

        // The selection now comes from the team panel, so the list highlight is dropped while the
        // id is kept for RefreshWindow.
        ClearListSelectionState();
        _curSelectFighterId = fighterId;
        RefreshWindow();
    }

    // 显示角色信息详情
    private void OpenDetail(EventContext context)
    {
        // Both casts use as and ?., so a click on anything that is not a button holding a
        // FighterObject ends at the null check below.
        var charButton = (context.data as GObject)?.asButton;
        var fighter = charButton?.data as FighterObject;
        if (fighter == null)
        {
            return;
        }

        // A click on the row that is already selected toggles it off: the id is cleared, pick
        // status is turned off and both arrows are reset, so RefreshWindow below blanks the panel.
        if (_curSelectCharButton == charButton)
        {
            charButton.selected = false;
            _curSelectCharButton = null;
            _curSelectFighterId = null;
            _isListSelectionActive = false;
            EventManager.Instance.InvokeEvent(EventType.SetPickStatus, false);
            _teamEditComp.GetController("SelectArrow").selectedIndex = 0;
            _teamMemberComp.GetController("SelectArrow").selectedIndex = 0;
        }
        else
        {
            // Only one row stays highlighted; the old button is deselected before the new one
            // takes its place.
            if (_curSelectCharButton != null)
            {
                _curSelectCharButton.selected = false;
            }

            _curSelectCharButton = charButton;
            _curSelectCharButton.selected = true;
            _curSelectFighterId = fighter.id;
            _isListSelectionActive = true;
            // Selecting from the list enters pick status and passes the fighter to the build
            // window, so it can be placed into a team slot.
            EventManager.Instance.InvokeEvent(EventType.SetPickStatus, true);
            _teamBuildComp.SetListChar(fighter);
            _teamEditComp.GetController("SelectArrow").selectedIndex = 1;
            _teamMemberComp.GetController("SelectArrow").selectedIndex = 0;
        }

        // Runs on both branches: it shows the new fighter, or it blanks the panel once the id is
        // null.
        RefreshWindow();
        EventManager.Instance.InvokeEvent(EventType.ClickBFTeamChar);
    }

    /// <summary>
    /// Rebuilds from the manager every time, so the list shows changes to fighters made anywhere
    /// else.
    /// </summary>
    private void RefreshFighterList()
    {
        var fighters = FighterManager.Instance.GetAllFighters();
        _fighterList.Clear();
        // GetAllFighters is iterated as key/value pairs; only the values are kept.
        foreach (var (_, fighter) in fighters)
        {
            _fighterList.Add(fighter);
        }

        // Sorting must run before LoadFighterList, because the virtual list reads _fighterList by
        // index as it renders.
        SortFighterList();
        LoadFighterList();
    }

    // 刷新角色信息
    private void LoadFighterList()
    {
        // Dropped before numItems is set, because setting it re-renders rows and RenderCharItem
        // may assign the button again.
        _curSelectCharButton = null;
        // Setting the item count makes the virtual list call RenderCharItem for the visible rows.
        _charList.numItems = _fighterList.Count;
        _charList.ClearSelection();
        _charList.RefreshVirtualList();

        // A linear scan finds the selected fighter's new position after sorting; when the list
        // owns the selection, the list index follows the fighter rather than the old index.
        if (_isListSelectionActive && !string.IsNullOrEmpty(_curSelectFighterId))
        {
            for (int i = 0; i < _fighterList.Count; i++)
            {
                if (_fighterList[i].id == _curSelectFighterId)
                {
                    _charList.selectedIndex = i;
                    // In a virtual list only the visible rows have children, so an index outside
                    // the range means the row is scrolled away and no button reference can be
                    // taken.
                    var childIndex = _charList.ItemIndexToChildIndex(_charList.selectedIndex);
                    if (childIndex < 0 || childIndex >= _charList.numChildren)
                    {
                        break;
                    }

                    _curSelectCharButton = _charList.GetChildAt(childIndex)?.asButton;
                    break;
                }
            }
        }

        // The panel is refreshed when either a highlighted row or a selected id exists, so a
        // selection made from the team panel keeps its details through a list rebuild.
        if (_curSelectCharButton != null || !string.IsNullOrEmpty(_curSelectFighterId))
        {
            RefreshWindow();
        }
        else
        {
            RemoveAllInfo();
        }

        // Asks other views to redraw the experience currency after each list load.
        EventManager.Instance.InvokeEvent(EventType.RefreshExpCurrency);
    }

    private void RenderCharItem(int index, GObject obj)
    {
        // Guards against the virtual list asking for an index beyond the current list, for example
        // while numItems changes.
        if (index < 0 || index >= _fighterList.Count)
        {
            return; // 防止访问无效索引
        }

        var fighter = _fighterList[index];
        var charButton = obj.asButton;
        if (charButton == null)
        {
            return;
        }

        // Team indices are zero-based, so Team 0 shows as "T1"; -1 means the fighter is in no team
        // and gets an empty title.
        charButton.title = fighter.Team == -1 ? "" : $"T{fighter.Team + 1}";
        charButton.GetChild("TextRank").asTextField.text = $"{fighter.Level}";
        charButton.data = fighter;
        // GetItemURL returns null for a missing package item, so a type without an Icon_ asset
        // falls back to the DefaultChar image.
        var iconUrl = LubanManager.Instance.GetCharacterDetail(fighter.Type).Path;
        var itemUrl = UIPackage.GetItemURL("MainPackage", "Icon_" + iconUrl);
        if (itemUrl == null)
        {
            itemUrl = UIPackage.GetItemURL("MainPackage", "DefaultChar");
        }

        var iconComp = charButton.GetChild("Comp_Icon").asCom;
        iconComp.SetRare(isEquipment: false, rare: FighterTalent.GetTalentRare(fighter.TalentStat.TotalTalent));
        iconComp.SetRank(fighter.Rank);
        iconComp.GetChild("icon").asLoader.icon = itemUrl;
        // Passes null when the fighter is in no team, so the button shows its notInTeam state.
        SetButtonInTeam(charButton, fighter.Team == -1 ? null : fighter);
        // Because rows are recycled, the highlight is set again each time the selected fighter's
        // row is rendered, which also refreshes the stale button reference.
        if (_isListSelectionActive && fighter.id == _curSelectFighterId)
        {
            _curSelectCharButton = charButton;
            charButton.selected = true;
        }
    }

    /// <summary>
    /// Changes the team that the default sort puts first and rebuilds the list at once.
    /// </summary>
    private void SetSortTeam(int teamNumber)
    {
        _currTeam = teamNumber;
        RefreshFighterList();
    }

    private void SortFighterList()
    {
        // List.Sort is not stable, so fighters that compare equal under every key can swap places
        // between rebuilds.
        _fighterList.Sort((a, b) =>
        {
            // The zero SortType value has a fixed order that ignores _isSortAscend: members of
            // _currTeam first, then favorites, then level from high to low.
            if (_sortIndex == 0)
            {
                var isInTeamA = a.Team == _currTeam;
                var isInTeamB = b.Team == _currTeam;

                if (isInTeamA != isInTeamB)
                {
                    // The comparison is reversed so true comes first: with A in the team and B
                    // not, false.CompareTo(true) gives -1 and A is placed before B.
                    return isInTeamB.CompareTo(isInTeamA);
                }

                if (a.Favorite != b.Favorite)
                {
                    // Reversed in the same way, so favorites come before the others.
                    return b.Favorite.CompareTo(a.Favorite);
                }

                return b.Level.CompareTo(a.Level); // 降序
            }
            else
            {
                // For the other sort types, favorites always lead whatever the order, and only
                // fighters with the same favorite flag are ranked by the chosen stat.
                var favoriteComparison = b.Favorite.CompareTo(a.Favorite);
                return favoriteComparison != 0 ? favoriteComparison : CompareFighterBySortType(a, b);
            }
        });
    }

    /// <summary>
    /// Gives 0 for any SortType without a case here, which leaves those fighters unordered apart
    /// from the favorite split.
    /// </summary>
    private int CompareFighterBySortType(FighterObject a, FighterObject b)
    {
        var comparison = 0;

        switch (_sortIndex)
        {
            case SortType.Level:
                comparison = a.Level.CompareTo(b.Level);
                break;
            case SortType.Power:
                comparison = a.Power.CompareTo(b.Power);
                break;
            case SortType.Strength:
                comparison = a.TalentStat.Strength.CompareTo(b.TalentStat.Strength);
                break;
            case SortType.Stamina:
                comparison = a.TalentStat.Stamina.CompareTo(b.TalentStat.Stamina);
                break;
            case SortType.Knowledge:
                comparison = a.TalentStat.Knowledge.CompareTo(b.TalentStat.Knowledge);
                break;
            case SortType.Spirit:
                comparison = a.TalentStat.Spirit.CompareTo(b.TalentStat.Spirit);
                break;
            case SortType.Agility:
                comparison = a.TalentStat.Agility.CompareTo(b.TalentStat.Agility);
                break;
            case SortType.Luck:
                comparison = a.TalentStat.Luck.CompareTo(b.TalentStat.Luck);
                break;
        }

        // Negating the comparison turns ascending into descending; for example, levels 5 and 9
        // give -1 when ascending and 1 when descending, so 9 comes first.
        return _isSortAscend ? comparison : -comparison;
    }

    /// <summary>
    /// Looks the fighter up again by id, so the panel always shows the manager's current data; a
    /// lookup that fails falls through to the null branch below.
    /// </summary>
    private void RefreshWindow()
    {
        if (string.IsNullOrEmpty(_curSelectFighterId))
        {
            RemoveAllInfo();
            return;
        }

        var fighter = FighterManager.Instance.GetFighter(_curSelectFighterId);
        RefreshWindow(fighter);
    }

    private void RefreshWindow(FighterObject fighter)
    {
        // A missing fighter, for example one just deleted, clears the whole selection rather than
        // leaving a dangling id.
        if (fighter == null)
        {
            ClearCurrentSelection();
            RemoveAllInfo();
            return;
        }

        _curSelectFighterId = fighter.id;
        _curSelectFighterObj = fighter;
        // Fetched again from the panel each time rather than taken from the cached field.
        _charInfo = _teamCharInfoComp.GetChild("TeamCharInfo").asCom;
        var attributeList = _charInfo.GetChild("List_Attribute").asList;

        var characterDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
        // Health, mana and the attribute rows come from stats derived from type, level, talent and
        // equipment, not from the fighter's stored fields.
        var fighterStat = GenerateFighterStat(fighter);
        // Returns the old attribute rows to the pool before new ones are added, so rows do not
        // pile up across refreshes.
        attributeList.RemoveChildrenToPool();
        _charInfo.GetChild("Text_Health").asTextField.text = fighterStat.MaxHealth.ToString("F0");
        _charInfo.GetChild("Text_Mana").asTextField.text = fighterStat.MaxMana.ToString("F0");

        foreach (var statInfo in FighterStat.GetStatDisplayInfo(fighterStat))
        {
            var url = UIPackage.GetItemURL("MainPackage", "CharInfoItem");
            var item = attributeList.AddItemFromPool(url).asCom;
            var statText = LanguageManager.Instance.GetText($"Stat/{statInfo.Name}");
            item.GetChild("Text_Topic").asTextField.text = statText;
            item.GetChild("Text_Value").asTextField.text = statInfo.Value;
            item.GetChild("Image_ToolTip").asGraph.tooltips = LanguageManager.Instance.GetText($"StatInfo/{statInfo.Name}");
        }

        // Each talent grade is written as its letter and coloured from GlobalConfig.GradeColorMap.
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Strength").asTextField, fighter.TalentStat.Strength,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Knowledge").asTextField, fighter.TalentStat.Knowledge,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Stamina").asTextField, fighter.TalentStat.Stamina,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Agility").asTextField, fighter.TalentStat.Agility,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Spirit").asTextField, fighter.TalentStat.Spirit,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Luck").asTextField, fighter.TalentStat.Luck,
            GlobalConfig.GradeColorMap);

        // The base class name is looked up through the CharacterTypes mapped from the detail's
        // Role, while the sub-class name comes from NameKey.
        var baseClass = GetBaseClass(characterDetail.Role);
        var baseClassName = LanguageManager.Instance.GetText($"Char/{baseClass}");
        var childClassName = LanguageManager.Instance.GetText(characterDetail.NameKey);
        _charInfo.GetChild("TextMainClass").asTextField.text = baseClassName;
        _charInfo.GetChild("TextCurClass").asTextField.text = childClassName;

        // The level cap depends on the BoneFire building level, so the "Lv.x/cap" text changes as
        // that building is upgraded.
        var levelCap = GetCurrentLevelCap();
        _charInfo.GetChild("TextLv").asTextField.text = $"Lv.{fighter.Level}/{levelCap}";
        _charInfo.GetChild("TextCost").asTextField.text = $"Cost {characterDetail.Cost}";
        _charInfo.GetChild("TextName").asTextField.text = fighter.Name;
        _charInfo.GetChild("TextRank").asTextField.text = $"Rank {fighter.Rank}";
        // The power number is computed again on every refresh by FighterPowerCalculator.
        _charInfo.GetChild("TextPoint").asTextField.text = FighterPowerCalculator.CalculateTotalFighterPower(fighter).ToString();

        var partA = LubanManager.Instance.GetCharacterDetail(fighter.Type).Path;
        var itemUrlA = UIPackage.GetItemURL("MainPackage", partA);
        _charInfo.GetChild("Loader_Char").asLoader.url = itemUrlA;
        _charInfo.GetController("Fav").selectedIndex = fighter.Favorite ? 1 : 0;
        var itemUrl = UIPackage.GetItemURL("MainPackage", characterDetail.IconPath);
        _charInfo.GetChild("Comp_CharIcon").asCom.GetChild("icon").asLoader.url = itemUrl;
        var iconComp = _charInfo.GetChild("Comp_CharIcon").asCom;
        iconComp.SetRare(isEquipment: false, rare: FighterTalent.GetTalentRare(fighter.TalentStat.TotalTalent));

        // Six hover areas, TalentHoverImg0 to 5, take the tooltip keys Stat/Talent/1 to 6, so key
        // = index + 1.
        for (int i = 0; i < 6; i++)
        {
            _charInfo.GetChild($"TalentHoverImg{i}").asGraph.tooltips = 
                LanguageManager.Instance.GetText($"Stat/Talent/{i + 1}");
        }

        // Rollover handlers are cleared before the per-slot ones are added below; otherwise each
        // refresh would stack one more show/hide pair on the slot.
        _compWeapon.onRollOver.Clear();
        _compArmor.onRollOver.Clear();
        _compAccessory.onRollOver.Clear();
        _compWeapon.onRollOut.Clear();
        _compArmor.onRollOut.Clear();
        _compAccessory.onRollOut.Clear();

        _weaponLevelText.text = fighter.Weapon != null ? $"Lv.{fighter.Weapon.Level}" : "";
        _weaponPowerText.text = fighter.Weapon != null ? fighter.Weapon.Power.FormatNumberToKm() : "";
        _amorLevelText.text = fighter.Armor != null ? $"Lv.{fighter.Armor.Level}" : "";
        _amorPowerText.text = fighter.Armor != null ? fighter.Armor.Power.FormatNumberToKm() : "";
        _accessoryLevelText.text = fighter.Accessory != null ? $"Lv.{fighter.Accessory.Level}" : "";
        _accessoryPowerText.text = fighter.Accessory != null ? fighter.Accessory.Power.FormatNumberToKm() : "";

        // An empty slot gets a blank icon, rarity 0 and no rollover handlers, because the clear
        // above already removed them.
        if (fighter.Weapon != null)
        {
            var equDetail = LubanManager.Instance.GetEquipmentDetail(fighter.Weapon.Id);
            UIUtils.SetIcon(_compWeapon.GetChild("icon").asLoader, equDetail);
            _compWeapon.SetRare(isEquipment: true, rare: fighter.Weapon.Rare);
            // The lambda captures the fighter and reads fighter.Weapon at hover time, so the
            // tooltip shows whatever is equipped when the pointer enters.
            _compWeapon.onRollOver.Add(() => { UIManager.Instance.ShowEquipInfoWindow(fighter.Weapon, _compWeapon); });
            _compWeapon.onRollOut.Add(() => { UIManager.Instance.HideEquipInfoWindow(); });
        }
        else
        {
            _compWeapon.GetChild("icon").asLoader.url = "";
            _compWeapon.SetRare(isEquipment: true, rare: 0);
        }

        _weaponObj = fighter.Weapon;

        if (fighter.Armor != null)
        {
            var equDetail = LubanManager.Instance.GetEquipmentDetail(fighter.Armor.Id);
            UIUtils.SetIcon(_compArmor.GetChild("icon").asLoader, equDetail);
            _compArmor.SetRare(isEquipment: true, rare: fighter.Armor.Rare);
            _compArmor.onRollOver.Add(() => { UIManager.Instance.ShowEquipInfoWindow(fighter.Armor, _compArmor); });
            _compArmor.onRollOut.Add(() => { UIManager.Instance.HideEquipInfoWindow(); });
        }
        else
        {
            _compArmor.GetChild("icon").asLoader.url = "";
            _compArmor.SetRare(isEquipment: true, rare: 0);
        }

        _armorObj = fighter.Armor;

        if (fighter.Accessory != null)
        {
            var equDetail = LubanManager.Instance.GetEquipmentDetail(fighter.Accessory.Id);
            UIUtils.SetIcon(_compAccessory.GetChild("icon").asLoader, equDetail);
            _compAccessory.SetRare(isEquipment: true, rare: fighter.Accessory.Rare);
            _compAccessory.onRollOver.Add(() => { UIManager.Instance.ShowEquipInfoWindow(fighter.Accessory, _compAccessory); }
            );
            _compAccessory.onRollOut.Add(() => { UIManager.Instance.HideEquipInfoWindow(); });
        }
        else
        {
            _compAccessory.GetChild("icon").asLoader.url = "";
            _compAccessory.SetRare(isEquipment: true, rare: 0);
        }

        _accessoryObj = fighter.Accessory;

        RefreshAbilityUI(characterDetail, fighter);
        UpdateLockState(fighter);
    }

    /// <summary>
    /// Fills the three skill icons and their tooltips: the passive comes from the fighter, and the
    /// basic attack and ability come from the character config.
    /// </summary>
    private void RefreshAbilityUI(CharacterDetail detail, FighterObject fighter)
    {
        // A PassiveSkillConfigs of 0 means none is set, and the lookup then uses the fixed config
        // id 10001.
        var passiveDetail = LubanManager.Instance.GetPassiveDetail(fighter.PassiveSkillConfigs != 0
            ? fighter.PassiveSkillConfigs
            : 10001);
        var iconUrl = passiveDetail.IconPath;
        var resUrl = UIPackage.GetItemURL("MainPackage", iconUrl);
        _passiveLoader.url = resUrl;
        _passiveLoader.tooltips = LanguageManager.Instance.GetText(passiveDetail.DescKey);
        iconUrl = LubanManager.Instance.GetSkillDetail(detail.AttSkill).IconPath;
        resUrl = UIPackage.GetItemURL("MainPackage", iconUrl);
        _attackLoader.url = resUrl;
        _attackLoader.tooltips = LanguageManager.Instance.GetText($"BasicAttack/{detail.Path}");
        iconUrl = LubanManager.Instance.GetSkillDetail(detail.AbiSkill).IconPath;
        resUrl = UIPackage.GetItemURL("MainPackage", iconUrl);
        _abilityLoader.url = resUrl;
        _abilityLoader.tooltips = LanguageManager.Instance.GetText($"Ability/{detail.Path}");
    }

    /// <summary>
    /// Puts every field of the panel back to its empty look: blank texts and icons, grade F
    /// talents, rarity 0, favorite off and unlocked.
    /// </summary>
    private void RemoveAllInfo()
    {
        _charInfo = _teamCharInfoComp.GetChild("TeamCharInfo").asCom;
        var attributeList = _charInfo.GetChild("List_Attribute").asList;
        // Nulled before _favController is reset below, so a ToggleFavorite caused by that reset
        // finds no fighter and returns.
        _curSelectFighterObj = null;
        attributeList.RemoveChildrenToPool();
        _charInfo.GetChild("Text_Health").asTextField.text = "0";
        _charInfo.GetChild("Text_Mana").asTextField.text = "0";
        // Talents are shown as the lowest grade F rather than blank, which keeps the grade colour
        // applied.
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Strength").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Knowledge").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Stamina").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Agility").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Spirit").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        SetTalentTextWithGrade(_charInfo.GetChild("Text_Luck").asTextField, TalentLevel.F,
            GlobalConfig.GradeColorMap);
        _charInfo.GetChild("TextMainClass").asTextField.text = "";
        _charInfo.GetChild("TextCurClass").asTextField.text = "";
        _charInfo.GetChild("TextLv").asTextField.text = "";
        _charInfo.GetChild("TextRank").asTextField.text = "";
        _charInfo.GetChild("TextCost").asTextField.text = "";
        _charInfo.GetChild("TextName").asTextField.text = "";
        _charInfo.GetChild("TextPoint").asTextField.text = "";
        _weaponLevelText.text = "";
        _weaponPowerText.text = "";
        _amorLevelText.text = "";
        _amorPowerText.text = "";
        _accessoryLevelText.text = "";
        _accessoryPowerText.text = "";
        _charInfo.GetChild("Comp_CharIcon").asCom.GetChild("icon").asLoader.url = null;
        _charInfo.GetChild("Loader_Char").asLoader.url = "";
        _charInfo.GetChild("Comp_CharIcon").asCom.SetRare(isEquipment: false, rare: 0);
        // Resetting the favorite page here cannot change data, because _curSelectFighterObj is
        // already null.
        _favController.selectedIndex = 0;
        _compWeapon.GetChild("icon").asLoader.url = "";
        _compArmor.GetChild("icon").asLoader.url = "";
        _compAccessory.GetChild("icon").asLoader.url = "";
        // Sets the Rare controllers directly to their first page rather than calling SetRare as
        // the filled path does.
        _compWeapon.GetController("Rare").selectedIndex = 0;
        _compArmor.GetController("Rare").selectedIndex = 0;
        _compAccessory.GetController("Rare").selectedIndex = 0;
        _charInfo.GetChild("Loader_PassiveIcon").asLoader.url = "";
        _charInfo.GetChild("Loader_AttackIcon").asLoader.url = "";
        _charInfo.GetChild("Loader_AbilityIcon").asLoader.url = "";
        UpdateLockState(null);
    }

    private void RefreshExpBar(FighterObject fighter)
    {
        var expRequired = LubanManager.Instance.GetExpDetail(fighter.Level + 1).ExpRequired;
        var expTemp = (float)(fighter.Experience / (float)expRequired * 100d);
        var progressBar = _teamCharInfoComp.GetChild("ExpBar").asProgress;
        if (progressBar != null)
        {
            progressBar.value = 0;
            progressBar.TweenValue(expTemp, 0.1f);
        }
    }

    /// <summary>
    /// Chooses the row's State page from the fighter's team membership and the team's activity, and
    /// fills TextTeam with the team label.
    /// </summary>
    private void SetButtonInTeam(GButton button, FighterObject fighter)
    {
        if (button == null)
        {
            return;
        }

        var stateController = button.GetController("State");
        if (stateController == null)
        {
            return;
        }

        var teamText = button.GetChild("TextTeam").asTextField;
        if (teamText != null)
        {
            teamText.text = "";
        }

        // A null fighter and a fighter with Team -1 are handled the same way: no badge text and
        // the notInTeam page.
        if (fighter == null || fighter.Team == -1)
        {
            stateController.selectedPage = "notInTeam";
        }

        else
        {
            // Teams are looked up by the string form of the zero-based index, while the label
            // shows the index plus one; for example Team 2 is looked up as "2" and shown as "T3".
            var team = FighterManager.Instance.GetTeam(fighter.Team.ToString());
            var teamNumberDisplay = (fighter.Team + 1).ToString();

            // A team that is not found counts as Idle and so lands on the plain inTeam page.
            switch (team?.State ?? TeamState.Idle)
            {
                case TeamState.Battle:
                    stateController.selectedPage = "Battle";
                    break;
                case TeamState.Explore:
                    stateController.selectedPage = "Explore";
                    break;
                default:
                    stateController.selectedPage = "inTeam";
                    break;
            }

            if (teamText != null)
            {
                teamText.text = "T" + teamNumberDisplay;
            }
        }
    }

    /// <summary>
    /// Clears only the list side of the selection; the fighter id and object stay, so the panel can
    /// keep showing them.
    /// </summary>
    private void ClearListSelectionState()
    {
        _charList?.ClearSelection();
        _curSelectCharButton = null;
        _isListSelectionActive = false;
    }

    /// <summary>
    /// A full clear: the list highlight and both id and object, after which RefreshWindow or
    /// LoadFighterList will blank the panel.
    /// </summary>
    private void ClearCurrentSelection()
    {
        ClearListSelectionState();
        _curSelectFighterId = null;
        _curSelectFighterObj = null;
    }

    /// <summary>
    /// Builds stats in order, first the base for type and level, then the talent adjustment, then
    /// the three equipment slots; the slots may be null.
    /// </summary>
    private FighterStat GenerateFighterStat(FighterObject fighter)
    {
        var fighterStat = new FighterStat(fighter.Type, fighter.Level);
        fighterStat.AdjustStatsWithTalent(fighter.TalentStat);
        fighterStat.AddEquipmentStats(fighter.Weapon);
        fighterStat.AddEquipmentStats(fighter.Armor);
        fighterStat.AddEquipmentStats(fighter.Accessory);
        return fighterStat;
    }

    /// <summary>
    /// Uses the enum name as the map key, so grade F looks up "F".
    /// </summary>
    private void SetTalentTextWithGrade(
        GTextField textField,
        TalentLevel value,
        Dictionary<string, string> gradeColorMap)
    {
        if (gradeColorMap.TryGetValue(value.ToString(), out var hexColor))
        {
            textField.text = $"{value}";
            textField.color = ToolSet.ConvertFromHtmlColor(hexColor);
        }
        else
        {
            // With no colour for the grade, only the text is set and the field keeps whatever
            // colour it had before.
            textField.text = value.ToString();
        }
    }

    /// <summary>
    /// Maps the config class value in Role to a CharacterTypes value; for example
    /// Character01_Knight becomes Warrior, and an unknown value gives None, so the text key becomes
    /// "Char/None".
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        return index switch
        {
            (int)(cfg.Fighter.CharacterClass.Character01_Knight) => CharacterTypes.Warrior,
            (int)(cfg.Fighter.CharacterClass.Character02_Mage) => CharacterTypes.Mage,
            (int)(cfg.Fighter.CharacterClass.Character03_Priest) => CharacterTypes.Priest,
            (int)(cfg.Fighter.CharacterClass.Character04_Archer) => CharacterTypes.Archer,
            (int)(cfg.Fighter.CharacterClass.Character05_Thief) => CharacterTypes.Thief,
            (int)(cfg.Fighter.CharacterClass.Character06_Orcish) => CharacterTypes.Orcish,
            (int)(cfg.Fighter.CharacterClass.Character07_Elf) => CharacterTypes.Elf,
            _ => CharacterTypes.None
        };
    }

    /// <summary>
    /// Runs on every change of the Fav page; page 1 means favorite.
    /// </summary>
    private void ToggleFavorite()
    {
        if (_curSelectFighterObj == null)
        {
            return;
        }

        _curSelectFighterObj.Favorite = _favController.selectedIndex == 1;
        FighterManager.Instance.UpdateFighter(_curSelectFighterObj);
        // Rebuilds the list because the favorite flag is a sort key in every mode.
        RefreshFighterList();
    }

    private void OpenDeleteCharMenu()
    {
        // Favorites cannot be deleted; the confirm menu does not open for them.
        if (_curSelectFighterObj == null || _curSelectFighterObj.Favorite)
        {
            return;
        }

        _deleteController.selectedIndex = 1;
    }

    /// <summary>
    /// Checks favorite and null again at confirm time, since the selection may have changed after
    /// the menu opened.
    /// </summary>
    private void ConfirmDeleteChar()
    {
        if (_curSelectFighterObj == null || _curSelectFighterObj.Favorite)
        {
            return;
        }

        var curSelectFighterObj = _curSelectFighterObj;
        // Gives back 70% of the fighter's total experience, cut toward zero: 1000 gives 700, and
        // 999 gives (int)699.3 = 699.
        var expTemp = (int)(curSelectFighterObj.GetTotalExperience() * 0.7f);
        PlayerDataManager.Instance.AddExp(expTemp);
        // The experience is added before the fighter is removed, and team slots that refer to
        // removed fighters are cleaned right after.
        FighterManager.Instance.RemoveFighter(curSelectFighterObj);
        FighterManager.Instance.CleanInvalidFightersFromTeams();
        // The selection is cleared before the rebuild, so LoadFighterList does not try to reselect
        // the deleted id.
        ClearCurrentSelection();
        RefreshFighterList();
        RemoveAllInfo();
        _deleteController.selectedIndex = 0;
    }

    /// <summary>
    /// Page 1 of ChangeName shows the name input; ConfirmRenameChar switches it back.
    /// </summary>
    private void OpenRenameCharMenu()
    {
        if (_curSelectFighterObj == null)
        {
            return;
        }

        _changeNameController.selectedIndex = 1; // 设置为可重命名状态
    }

    private void ConfirmRenameChar()
    {
        if (_curSelectFighterObj == null)
        {
            return;
        }

        var curSelectFighterObj = _curSelectFighterObj;
        // Takes the input text as entered and persists it through UpdateFighter before redrawing,
        // so the new name appears in the panel.
        curSelectFighterObj.Name = _nameInput.text;
        FighterManager.Instance.UpdateFighter(curSelectFighterObj);
        RefreshWindow();
        _nameInput.text = ""; // 清空输入框
        _changeNameController.selectedIndex = 0; // 设置为只读状态
    }

    /// <summary>
    /// Reads the upgrade row for the current BoneFire level and takes its BfLevelCap; when there is
    /// no row, or its BfTeamNum is negative, it uses 250 instead.
    /// </summary>
    private int GetCurrentLevelCap()
    {
        int level = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.BoneFire);
        BuildingUpgradeDetail upgrade = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        if (upgrade != null && upgrade.BfTeamNum >= 0)
        {
            try
            {
                return upgrade.BfLevelCap; // 骨火等级对应的等级上限
            }
            catch
            {
                return 250; // 默认等级上限
            }
        }
        else
        {
            return 250; // 默认等级上限
        }
    }

    /// <summary>
    /// Shows the lock overlay (page 1) only for a fighter whose team is in Battle or Explore; no
    /// fighter, no team or an idle team shows page 0.
    /// </summary>
    private void UpdateLockState(FighterObject fighter)
    {
        if (_lockController == null)
        {
            return;
        }

        if (fighter == null || fighter.Team == -1)
        {
            _lockController.selectedIndex = 0;
        }
        else
        {
            var team = FighterManager.Instance.GetTeam(fighter.Team.ToString());
            var state = team?.State ?? TeamState.Idle;
            _lockController.selectedIndex = state == TeamState.Battle || state == TeamState.Explore ? 1 : 0;
        }
    }

    /// <summary>
    /// Offers a recall only when the selected fighter's team exists and is in Battle or Explore;
    /// otherwise the click does nothing.
    /// </summary>
    private void OnClickCancelBtn()
    {
        if (_curSelectFighterObj == null || _curSelectFighterObj.Team == -1)
        {
            return;
        }

        // Only the team index is captured for the callback, so the confirm step looks the team up
        // again and sees its state at confirm time.
        int teamNumber = _curSelectFighterObj.Team;
        var team = FighterManager.Instance.GetTeam(teamNumber.ToString());
        if (team == null)
        {
            return;
        }

        if (team.State != TeamState.Battle && team.State != TeamState.Explore)
        {
            return;
        }
        
        string title = LanguageManager.Instance.GetText("Team/ConfirmRecall");

        // The recall happens only after the player accepts the option window.
        UIManager.Instance.ShowOptionWindow(title, () => ConfirmCancelCharTeam(teamNumber));
    }

    /// <summary>
    /// Looks the team up again and acts on its current state; a team that became Idle in the
    /// meantime matches no case and only triggers the refresh.
    /// </summary>
    private void ConfirmCancelCharTeam(int teamNumber)
    {
        var team = FighterManager.Instance.GetTeam(teamNumber.ToString());
        if (team == null)
        {
            return;
        }

        switch (team.State)
        {
            case TeamState.Battle:
                GlobalStageManager.Instance.ForceEndSelectShowTeam(team.ShowTeamIndex);
                EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
                break;
            case TeamState.Explore:
                // A negative stage id means the team is not deployed anywhere, so no recall is
                // issued.
                int stageId = ExploreManager.Instance.GetTeamDeployedStage(teamNumber);
                if (stageId >= 0)
                {
                    ExploreManager.Instance.RecallTeam(stageId);
                }

                break;
        }

        // RefreshTeam is also handled by this tab through OnRefreshTeam, so the list badges and
        // the lock overlay update after the recall.
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
    }

    /// <summary>
    /// Saves the chosen index at once, so LoadSortSettings restores it the next time the tab is
    /// built.
    /// </summary>
    private void OnSortComboBoxChanged()
    {
        PlayerPrefs.SetInt("TeamTab_SortIndex", _sortComboBox.selectedIndex);
        PlayerPrefs.Save();
        SetSortType();
    }

    private void SetSortType()
    {
        _sortIndex = (SortType)_sortComboBox.selectedIndex;
        RefreshFighterList();
    }

    /// <summary>
    /// Controller page 0 is ascending and any other page is descending; the list is rebuilt with
    /// the new direction.
    /// </summary>
    private void SetSortOrder()
    {
        _isSortAscend = _sortOrderController.selectedIndex == 0;
        RefreshFighterList();
    }

    private void LoadSortSettings()
    {
        // Without a saved key the combo box keeps its own default and _sortIndex keeps its default
        // value.
        if (PlayerPrefs.HasKey("TeamTab_SortIndex"))
        {
            _sortComboBox.selectedIndex = PlayerPrefs.GetInt("TeamTab_SortIndex", 0);
            _sortIndex = (SortType)_sortComboBox.selectedIndex;
        }
    }
}
