/*
 * Drives the tower panel: a virtual list shows floors five per row with the highest row on top,
 * and picking a floor fills its buff text, enemy groups, rewards and the player's team list. Team
 * picks go into _selectTeam, whose entries are team indexes that also index _teamList and form the
 * string keys passed to FighterManager.GetTeam; a floor with StageType 1 takes one team per enemy
 * group, other floors exactly one. Starting a fight settles explore or battle conflicts through
 * confirm dialogs, waits for the show-team slot to settle and plays a transition. It then enters
 * the stage unless a force-end event for that slot arrived meanwhile.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using FairyGUI;
using UnityEngine;

// UI界面类
public class TowerView : TabBase
{
    /// <summary>
    /// Virtual list of floor rows; each row item holds a List_LevelBtn with _levelsPerItem buttons,
    /// and row 0 carries the highest floors.
    /// </summary>
    private GList _towerList;
    /// <summary>
    /// Background list with the same row count, scrolled by OnScroll at half the offset of
    /// _towerList.
    /// </summary>
    private GList _towerBgList;
    
    /// <summary>
    /// Ability picker opened by a team's skill button; OnSelectSkill moves it vertically next to
    /// that team.
    /// </summary>
    private GComponent _selectSkillComp;
    private GTextField _towerLevelText;
    private GTextField _towerSuggestLevelText;

    private GTextField _enemyPowerText;
    private GTextField _ownPowerText;

    private GTextField _levelBuffDescText;
    private GTextField _startText;
    private GLoader _buffLoader;

    /// <summary>
    /// Pooled team items rebuilt by RefreshOwnTeamList, one per team up to MaxTeamNumber.
    /// </summary>
    private GList _ownTeamList;
    /// <summary>
    /// Enemy groups of the selected floor; on boss floors its numItems is both the pick limit and
    /// the required team count.
    /// </summary>
    private GList _enemyList;
    private GList _rewardList;
    private GList _abilityList;

    private GButton _startBattleBtn;
    private GButton _autoBattleBtn;

    // 页面
    private Controller _waitController;
    private Controller _showTeamController;

    // 选择的队伍
    private Controller _selectShowTeamController;
    /// <summary>
    /// Index 1 shows the ability picker; RemoveSkill and OnClickSkill set it back to 0 after
    /// changing a team.
    /// </summary>
    private Controller _abilityMenuController;

    /// <summary>
    /// Set to 1 only while the start transition and the one-second wait after it run.
    /// </summary>
    private Controller _startFightController;

    private Transition _startFightTransition;

    /// <summary>
    /// Show-team slot buttons; slot 0 is never locked, while RefreshShowTeamButtonLock locks slots
    /// 1 and 2 when MaxTeamNumber is below 2 and 3.
    /// </summary>
    private GButton _btnShowTeam0;
    private GButton _btnShowTeam1;
    private GButton _btnShowTeam2;

    /// <summary>
    /// Floor count from the config, read once in InitComponent; the row math in SetupTowerList and
    /// RenderTowerItem and the scroll position in SelectNewestLevel all depend on it.
    /// </summary>
    private int _totalTowerLevels;
    
    /// <summary>
    /// Floors whose config StageType equals 1 are handled as boss floors: multi-team picks, every
    /// enemy group shown, auto battle disabled. No floor selected (-1 or 0) or a missing config
    /// entry counts as not a boss floor.
    /// </summary>
    private bool IsSelectedBossLevel()
    {
        if (_selectedLevel <= 0) return false;
        var detail = LubanManager.Instance.GetTowerDetail(_selectedLevel);
        return detail != null && detail.StageType == 1;
    }
    /// <summary>
    /// UI items of the own-team list, position i matching team key i; cleared and refilled on each
    /// RefreshOwnTeamList call.
    /// </summary>
    private List<GComponent> _teamList = new();
    /// <summary>
    /// Picked team indexes in click order; that order sets the numbers from RefreshHighlightText
    /// and the list handed to EnterStage.
    /// </summary>
    private List<int> _selectTeam = new();
    private int _levelsPerItem = 5;
    /// <summary>
    /// -1 means no floor chosen yet; RefreshLevelInfo returns early in that case.
    /// </summary>
    private int _selectedLevel = -1;

    /// <summary>
    /// Team whose ability the picker edits; -1 makes RemoveSkill and OnClickSkill do nothing.
    /// </summary>
    private int _curSelectTeamAbilityIndex = -1;

    // 强制退出状态（按 showTeamIndex 存储）
    private List<bool> _forceEnds = new(new bool[3]);

    // 初始化
    public TowerView(GComponent panel)
    {
        // contentPane and _menu point at the same panel; InitComponent must run after they are set
        // because it looks every child up on _menu.
        contentPane = panel;
        _menu = panel;
        InitComponent();
    }
    
    /// <summary>
    /// Resets to slot 0, redraws the rows, jumps to the player's current floor, then reapplies slot
    /// locks and the slot change before clearing any team pick, so each visit starts with nothing
    /// selected.
    /// </summary>
    public void Show()
    {
        _menu.visible = true;
        
        _selectShowTeamController.selectedIndex = 0;
        
        RefreshTowerList();
        SelectNewestLevel();
        
        RefreshShowTeamButtonLock();
        OnSelectShowTeamChanged();
        
        UnselectOwnTeam();
    }

    public void Hide()
    {
        _menu.visible = false;
    }

    // 注册事件
    protected override void RegisterListener()
    {
        // RefreshTeam, battle start and battle end all rebuild the own-team list so state badges
        // stay current; ForceEndBattle feeds _forceEnds, which StartTowerBattle checks after its
        // transition.
        EventManager.Instance.RegisterEvent(EventType.RefreshTeam, RefreshOwnTeamList);
        EventManager.Instance.RegisterEvent(EventType.OnBattleStart, OnBattleStart);
        EventManager.Instance.RegisterEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RegisterEvent<int>(EventType.ForceEndBattle, SetForceEnd);
        EventManager.Instance.RegisterEvent(EventType.OnCompleteTowerLevel, OnCompleteTowerLevel);
    }

    // 取消事件注册
    protected override void UnRegisterListener()
    {
        // Mirrors RegisterListener one to one, with the same handlers and type arguments.
        EventManager.Instance.RemoveEvent(EventType.RefreshTeam, RefreshOwnTeamList);
        EventManager.Instance.RemoveEvent(EventType.OnBattleStart, OnBattleStart);
        EventManager.Instance.RemoveEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RemoveEvent<int>(EventType.ForceEndBattle, SetForceEnd);
        EventManager.Instance.RemoveEvent(EventType.OnCompleteTowerLevel, OnCompleteTowerLevel);
    }
    private void OnBattleStart()
    {
        RefreshOwnTeamList();
    }
    private void OnBattleEnd(bool isWin)
    {
        RefreshOwnTeamList();
    }
    
    /// <summary>
    /// After a floor is completed the rows are redrawn and the selection moves to the current
    /// TowerProgress floor.
    /// </summary>
    private void OnCompleteTowerLevel()
    {
        RefreshTowerList();
        SelectNewestLevel();
    }
    
    #region 初始化界面组件

    private void InitComponent()
    {
        // Closing hides every center view through UIManager, not only this panel.
        _menu.GetChild("Btn_Close").asButton.onClick.Add(() =>
        {
            UIManager.Instance.HideAllCenterViews();
        });
        _towerList = _menu.GetChild("List_Tower").asList;
        _towerBgList = _menu.GetChild("List_TowerBg").asList;
        // Scrolling the floor list drives the background list; see OnScroll.
        _towerList.scrollPane.onScroll.Add(OnScroll);
        
        _towerLevelText = _menu.GetChild("Text_TowerLevel").asTextField;
        _towerSuggestLevelText = _menu.GetChild("Text_Level").asTextField;

        _enemyPowerText = _menu.GetChild("Text_EnemyPower").asTextField;
        _levelBuffDescText = _menu.GetChild("Text_FloorDesc").asTextField;
        _buffLoader = _menu.GetChild("Loader_Buff").asLoader;
        
        _ownPowerText = _menu.GetChild("Text_Power").asTextField;

        _startText = _menu.GetChild("Text_Start").asTextField;
        _ownTeamList = _menu.GetChild("List_OwnTeam").asList;
        _startBattleBtn = _menu.GetChild("Btn_StartBattle").asButton;
        _enemyList = _menu.GetChild("List_EnemyList").asList;
        _rewardList = _menu.GetChild("List_Reward").asList;
        _startBattleBtn.onClick.Add(() =>
        {
            OnStartBattle(false);
        });
        _autoBattleBtn = _menu.GetChild("Btn_AutoBattle").asButton;
        _autoBattleBtn.onClick.Add(() =>
        {
            OnStartBattle(true);
        });

        _waitController = _menu.GetController("Watting");
        _selectShowTeamController = _menu.GetController("ShowTeam");
        _selectShowTeamController.onChanged.Add(OnSelectShowTeamChanged);
        _btnShowTeam0 = _menu.GetChild("Btn_ShowTeam0").asButton;
        _btnShowTeam1 = _menu.GetChild("Btn_ShowTeam1").asButton;
        _btnShowTeam2 = _menu.GetChild("Btn_ShowTeam2").asButton;
        
        // Must be read before SetupTowerList, which derives the row count from it.
        _totalTowerLevels = LubanManager.Instance.GetAllTowerDetail().Count;
        _selectSkillComp = _menu.GetChild("Comp_ChooseAbility").asCom;
        _abilityList = _selectSkillComp.GetChild("PassiveSkill").asList;
        _abilityMenuController = _menu.GetController("AbilityMenu");
        _startFightController = _menu.GetController("StartFight");
        _startFightTransition = _menu.GetTransition("StartFight");

        SetupTowerList();
    }

    private void SetupTowerList()
    {
        // Rows are ceil(floors / 5): 23 floors give ceil(4.6) = 5 rows, the last one partly empty.
        // Both lists get the same count so the background can follow the floor list.
        int totalItems = Mathf.CeilToInt((float)_totalTowerLevels / _levelsPerItem);

        // 设置为虚拟列表
        _towerList.SetVirtual();
        _towerList.itemRenderer = RenderTowerItem;
        _towerList.numItems = totalItems;

        _towerBgList.SetVirtual();
        _towerBgList.itemRenderer = RenderTowerBg;
        _towerBgList.numItems = totalItems;
    }

    //渲染关卡列表
    private void RenderTowerItem(int index, GObject obj)
    {
        var itemComp = obj.asCom;

        var levelBtnList = itemComp.GetChild("List_LevelBtn") as GList;

        // Every row always has five buttons; floors outside 1.._totalTowerLevels are hidden below
        // rather than removed.
        levelBtnList.numItems = _levelsPerItem;
        
        // Rows are reversed so index 0 is the top row with the highest floors. With 23 floors and
        // 5 rows, index 0 gives actualIndex 4 and levelStart 25, so the buttons are 25..21 with 25
        // and 24 hidden; index 4 gives actualIndex 0 and floors 5..1.
        int actualIndex = Mathf.CeilToInt((float)_totalTowerLevels / _levelsPerItem) - 1 - index; //实际下标
        int levelStart = (actualIndex + 1) * _levelsPerItem;

        // 渲染每个关卡按钮
        for (int i = 0; i < _levelsPerItem; i++)
        {
            // Within a row the buttons count down, child 0 holding the highest floor.
            int level = (levelStart - i);
            var childIndex = i;

            var levelBtn = levelBtnList.GetChildAt(childIndex).asButton;

            if (level > 0 && level <= _totalTowerLevels)
            {
                levelBtn.visible = true;
                levelBtn.title = level.ToString();
                // The floor number is kept in data for OnLevelBtnClickFromList to read back.
                levelBtn.data = level;

                RefreshLevelBtnStatus(levelBtn, level);
                // Selection is recomputed on every render, so RefreshVirtualList is enough to move
                // the highlight.
                levelBtn.selected = (level == _selectedLevel);
            }
            else
            {
                levelBtn.visible = false;
            }
        }

        // Virtual list items are recycled and rerendered, so the click handler is cleared before
        // adding it, keeping one handler per row list.
        levelBtnList.onClickItem.Clear();

        levelBtnList.onClickItem.Add(OnLevelBtnClickFromList);
    }

    private void OnLevelBtnClickFromList(EventContext context)
    {
        // A click on an item without a floor number in data is ignored.
        var button = context.data as GButton;
        if(button == null || button.data == null)
            return;

        int level = (int)button.data;

        // Floors in state 1 can't be selected; RefreshLevelBtnStatus also makes those buttons
        // untouchable.
        if(PlayerDataManager.Instance.GetTowerLevelState(level) == 1)
        {
            return;
        }
        
        _selectedLevel = level;

        RefreshLevelInfo();
        
        RefreshTowerListSelection();
    }
    
    private void RenderTowerBg(int index, GObject obj)
    {
        
    }
    
    /// <summary>
    /// The Status controller index equals the level state from player data; state 1 blocks touch.
    /// </summary>
    private void RefreshLevelBtnStatus(GButton btn, int level)
    {
        int status = PlayerDataManager.Instance.GetTowerLevelState(level);
        
        btn.GetController("Status").selectedIndex = status;
        
        btn.touchable = (status != 1);
    }
    
    private void OnScroll(EventContext eventData)
    {
        // The background moves at half the floor list's offset: 400 px scrolled shifts it 200 px.
        _towerBgList.scrollPane.posY = _towerList.scrollPane.posY * 0.5f;
    }

    private void RefreshTowerList()
    {
        _towerList.RefreshVirtualList();
        _towerBgList.RefreshVirtualList();
    }

    private void SelectNewestLevel()
    {
        // TowerProgress is clamped into 1.._totalTowerLevels before use.
        int newestLevel = PlayerDataManager.Instance.PlayerData.TowerProgress;

        if (newestLevel > _totalTowerLevels)
        {
            newestLevel = _totalTowerLevels;
        }

        if (newestLevel <= 0)
        {
            newestLevel = 1; // 防呆：默认选中第一关
            Debug.LogWarning("TowerProgress 异常重置为 0，已修正为 1。可能是存档数据问题或 Tower 解锁时初始化时机导致。");
        }

        _selectedLevel = newestLevel;
        
        RefreshLevelInfo();
        
        RefreshTowerListSelection();
        
        // The highest floors sit at the top, so percY 1 scrolls to the bottom row holding floors
        // 1-3 and 0 scrolls to the top for the last three floors.
        if(newestLevel > 0 && newestLevel <= 3)
        {
            _towerList.scrollPane.SetPercY(1f, false);
        }
        else
        {
            if(newestLevel >= _totalTowerLevels - 2)
            {
                _towerList.scrollPane.SetPercY(0f, false);
            }
            else
            {
                // Between the ends the position is linear: with 50 floors and progress 28, percY =
                // 1 - 25 / 44 ≈ 0.43, then clamped to 0..1.
                float percY = 1f - ((newestLevel - 3f) / (_totalTowerLevels - 6f));
                _towerList.scrollPane.SetPercY(Mathf.Clamp01(percY), false);
            }
        }
    }

    private void RefreshTowerListSelection()
    {
        _towerList.RefreshVirtualList();
    }

    /// <summary>
    /// Fills every floor-dependent part of the panel from the TowerDetail config. A missing entry
    /// falls back to floor 1, and the method stops if that is missing too. RefreshEnemyList runs
    /// before UnselectOwnTeam, whose RefreshStartBattleBtn reads _enemyList.numItems for the boss
    /// team count.
    /// </summary>
    private void RefreshLevelInfo()
    {
        if(_selectedLevel < 0)
        {
            return;
        }

        var levelDetail = LubanManager.Instance.GetTowerDetail(_selectedLevel);
        
        if (levelDetail == null)
        {
            Debug.LogError($"无法获取 Tower Detail，level={_selectedLevel}，已重置为 1");
            // The fallback overwrites _selectedLevel, so later steps and the button highlight use
            // floor 1.
            _selectedLevel = 1;
            levelDetail = LubanManager.Instance.GetTowerDetail(_selectedLevel);
            if (levelDetail == null)
            {
                Debug.LogError("Tower level 1 也不存在，请检查 Tower 配置表");
                return;
            }
        }
        
        // 更新楼层buff信息
        _towerLevelText.text = _selectedLevel.ToString();
        _towerSuggestLevelText.text = $"Lv.{levelDetail.ChapLevel}";
        
        RefreshBuffInfo(levelDetail);
        
        // 更新敌人列表
        RefreshEnemyList(levelDetail);
        
        // 更新我方队伍列表
        RefreshOwnTeamList();
        
        // 更新奖励列表
        RefreshRewardList(levelDetail);

        // 刷新关卡按钮状态
        RefreshTowerListSelection();
        
        // The ability picker is rebuilt each time so it lists the player's current skills.
        RefreshAbilityList();
        
        UnselectOwnTeam();
    }

    // 参数是否以百分比显示的表，buffId -> 各参数下标是否为百分比
    private static readonly Dictionary<int, bool[]> TowerBuffParamPercentFlags = new Dictionary<int, bool[]>
    {
        { 1, new[] { true } },
        { 2, new[] { true } },
        { 3, new[] { true } },
        { 4, new[] { true } },
        { 5, new[] { false, true } },
        { 6, new[] { true } },
        { 7, new[] { true } },
        { 8, new[] { false, false } },
        { 9, new[] { true } },
        { 10, new[] { false } },
    };

    /// <summary>
    /// The buff cycles every ten floors: floor 17 uses buff 7, and floor 20 gives 0, which becomes
    /// buff 10, so ids stay in 1..10. The config parameters for the floor become format arguments
    /// in order, each passed through FormatTowerBuffParam.
    /// </summary>
    private void RefreshBuffInfo(cfg.EndGame.TowerDetail detail)
    {
        int levelBuffId = _selectedLevel % 10;
        if (levelBuffId == 0) levelBuffId = 10;

        var buffDetail = LubanManager.Instance.GetTowerBuffDetail(levelBuffId);

        _buffLoader.url = UIPackage.GetItemURL("MainPackage", buffDetail.IconPath);

        System.Collections.Generic.List<float> paramList = LubanManager.Instance.GetTowerBuffParam(levelBuffId, _selectedLevel);
        string desc = LanguageManager.Instance.GetText(buffDetail.DescKey);

        var args = new List<object>();
        if (paramList != null)
        {
            for (int i = 0; i < paramList.Count; i++)
            {
                args.Add(FormatTowerBuffParam(levelBuffId, i, paramList[i]));
            }
        }

        // 6 / 9 特殊固定参数
        if (levelBuffId == 6)
        {
            // Buff 6 gets the constant 10 and buff 9 the constant 8 as one extra argument after
            // the config parameters, so that placeholder comes after the config ones in the text.
            args.Add(10);
        }
        if (levelBuffId == 9)
        {
            args.Add(8);
        }

        // Without arguments the localized text is shown unformatted, leaving any braces in it
        // untouched.
        if (args.Count > 0)
        {
            desc = string.Format(desc, args.ToArray());
        }

        _levelBuffDescText.text = desc;
    }

    // 根据配置表标记决定是否以百分比格式化；否则整数/小数直接显示
    private static object FormatTowerBuffParam(int buffId, int index, float value)
    {
        // Flags come from TowerBuffParamPercentFlags by buff id and parameter index; an unknown id
        // or an index past the array is not a percent. Example: buff 5 index 1 with 0.25 gives
        // "25%", buff 5 index 0 with 1.5 gives "1.50", and 3.0 gives the int 3.
        bool isPercent = false;
        if (TowerBuffParamPercentFlags.TryGetValue(buffId, out bool[] flags) && index < flags.Length)
        {
            isPercent = flags[index];
        }

        if (isPercent)
        {
            // After scaling, F0 drops the fraction by rounding to a whole percent.
            return (value * 100f).ToString("F0") + "%";
        }

        if (value != Mathf.Floor(value))
        {
            return value.ToString("F2");
        }

        // Whole values return a boxed int so string.Format prints them without decimals.
        return (int)value;
    }

    /// <summary>
    /// Rebuilds one pooled item per team slot up to MaxTeamNumber, showing members, ability icon,
    /// cost and power. The pick in _selectTeam is not cleared here, and picked teams show status 0
    /// instead of their state badge.
    /// </summary>
    private void RefreshOwnTeamList()
    {
        _teamList.Clear();
        _ownTeamList.RemoveChildrenToPool();

        int maxTeamNum = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;

        // The same cost limit appears on every item as memberCost/teamCost, where memberCost sums
        // the character Cost of members that resolve to a fighter; members costing 4, 3 and 2 with
        // limit 12 show "9/12".
        int teamCost = PlayerDataManager.Instance.GetTeamCost();

        for (int i = 0; i < maxTeamNum; i++)
        {
            int playerIndex = i + 1;
            // Teams are keyed by their index as a string; a null result is an unused slot.
            var team = FighterManager.Instance.GetTeam(i.ToString());

            var url = UIPackage.GetItemURL("MainPackage", "Stage_TeamItem");
            var item = _ownTeamList.AddItemFromPool(url).asCom;
            
            LanguageManager.Instance.UpdateObjectText(item);
                        
            var memberList = item.GetChild("List_TeamMember").asList;

            // A copy of i is captured because a for loop shares one variable across iterations;
            // without it every lambda would see maxTeamNum.
            int index2 = i;
            GButton selectButton = item.GetChild("Btn_Selected").asButton;
            // Pooled items keep earlier handlers, so each click list is cleared before adding.
            selectButton.onClick.Clear();
            selectButton.onClick.Add(() =>
            {
                OnSelectTeam(index2);
            });

            GButton selectButton2 = item.GetChild("Btn_Long").asButton;
            selectButton2.onClick.Clear();
            selectButton2.onClick.Add(() =>
            {
                OnSelectTeam(index2);
            });

            GButton selectSkillBtn = item.GetChild("Btn_ChooseSKill").asButton;
            selectSkillBtn.onClick.Clear();
            selectSkillBtn.onClick.Add(() =>
            {
                OnSelectSkill(index2);
            });
            
            GLoader skillLoader = item.GetChild("Loader_PlayerSkill").asLoader;

            item.GetChild("Text_TeamNum").asTextField.text = playerIndex.ToString();
            
            var statusController = item.GetController("Status");
            
            int memberCost = 0;
            int battlePower = 0;
            if (team == null)
            {
                // An empty slot clears every member icon, rank and level text left on the pooled
                // item.
                for (int j = 0; j < memberList.numChildren; j++)
                {
                    GComponent memberItem = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                    memberItem.GetChild("icon").asLoader.url = "";
                    UIUtils.SetRank(memberItem, 0);
                    memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = "";
                }

                skillLoader.url = null;
                statusController.selectedIndex = 0;
            }
            else
            {
                var members = team.TeamMembersId;
                // PlayerSkillId -1 means no ability is set; RemoveSkill writes that value.
                if (team.PlayerSkillId != -1)
                {
                    var skillDetail = LubanManager.Instance.GetBattleBuffDetail(team.PlayerSkillId);

                    skillLoader.url = UIPackage.GetItemURL("MainPackage", skillDetail.IconPath);
                }
                else
                {
                    skillLoader.url = null;
                }

                for (int j = 0; j < members.Count; j++)
                {
                    var id = members[j];
                    
                    if (id == null)
                    {
                        continue;
                    }
                    var fighter = FighterManager.Instance.GetFighter(id);
                    if (fighter != null)
                    {
                        GComponent memberItem = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                        
                        var characterId = fighter.Type; // 角色 ID
                            
                        var characterDetail = LubanManager.Instance.GetCharacterDetail(characterId);

                        string iconPath = UIPackage.GetItemURL("MainPackage", "Icon_" + characterDetail.Path);
                            
                        memberItem.asCom.GetChild("icon").asLoader.url = iconPath;
                        UIUtils.SetRank(memberItem, fighter.Rank);
                        
                        memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = fighter.Level.ToString();
                        
                        //计算消耗
                        memberCost += characterDetail.Cost;
                    }
                    else
                    {
                        GComponent memberItem = memberList.GetChildAt(j).asCom.GetChild("Comp_Icon").asCom;
                        memberItem.GetChild("icon").asLoader.url = "";
                        UIUtils.SetRank(memberItem, 0);
                        memberList.GetChildAt(j).asCom.GetChild("Text_Level").asTextField.text = "";
                    }
                }

                battlePower = team.TeamPowerCalculate();
            
                // A picked team shows status 0 whatever its state, matching what OnSelectTeam sets
                // on click.
                if(_selectTeam.Contains(i))
                {
                    statusController.selectedIndex = 0;
                }
                else
                {
                    switch(team.State)
                    {
                        case TeamState.Idle:
                            statusController.selectedIndex = 0;
                            break;
                        case TeamState.Battle:
                            statusController.selectedIndex = 1;
                            
                            // A battling team also shows which show-team slot it occupies.
                            item.GetController("ShowTeam").selectedIndex = team.ShowTeamIndex;
                            
                            break;
                        case TeamState.Explore:
                            statusController.selectedIndex = 2;
                            break;
                        default:
                            break;
                    }
                }
            }
            
            item.GetChild("Text_Cost").asTextField.text = memberCost.ToString() + "/" + teamCost.ToString();
            
            // Items use TextUtil.FormatNumberToKm, while the picked total in RefreshPowerText uses
            // FormatNumberWithCommas.
            item.GetChild("Text_Power").asTextField.text = TextUtil.FormatNumberToKm(battlePower);
            
            _teamList.Add(item);
        }
    }

    /// <summary>
    /// Toggles a team in _selectTeam, ignoring teams with no member. Boss floors allow several
    /// picks up to the enemy group count and number them in pick order; other floors keep at most
    /// one, replacing the previous pick. Power text and the start button are refreshed at the end.
    /// </summary>
    private void OnSelectTeam(int index)
    {
        if (!CheckTeamHasFighter(index))
        {
            return;
        }
        
        if(IsSelectedBossLevel())
        {
            // 多选：切换当前队伍的选中状态
            if(_selectTeam.Contains(index))
            {
                // 已选中，取消选中
                _teamList[index].asCom.GetController("button").selectedIndex = 0;
                _selectTeam.Remove(index);
                RefreshHighlightText();
                RefreshTeamStatus(index);
            }
            else 
            {
                // 未选中，检查是否超出敌人数量限制
                int maxSelect = _enemyList.numItems; // 敌人列表有多少项，就能选多少个队伍
                // With 3 enemy groups and 3 teams picked, a fourth pick returns before anything
                // changes, so power and start button stay as they were.
                if(_selectTeam.Count >= maxSelect)
                {
                    // 达到上限，不允许再选
                    return;
                }
                
                _teamList[index].asCom.GetController("button").selectedIndex = 1;
                _selectTeam.Add(index);
                RefreshHighlightText();
                // A picked team drops its state badge and shows the current slot index, previewing
                // where it will fight.
                _teamList[index].asCom.GetController("Status").selectedIndex = 0;
                _teamList[index].asCom.GetController("ShowTeam").selectedIndex = _selectShowTeamController.selectedIndex;
            }
            
            // Teams already fighting in the current slot are flagged, since starting ends that
            // slot's battle through ForceEndSelectShowTeam.
            if (_selectTeam.Count >= 1)
            {
                int selectedTeamIndex = _selectShowTeamController.selectedIndex;
                for (int i = 0; i < _teamList.Count; i++)
                {
                    var team = FighterManager.Instance.GetTeam(i.ToString());
                    
                    if (team != null && team.State == TeamState.Battle && 
                        team.ShowTeamIndex == selectedTeamIndex)
                    {
                        _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 1;
                    }
                }
            }
        }
        else
        {
            // 单选：先清空所有选中的队伍
            if(_selectTeam.Contains(index))
            {
                _teamList[index].asCom.GetController("button").selectedIndex = 0;
                _selectTeam.Remove(index);
                RefreshTeamStatus(index);
            }
            else
            { 
                // Earlier picks get their state badges back before the list is cleared, because
                // RefreshTeamStatus needs their indexes.
                foreach (var selectedIndex in _selectTeam)
                {
                    RefreshTeamStatus(selectedIndex);
                }
                _selectTeam.Clear();
                
                foreach (var item in _teamList)
                {
                    item.asCom.GetController("button").selectedIndex = 0;
                }
                
                _teamList[index].asCom.GetController("button").selectedIndex = 1;
                // A single pick shows the start-fight text instead of a pick number.
                _teamList[index].GetChild("Text_HighlightText").asTextField.text = LanguageManager.Instance.GetText("Stage/StartFight");
                _selectTeam.Add(index);
                _teamList[index].asCom.GetController("Status").selectedIndex = 0;
                _teamList[index].asCom.GetController("ShowTeam").selectedIndex = _selectShowTeamController.selectedIndex;
            }
            if (_selectTeam.Count >= 1)
            {
                int selectedTeamIndex = _selectShowTeamController.selectedIndex;
                for (int i = 0; i < _teamList.Count; i++)
                {
                    var team = FighterManager.Instance.GetTeam(i.ToString());
                    
                    if (team != null && team.State == TeamState.Battle && 
                        team.ShowTeamIndex == selectedTeamIndex)
                    {
                        _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 1;
                    }
                }
            }
            else
            {
                // With nothing picked, all ShowFlag marks are cleared.
                for (int i = 0; i < _teamList.Count; i++)
                {
                    _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 0;
                }
            }
        }

        RefreshPowerText();
        RefreshStartBattleBtn();
    }
    
    /// <summary>
    /// Labels picks by position: with _selectTeam = [2, 0], team 2 gets number 1 and team 0 number
    /// 2 in the SelectTeamBoss text.
    /// </summary>
    private void RefreshHighlightText()
    {
        var text = LanguageManager.Instance.GetText("Stage/SelectTeamBoss");
        for (int i = 0; i < _selectTeam.Count; i++)
        {
            int teamIndex = _selectTeam[i];

            _teamList[teamIndex].GetChild("Text_HighlightText").asTextField.text = string.Format(text, i + 1);
        }
    }

    private void RefreshPowerText()
    {
        if(_selectTeam.Count == 0)
        {
            _ownPowerText.text = "0";
            return;
        }
        
        // Sums TeamPowerCalculate over the picked teams; an empty pick returned "0" above.
        int totalPower = 0;
        foreach (var index in _selectTeam)
        {
            var team = FighterManager.Instance.GetTeam(index.ToString());

            totalPower += team.TeamPowerCalculate();
        }

        _ownPowerText.text = (TextUtil.FormatNumberWithCommas(totalPower));
    }

    /// <summary>
    /// True only when at least one team is picked and every picked team has a member.
    /// </summary>
    private bool CheckTeamAvailable()
    {
        if(_selectTeam.Count == 0)
        {
            return false;
        }

        foreach (var index in _selectTeam)
        {
            if(!CheckTeamHasFighter(index))
            {
                return false;
            }
        }
        
        return true;
    }
    
    // 检查队伍是否有角色
    private bool CheckTeamHasFighter(int teamNum)
    {
        // A team counts as having a fighter when any member id differs from ""; a missing team has
        // none.
        var team = FighterManager.Instance.GetTeam(teamNum.ToString());
        if (team == null)
        {
            return false;
        }
        
        int memberCount = 0;
        foreach (var id in team.TeamMembersId)
        {
            if(id != "")
            {
                memberCount++;
            }
        }
        return memberCount > 0;
    }

    /// <summary>
    /// Start is enabled only on the current TowerProgress floor; other floors show the cleared text
    /// and stay grey. On the current floor the picked count must equal the need (one team, or one
    /// per enemy group on boss floors) and all picks must be usable; otherwise the label shows the
    /// count, e.g. "(1 / 3)". Auto battle follows the start button but is always off on boss
    /// floors.
    /// </summary>
    private void RefreshStartBattleBtn()
    {
        // 根据选择的队伍是否可以战斗来设置按钮状态
        bool isGrey;
        bool isBossLevel = IsSelectedBossLevel();
        int needTeamCount = isBossLevel ? _enemyList.numItems : 1;
        if (_selectedLevel != PlayerDataManager.Instance.PlayerData.TowerProgress)
        {
            isGrey = true;
            _startText.text = LanguageManager.Instance.GetText("Tower/Clear");
        }
        else
        {
            bool teamAvailable = CheckTeamAvailable();
            bool countMatch = (needTeamCount == _selectTeam.Count);
            bool ready = teamAvailable && countMatch;
            isGrey = !ready;
            _startText.text = ready ? LanguageManager.Instance.GetText("Stage/StartFight")
                : $"({_selectTeam.Count} / {needTeamCount})";
        }
        _startBattleBtn.grayed = isGrey;
        _startBattleBtn.touchable = !isGrey;
        _autoBattleBtn.grayed = isGrey || isBossLevel;
        _autoBattleBtn.touchable = !isGrey && !isBossLevel;
    }

    // 取消选中我方队伍并清空
    private void UnselectOwnTeam()
    {
        // Every item loses its pick highlight and label and gets its state badge back before
        // _selectTeam is emptied; power and the start button then reflect the empty pick.
        foreach (var item in _teamList)
        {
            item.asCom.GetController("button").selectedIndex = 0;
            item.GetChild("Text_HighlightText").asTextField.text = "";
            
            int index = _teamList.IndexOf(item);
            RefreshTeamStatus(index);
        }
        
        _selectTeam.Clear();
        RefreshPowerText();
        RefreshStartBattleBtn();
    }
    
    // 更新我方队伍状态
    private void RefreshTeamStatus(int index)
    {
        // Out-of-range indexes are ignored and a missing team shows as idle. Controller indices: 0
        // idle, 1 battle, 2 explore.
        if (index < 0 || index >= _teamList.Count)
        {
            return;
        }
        
        var team = FighterManager.Instance.GetTeam(index.ToString());
        var status = _teamList[index].asCom.GetController("Status");
        
        switch (team?.State ?? TeamState.Idle)
        {
            case TeamState.Idle:
                status.selectedIndex = 0;
                break;
            case TeamState.Battle:
                status.selectedIndex = 1;
                _teamList[index].asCom.GetController("ShowTeam").selectedIndex = team.ShowTeamIndex;
                break;
            case TeamState.Explore:
                status.selectedIndex = 2;
                break;
        }
    }

    /// <summary>
    /// Slot 1 unlocks at two teams and slot 2 at three; the Lock controller is 0 when open and 1
    /// when locked. Slot 0 is left alone.
    /// </summary>
    private void RefreshShowTeamButtonLock()
    {
        int maxTeamNum = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        
        if (_btnShowTeam1 != null)
        {
            _btnShowTeam1.grayed = (maxTeamNum < 2);
            _btnShowTeam1.touchable = (maxTeamNum >= 2);
            _btnShowTeam1.GetController("Lock").selectedIndex = (maxTeamNum >= 2) ? 0 : 1;
        }
        
        if (_btnShowTeam2 != null)
        {
            _btnShowTeam2.grayed = (maxTeamNum < 3);
            _btnShowTeam2.touchable = (maxTeamNum >= 3);
            _btnShowTeam2.GetController("Lock").selectedIndex = (maxTeamNum >= 3) ? 0 : 1;
        }
    }

    /// <summary>
    /// Runs on every slot change and from Show. A slot at or past MaxTeamNumber falls back to 0,
    /// e.g. slot 2 with two teams. Any current pick is dropped, because picks show the slot index
    /// they were made under.
    /// </summary>
    private void OnSelectShowTeamChanged()
    {
        int maxTeamNum = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        
        if (_selectShowTeamController.selectedIndex >= maxTeamNum)
        {
            _selectShowTeamController.selectedIndex = 0;
        }
        
        if (_selectTeam.Count > 0)
        {
            UnselectOwnTeam();
        }
        
        foreach (var index in _selectTeam)
        {
            _teamList[index].asCom.GetController("ShowTeam").selectedIndex = _selectShowTeamController.selectedIndex;
        }
        
        int selectedTeamIndex = _selectShowTeamController.selectedIndex;
        
        if (_selectTeam.Count >= 1)
        {
            for (int i = 0; i < _teamList.Count; i++)
            {
                var team = FighterManager.Instance.GetTeam(i.ToString());
                
                if (team != null && team.State == TeamState.Battle && 
                    team.ShowTeamIndex == selectedTeamIndex)
                {
                    _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 1;
                }
                else
                {
                    _teamList[i].asCom.GetController("ShowFlag").selectedIndex = 0;
                }
            }
        }
    }
    
    /// <summary>
    /// Normal floors show only the first enemy group; boss floors show every group in
    /// EnemyIDAndLevel. Each group has up to four enemies, with an id of -1 marking an empty seat,
    /// and each present enemy is built at the group's level to add its power. The header shows the
    /// integer average per group: groups of 900, 1200 and 1500 show 1200.
    /// </summary>
    private void RefreshEnemyList(cfg.EndGame.TowerDetail detail)
    {
        _enemyList.RemoveChildrenToPool();

        int powerSum = 0;
        int enemyGroupCount = IsSelectedBossLevel() ? detail.EnemyIDAndLevel.Count : 1;
        for (int i = 0; i < enemyGroupCount; i++)
        {
            var enemy = detail.EnemyIDAndLevel[i];
            int teamIndex = i + 1;

            var url = UIPackage.GetItemURL("MainPackage", "Tower_EnemyItem");
            var item = _enemyList.AddItemFromPool(url).asCom;
            var memberList = item.GetChild("List_TeamMember").asList;

            item.GetChild("Text_TeamNum").asTextField.text = teamIndex.ToString();

            var detailInfo = LubanManager.Instance.GetEnemyDetail(enemy.Id);
            int powerInThisTeam = 0;

            if (detailInfo.Enemy1ID != -1)
            {
                var fighter = FighterObject.CreateFromEnemyDetail(detailInfo, 1, enemy.Level);
                powerInThisTeam += FighterPowerCalculator.CalculateTotalFighterPower(fighter);

                var characterDetail = LubanManager.Instance.GetCharacterDetail(detailInfo.Enemy1ID);
                var iconPath = UIPackage.GetItemURL("MainPackage", characterDetail.IconPath);
                memberList.GetChildAt(0).icon = iconPath;
            }

            if (detailInfo.Enemy2ID != -1)
            {
                var fighter = FighterObject.CreateFromEnemyDetail(detailInfo, 2, enemy.Level);
                powerInThisTeam += FighterPowerCalculator.CalculateTotalFighterPower(fighter);

                var characterDetail = LubanManager.Instance.GetCharacterDetail(detailInfo.Enemy2ID);
                var iconPath = UIPackage.GetItemURL("MainPackage", characterDetail.IconPath);
                memberList.GetChildAt(1).icon = iconPath;
            }

            if (detailInfo.Enemy3ID != -1)
            {
                var fighter = FighterObject.CreateFromEnemyDetail(detailInfo, 3, enemy.Level);
                powerInThisTeam += FighterPowerCalculator.CalculateTotalFighterPower(fighter);

                var characterDetail = LubanManager.Instance.GetCharacterDetail(detailInfo.Enemy3ID);
                var iconPath = UIPackage.GetItemURL("MainPackage", characterDetail.IconPath);
                memberList.GetChildAt(2).icon = iconPath;
            }

            if (detailInfo.Enemy4ID != -1)
            {
                var fighter = FighterObject.CreateFromEnemyDetail(detailInfo, 4, enemy.Level);
                powerInThisTeam += FighterPowerCalculator.CalculateTotalFighterPower(fighter);

                var characterDetail = LubanManager.Instance.GetCharacterDetail(detailInfo.Enemy4ID);
                var iconPath = UIPackage.GetItemURL("MainPackage", characterDetail.IconPath);
                memberList.GetChildAt(3).icon = iconPath;
            }

            powerSum += powerInThisTeam;
        }
        
        int powerAverage = enemyGroupCount > 0 ? powerSum / enemyGroupCount : 0;
        _enemyPowerText.text = (TextUtil.FormatNumberToKm(powerAverage));
    }

    /// <summary>
    /// Returns reward items to the pool and refills them: each distinct equipment id once, then
    /// materials with their amounts, then gold and experience books from fixed item ids 1 and 2
    /// with the floor's amounts.
    /// </summary>
    private void RefreshRewardList(cfg.EndGame.TowerDetail detail)
    {
        // Counts are blanked before pooling so a reused item never shows an old number.
        for (int i = 0; i < _rewardList.numChildren; i++)
        {
            var child = _rewardList.GetChildAt(i).asButton;
            if (child.GetChild("Text_Num") != null)
            {
                child.GetChild("Text_Num").asTextField.text = "";
            }
        }
        
        _rewardList.RemoveChildrenToPool();

        var eqIdSet = new HashSet<int>();
        foreach (var eq in detail.RewardListEquipment)
        {
            // An equipment id listed twice is shown once, with the first entry's rarity.
            if(eqIdSet.Contains(eq.Id))
                continue;
            eqIdSet.Add(eq.Id);
            var e = LubanManager.Instance.GetEquipmentDetail(eq.Id);
            if (e == null)
            {
                Debug.LogError($"Tower表的奖励参数有问题，装备ID：{eq.Id}");
                continue;
            }
            
            int displayRare;
            
            // EqRarity 1 and 2 force display rarity 5 and 6; other equipment uses the configured
            // rarity plus one, so 3 shows 4.
            if (e.EqRarity == 1)
            {
                displayRare = 5;
            }
            else if (e.EqRarity == 2)
            {
                displayRare = 6;
            }
            else
            {
                displayRare = eq.Rarity + 1; // 配的是0-8，显示 +1
            }

            var btn = _rewardList.AddItemFromPool().asButton;
            btn.GetChild("Text_Num").asTextField.text = "";
            
            UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, e);
            UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, displayRare);

            btn.onRollOver.Clear();
            // The hover passes the floor's ChapLevel and the display rarity, so the tooltip
            // matches what the item shows.
            btn.onRollOver.Add(() =>
            {
                UIManager.Instance.ShowHoverEquipInfoWindow(eq.Id, detail.ChapLevel, displayRare, btn);
            });
            btn.onRollOut.Clear();
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HideEquipInfoWindow();
            });
        }

        foreach (var mat in detail.RewardListMaterial)
        {
            var item = LubanManager.Instance.GetItemDetail(mat.Index);
            if (item == null)
                continue;
            
            var btn = _rewardList.AddItemFromPool().asButton;
            
            UIUtils.SetIcon(btn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, item);
            UIUtils.SetRare(btn.GetChild("Comp_Icon").asCom, true, item.Rare);
            btn.onRollOver.Clear();
            btn.onRollOver.Add(() =>
            {
                UIManager.Instance.ShowItemInfoWindow(mat.Index, btn);
            });
            btn.onRollOut.Clear();
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HideItemInfoWindow();
            });

            btn.GetChild("Text_Num").asTextField.text = mat.Amount.ToString();
        }
        
        //添加显示金币 和 角色经验书
        var goldItem = LubanManager.Instance.GetItemDetail(1);
        var goldBtn = _rewardList.AddItemFromPool().asButton;
        UIUtils.SetIcon(goldBtn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, goldItem);
        goldBtn.GetChild("Text_Num").asTextField.text = detail.GoldReward.ToString();
        // Gold and experience items get no tooltip; clearing removes handlers a pooled item may
        // still carry.
        goldBtn.onRollOver.Clear();
        goldBtn.onRollOut.Clear();
        
        var expItem = LubanManager.Instance.GetItemDetail(2);
        var expBtn = _rewardList.AddItemFromPool().asButton;
        UIUtils.SetIcon(expBtn.GetChild("Comp_Icon").asCom.GetChild("icon").asLoader, expItem);
        expBtn.GetChild("Text_Num").asTextField.text = detail.ExpBookReward.ToString();
        expBtn.onRollOver.Clear();
        expBtn.onRollOut.Clear();
    }

    /// <summary>
    /// Checks, in order, for a picked team out exploring and for one fighting in another slot;
    /// either case asks for confirmation before StartTowerBattle, and only the first exploring team
    /// found is recalled.
    /// </summary>
    private async void OnStartBattle(bool isAuto)
    {
        if (_selectTeam.Count == 0 || !CheckTeamAvailable())
        {
            return;
        }

        // 检查探索状态队伍
        int exploreTeamIndex = -1;
        foreach (var teamIndex in _selectTeam)
        {
            var checkTeam = FighterManager.Instance.GetTeam(teamIndex.ToString());
            if (checkTeam != null && checkTeam.State == TeamState.Explore)
            {
                exploreTeamIndex = teamIndex;
                break;
            }
        }

        if (exploreTeamIndex != -1)
        {
            UIManager.Instance.ShowOptionWindow(
                LanguageManager.Instance.GetText("Explore/CurExplore"),
                () =>
                {
                    // Stage -1 means the team isn't deployed; otherwise its exploration reward is
                    // claimed before the recall, and the battle starts either way.
                    int stageIndex = ExploreManager.Instance.GetTeamDeployedStage(exploreTeamIndex);
                    if (stageIndex != -1)
                    {
                        ExploreManager.Instance.ClaimReward(stageIndex);
                        ExploreManager.Instance.RecallTeamByTeamIndex(exploreTeamIndex);
                    }
                    StartTowerBattle(isAuto);
                }
            );
            return;
        }

        // 检查已上阵队伍
        int selectedTeamIndex = _selectShowTeamController.selectedIndex;
        bool hasConflict = false;
        
        // A team already fighting in the current slot is not a conflict, since StartTowerBattle
        // ends that slot's battle first.
        foreach (var teamIndex in _selectTeam)
        {
            var checkTeam = FighterManager.Instance.GetTeam(teamIndex.ToString());
            if (checkTeam != null && checkTeam.State == TeamState.Battle && 
                checkTeam.ShowTeamIndex != selectedTeamIndex)
            {
                hasConflict = true;
                break;
            }
        }

        if (hasConflict)
        {
            UIManager.Instance.ShowOptionWindow(
                LanguageManager.Instance.GetText("Explore/DeployInBattle"),
                () => StartTowerBattle(isAuto)
            );
            return;
        }

        StartTowerBattle(isAuto);
    }

    /// <summary>
    /// Copies the pick and checks it against the slot, then waits while the slot is entering or
    /// exiting, showing the wait screen. It ends the slot's battle and plays the start transition
    /// plus one second. Finally it enters the tower stage with the picked teams and hides the
    /// panel. The demo build returns at once.
    /// </summary>
    private async void StartTowerBattle(bool isAuto)
    {
        if(GlobalConfig.IsDemo)
        {
            return;
        }

        int showTeamIndex = _selectShowTeamController.selectedIndex;
        // A copy is taken so changes to _selectTeam during the awaits don't alter the teams
        // entered.
        var idList = _selectTeam.ToList();
        
        // 防呆检查：点击开始时校验当前选择是否可用
        if (!GlobalStageManager.Instance.SimulateTowerConflictAfterForceEnd(showTeamIndex, idList))
        {
            UIManager.Instance.ShowErrorWindow(LanguageManager.Instance.GetText("Tower/RepeatEnterTower"));
            return;
        }

        // 等待上次退出完成
        if (GlobalStageManager.Instance.GetIsEntering(showTeamIndex) || 
            GlobalStageManager.Instance.GetIsExiting(showTeamIndex))
        {
            _waitController.selectedIndex = 1;
            await UniTask.WaitUntil(() => 
                !GlobalStageManager.Instance.GetIsEntering(showTeamIndex) && 
                !GlobalStageManager.Instance.GetIsExiting(showTeamIndex)
            );
            _waitController.selectedIndex = 0;
        }

        // 关掉当前显示队伍战斗
        GlobalStageManager.Instance.ForceEndSelectShowTeam(showTeamIndex);

        // 闪屏过渡
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
        // The flag is cleared after the slot is force-ended, so only a ForceEndBattle arriving
        // during the transition and delay cancels the entry.
        _forceEnds[showTeamIndex] = false;
        _startFightController.selectedIndex = 1;
        _startFightTransition.Play();
        await UniTask.WaitUntil(() => _startFightTransition.playing == false);
        // The second argument ignores time scale, so this is one real second.
        await UniTask.Delay(1000, true);
        _startFightController.selectedIndex = 0;

        if (_forceEnds[showTeamIndex])
            return;

        // 切换到战斗tab进入战斗
        EventManager.Instance.InvokeEvent(EventType.SwitchToBattleTab);
        EventManager.Instance.InvokeEvent(EventType.SwitchShowBattleTeam, showTeamIndex);
        // _selectedLevel is read here, after the awaits, so it is the floor selected when the
        // transition ends.
        GlobalStageManager.Instance.EnterStage(showTeamIndex, StageManagerType.Tower, _selectedLevel,
            idList);

        if(isAuto)
        {
            var manager = GlobalStageManager.Instance
                .GetStageManager(showTeamIndex, StageManagerType.Tower) as TowerManager;
            // Auto mode is set on this slot's tower manager after entering; a failed cast gives
            // null and skips it.
            manager?.SetAutoBattle(true);
        }

        _menu.visible = false;
    }
    
    /// <summary>
    /// Converts the team item's origin to panel coordinates and places the picker 350 px below it,
    /// then remembers the team for RemoveSkill and OnClickSkill.
    /// </summary>
    private void OnSelectSkill(int index)
    {
        // 选这个队伍，显示大招选择菜单
        Vector2 pos = _teamList[index].LocalToGlobal(Vector2.zero);
        Vector2 localSomewhere = _menu.GlobalToLocal(pos);
        
        _selectSkillComp.y = localSomewhere.y + 350;
        _abilityMenuController.selectedIndex = 1;
        _curSelectTeamAbilityIndex = index;
    }
    
    /// <summary>
    /// The first entry removes the ability and one button per owned skill follows; ResizeToFit
    /// sizes the list to its entries.
    /// </summary>
    private void RefreshAbilityList()
    {
        _abilityList.RemoveChildrenToPool();

        var playerSkillList = PlayerDataManager.Instance.GetPlayerSkillIds();

        var removeBtn = _abilityList.AddItemFromPool().asButton;
        removeBtn.GetController("Close").selectedIndex = 1;
        removeBtn.onClick.Clear();
        removeBtn.onClick.Add(RemoveSkill);

        foreach (var id in playerSkillList)
        {
            var btn = _abilityList.AddItemFromPool().asButton;
            var detail = LubanManager.Instance.GetBattleBuffDetail(id);
            
            btn.icon = UIPackage.GetItemURL("MainPackage", detail.IconPath);
            
            btn.onClick.Clear();
            btn.onClick.Add(() =>
            {
                OnClickSkill(id);
            });
            btn.onRollOver.Clear();
            btn.onRollOut.Clear();
            btn.onRollOver.Add(() =>
            {
                UIManager.Instance.ShowPlayerSkillWindow(id, btn);
            });
            btn.onRollOut.Add(() =>
            {
                UIManager.Instance.HidePlayerSkillWindow();
            });
        }

        _abilityList.ResizeToFit();
    }

    /// <summary>
    /// Sets the edited team's ability to -1, rebuilds the team list to show it and closes the
    /// picker.
    /// </summary>
    private void RemoveSkill()
    {
        if(_curSelectTeamAbilityIndex == -1)
        {
            return;
        }

        var team = FighterManager.Instance.GetTeam(_curSelectTeamAbilityIndex.ToString());
        
        if(team == null)
        {
            return;
        }

        team.PlayerSkillId = -1;
        RefreshOwnTeamList();

        _abilityMenuController.selectedIndex = 0;
    }

    private void OnClickSkill(int skillId)
    {
        // The skill must still be owned when clicked; otherwise nothing changes.
        if(_curSelectTeamAbilityIndex == -1 || !PlayerDataManager.Instance.GetPlayerSkillIds().Contains(skillId))
        {
            return;
        }

        var team = FighterManager.Instance.GetTeam(_curSelectTeamAbilityIndex.ToString());
        
        if(team == null)
        {
            return;
        }
        
        team.PlayerSkillId = skillId;
        RefreshOwnTeamList();

        _abilityMenuController.selectedIndex = 0;
    }

    /// <summary>
    /// Indexes _forceEnds, which holds three entries, one per show-team slot 0-2.
    /// </summary>
    private void SetForceEnd(int showTeamIndex)
    {
        _forceEnds[showTeamIndex] = true;
    }

    #endregion
}
