/*
 * Drives the class-change tab, which has three parts: a sortable, filterable virtual list of
 * fighters, a tree of up to 13 job icons joined by 12 line components, and a detail panel showing
 * costs and a change button. Selecting a fighter rebuilds the tree from the upgrade table for that
 * fighter's role. It then auto-selects the icon whose FighterId equals the fighter's current type,
 * and that fills the detail panel. _curSelectFighter and _curSelectInfo are the shared state every
 * refresh reads, and RefreshJobInfo with no info clears the panel. Confirming a change spends
 * materials and discounted gold, rewrites the fighter's Type, rebuilds the tree and fades a
 * success tip in and out. A fighter whose team is in battle or exploring gets a busy overlay, and
 * its cancel button can recall that team.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;
using cfg;
using cfg.Camp;
using cfg.Fighter;
using Cysharp.Threading.Tasks;
using DG.Tweening;
public class TabClassChange : TabBase
{
    private GComponent _comCharList;
    private GList _charList;
    private GTextField _textMainClass;
    private GTextField _textSelectClass;
    private GTextField _charNameText;
    private GTextField _textCost;
    private GLoader _iconFighter;

    private GLoader _loaderAnim;
    private GLoader _loaderPassiveIcon;
    private GLoader _loaderAttackIcon;
    private GLoader _loaderAbilityIcon;
    private GList _materialList;
    private GTextField _textGold;
    private GButton _btnChangeJob;

    private GComboBox _sortComboBox;
    private GImage _jobChangeSuccessBg;
    private GRichTextField _jobChangeSuccessText;

    private Controller _sortController;
    private Controller _sortAscentController;
    private Controller _lockController;
    private Controller _notReadyController;
    private Controller _currentController;
    private Controller _rank1Controller;
    private Controller _rank2Controller;
    private Controller _busyLockController;

    private int _filterIndex = -1;
    /// <summary>
    /// Sort key used by SortFighterList. It is set by casting the combo box index straight to
    /// SortType, so the combo entries must follow the enum order.
    /// </summary>
    private SortType _sortIndex;
    private FighterObject _curSelectFighter;      // 当前选中的来进行转职的佣兵
    private UpgradeInfo _curSelectInfo;           // 当前选中的职业分类信息

    /// <summary>
    /// Fighters left after role filtering and sorting. Its indexes are the virtual list's item
    /// indexes, which RenderCharItem, the selection code and RestoreSelectionNextFrame all rely on.
    /// </summary>
    private List<FighterObject> _fighterList = new();
    private List<GButton> _filterButtonList = new();
    /// <summary>
    /// Role ids picked by filter buttons 2 to 8 (role = button number minus one, so FilterButton2
    /// means role 1). An empty list means every fighter is shown.
    /// </summary>
    private List<int> _filterList = new();
    /// <summary>
    /// Tree nodes Comp_ClassIcon0 to Comp_ClassIcon12. Each button's data holds the UpgradeInfo
    /// that RefreshJobTree assigned to it, and the matching loops and OnClickJobIcon read it back
    /// from there.
    /// </summary>
    private List<GButton> _jobIconList = new();
    /// <summary>
    /// Comp_Lane0 to Comp_Lane11. Line i-1 sits before icon i and copies that icon's lock state in
    /// RefreshJobTree.
    /// </summary>
    private List<GComponent> _jobLineList = new();

    /// <summary>
    /// _menu is the panel field from TabBase. InitComponent runs here and looks up every named
    /// child and controller, so the panel must already contain them when the tab is built.
    /// </summary>
    public TabClassChange(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    /// <summary>
    /// Rebuilds the list, selects the first fighter with its current-class node, then calls
    /// RefreshJobInfo with no info, which resets the detail panel to its empty state.
    /// </summary>
    public void ShowTab()
    {
        RefreshFighterList();
        SelectFirstVisibleCharItem();
        RefreshJobInfo();
    }

    /// <summary>
    /// Selects a fighter by id from outside the tab. An empty id does nothing; an id not in the
    /// filtered list falls back to the first fighter.
    /// </summary>
    public void SelectFighter(string fighterId)
    {
        if (string.IsNullOrEmpty(fighterId))
        {
            return;
        }

        int index = _fighterList.FindIndex(fighter => fighter.id == fighterId);
        if (index < 0)
        {
            SelectFirstVisibleCharItem();
            return;
        }

        // Scroll first so the virtual list has the row in view, then set the selection and the
        // shared current fighter that RefreshJobTree reads.
        _charList.ScrollToView(index);
        _charList.selectedIndex = index;
        _curSelectFighter = _fighterList[index];
        RefreshJobTree();
        // Auto-select the tree node for the fighter's current class, so OnClickJobIcon fills the
        // detail panel. If no node has a matching FighterId, the panel is cleared instead.
        int targetType = (int)_curSelectFighter.Type;
        bool matched = false;
        for (int i = 0; i < _jobIconList.Count; i++)
        {
            if (_jobIconList[i].data is UpgradeInfo info && info.FighterId == targetType)
            {
                OnClickJobIcon(i);
                matched = true;
                break;
            }
        }

        if (!matched)
        {
            RefreshJobInfo();
        }

        // The busy overlay follows the team state. A fighter in a battling or exploring team gets
        // the overlay; any other fighter has it hidden.
        if (IsFighterLocked(_curSelectFighter))
        {
            ShowBusyLock(_curSelectFighter);
        }
        else
        {
            HideBusyLock();
        }
    }

    /// <summary>
    /// Default selection: always index 0 of the sorted, filtered list, followed by the same
    /// tree-and-node flow as a click.
    /// </summary>
    private void SelectFirstVisibleCharItem()
    {
        if (_charList == null)
        {
            return;
        }

        // With nothing to show, only the overlay is hidden; the current fighter and the tree are
        // left as they are.
        if (_fighterList.Count == 0)
        {
            HideBusyLock();
            return;
        }

        var firstFighter = _fighterList[0];

        _charList.ScrollToView(0);
        _charList.selectedIndex = 0;
        _curSelectFighter = firstFighter;
        RefreshJobTree();
        int firstType = (int)firstFighter.Type;
        bool matched = false;
        for (int i = 0; i < _jobIconList.Count; i++)
        {
            if (_jobIconList[i].data is UpgradeInfo info && info.FighterId == firstType)
            {
                OnClickJobIcon(i);
                matched = true;
                break;
            }
        }
        if (!matched)
        {
            RefreshJobInfo();
        }
        if (IsFighterLocked(firstFighter))
        {
            ShowBusyLock(firstFighter);
        }
        else
        {
            HideBusyLock();
        }
    }

    /// <summary>
    /// Same selection flow as OnClickCharItem, but it takes the button directly and has no
    /// instructor check.
    /// </summary>
    private void OnClickCharItemInternal(GButton btn)
    {
        if (btn == null)
        {
            return;
        }

        var fighter = (FighterObject)btn.data;
        if (fighter == null)
        {
            return;
        }

        _curSelectFighter = fighter;
        RefreshJobTree();
        int targetType = (int)fighter.Type;
        bool matched = false;
        for (int i = 0; i < _jobIconList.Count; i++)
        {
            if (_jobIconList[i].data is UpgradeInfo info && info.FighterId == targetType)
            {
                OnClickJobIcon(i);
                matched = true;
                break;
            }
        }

        if (!matched)
        {
            RefreshJobInfo();
        }

        if (IsFighterLocked(fighter))
        {
            ShowBusyLock(fighter);
        }
        else
        {
            HideBusyLock();
        }
    }

    public void HideTab()
    {
        ClearClassTree();
    }
    /// <summary>
    /// RefreshBattleState rebuilds the whole list, so status badges and team-based ordering follow
    /// battle changes. ConfirmBusyCancel raises this event itself.
    /// </summary>
    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, OnBuildingLevelUpdated);
        EventManager.Instance.RegisterEvent(EventType.RefreshMaterial, OnItemsChangedRefreshJobInfo);
        EventManager.Instance.RegisterEvent(EventType.RefreshBattleState, RefreshFighterList);
    }
    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, OnBuildingLevelUpdated);
        EventManager.Instance.RemoveEvent(EventType.RefreshMaterial, OnItemsChangedRefreshJobInfo);
        EventManager.Instance.RemoveEvent(EventType.RefreshBattleState, RefreshFighterList);
    }
    // 初始化组件
    private void InitComponent()
    {
        _comCharList = _menu.GetChild("Comp_CharList").asCom;
        _charList = _comCharList.GetChild("CharList") as GList;
        // In virtual mode only visible rows exist as objects; numItems and RenderCharItem fill
        // them by index from _fighterList.
        _charList.SetVirtual();
        _charList.itemRenderer = RenderCharItem;

        // 绑定角色点击事件
        _charList.onClickItem.Add(OnClickCharItem);
        _charList.scrollPane.scrollStep = 10f;

        // 绑定排序按钮事件
        _sortController = _comCharList.GetController("Sort");
        _sortComboBox = _comCharList.GetChild("Combo_Sort").asComboBox;
        _sortComboBox.onChanged.Add(OnSortComboBoxChanged);
        // Reads the saved sort before the first RefreshFighterList at the end of this method, so
        // the initial order already uses it.
        LoadSortSettings();

        _sortAscentController = _comCharList.GetController("SortOrder");
        _sortAscentController.onChanged.Add(RefreshFighterList);
        // Any index other than 0 makes SortFighterList negate its result, so the list starts in
        // descending order.
        _sortAscentController.selectedIndex = 1;

        // 绑定筛选按钮事件
        var rankTypeAll = _comCharList.GetChild("FilterButton1").asButton;
        rankTypeAll.onClick.Add(SetFilterAllList);
        rankTypeAll.selected = true;
        _filterButtonList.Add(rankTypeAll);

        // Buttons 2 to 8 pass index - 1 as the role id. The per-iteration copy is needed because
        // the lambda would otherwise capture the shared loop variable.
        for (int i = 2; i <= 8; i++)
        {
            GButton filterButton = _comCharList.GetChild($"FilterButton{i}").asButton;
            int index = i;
            filterButton.onClick.Add(() => SetFilterList(filterButton.selected, index - 1));
            _filterButtonList.Add(filterButton);
        }

        // There are 13 icons (0 to 12) but 12 lines (0 to 11), because a line only precedes icons
        // 1 to 12.
        for (int i = 0; i <= 12; i++)
        {
            _jobIconList.Add(_menu.GetChild($"Comp_ClassIcon{i}").asButton);
            int index = i;
            _jobIconList[i].onClick.Add(() => OnClickJobIcon(index));
        }
        for (int i = 0; i < 12; i++)
        {
            _jobLineList.Add(_menu.GetChild($"Comp_Lane{i}").asCom);
        }

        _textMainClass = _menu.GetChild("Text_MainClass").asTextField;
        _textSelectClass = _menu.GetChild("Text_SelectClassName").asTextField;
        _charNameText = _menu.GetChild("Text_CharName").asTextField;
        _textCost = _menu.GetChild("Text_Cost").asTextField;
        _iconFighter = _menu.GetChild("Loader_CharIcon").asLoader;

        _loaderAnim = _menu.GetChild("Loader_CharAnim").asLoader;
        _loaderPassiveIcon = _menu.GetChild("Loader_PassiveIcon").asLoader;
        _loaderAttackIcon = _menu.GetChild("Loader_AttackIcon").asLoader;
        _loaderAbilityIcon = _menu.GetChild("Loader_AbilityIcon").asLoader;

        _materialList = _menu.GetChild("List_Material").asList;
        _textGold = _menu.GetChild("Text_GoldCost").asTextField;
        _btnChangeJob = _menu.GetChild("Btn_ClassUp").asButton;
        _btnChangeJob.onClick.Add(OnClickChangeJob);

        _lockController = _menu.GetController("Lock");
        _notReadyController = _menu.GetController("NotReady");
        _currentController = _menu.GetController("Current");
        _rank1Controller = _menu.GetController("Rank1");
        _rank2Controller = _menu.GetController("Rank2");
        _busyLockController = _menu.GetController("BusyLock");
        // BusyLock controller page 0 is hidden and page 1 is shown; the null checks let the tab
        // work on panels without the overlay.
        if (_busyLockController != null)
        {
            _busyLockController.selectedIndex = 0;
        }

        var busyCancelBtn = _menu.GetChild("Btn_Cancel").asButton;
        if (busyCancelBtn != null)
        {
            busyCancelBtn.onClick.Add(OnClickBusyCancelBtn);
        }

        // The success tip starts fully transparent and only becomes visible while
        // JobChangeSuccessTipRoutine runs.
        _jobChangeSuccessBg = _menu.GetChild("n118").asImage;
        _jobChangeSuccessText = _menu.GetChild("Text_Content").asRichTextField;
        if (_jobChangeSuccessBg != null)
        {
            _jobChangeSuccessBg.alpha = 0f;
        }
        if (_jobChangeSuccessText != null)
        {
            _jobChangeSuccessText.alpha = 0f;
        }
        // 初始化佣兵列表
        RefreshFighterList();
    }

    #region 角色列表相关
    // 刷新角色列表
    private void RefreshFighterList()
    {
        // Rebuilds _fighterList from every fighter in FighterManager. A fighter is kept when no
        // role filter is set or its character Role is in _filterList; the list is then sorted and
        // pushed to the view.
        var allUnits = FighterManager.Instance.GetAllFighters();

        // 从FighterManager拉取单位数据，加入筛选条件
        _fighterList.Clear();
        foreach (var fighter in allUnits)
        {
            var detail = LubanManager.Instance.GetCharacterDetail(fighter.Value.Type);
            if (_filterList.Count == 0 || _filterList.Contains(detail.Role))
            {
                _fighterList.Add(fighter.Value);
            }
        }

        SortFighterList();
        LoadFighterList();
    }
    // 展示角色列表
    private void LoadFighterList()
    {
        // Setting numItems re-renders rows, and clearing the selection drops any stale index from
        // the previous order. The matching row is reselected one frame later.
        _charList.numItems = _fighterList.Count;
        _charList.ClearSelection();
        _charList.RefreshVirtualList();
        CoroutineHelper.Instance.StartManagedCoroutine(RestoreSelectionNextFrame());
    }

    /// <summary>
    /// Finds the current fighter again by id in the new order, because sorting or filtering may
    /// have moved it. If it was filtered out, nothing stays selected.
    /// </summary>
    private System.Collections.IEnumerator RestoreSelectionNextFrame()
    {
        yield return null; // 等下一帧，让虚拟列表先渲染出来

        if (_curSelectFighter != null)
        {
            int index = _fighterList.FindIndex(fighter => fighter.id == _curSelectFighter.id);
            if (index >= 0)
            {
                _charList.ScrollToView(index);
                _charList.selectedIndex = index;
            }
        }

        // This only hides the overlay; it never shows it, so a newly locked fighter keeps whatever
        // overlay state it had until it is selected again.
        if (_curSelectFighter != null && !IsFighterLocked(_curSelectFighter))
        {
            HideBusyLock();
        }
    }
    // 角色列表图定列表项
    private void RenderCharItem(int index, GObject obj)
    {
        // Virtual lists can ask for indexes that no longer exist after a shrink; those rows are
        // left untouched.
        if (index < 0 || index >= _fighterList.Count)
        {
            return;
        }

        var fighter = _fighterList[index];
        var btn = obj.asButton;
        if (btn == null)
        {
            return;
        }

        var detail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
        // Team is zero-based and shown one-based: Team 0 shows "T1", and -1 (no team) shows an
        // empty title.
        btn.title = fighter.Team == -1 ? "" : $"T{fighter.Team+1}";
        btn.GetChild("Level").asTextField.text = fighter.Level.ToString();
        // Storing the fighter on the button is what OnClickCharItem reads back on click.
        btn.data = fighter;
        btn.GetController("Fav").selectedIndex = fighter.Favorite ? 1 : 0;
        var rareIconObj = btn.GetChild("Comp_Icon").asCom;
        UIUtils.SetIcon(rareIconObj.GetChild("icon").asLoader, "Icon_" + detail.Path);
        UIUtils.SetRare(rareIconObj, false, FighterTalent.GetTalentRare(fighter.TalentStat.TotalTalent));
        UIUtils.SetRank(rareIconObj, fighter.Rank);
        ApplyCharButtonState(btn, fighter);
    }

    /// <summary>
    /// Status page 0 means idle or no team, 1 means battle and 2 means explore. A team id that
    /// FighterManager cannot find counts as idle.
    /// </summary>
    private void ApplyCharButtonState(GButton btn, FighterObject fighter)
    {
        if (btn == null || fighter == null)
        {
            return;
        }

        var statusController = btn.GetController("Status");
        if (statusController == null)
        {
            return;
        }

        int state;
        if (fighter.Team == -1)
        {
            state = 0;
        }
        else
        {
            var team = FighterManager.Instance.GetTeam(fighter.Team.ToString());
            state = (team == null ? 0 : (int)team.State) switch
            {
                (int)TeamState.Battle => 1,
                (int)TeamState.Explore => 2,
                _ => 0
            };
        }

        // The page is written only when it differs, so re-rendering rows does not reset or
        // retrigger the controller.
        if (statusController.selectedIndex != state)
        {
            statusController.selectedIndex = state;
        }
    }

    /// <summary>
    /// A fighter counts as locked only when it has a team, the team exists, and that team is in
    /// Battle or Explore, matching states 1 and 2 in ApplyCharButtonState.
    /// </summary>
    private bool IsFighterLocked(FighterObject fighter)
    {
        if (fighter == null || fighter.Team == -1)
        {
            return false;
        }

        var team = FighterManager.Instance.GetTeam(fighter.Team.ToString());
        return team != null && (team.State == TeamState.Battle || team.State == TeamState.Explore);
    }

    /// <summary>
    /// Shows the overlay and reselects the fighter's row, so the list selection stays on the locked
    /// fighter.
    /// </summary>
    private void ShowBusyLock(FighterObject fighter)
    {
        if (_busyLockController != null)
        {
            _busyLockController.selectedIndex = 1;
        }

        if (_charList != null && fighter != null)
        {
            int index = _fighterList.FindIndex(item => item.id == fighter.id);
            if (index >= 0)
            {
                _charList.selectedIndex = index;
            }
        }
    }

    private void HideBusyLock()
    {
        if (_busyLockController != null && _busyLockController.selectedIndex != 0)
        {
            _busyLockController.selectedIndex = 0;
        }
    }

    /// <summary>
    /// Checks again whether the current fighter's team is still busy. If not, it just hides the
    /// overlay; if so, it asks for confirmation before recalling.
    /// </summary>
    private void OnClickBusyCancelBtn()
    {
        var fighter = _curSelectFighter;
        if (fighter == null || fighter.Team == -1)
        {
            HideBusyLock();
            return;
        }

        // The team number is captured now, so the confirmation acts on this team even if the
        // selection changes while the dialog is open.
        int teamNumber = fighter.Team;
        var team = FighterManager.Instance.GetTeam(teamNumber.ToString());
        if (team == null || (team.State != TeamState.Battle && team.State != TeamState.Explore))
        {
            HideBusyLock();
            return;
        }

        string confirmText = LanguageManager.Instance.GetText("Team/ConfirmRecall");
        UIManager.Instance.ShowOptionWindow(confirmText, () => ConfirmBusyCancel(teamNumber));
    }

    /// <summary>
    /// Looks the team up again at confirm time, because its state may have changed while the dialog
    /// was open. Battle teams are force-ended through their show-team slot; exploring teams are
    /// recalled from the stage they are deployed on.
    /// </summary>
    private void ConfirmBusyCancel(int teamNumber)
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
                // Raising RefreshBattleState also rebuilds this tab's list through the listener
                // registered in RegisterListener.
                EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
                break;
            case TeamState.Explore:
                {
                    int stage = ExploreManager.Instance.GetTeamDeployedStage(teamNumber);
                    // A negative stage means the team is not found on any stage, so there is
                    // nothing to recall.
                    if (stage >= 0)
                    {
                        ExploreManager.Instance.RecallTeam(stage);
                    }
                }
                break;
        }
        // RefreshTeam is raised after either branch, and also for states that match neither case.
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
    }

    // 列表排序方法
    private void SortFighterList()
    {
        // Comparator order: favorites first, then the selected key, then the direction flip.
        // Because List.Sort is unstable, fighters that compare equal may swap places between
        // rebuilds.
        _fighterList.Sort((a, b) =>
        {
            // 收藏优先排在前
            int favCompare = b.Favorite.CompareTo(a.Favorite);
            if (favCompare != 0)
                return favCompare;

            int result = 0;
            switch (_sortIndex)
            {
                case SortType.Level:
                    result = a.Level.CompareTo(b.Level);
                    break;
                case SortType.Team:
                    // Team sort: fighters in a team always come before those without one. This
                    // return happens before the direction flip, so it does not invert. Two
                    // teamless fighters compare equal.
                    bool aHasTeam1 = a.Team != -1;
                    bool bHasTeam1 = b.Team != -1;

                    if (aHasTeam1 != bHasTeam1)
                    {
                        return aHasTeam1 ? -1 : 1;
                    }

                    if (!aHasTeam1) return 0;

                    result = a.Team.CompareTo(b.Team);
                    break;
                case SortType.Power:
                    result = a.Power.CompareTo(b.Power);
                    break;
                case SortType.Strength:
                    result = a.TalentStat.Strength.CompareTo(b.TalentStat.Strength);
                    break;
                case SortType.Stamina:
                    result = a.TalentStat.Stamina.CompareTo(b.TalentStat.Stamina);
                    break;
                case SortType.Knowledge:
                    result = a.TalentStat.Knowledge.CompareTo(b.TalentStat.Knowledge);
                    break;
                case SortType.Spirit:
                    result = a.TalentStat.Spirit.CompareTo(b.TalentStat.Spirit);
                    break;
                case SortType.Agility:
                    result = a.TalentStat.Agility.CompareTo(b.TalentStat.Agility);
                    break;
                case SortType.Luck:
                    result = a.TalentStat.Luck.CompareTo(b.TalentStat.Luck);
                    break;
            }

            // 确保SortIndex为0时为从小到大
            if (_sortAscentController.selectedIndex != 0)
                return -result;
            else return result;
        });
    }
    // 筛选列表项
    private void FilterItemList()
    {
        RefreshFighterList();
    }
    // 按分类筛选列表
    private void SetFilterAllList()
    {
        foreach (GButton btn in _filterButtonList)
        {
            btn.selected = false;
        }
        _filterButtonList[0].selected = true;
        _filterList.Clear();
        FilterItemList();
    }
    // 按职业筛选列表
    private void SetFilterList(bool isSelected, int index)
    {
        if (isSelected)
        {
            _filterList.Add(index);
        }
        else
        {
            _filterList.Remove(index);
        }
        if (_filterList.Count == 0)
        {
            _filterButtonList[0].selected = true;
        }
        else
        {
            _filterButtonList[0].selected = false;
        }
        FilterItemList();
    }
    // 选择角色事件
    private void OnClickCharItem(EventContext context)
    {
        // Instructors cannot change class. The click is undone and the current fighter and tree
        // are kept as they were, so the panel still shows the previous selection.
        var clickButton = context.data as GButton;

        var fighter = (FighterObject)clickButton.data;
        if (fighter == null)
        {
            return;
        }

        if (fighter.Type == CharacterTypes.Instructor)
        {
            clickButton.selected = false;
            if (_charList != null)
            {
                _charList.selectedIndex = -1;
            }
            UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Error/InstructorCannotChangeClass"));
            return;
        }

        // Shared state for RefreshJobTree, RefreshJobInfo and the change button all comes from
        // this field.
        _curSelectFighter = fighter;

        RefreshJobTree();
        int targetType = (int)fighter.Type;
        bool matched = false;
        for (int i = 0; i < _jobIconList.Count; i++)
        {
            if (_jobIconList[i].data is UpgradeInfo info && info.FighterId == targetType)
            {
                OnClickJobIcon(i);
                matched = true;
                break;
            }
        }

        if (!matched)
        {
            RefreshJobInfo();
        }

        if (IsFighterLocked(fighter))
        {
            ShowBusyLock(fighter);
        }
        else
        {
            HideBusyLock();
        }
    }
    #endregion
    #region 职业升级树相关
    // 按选中角色刷新转职树
    private void RefreshJobTree()
    {
        // Fills the tree from the upgrade table of the current fighter's role. Each node gets its
        // icon, rank, UpgradeInfo data, a lock state and a status marking the fighter's current
        // class. It ends by updating the panel lock for the node already selected.
        var fighter = _curSelectFighter;
        var charDetail = LubanManager.Instance.GetCharacterDetail(fighter.Type);
        var upgradeDetail = LubanManager.Instance.GetClassUpgradeDetail(charDetail.Role);
        int currentFighterType = (int)fighter.Type;
        var currentCharDetail = LubanManager.Instance.GetCharacterDetail(currentFighterType);

        // The Training building level drives every lock check in this method.
        int buildingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        var trainingDetail = LubanManager.Instance.GetBuildingUpgradeDetail(buildingLevel);

        // 按照升级信息一一填入对应节点图标
        for (int i = 0; i < upgradeDetail.UpgradeInfo.Count; i++)
        {
            int infoFighterType = upgradeDetail.UpgradeInfo[i].FighterId;
            var repFighterDetail = LubanManager.Instance.GetCharacterDetail(infoFighterType);
            // Rank 1 classes count as unlocked; higher ranks depend on the player's saved unlock
            // state, as IsJobUnlocked shows.
            bool isUnlocked = IsJobUnlocked(repFighterDetail, trainingDetail);
            GComponent iconComp = _jobIconList[i].GetChild("Comp_Icon").asCom;
            iconComp.GetChild("icon").asLoader.url = UIPackage.GetItemURL("MainPackage", repFighterDetail.IconPath);
            UIUtils.SetRank(iconComp, repFighterDetail.Rank);
            _jobIconList[i].data = upgradeDetail.UpgradeInfo[i];
            _jobIconList[i].selected = false;

            // 设置节点解锁状态
            GComponent iconComObj = _jobIconList[i].GetChild("Comp_Icon").asCom;
            Controller lockController = _jobIconList[i].GetController("Lock");
            // A node is locked if the building level is below the class's recruit unlock level, or
            // if the class itself is not unlocked. Only when both pass is Lock set to 0.
            if (!IsEnoughLevel(buildingLevel, infoFighterType))
            {
                lockController.selectedIndex = 1;
                UIUtils.SetLock(iconComObj, true);
            }
            else if (!isUnlocked)
            {
                lockController.selectedIndex = 1;
                UIUtils.SetLock(iconComObj, true);
            }
            else
            {
                lockController.selectedIndex = 0;
                UIUtils.SetLock(iconComObj, false);
            }
            Controller statusController = _jobIconList[i].GetController("Status");
            if (statusController != null)
            {
                // Status page 1 marks the node whose class is the fighter's current type.
                statusController.selectedIndex = infoFighterType == currentFighterType ? 1 : 0;
            }
            _jobIconList[i].touchable = true;

            // 按照节点解锁情况设置连线解锁状态
            if (i != 0)
            {
                _jobLineList[i - 1].GetController("Lock").selectedIndex = lockController.selectedIndex;
            }
        }
        // 按已选中节点刷新详情面板图标
        if (_curSelectInfo is { } info)
        {
            int fighterId = info.FighterId;
            _lockController.selectedIndex = 0;
            _notReadyController.selectedIndex = 0;
            if (!IsEnoughLevel(buildingLevel, fighterId))
            {
                _lockController.selectedIndex = 1;
            }
            else if (!PlayerDataManager.Instance.GetClassUnlockState(fighterId))
            {
                _lockController.selectedIndex = 1; // 暂定为锁定
            }
        }
    }
    // 点击职业升级节点显示选中状态
    private void OnClickJobIcon(int index)
    {
        // Nodes without UpgradeInfo data cannot be selected. Otherwise the clicked node becomes
        // the only selected one and drives the detail panel.
        var clickBtn = _jobIconList[index];
        var info = (UpgradeInfo)clickBtn.data;
        if (info == null)
        {
            return;
        }
        // 设置按钮为未选中状态
        foreach (var btn in _jobIconList)
        {
            btn.selected = false;
        }
        clickBtn.selected = true;
        RefreshJobInfo(info);
    }
    // 根据当前所选转职节点刷新详情面板
    private void RefreshJobInfo(UpgradeInfo info = null)
    {
        // With no info, every text, loader, material row and controller is reset, and
        // _curSelectInfo keeps its old value.
        if (info == null)
        {
            _textMainClass.text = "";
            _textSelectClass.text = "";
            _textCost.text = "";
            _textGold.text = "";
            _iconFighter.url = "";
            _charNameText.text = "";

            _loaderAnim.url = "";
            _loaderPassiveIcon.url = "";
            _loaderPassiveIcon.tooltips = "";
            _loaderAttackIcon.url = "";
            _loaderAttackIcon.tooltips = "";
            _loaderAbilityIcon.url = "";
            _loaderAbilityIcon.tooltips = "";

            _materialList.RemoveChildrenToPool();
            _lockController.selectedIndex = 0;
            _notReadyController.selectedIndex = 0;
            _currentController.selectedIndex = 0;
            _rank1Controller.selectedIndex = 0;
            _rank2Controller.selectedIndex = 0;

            return;
        }

        // Remembered so that building-level and material events can refresh the same node later.
        _curSelectInfo = info;

        CharacterTypes fighterType = _curSelectFighter.Type;
        var charDetail = LubanManager.Instance.GetCharacterDetail(fighterType);

        int type = info.FighterId;
        var typeDetail = LubanManager.Instance.GetCharacterDetail(type);
        // Shows the current class cost and the target cost. For example, "3 > 5" when the current
        // class costs 3 and the target costs 5.
        _textCost.text = charDetail.Cost.ToString() + " > " + typeDetail.Cost.ToString();
        _iconFighter.url = UIPackage.GetItemURL("MainPackage", charDetail.IconPath);
        _charNameText.text = LanguageManager.Instance.GetText(_curSelectFighter.Name);

        _loaderAnim.url = UIPackage.GetItemURL("MainPackage", typeDetail.Path);
        _currentController.selectedIndex = 0;

        // The two rank controllers show the rank of the current class and the rank of the target
        // class, using the rank value as the page index.
        _rank1Controller.selectedIndex = charDetail.Rank;
        _rank2Controller.selectedIndex = typeDetail.Rank;

        // The button state from CheckCanChangeJob covers level, materials and gold only. A class
        // that is locked by building level or unlock state is covered by the Lock controller set
        // below: the view hides the button on its Locked page.
        bool canChangeJob = CheckCanChangeJob(info);
        _btnChangeJob.touchable = canChangeJob;
        _btnChangeJob.grayed = !canChangeJob;

        // Same lock rule as the panel part of RefreshJobTree: insufficient building level, or a
        // class not unlocked, shows the Locked page.
        int buildingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        _lockController.selectedIndex = 0;
        _notReadyController.selectedIndex = 0;
        if (!IsEnoughLevel(buildingLevel, type))
        {
            _lockController.selectedIndex = 1;
        }
        else if (!PlayerDataManager.Instance.GetClassUnlockState(type))
        {
            _lockController.selectedIndex = 1; // 暂定为锁定
        }
        else
        {
            _lockController.selectedIndex = 0;
        }

        // 刷新职业说明面板
        if (_lockController.selectedIndex == 1 || _notReadyController.selectedIndex == 1)
        {
            _textMainClass.text = "???";
            _textSelectClass.text = "???";
            _loaderPassiveIcon.url = "";
            _loaderPassiveIcon.tooltips = "";
            _loaderAttackIcon.url = "";
            _loaderAttackIcon.tooltips = "";
            _loaderAbilityIcon.url = "";
            _loaderAbilityIcon.tooltips = "";
        }
        else
        {
            // The target's role maps to a base class enum through GetBaseClass, whose name forms a
            // key such as "Char/Mage" for role 2.
            var baseClass = GetBaseClass(typeDetail.Role);
            string baseClassTextKey = $"Char/{baseClass}";
            string baseClassText = LanguageManager.Instance.GetText(baseClassTextKey);
            _textSelectClass.text = LanguageManager.Instance.GetText(typeDetail.NameKey);
            _textMainClass.text = LanguageManager.Instance.GetText(baseClassText);

            // The passive icon comes from the fighter's own PassiveSkillConfigs, not from the
            // target class; a value of 0 means there is no passive.
            if (_curSelectFighter.PassiveSkillConfigs != 0)
            {
                var passive = LubanManager.Instance.GetPassiveDetail(_curSelectFighter.PassiveSkillConfigs);
                _loaderPassiveIcon.url = UIPackage.GetItemURL("MainPackage", passive.IconPath);
                _loaderPassiveIcon.tooltips = LanguageManager.Instance.GetText(passive.DescKey);
            }
            else
            {
                _loaderPassiveIcon.url = "";
                _loaderPassiveIcon.tooltips = "";
            }

            var skill = LubanManager.Instance.GetSkillDetail(typeDetail.AttSkill);
            _loaderAttackIcon.url = UIPackage.GetItemURL("MainPackage", skill.IconPath);
            // Attack and ability tooltips are keyed by the target's Path, under the "BasicAttack/"
            // and "Ability/" prefixes.
            _loaderAttackIcon.tooltips = LanguageManager.Instance.GetText("BasicAttack/" + typeDetail.Path);

            var abl = LubanManager.Instance.GetSkillDetail(typeDetail.AbiSkill);
            _loaderAbilityIcon.url = UIPackage.GetItemURL("MainPackage", abl.IconPath);
            _loaderAbilityIcon.tooltips = LanguageManager.Instance.GetText("Ability/" + typeDetail.Path);
        }

        // 当前职业
        if ((int)fighterType == type)
        {
            _btnChangeJob.touchable = false;
            _btnChangeJob.grayed = true;
            _materialList.RemoveChildrenToPool();
            _textGold.text = "";
            _lockController.selectedIndex = 0;
            _notReadyController.selectedIndex = 0;
            _currentController.selectedIndex = 1;
            return;
        }

        _materialList.RemoveChildrenToPool();

        // A class with a previous class first gets a level row. The required level is (ClassRank -
        // 1) * 20, so rank 3 needs level 40; the current level turns red when it is below that.
        if (info.PreClassID != 0)
        {
            string repItemUrl = UIPackage.GetItemURL("MainPackage", "Train_MaterialItem_Level");
            var item = _materialList.AddItemFromPool(repItemUrl);
            var matBtn = item.asButton;
            matBtn.icon = UIPackage.GetItemURL("MainPackage", charDetail.IconPath);
            int curLevel = _curSelectFighter.Level;
            int needLevel = (info.ClassRank - 1) * 20;

            var textOwn = matBtn.GetChild("Text_CurLevel").asTextField;
            var textNeed = matBtn.GetChild("Text_NeedLevel").asTextField;
            textOwn.text = curLevel.ToString();
            textNeed.text = "/Lv." + needLevel.ToString();
            // This second assignment replaces the plain level text written two lines above with
            // the colored "Lv." form.
            textOwn.text = curLevel < needLevel
                ? $"[color=#FF0000]Lv.{curLevel}[/color]"
                : $"[color=#FFFFFF]Lv.{curLevel}[/color]";

            matBtn.GetController("Lock").selectedIndex = 0;
        }

        // One row is added per required material whose Id is not 0. Owned amounts below the need
        // are shown in red.
        foreach (var mat in info.RequireMaterial)
        {
            if (mat.Id != 0)
            {
                string repItemUrl = UIPackage.GetItemURL("MainPackage", "Train_MaterialItem");
                var item = _materialList.AddItemFromPool(repItemUrl);
                var matBtn = item.asButton;
                var itemDetail = LubanManager.Instance.GetItemDetail(mat.Id);
                UIUtils.SetIcon(matBtn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, itemDetail);
                UIUtils.SetRare(matBtn.GetChild("Comp_Icon").asCom, true, itemDetail.Rare);

                double own = ItemManager.Instance.GetMaterialQuantity(mat.Id);
                int need = mat.Num;
                string ownTxt = TextUtil.FormatNumberToKm(own);

                var txtOwn = matBtn.GetChild("Text_Own").asTextField;
                matBtn.GetChild("Text_Need").asTextField.text = "/" + need.ToString();

                if (own < need)
                    txtOwn.text = "[color=#FF0000]" + ownTxt + "[/color]";
                else
                    txtOwn.text = ownTxt;
                // Rows come from a pool, so the old hover handlers are cleared before new ones are
                // added; otherwise a reused row would open several info windows.
                matBtn.onRollOver.Clear();
                matBtn.onRollOver.Add(() =>
                {
                    UIManager.Instance.ShowItemInfoWindow(mat.Id, matBtn);
                });
                matBtn.onRollOut.Clear();
                matBtn.onRollOut.Add(() =>
                {
                    UIManager.Instance.HideItemInfoWindow();
                });
            }
        }

        // The gold shown is the discounted price, and it turns red when the player's gold is
        // short, using the same figure CheckCanChangeJob and ConsumeJobChangeCost use.
        var discountedGold = GetDiscountedGold(info);
        if (PlayerDataManager.Instance.GoldCurrency >= discountedGold)
        {
            _textGold.text = TextUtil.FormatNumberToKm(discountedGold);
        }
        else
        {
            _textGold.text = "[color=#FF0000]" + TextUtil.FormatNumberToKm(discountedGold) + "[/color]";
        }
    }
    /// <summary>
    /// A class with no recruit-unlock row counts as not reachable. Otherwise the building must be
    /// at least at the row's Level.
    /// </summary>
    private bool IsEnoughLevel(int buildingLevel, int fighterId)
    {
        var recruitUnlockDetail = LubanManager.Instance.GetRecruitUnlockDetail(fighterId);
        if (recruitUnlockDetail == null)
        {
            return false;
        }

        return recruitUnlockDetail.Level <= buildingLevel;
    }
    /// <summary>
    /// Rank 0 or 1 classes always count as unlocked. Higher ranks use the player's saved unlock
    /// state for that class id.
    /// </summary>
    private bool IsJobUnlocked(CharacterDetail tarDetail, cfg.Building.BuildingUpgradeDetail trainingDetail = null)
    {
        if (tarDetail == null)
        {
            return false;
        }

        // 1转职业默认解锁
        if (tarDetail.Rank <= 1)
        {
            return true;
        }

        // 其余职业按解锁状态判断
        return PlayerDataManager.Instance.GetClassUnlockState(tarDetail.IdChar);
    }
    /// <summary>
    /// Checks level, then every required material, then discounted gold, and fails on the first
    /// shortfall. Locks and the current-class case are handled by RefreshJobInfo, not here.
    /// </summary>
    private bool CheckCanChangeJob(UpgradeInfo info)
    {
        // 判断角色等级
        if (_curSelectFighter.Level < (info.ClassRank - 1) * 20)
        {
            return false;
        }
        // 判定材料数量
        foreach (var item in info.RequireMaterial)
        {
            if (ItemManager.Instance.GetMaterialQuantity(item.Id) < item.Num)
            {
                return false;
            }
        }
        // 判定金币数量（含训练场折扣）
        int discountedGold = GetDiscountedGold(info);
        if (PlayerDataManager.Instance.GoldCurrency < discountedGold)
        {
            return false;
        }
        return true;
    }
    // 点击转职按钮事件
    private void OnClickChangeJob()
    {
        if (_curSelectFighter == null || _curSelectInfo == null)
        {
            return;
        }

        var fighter = _curSelectFighter;
        var info = _curSelectInfo;

        // 直接执行转职逻辑，不播放动画
        OnClassChangeAnimationComplete(fighter, info);
    }
    // 转职动画完成后的逻辑
    private void OnClassChangeAnimationComplete(FighterObject fighter, UpgradeInfo info)
    {
        if (fighter == null || info == null)
        {
            return;
        }

        var newDetail = LubanManager.Instance.GetCharacterDetail(info.FighterId);

        ConsumeJobChangeCost(info);

        fighter.Type = (CharacterTypes)newDetail.IdChar;
        FighterManager.Instance.UpdateFighter(fighter);
        FighterManager.Instance.ValidateAllTeamsCost();

        // 刷新面板状态
        if (_curSelectFighter != null && _curSelectFighter.id == fighter.id)
        {
            _curSelectFighter = fighter;
            RefreshJobTree();

            int fighterType = (int)fighter.Type;
            for (int i = 0; i < _jobIconList.Count; i++)
            {
                if (_jobIconList[i].data is UpgradeInfo btnInfo &&
                    btnInfo.FighterId == fighterType)
                {
                    OnClickJobIcon(i);
                    break;
                }
            }
        }
        else
        {
            _curSelectFighter = null;
            _curSelectInfo = null;
            ResetView();
        }

        // Records the new class's rank for stats, then starts the tip.
        RecordJobChange(newDetail.Rank);
        ShowJobChangeSuccessTip();

    }
    // 显示转职成功提示
    private void ShowJobChangeSuccessTip()
    {
        if (_jobChangeSuccessBg == null || _jobChangeSuccessText == null)
        {
            return;
        }

        CoroutineHelper.Instance.StartManagedCoroutine(JobChangeSuccessTipRoutine());
    }

    /// <summary>
    /// Fades in over 0.3 s, holds for 1.2 s, then fades out over 0.5 s, about 2 s in total. All
    /// three use scaled time, so a zero timescale stalls the tip.
    /// </summary>
    private System.Collections.IEnumerator JobChangeSuccessTipRoutine()
    {
        _jobChangeSuccessBg.alpha = 0f;
        _jobChangeSuccessText.alpha = 0f;

        float elapsed = 0f;
        while (elapsed < 0.3f)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / 0.3f);
            _jobChangeSuccessBg.alpha = t;
            _jobChangeSuccessText.alpha = t;
            yield return null;
        }

        // Exact end values are set after each loop, because the last frame's elapsed time can
        // overshoot and leave alpha short of the target.
        _jobChangeSuccessBg.alpha = 1f;
        _jobChangeSuccessText.alpha = 1f;

        yield return new WaitForSeconds(1.2f);

        elapsed = 0f;
        while (elapsed < 0.5f)
        {
            elapsed += Time.deltaTime;
            float t = 1f - Mathf.Clamp01(elapsed / 0.5f);
            _jobChangeSuccessBg.alpha = t;
            _jobChangeSuccessText.alpha = t;
            yield return null;
        }

        _jobChangeSuccessBg.alpha = 0f;
        _jobChangeSuccessText.alpha = 0f;
    }
    // 训练所等级变更监听
    private void OnBuildingLevelUpdated()
    {
        if (PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training) < 0)
        {
            return;
        }
        // 没有选中角色则不刷新
        if (_curSelectFighter == null)
        {
            return;
        }
        // 刷新职业树显示
        RefreshJobTree();
        // 如果当前有选中的转职节点，刷新其材料/金币/可否可点击状态
        if (_curSelectInfo != null)
        {
            RefreshJobInfo(_curSelectInfo);
        }
    }
    // 材料数量变化时刷新转职信息
    private void OnItemsChangedRefreshJobInfo()
    {
        if (_curSelectInfo != null)
        {
            RefreshJobInfo(_curSelectInfo);
        }
    }
    // 转职扣除材料和金币
    private void ConsumeJobChangeCost(UpgradeInfo info)
    {
        if (info == null)
        {
            return;
        }

        foreach (var item in info.RequireMaterial)
        {
            if (item.Num > 0)
            {
                ItemManager.Instance.RemoveItem(item.Id, item.Num, true);
            }
        }

        int discountedGold = GetDiscountedGold(info);
        if (discountedGold > 0)
        {
            PlayerDataManager.Instance.MinusGold(discountedGold);
        }
    }
    // 根据训练所升级班级金币消耗
    private int GetDiscountedGold(UpgradeInfo info)
    {
        if (info == null)
        {
            return 0;
        }
        int baseGold = GetBaseJobChangeGold(info.ClassRank);
        if (baseGold <= 0)
        {
            return 0;
        }
        int buildingLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        if (buildingLevel < 0)
        {
            return baseGold;
        }
        var trainingDetail = LubanManager.Instance.GetBuildingUpgradeDetail(buildingLevel);
        if (trainingDetail == null)
        {
            return baseGold;
        }
        float discount = Mathf.Clamp01(trainingDetail.TrainCharDiscount);
        int finalGold = Mathf.RoundToInt(baseGold * (1f - discount));
        return Mathf.Max(0, finalGold);
    }
    // 班级金币消耗表
    private int GetBaseJobChangeGold(int classRank)
    {
        return classRank switch
        {
            1 => 2000,
            2 => 5000,
            3 => 25000,
            4 => 125000,
            5 => 625000,
            _ => 0
        };
    }
    // 重置职业树视图，清除选择状态
    public void ResetView()
    {
        _curSelectFighter = null;
        _curSelectInfo = null;
        foreach (var btn in _jobIconList)
        {
            if (btn != null)
            {
                btn.selected = false;
                try { btn.icon = ""; } catch { }
                try { var controller = btn.GetController("Lock"); if (controller != null) controller.SetSelectedIndex(0); } catch { }
                btn.data = null;
            }
        }
        foreach (var line in _jobLineList)
        {
            if (line != null)
            {
                try { var lc = line.GetController("Lock"); if (lc != null) lc.SetSelectedIndex(0); } catch { }
            }
        }
        if (_charList != null)
        {
            try { _charList.selectedIndex = -1; } catch { }
        }
        HideBusyLock();
        RefreshJobInfo();
    }
    // 立即清空职业树视图显示（无动画）
    public void ClearClassTree()
    {
        foreach (var btn in _jobIconList)
        {
            if (btn != null)
            {
                btn.selected = false;
                btn.data = null;
                btn.icon = "";
                var lc = btn.GetController("Lock");
                if (lc != null) lc.SetSelectedIndex(0);
                var sc = btn.GetController("Status");
                if (sc != null) sc.SetSelectedIndex(0);
                btn.title = "";
                btn.text = "";
                var iconComp = btn.GetChild("Comp_Icon").asCom;
                if (iconComp != null)
                {
                    iconComp.GetChild("icon").asLoader.url = "";
                    UIUtils.SetRank(iconComp, 0);
                }
            }
        }
        foreach (var line in _jobLineList)
        {
            if (line != null)
            {
                var lc = line.GetController("Lock");
                if (lc != null) lc.SetSelectedIndex(0);
                for (int i = 0; i < line.numChildren; i++)
                {
                    var child = line.GetChildAt(i);
                    var text = child as GTextField;
                    if (text != null)
                    {
                        text.text = "";
                    }
                    else
                    {
                        var loader = child as GLoader;
                        if (loader != null)
                        {
                            loader.url = "";
                        }
                    }
                }
            }
        }
        // 清理完成后刷新一次默认信息
        RefreshJobInfo(null);
        HideBusyLock();
    }
    #endregion

    #region 统计相关
    /// <summary>
    /// Adds one to the player's change count for this rank, and raises OnCharJobChange with a
    /// dictionary holding the rank under "Rank".
    /// </summary>
    private void RecordJobChange(int rank)
    {
        var statsData = new Dictionary<string, object>
        {
            { "Rank", rank }
        };
        PlayerDataManager.Instance.AddJobChangeCount(rank);
        EventManager.Instance.InvokeEvent(EventType.OnCharJobChange, statsData);
    }
    #endregion

    #region UI配置相关
    /// <summary>
    /// Saves the chosen sort index under a PlayerPrefs key, then re-sorts the list.
    /// </summary>
    private void OnSortComboBoxChanged()
    {
        PlayerPrefs.SetInt("TabClassChange_SortIndex", _sortComboBox.selectedIndex);
        PlayerPrefs.Save();
        SetSortType();
    }

    /// <summary>
    /// Without a saved key, _sortIndex keeps its default value of 0 and the combo box keeps its own
    /// initial index.
    /// </summary>
    private void LoadSortSettings()
    {
        if (PlayerPrefs.HasKey("TabClassChange_SortIndex"))
        {
            _sortComboBox.selectedIndex = PlayerPrefs.GetInt("TabClassChange_SortIndex", 0);
            _sortIndex = (SortType)_sortComboBox.selectedIndex;
        }
    }

    private void SetSortType()
    {
        _sortIndex = (SortType)_sortComboBox.selectedIndex;
        RefreshFighterList();
    }

    /// <summary>
    /// Maps role ids 1 to 7 to their base class; any other role gives None.
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        return index switch
        {
            1 => CharacterTypes.Warrior,
            2 => CharacterTypes.Mage,
            3 => CharacterTypes.Priest,
            4 => CharacterTypes.Archer,
            5 => CharacterTypes.Thief,
            6 => CharacterTypes.Orcish,
            7 => CharacterTypes.Elf,
            _ => CharacterTypes.None,
        };
    }
    #endregion
}
