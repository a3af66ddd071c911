/*
 * Runs one battle panel built from FairyGUI: Awake subscribes its handlers to EventManager events,
 * OnDestroy removes them, and SetMenu must bind the child widgets before any handler or public
 * method touches them. A combat setup places own fighters in character slots from index 0 and
 * enemies from index 4, both sorted by spawn point, and hooks each fighter's HP and MP change
 * events to its slot's bars with short tweens. After a battle, async UniTask chains play the
 * reward list, the end-of-battle drops and a three-second countdown back to camp. Three version
 * counters guard these chains: each chain keeps the value it saw before an await and stops when
 * the counter has moved, and CancelPostBattleUiFlow bumps all three. Drop items and buff icons
 * come from stack pools, and a component is reused only if UiPoolAudit.IsAlive accepts it. Hits
 * also add up per own slot into a damage-dealt and damage-taken report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using FairyGUI;
using Unity.Mathematics;
using Cysharp.Threading.Tasks;
using cfg.Combat;
using cfg.Fighter;

/// <summary>
/// MonoBehaviour holding one panel's widget references, pools and post-battle state; several
/// instances can exist, each tied to a displayed team through _showTeamIndex.
/// </summary>
public class PanelBattle: MonoBehaviour
{
    // BattleReward.Mode of a stage's reward panel (the "Mode" controller page). A hell stage shows
    // the equipment level before/after like a boss (BATTLE_REWARD_DISPLAY_MODE.SingleUpgrade = 1).
    public enum BattleMode
    {
        Normal = 0,
        Hell = 1,
    }

    /// <summary>
    /// Root component passed to SetMenu; every widget field below is looked up from it by child
    /// name, so they stay null until SetMenu runs.
    /// </summary>
    private GComponent _menu;
    /// <summary>
    /// Eight character widgets: own fighters use indexes from 0 and enemies from index 4 onward,
    /// matching the barIndex values bound in SetCombatUIInternal.
    /// </summary>
    private List<GComponent> _charComps = new List<GComponent>();
    /// <summary>
    /// Displayed team index; it keys the camera, battle audio, loot window, skill manager and
    /// countdown checks for this panel.
    /// </summary>
    private int _showTeamIndex = 0;
    /// <summary>
    /// Stays -1 until SetStageUIExternal runs; GetActiveOwnTeam uses it only when it is greater
    /// than 0.
    /// </summary>
    private int _teamIndex = -1; // 本方队伍编号，对应 StageInfo.OwnTeamId
    public int showTeamIndex => _showTeamIndex;

    /// <summary>
    /// Left icons are filled from the last child toward the first, right icons from the first child
    /// outward (see SetStageUIExternal).
    /// </summary>
    private GList _leftTeamIconList;
    private GList _rightTeamIconList;

    private GProgressBar _stageProgress;
    /// <summary>
    /// Shows the larger of the current progress and the stored chapter progress, so the main bar is
    /// drawn over it.
    /// </summary>
    private GProgressBar _lastProgress;
    private GTextField _stageText;
    private GTextField _progressText;
    private GGroup _groupInfo;
    private GGroup _boosIconTextGroup;
    
    private GButton _bossIconBtn;
    private GButton _bagBtn;
    private GButton _abilityBtn;
    private GButton _eventBtn;
    private GButton _endBattleBtn;
    
    private GComponent _holderEndDrop;
    private GComponent _holderBuffIcon;
    private GList _rewardList;
    private GTextField _rewardGoldText;
    private GTextField _rewardExpText;
    private GTextField _stageProgressText;
    private GTextField _equipPreLevelText;
    private GTextField _equipPostLevelText;
    /// <summary>
    /// The report arrays below are indexed by report slot (0 to OWN_TEAM_SIZE - 1), the same index
    /// stored in _ownReportSlots.
    /// </summary>
    private GTextField[] _dmgReportTexts = new GTextField[FighterTeam.OWN_TEAM_SIZE];
    private GTextField[] _hitReportTexts = new GTextField[FighterTeam.OWN_TEAM_SIZE];
    private GImage[] _dmgReportBars = new GImage[FighterTeam.OWN_TEAM_SIZE];
    private GImage[] _hitReportBars = new GImage[FighterTeam.OWN_TEAM_SIZE];
    /// <summary>
    /// Running totals of damage dealt per own slot; they are cleared whenever combat UI is set or
    /// reset.
    /// </summary>
    private long[] _dmgReportValues = new long[FighterTeam.OWN_TEAM_SIZE];
    private long[] _hitReportValues = new long[FighterTeam.OWN_TEAM_SIZE];
    /// <summary>
    /// Maps each own main fighter to its report slot; it is rebuilt in SetCombatUIInternal, cleared
    /// in ResetCharCom, and also marks where owner resolution stops.
    /// </summary>
    private readonly Dictionary<FighterEntity, int> _ownReportSlots = new Dictionary<FighterEntity, int>();
    private GTextField _areaText;
    private GTextField _sectionText;
    private GTextField _middleText;
    private GTextField _countDownText;
    private GTextField _endCountDownText;
    
    private Controller _equipMenuController;
    private Controller _isBossRewardController;
    private Controller _resultController;
    private Controller _statusController;
    private Controller _bagStatusController;
    private Controller _abilityAutoController;
    private Controller _showTeamController;
    private Controller _stageTypeController;
    private Controller _damageReportController;
    private Controller _bossIconStatusController;
    private Controller _gameSpeedController;
    private GImage _cdImage;
    private GLoader _abilityIconLoader;
    private Transition _refreshCdTran;
    private GGraph _eventBlock;

    /// <summary>
    /// Loot window shared through UIManager, so each open calls SetCurrentShowTeam before showing
    /// it.
    /// </summary>
    private LootWindow _lootWindow;
    private PlayerSkillWindow _playerSkillWindow;
    
    // 掉落物品
    private Stack<GComponent> _dropItemPool = new Stack<GComponent>();
    private int _dropItemInitialPool = 10;
    /// <summary>
    /// Horizontal offsets for end-of-battle drops; each value is used twice (once rightward, once
    /// leftward) before the next.
    /// </summary>
    private static readonly float[] FixedDropOffsets = { 70f, 110f, 150f, 190f, 230f };
    /// <summary>
    /// Reset to 0 at the start of each end-drop run and wrapped back to 0 after ten drops.
    /// </summary>
    private int _dropPositionIndex = 0; // 当前掉落位置索引
    
    // buffIcon对象池
    private Stack<GComponent> _buffIconPool = new Stack<GComponent>();
    private int _buffIconInitialPool = 10;
    
    // 奖励
    private BattleReward _battleReward;


    // 倒计时据点
    private int _countDownToCampVersion = 0;
    /// <summary>
    /// Bumped by each reward animation and by CancelPostBattleUiFlow; async steps compare it to
    /// their saved copy after every await and stop when it differs.
    /// </summary>
    private int _postBattleUiFlowVersion = 0;
    /// <summary>
    /// Bumped by each auto-play or auto-continue timer start and by CancelPostBattleUiFlow, so only
    /// the latest timer acts.
    /// </summary>
    private int _autoPlayTimerVersion = 0;
    /// <summary>
    /// Milliseconds passed to UniTask.Delay before the boss chest opens by itself.
    /// </summary>
    private const int AUTO_PLAY_WAIT_TIME = 10000; // 10秒
    /// <summary>
    /// Milliseconds waited after the reward display before advancing; a Hell reward waits twice,
    /// once per equipment page.
    /// </summary>
    private const int AUTO_REWARD_CONTINUE_WAIT_TIME = 3000; // 奖励展示完成后继续推进
    private Action _bossRewardAnimEndEvent;
    /// <summary>
    /// Width in UI pixels of the longest bar in a damage report group.
    /// </summary>
    private const float DAMAGE_REPORT_MAX_WIDTH = 82f;
    /// <summary>
    /// Upper bound on owner hops in ResolveOwnerToMainFighter; a chain of owners that loops back on
    /// itself ends after this many steps.
    /// </summary>
    private const int MAX_OWNER_RESOLVE_DEPTH = 4;

    private Coroutine _currentBattleResultCoroutine;

    /// <summary>
    /// Changes only the displayed team; a later SetStageUIExternal overwrites it with
    /// StageInfo.ShowTeamIndex.
    /// </summary>
    public void SetTeamIndex(int index)
    {
        _showTeamIndex = index;
    }

    /// <summary>
    /// Handlers registered here use widgets bound in SetMenu, so events must not arrive before
    /// SetMenu has run.
    /// </summary>
    void Awake()
    {
        EventManager.Instance.RegisterEvent(EventType.ResetCombatUI, ResetCharCom);
        EventManager.Instance.RegisterEvent<(List<FighterEntity>, List<FighterEntity>)>(EventType.SetCombatUI, SetCombatUI);
        EventManager.Instance.RegisterEvent<StageInfo>(EventType.SetStageUI, SetStageUI);
        EventManager.Instance.RegisterEvent<BattleReward>(EventType.SetBattleRewardUI, SetBattleRewardUI);
        EventManager.Instance.RegisterEvent<(FighterEntity, int)>(EventType.EnemyDropMaterial, OnFighterDropItem);
        EventManager.Instance.RegisterEvent<(FighterEntity, EquipmentObject)>(EventType.EnemyDropEquipment, OnFighterDropEquipment);
        EventManager.Instance.RegisterEvent(EventType.CloseLootWindow, CloseLootWindow);
        EventManager.Instance.RegisterEvent(EventType.ClearLootWindow, ClearLootWindow);
        EventManager.Instance.RegisterEvent(EventType.SkillTriggered, OnSkillTriggered);
        EventManager.Instance.RegisterEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RegisterEvent(EventType.OnBattleStart, OnBattleStart);
        EventManager.Instance.RegisterEvent<(FighterEntity, string)>(EventType.ShowBuffIcon, ShowBuffIcon);
        EventManager.Instance.RegisterEvent<(FighterEntity, string)>(EventType.ShowTowerBuffIcon, ShowTowerBuffIcon);
    }

    /// <summary>
    /// Cancels pending post-battle chains first so their awaits stop, then removes each handler
    /// with the same event type and generic argument it was registered with, and finally disposes
    /// only the pooled, currently unused components.
    /// </summary>
    void OnDestroy()
    {
        CancelPostBattleUiFlow();
        
        EventManager.Instance.RemoveEvent(EventType.ResetCombatUI, ResetCharCom);
        EventManager.Instance.RemoveEvent<(List<FighterEntity>, List<FighterEntity>)>(EventType.SetCombatUI, SetCombatUI);
        EventManager.Instance.RemoveEvent<StageInfo>(EventType.SetStageUI, SetStageUI);
        EventManager.Instance.RemoveEvent<BattleReward>(EventType.SetBattleRewardUI, SetBattleRewardUI);
        EventManager.Instance.RemoveEvent<(FighterEntity, int)>(EventType.EnemyDropMaterial, OnFighterDropItem);
        EventManager.Instance.RemoveEvent<(FighterEntity, EquipmentObject)>(EventType.EnemyDropEquipment, OnFighterDropEquipment);
        EventManager.Instance.RemoveEvent(EventType.CloseLootWindow, CloseLootWindow);
        EventManager.Instance.RemoveEvent(EventType.ClearLootWindow, ClearLootWindow);
        EventManager.Instance.RemoveEvent(EventType.SkillTriggered, OnSkillTriggered);
        EventManager.Instance.RemoveEvent<bool>(EventType.OnBattleEnd, OnBattleEnd);
        EventManager.Instance.RemoveEvent(EventType.OnBattleStart, OnBattleStart);
        EventManager.Instance.RemoveEvent<(FighterEntity, string)>(EventType.ShowBuffIcon, ShowBuffIcon);
        EventManager.Instance.RemoveEvent<(FighterEntity, string)>(EventType.ShowTowerBuffIcon, ShowTowerBuffIcon);
        
        DisposeComponentPool(_buffIconPool, "buffIconPool");
        DisposeComponentPool(_dropItemPool, "dropItemPool");
    }

    /// <summary>
    /// Pops until the stack is empty and disposes each entry; the inner catch lets one failing
    /// Dispose skip to the next entry, and the outer catch makes sure teardown never throws out of
    /// OnDestroy.
    /// </summary>
    private static void DisposeComponentPool(Stack<GComponent> pool, string poolName)
    {
        if (pool == null)
            return;

        try
        {
            while (pool.Count > 0)
            {
                GComponent comp = pool.Pop();
                if (comp == null)
                    continue;

                try
                {
                    // 注意：不能在这里遍历 IEnumerator 或活跃 invocation list，
                    // 那会引入 Mono_enter_inner_lock -> Mono_exit_inner_lock 死锁。
                    comp.Dispose();
                }
                catch
                {
                    // 退出时 FairyGUI 自己可能已经开始 teardown，吞异常避免卡住退出。
                }
            }
        }
        catch
        {
            // OnDestroy 阶段绝不能因为释放端 UnityEvent 异常而阻塞整个退出。
        }
    }

    /// <summary>
    /// Must be called once with the panel root before any other member is used; it binds every
    /// widget through InitComponent.
    /// </summary>
    public void SetMenu(GComponent com)
    {
        _menu = com;
        InitComponent();
    }
    
    /// <summary>
    /// Looks each widget up by the child and controller names of the FairyGUI package; a missing
    /// name yields null and fails on first use.
    /// </summary>
    private void InitComponent()
    {
        _resultController = _menu.GetController("Result");
        
        #region 队伍信息
        //队伍信息
        for (int index = 0; index <= 7; index++)
        {
            // Binds Comp_CharInfo0 to Comp_CharInfo7 in index order, giving the eight character
            // slots.
            GComponent comp = _menu.GetChild($"Comp_CharInfo{index}").asCom;
            _charComps.Add(comp);
        }
        #endregion

        _stageProgress = _menu.GetChild("Bar_Progress").asProgress;
        _lastProgress = _menu.GetChild("Bar_LastProgress").asProgress;
        _stageProgressText = _menu.GetChild("Text_Progress").asTextField;
        _stageText = _menu.GetChild("Text_Stage").asTextField;
        _bossIconBtn = _menu.GetChild("Btn_BossIcon").asButton;
        // The progress text and its group sit inside the boss button, so showing or hiding the
        // group also shows or hides the hover text.
        _progressText = _bossIconBtn.asCom.GetChild("Text_Desc").asTextField;
        _boosIconTextGroup = _bossIconBtn.asCom.GetChild("Group_Text").asGroup;
        _bossIconStatusController = _bossIconBtn.GetController("BattleStatus");
       
        //奖励
        GComponent rewardMenu = _menu.GetChild("Comp_Reward").asCom;
        _rewardList = rewardMenu.GetChild("List_Reward").asList;
        _rewardGoldText = rewardMenu.GetChild("Text_GoldNum").asTextField;
        _rewardExpText = rewardMenu.GetChild("Text_ExpNum").asTextField;
        _equipPreLevelText =  rewardMenu.GetChild("Text_PreLevel").asTextField;
        _equipPostLevelText =  rewardMenu.GetChild("Text_PostLevel").asTextField;

        _leftTeamIconList = _menu.GetChild("List_TeamLeft").asList;
        _rightTeamIconList = _menu.GetChild("List_TeamRight").asList;

        _groupInfo = _menu.GetChild("Group_Info").asGroup;
        GButton btn_OpenChest = _menu.GetChild("Btn_OpenChest").asButton;
        btn_OpenChest.onClick.Add(() =>
        {
            // The returned UniTask is not awaited; the chain runs by itself and is controlled only
            // by its version checks.
            PlayBossRewardAnim();
        });
        _statusController = _menu.GetController("Status");
        _isBossRewardController = rewardMenu.GetController("Mode");
        _equipMenuController = rewardMenu.GetController("EquMenu");
        GButton btn_EndReward = rewardMenu.GetChild("Btn_EndReward").asButton;
        btn_EndReward.onClick.Add(OnEndBossReward);
        GButton btn_Speed = _menu.GetChild("Btn_Speed").asButton;
        // The speed button stays hidden, but its Speed controller is still bound below.
        btn_Speed.visible = false;
        _menu.GetChild("Btn_BossFailBtn").asButton.onClick.Add(OnBossFail);
        
        _endBattleBtn = _menu.GetChild("Btn_EndBattle").asButton;
        // Hidden until SetStageUIExternal makes it visible for stages whose Status is 0 or more.
        _endBattleBtn.visible = false;
        _endBattleBtn.onClick.Add(OnEndBattlePressed);
        
        _gameSpeedController = btn_Speed.GetController("Speed");
        _countDownText = _menu.GetChild("Text_CountDown").asTextField;
        _endCountDownText = _menu.GetChild("Text_EndCountDown").asTextField;
        // Shown only through ShowEndCountDownExternal.
        _endCountDownText.visible = false;
        
        #region 背包界面
        // Has to run before the next lines, which read _lootWindow.menu.
        InitBagCom();
        
        _bagStatusController = _menu.GetController("Bag");
        // Opening or closing the bag page moves the shared loot window and shows or hides it
        // (OnBagStatusChanged).
        _bagStatusController.onChanged.Add(OnBagStatusChanged);
        _bagBtn = _menu.GetChild("Btn_Bag").asButton;
        
        _lootWindow.menu.visible = false;
        #endregion
        
        
        #region 队伍技能界面
        GComponent comp_PlayerSkill = _menu.GetChild("Comp_PlayerSkill").asCom;
        _abilityAutoController = comp_PlayerSkill.GetController("Auto");
        _abilityAutoController.onChanged.Add(OnAbilityAutoChanged);
        _abilityBtn = comp_PlayerSkill.GetChild("Btn_Ability").asButton;
        _abilityBtn.onClick.Add(OnAbilityBtnPressed);
        // Not clickable until OnBattleStart; OnBattleEnd disables it again.
        _abilityBtn.touchable = false;
        _cdImage = comp_PlayerSkill.GetChild("Image_CD").asImage;
        // Empty fill means the skill is ready; StartCdAnimation sets the real value.
        _cdImage.fillAmount = 0;
        _refreshCdTran = comp_PlayerSkill.GetTransition("Refresh");
        
        _abilityIconLoader = _abilityBtn.GetChild("Loader_Icon").asLoader;
        // ✓ 保存 _menu 的全局坐标
        GComponent playerSkillWindow = _menu.GetChild("Window_PlayerSkill").asCom;
        // The global position is read while the window still belongs to _menu, because moving it
        // to FrontMainMenu changes which coordinate system its xy uses.
        Vector2 globalPos = playerSkillWindow.LocalToGlobal(Vector2.zero);

        // 移动到 FrontMainMenu（会自动离开原 parent）
        UIManager.Instance.FrontMainMenu.AddChild(playerSkillWindow);

        // ✓ 恢复全局坐标（在新 parent 的坐标系中）
        playerSkillWindow.xy = GRoot.inst.GlobalToLocal(globalPos);

        // Wraps the moved component, so this panel no longer shows or hides it together with
        // _menu.
        _playerSkillWindow = new PlayerSkillWindow(playerSkillWindow);
        #endregion
        
        _eventBtn = _menu.GetChild("Btn_Event").asButton;
        _eventBlock = _menu.GetChild("Shape_EventBlock").asGraph;
        _holderEndDrop = _menu.GetChild("Holder_EndDrop").asCom;
        _holderBuffIcon = _menu.GetChild("Holder_BuffIcon").asCom;
            
        _showTeamController = _menu.GetController("ShowTeam");
        _stageTypeController = _menu.GetController("StageType");
        _areaText = _menu.GetChild("Text_Area").asTextField;
        _sectionText = _menu.GetChild("Text_Section").asTextField;
        _middleText = _menu.GetChild("Text_Middle").asTextField;
        _damageReportController = _menu.GetController("DamageReport");
        // Hovering the report button selects page 1 of the DamageReport controller and leaving it
        // selects page 0, so the report shows only while hovered.
        _menu.GetChild("Btn_DamageReport").asButton.onRollOver.Add(() =>
        {
            _damageReportController.selectedIndex = 1;
        });
        _menu.GetChild("Btn_DamageReport").asButton.onRollOut.Add(() =>
        {
            _damageReportController.selectedIndex = 0;
        });
        
        // Child names are 1-based (Text_Dmg1, Bar_Dmg1, and so on) while the arrays are 0-based.
        for (int index = 1; index <= FighterTeam.OWN_TEAM_SIZE; index++)
        {
            _dmgReportTexts[index - 1] = _menu.GetChild($"Text_Dmg{index}").asTextField;
            _dmgReportBars[index - 1] = _menu.GetChild($"Bar_Dmg{index}").asImage;
            _hitReportTexts[index - 1] = _menu.GetChild($"Text_Hit{index}").asTextField;
            _hitReportBars[index - 1] = _menu.GetChild($"Bar_Hit{index}").asImage;
        }

        // Starts with all slots hidden, bars reset and the report zeroed.
        ResetCharCom();
    }

    public void HideTab()
    {
        // Hiding the tab also closes the loot window and sets the bag controller back to page 0.
        CloseLootWindow();
    }
    
    
    #region 战斗状态

    /// <summary>
    /// 根据第一章Boss是否已通关，控制技能组件中的自动触发/询问按钮可见性
    /// </summary>
    private void UpdateAutoSkillVisibility()
    {
        // Both buttons are looked up by name on every call instead of being cached.
        GButton btn_Auto = _menu.GetChild("Comp_PlayerSkill").asCom.GetChild("Btn_Auto").asButton;
        GButton btn_Ask = _menu.GetChild("Comp_PlayerSkill").asCom.GetChild("Btn_Auto1").asButton;
        bool showAutoControls = PlayerDataManager.Instance.GetStageBossCompleteState(1);
        btn_Auto.visible = showAutoControls;
        btn_Ask.visible = showAutoControls;
    }

    public void AddChild(GComponent comp)
    {
        // Adds an external component on top of the panel root.
        _menu.AddChild(comp);
    }

    /// <summary>
    /// 战斗UIHP显示
    /// </summary>
    /// <param name="dat"></param>
    private void SetCombatUI((List<FighterEntity> fighterEntities, List<FighterEntity> enemyEntities) dat)
    {
        // Unpacks the event tuple (own list, enemy list) and passes it to the shared setup.
        var (fighterEntities, enemyEntities) = dat;
        SetCombatUIInternal(fighterEntities, enemyEntities);
    }

    public void SetCombatUIExternal(List<FighterEntity> fighterEntities, List<FighterEntity> enemyEntities)
    {
        // Direct entry point for callers that do not raise the SetCombatUI event; it has the same
        // effect.
        SetCombatUIInternal(fighterEntities, enemyEntities);
    }

    /// <summary>
    /// Sets a bar without animation: a ratio of 0.45 becomes 45. Any running tween is killed first
    /// so it cannot overwrite the new value afterwards.
    /// </summary>
    private void SetBarValueImmediate(GProgressBar bar, float targetValue)
    {
        targetValue = SanitizeBarRatio(targetValue);
        float targetUIValue = targetValue * 100f;
        DOTween.Kill(bar);
        bar.value = targetUIValue;
    }

    /// <summary>
    /// The report is zeroed and the slot map cleared before rebinding, so totals from an earlier
    /// lineup never carry over to new slots.
    /// </summary>
    private void SetCombatUIInternal(List<FighterEntity> fighterEntities, List<FighterEntity> enemyEntities)
    {
        ResetDamageReport();
        _ownReportSlots.Clear();

        var ownSorted = SortBySpawnPointAsc(fighterEntities);
        var enemySorted = SortBySpawnPointAsc(enemyEntities);

        for (int index = 0; index < ownSorted.Count; index++)
        {
            // Own fighters take slots in spawn-point order, and each slot index also becomes that
            // fighter's report slot.
            FighterEntity entity = ownSorted[index];
            GComponent charCom = _charComps[index];
            _ownReportSlots[entity] = index;

            CharacterDetail character = LubanManager.Instance.GetCharacterDetail(entity.GetCharacterType());
            charCom.GetChild("Icon").asLoader.url = UIPackage.GetItemURL("MainPackage", "Icon_" + character.Path);

            // A copy of the loop index is taken so that each lambda keeps its own slot number.
            int barIndex = index;
            // Clears earlier bar handlers on the entity, so setting the same fighter up again does
            // not leave old slot bindings firing.
            entity.ClearBarEvent();
            entity.OnChangeHpEvent += (value) => SetCharBarHpValue(barIndex, value);
            entity.OnChangeMpEvent += (value) => SetCharBarMpValue(barIndex, value);
            // On resurrection the HP and MP handlers are attached again to the same slot.
            int idx = index; entity.OnResurrectEvent += () => { entity.OnChangeHpEvent += (value) => SetCharBarHpValue(idx, value); entity.OnChangeMpEvent += (value) => SetCharBarMpValue(idx, value); };
            // Initial values are set without animation so that bars do not sweep from the previous
            // fighter's values.
            SetBarValueImmediate(charCom.GetChild("Bar_Hp").asProgress, GetSafeHpRatio(entity));
            SetBarValueImmediate(charCom.GetChild("Bar_Mp").asProgress, GetSafeMpRatio(entity));
            charCom.visible = true;

            // Only own slots get a click target; the entity is stored in the button's data for
            // OnOwnCharBtnClicked.
            GButton charBtn = charCom.GetChild("Btn_Char").asButton;
            if (charBtn != null)
            {
                charBtn.data = entity;
                // Clearing first keeps repeated setups from stacking click handlers on the same
                // button.
                charBtn.onClick.Clear();
                charBtn.onClick.Add(() => OnOwnCharBtnClicked(charBtn));
            }
        }

        // Enemies use slots from 4 onward and get neither a report slot nor a click handler.
        for (int index = 0; index < enemySorted.Count; index++)
        {
            FighterEntity entity = enemySorted[index];
            GComponent charCom = _charComps[index + 4];

            CharacterDetail character = LubanManager.Instance.GetCharacterDetail(entity.GetCharacterType());
            charCom.GetChild("Icon").asLoader.url = UIPackage.GetItemURL("MainPackage", "Icon_" + character.Path);

            int barIndex = index + 4;
            entity.ClearBarEvent();
            entity.OnChangeHpEvent += (value) => SetCharBarHpValue(barIndex, value);
            entity.OnChangeMpEvent += (value) => SetCharBarMpValue(barIndex, value);
            int idx = index + 4;
            entity.OnResurrectEvent += () => { entity.OnChangeHpEvent += (value) => SetCharBarHpValue(idx, value); entity.OnChangeMpEvent += (value) => SetCharBarMpValue(idx, value); };
            SetBarValueImmediate(charCom.GetChild("Bar_Hp").asProgress, GetSafeHpRatio(entity));
            SetBarValueImmediate(charCom.GetChild("Bar_Mp").asProgress, GetSafeMpRatio(entity));
            charCom.visible = true;
        }

        // The auto-skill buttons depend on player progress, so their visibility is re-checked on
        // each setup.
        UpdateAutoSkillVisibility();
    }

    /// <summary>
    /// 按出生点查找排序升序：暂用 spawnPoint，0 暂时等同于 1。
    /// 仅影响 UI 槽位布局，不影响战斗逻辑。
    /// </summary>
    private List<FighterEntity> SortBySpawnPointAsc(List<FighterEntity> entities)
    {
        // A null list returns an empty list and a single element returns a copy; in every case a
        // new list comes back, so the caller's list keeps its order.
        if (entities == null || entities.Count <= 1)
            return entities == null ? new List<FighterEntity>() : new List<FighterEntity>(entities);
        var sorted = new List<FighterEntity>(entities);
        // Sorts ascending: spawn points 2, 0, 1 give 0, 1, 2. List.Sort is not stable, so fighters
        // with equal spawn points may come out in either order.
        sorted.Sort((a, b) =>
        {
            float sa = GetSpawnPointForSort(a);
            float sb = GetSpawnPointForSort(b);
            return sa.CompareTo(sb);
        });
        return sorted;
    }

    private float GetSpawnPointForSort(FighterEntity entity)
    {
        // A null entity or one without character data gets float.MinValue and sorts to the front.
        if (entity == null)
            return float.MinValue;
        var detail = LubanManager.Instance.GetCharacterDetail(entity.GetCharacterType());
        if (detail == null)
            return float.MinValue;
        return detail.SpawnPoint;
    }
    
    
    private void SetStageUI(StageInfo info)
    {
        // The event handler forwards to the public setup.
        SetStageUIExternal(info);
    }

    /// <summary>
    /// Maps a stage type to a page of the StageType controller: Boss is 1, Hell is 2, and Tower and
    /// any other value are 0.
    /// </summary>
    private static int GetStageTypeIndex(StageManagerType type)
    {
        switch (type)
        {
            case StageManagerType.Boss:
                return 1;
            case StageManagerType.Hell:
                return 2;
            case StageManagerType.Tower:
            default:
                return 0;
        }
    }

    public void SetStageType(StageManagerType type)
    {
        // The null check allows this call before SetMenu has bound the controller.
        if (_stageTypeController == null)
            return;

        _stageTypeController.selectedIndex = GetStageTypeIndex(type);
    }

    public void SetStageUIExternal(StageInfo info)
    {
        // Both team indexes come from the stage, which replaces any value set earlier through
        // SetTeamIndex.
        _showTeamIndex = info.ShowTeamIndex;
        _teamIndex = info.OwnTeamId;

        // Teams are looked up by the team id as a string; with no team found, the auto controller
        // falls back to page 0.
        FighterTeam ownTeam = FighterManager.Instance.GetTeam(_teamIndex.ToString());
        _abilityAutoController.selectedIndex = ownTeam?.AutoTrigger == true ? 1 : 0;
        _showTeamController.selectedIndex = info.ShowTeamIndex;
        _stageTypeController.selectedIndex = GetStageTypeIndex(info.StageType);
        // Tower stages show only the chapter in the middle text; other stages show area and
        // section separated by the middle text.
        if (info.StageType == StageManagerType.Tower)
        {
            _middleText.text = info.Chapter.ToString();
            _areaText.text = "";
            _sectionText.text = "";
        }
        else
        {
            _middleText.text = "|";
            _areaText.text = info.Area.ToString();
            _sectionText.text = info.Section.ToString();
        }
        
        
        // NaN progress is treated as complete (1). Without this, the check below, which is false
        // for NaN, would hide the info group and the bag.
        if (float.IsNaN(info.Progress))
        {
            info.Progress = 1f;
        }

        //战斗界面特殊显示
        if (info.Progress >= 0)
        {
            // A negative progress hides the stage info and the bag button instead of showing them.
            _groupInfo.visible = true;
            _bagBtn.visible = true;
            // The main bar shows the current progress; the next line gives the back bar the larger
            // of this and the stored chapter progress, for example current 0.3 and stored 0.6 give
            // 0.6.
            SetBarValue(_stageProgress, info.Progress);
            //进度差
            SetBarValue(_lastProgress, info.Progress > PlayerDataManager.Instance.GetMapProgress(info.Chapter) ? info.Progress : PlayerDataManager.Instance.GetMapProgress(info.Chapter));
            
            ChapterBossDetail chapterBossDetail = LubanManager.Instance.GetChapterBossDetail(info.Chapter);
            // Completion is a 0 to 1 ratio turned into a percent, so 0.25 is shown as 25%.
            _stageProgressText.text = $"{PlayerDataManager.Instance.GetCurrentChapterCompletion(chapterBossDetail.IdChapter) * 100}%";
            //显示boss图标
            Transition bossIconTran = _bossIconBtn.GetTransition("CanBoss");
            // The transition is stopped and every boss button handler cleared, so calling this
            // again for a new stage does not stack listeners or leave the blink running.
            bossIconTran.Stop();
            _bossIconBtn.onClick.Clear();
            _bossIconBtn.onRollOver.Clear();
            _bossIconBtn.onRollOut.Clear();
            _boosIconTextGroup.visible = true;
            // Three states: chapter boss done hides the button; a boss the stage allows gets a
            // looping blink and a click to its page; otherwise the follower requirement text shows
            // only on hover.
            if (PlayerDataManager.Instance.GetStageBossCompleteState(info.Chapter))
            {//章节挑战完成
                _bossIconBtn.visible = false;
            }
            else if (info.ShowBossIcon)
            {//章节挑战
                _bossIconBtn.visible = true;
                _bossIconBtn.onClick.Add(() =>
                {
                    OpenBossPage(info.Chapter);
                });
                string progressText = LanguageManager.Instance.GetText("Stage/Unlock");
                _progressText.text = progressText;
                // Plays the CanBoss transition in a loop (-1 times) with no delay until it is
                // stopped above on the next call.
                bossIconTran.SetAutoPlay(true, -1, 0);
                _bossIconStatusController.selectedIndex = 1;
            }
            else
            {
                _bossIconBtn.visible = true;
                double followers = PlayerDataManager.Instance.Follower;
                // Both branches show the text only on hover; they differ only in the message, for
                // example "title 40/100" when followers are short.
                if (followers >= info.NeededFollower)
                {
                    _progressText.text = LanguageManager.Instance.GetText("Battle/NeedComplete");
                    _bossIconBtn.onRollOver.Add(OnHoverBossIcon);
                    _bossIconBtn.onRollOut.Add(OnUnHoverBossIcon);
                    _boosIconTextGroup.visible = false;
                    _bossIconStatusController.selectedIndex = 0;
                }
                else
                {
                    string title = LanguageManager.Instance.GetText("Stage/FollowerUnlock");
                    _progressText.text = $"{title} {followers}/{info.NeededFollower}";
                    _bossIconBtn.onRollOver.Add(OnHoverBossIcon);
                    _bossIconBtn.onRollOut.Add(OnUnHoverBossIcon);
                    _boosIconTextGroup.visible = false;
                    _bossIconStatusController.selectedIndex = 0;
                }
            }
        }
        else
        {
            _groupInfo.visible = false;
            _bagBtn.visible = false;
        }
        
        // Status selects the panel state, and the end-battle button appears only for Status of 0
        // or more.
        _statusController.selectedIndex = info.Status;
        _stageText.text = info.DisplayText;
        _endBattleBtn.visible = info.Status >= 0;
        // Team icons are used only when MaxTeam is positive; otherwise every icon on both sides is
        // hidden.
        if(info.MaxTeam > 0)
        {
            int totalSlots = _leftTeamIconList.numItems;
            // The left row counts from its last child: with 5 icons, MaxTeam 3 and LeftTeamNum 2,
            // children 4 and 3 are visible and selected, child 2 is visible but not selected, and
            // children 1 and 0 are hidden.
            for (int i = totalSlots - 1; i >= 0; i--)
            {
                GButton btn = _leftTeamIconList.GetChildAt(i).asButton;
                int distanceFromCenter = totalSlots - i - 1;
                btn.visible = distanceFromCenter < info.MaxTeam;
                btn.selected = info.LeftTeamNum > distanceFromCenter;
            }
            // The right row counts from child 0: children below MaxTeam are visible, and those
            // below RightTeamNum are selected.
            for (int i = 0; i < _rightTeamIconList.numItems; i++)
            {
                GButton btn = _rightTeamIconList.GetChildAt(i).asButton;
                btn.visible = i < info.MaxTeam;
                btn.selected = info.RightTeamNum > i;
            }
        }
        else
        {
            for (int i = 0; i < _leftTeamIconList.numItems; i++)
            {
                GButton btn = _leftTeamIconList.GetChildAt(i).asButton;
                btn.visible = false;
            }
            for (int i = 0; i < _rightTeamIconList.numItems; i++)
            {
                GButton btn = _rightTeamIconList.GetChildAt(i).asButton;
                btn.visible = false;
            }
        }

        // Hover handlers are always cleared first; a tooltip is attached only for an own team
        // whose PlayerSkillId is not -1.
        if (info.OwnTeamId != -1)
        {
            _abilityBtn.onRollOver.Clear();
            _abilityBtn.onRollOut.Clear();
            if (ownTeam != null && ownTeam.PlayerSkillId != -1)
            {
                BattleBuffDetail skillDetail = LubanManager.Instance.GetBattleBuffDetail(ownTeam.PlayerSkillId);
                _abilityIconLoader.url = UIPackage.GetItemURL("MainPackage", skillDetail.IconPath);
                // The lambda captures ownTeam, so the tooltip shows the skill of the team found at
                // setup time.
                _abilityBtn.onRollOver.Add(() => UIManager.Instance.ShowPlayerSkillWindowNoTop(ownTeam.PlayerSkillId, showTeamIndex, _abilityBtn.asCom));
                _abilityBtn.onRollOut.Add(() => UIManager.Instance.HidePlayerSkillWindowNoTop());
            }
            else
            {
                _abilityIconLoader.url = "";
            }
        }
        else
        {
            _abilityIconLoader.url = "";
        }
    }
    
    
    
    private void OnBattleStart()
    {
        // Enables the ability button and starts the cooldown display with the skill's current
        // state.
        _playerSkillWindow.menu.visible = false;
        _abilityBtn.touchable = true;
        _abilityBtn.selected = false;
        StartCdAnimation();
    }

    public void OnBattleStartExternal()
    {
        OnBattleStart();
    }
    
    private void OnBattleEnd(bool isWin)
    {
        // Removes the tooltip handlers; the next SetStageUIExternal adds them again.
        _playerSkillWindow.menu.visible = false;
        _abilityBtn.onRollOver.Clear();
        _abilityBtn.onRollOut.Clear();
        _abilityBtn.touchable = false;
        _abilityBtn.selected = false;
    }

    public void OnBattleEndExternal(bool isWin)
    {
        OnBattleEnd(isWin);
    }

    /// <summary>
    /// Negative seconds are shown as 0; the null check allows calls before SetMenu.
    /// </summary>
    public void ShowEndCountDownExternal(int seconds)
    {
        if (_endCountDownText == null) return;

        _endCountDownText.visible = true;
        _endCountDownText.alpha = 1f;
        _endCountDownText.text = seconds < 0 ? "0" : seconds.ToString();
    }

    public void HideEndCountDownExternal()
    {
        if (_endCountDownText == null) return;

        _endCountDownText.visible = false;
    }


    private void OnHoverBossIcon()
    {
        // Hover handlers added in SetStageUIExternal when the boss is not yet available show and
        // hide the requirement text.
        _boosIconTextGroup.visible = true;
    }

    private void OnUnHoverBossIcon()
    {
        _boosIconTextGroup.visible = false;
    }
    
    /// <summary>
    /// 设置角色信息的血量
    /// </summary>
    /// <param name="index"></param>
    /// <param name="hpValue"></param>
    void SetCharBarHpValue(int index, float hpValue)
    {
        // Runs from the fighter's HP event with a 0 to 1 ratio; NaN and out-of-range values are
        // cleaned up before the bar tweens.
        SetBarValue(_charComps[index].GetChild("Bar_Hp").asProgress, SanitizeBarRatio(hpValue));
    }
    
    /// <summary>
    /// 设置角色信息的能量
    /// </summary>
    /// <param name="index"></param>
    /// <param name="mpValue"></param>
    void SetCharBarMpValue(int index, float mpValue)
    {
        // MP version of the handler above, bound to the same slot index.
        SetBarValue(_charComps[index].GetChild("Bar_Mp").asProgress, SanitizeBarRatio(mpValue));
    }


    /// <summary>
    /// Animates a 0 to 100 bar toward a 0 to 1 ratio over 0.2 seconds. A target within 0.1 of the
    /// current value is skipped, so a stream of near-equal updates does not restart the tween each
    /// time.
    /// </summary>
    void SetBarValue(GProgressBar bar, float targetValue)
    {
        targetValue = SanitizeBarRatio(targetValue);
        //完成百分比
        float targetUIValue = targetValue * 100f; // 设置进度条目标值（假设进度条的最大值为100）
        if (Mathf.Abs((float)bar.value - targetUIValue) < 0.1f) return;

        // Killing without completing leaves the bar at its mid-tween value, and the new tween
        // starts from there. SetTarget(bar) lets later Kill(bar) calls find this tween.
        DOTween.Kill(bar, false);
        DOTween.To(() => bar.value, x => bar.value = x, targetUIValue, 0.2f)
            .SetEase(Ease.OutQuad)
            .SetTarget(bar);
    }

    /// <summary>
    /// A zero maximum, a non-finite or non-positive health, or a dead fighter all give 0; for
    /// example 30 health out of 120 gives 0.25.
    /// </summary>
    private float GetSafeHpRatio(FighterEntity entity)
    {
        if (entity == null || entity.CurStat.MaxHealth <= 0)
            return 0f;
        if (!float.IsFinite(entity.Health) || entity.Health <= 0 || entity.IsDead())
            return 0f;
        return SanitizeBarRatio(entity.Health / entity.CurStat.MaxHealth);
    }

    /// <summary>
    /// Like the HP ratio but without a dead check, so a dead fighter keeps whatever mana ratio it
    /// has.
    /// </summary>
    private float GetSafeMpRatio(FighterEntity entity)
    {
        if (entity == null || entity.CurStat.MaxMana <= 0)
            return 0f;
        if (!float.IsFinite(entity.Mana) || entity.Mana <= 0)
            return 0f;
        return SanitizeBarRatio(entity.Mana / entity.CurStat.MaxMana);
    }

    /// <summary>
    /// NaN and infinity become 0, and other values are clamped: 1.3 becomes 1 and -0.2 becomes 0.
    /// </summary>
    private float SanitizeBarRatio(float value)
    {
        if (!float.IsFinite(value))
            return 0f;
        return Mathf.Clamp01(value);
    }
    
    /// <summary>
    /// Hides every slot and resets its bars without animation: HP to its maximum and MP to 0. The
    /// report and slot map are cleared as well.
    /// </summary>
    public void ResetCharCom()
    {
        _ownReportSlots.Clear();
        ResetDamageReport();
        foreach (GComponent com in _charComps)
        {
            com.visible = false;
            GProgressBar bar_Hp = com.GetChild("Bar_Hp").asProgress;
            GProgressBar bar_Mp = com.GetChild("Bar_Mp").asProgress;
            
            DOTween.Kill(bar_Hp);
            DOTween.Kill(bar_Mp);
            bar_Hp.value = bar_Hp.max;
            bar_Mp.value = 0;
        }
    }
    #endregion
    
    #region 战斗结束——案件结束
    /// <summary>
    /// Returns at once if the transition does not exist; otherwise it waits frame by frame until
    /// the transition stops playing, which also covers a Stop from CancelPostBattleUiFlow.
    /// </summary>
    public async UniTask PlayBattleAnim(string animName)
    {
        Transition tran = _menu.GetTransition(animName);
        if (tran == null)
            return;

        tran.Play();
        await UniTask.WaitUntil(() => !tran.playing);
    }

    /// <summary>
    /// 停止战斗界面动画
    /// </summary>
    public void StopBattleAnim(string animName)
    {
        // A missing transition is ignored, so stopping names that are not present is harmless.
        Transition tran = _menu.GetTransition(animName);
        if (tran == null)
            return;

        tran.Stop();
    }

    #region 战斗结束——掉落物品动画
    public async UniTask PlayEndDropRewardAnim()
    {
        // Saves the flow version without incrementing it, so this run belongs to whichever reward
        // chain called it and stops when that chain is cancelled. _battleReward must already be
        // set by SetBattleRewardUIExternal.
        int flowVersion = _postBattleUiFlowVersion;
        //投放物
        if (_battleReward.EquipRewards.Count == 0 && _battleReward.MaterialRewards.Count == 0)
            return;

        // Every end-of-battle drop starts from this point inside _holderEndDrop.
        Vector2 startPos = new Vector2(945, 100); //投放起始位置
        var equRewards = _battleReward.EquipRewards;
        var matRewards = _battleReward.MaterialRewards;
        
        // 合并数据结构：(稀有度, 是否装备)
        var allRewards = new List<(int rare, bool isEquip, EquipmentObject equip, int itemId, double num)>();
        
        // 添加装备
        foreach (var equip in equRewards)
        {
            // Equipment and materials share one tuple list; equipment entries carry the object and
            // item id 0, material entries carry the id and count.
            allRewards.Add((equip.Rare, true, equip, 0, 0));
        }
        
        // 添加材料
        foreach (var (itemId, num) in matRewards)
        {
            var itemDetail = LubanManager.Instance.GetItemDetail(itemId);
            allRewards.Add((itemDetail.Rare, false, null, itemId, num));
        }
        
        // 统一按稀有度排序（升序，低稀有度在前面）
        allRewards.Sort((a, b) => a.rare.CompareTo(b.rare));
        
        // Offsets start again from the first value for each run.
        _dropPositionIndex = 0;
        
        // 依次投放
        for (int i = 0; i < allRewards.Count; i++)
        {
            // Checked before each item so that a cancelled flow creates no more drops.
            if (flowVersion != _postBattleUiFlowVersion)
                return;

            var reward = allRewards[i];
            
            // 创建并初始化投放物
            GComponent itemComp = GetDropItem();
            itemComp.SetScale(0.7f, 0.7f);
            _holderEndDrop.AddChild(itemComp);
            itemComp.SetXY(startPos.x, startPos.y);
            
            // 设置图标和稀有度
            if (reward.isEquip)
            {
                var equipDetail = LubanManager.Instance.GetEquipmentDetail(reward.equip.Id);
                UIUtils.SetIcon(itemComp.GetChild("icon").asLoader, equipDetail);
                UIUtils.SetRare(itemComp, true, reward.equip.Rare);
            }
            else
            {
                var itemDetail = LubanManager.Instance.GetItemDetail(reward.itemId);
                UIUtils.SetIcon(itemComp.GetChild("icon").asLoader, itemDetail);
                UIUtils.SetRare(itemComp, true, itemDetail.Rare);
            }
            
            // 执行投放动画（交替左右）
            int direction = (i % 2 == 0) ? 1 : -1;
            PlayEndDropAnimation(itemComp, startPos, direction);
            AudioManager.Instance.PlayBattleEffect("Audio/Effect/item_drop", _showTeamIndex); 
            // 2秒后回收
            RecycleDropItem(itemComp, 2f).Forget();
            
            // 每个物品间隔 200ms 投放下一个
            await UniTask.Delay(200);
            if (flowVersion != _postBattleUiFlowVersion)
                return;
        }
        
        // 等待所有投放物回收完毕
        await UniTask.Delay(1000);
        if (flowVersion != _postBattleUiFlowVersion)
            return;
    }
    #endregion
    
    public async UniTask PlayBattleRewardAnim()
    {
        // Incrementing the flow version makes every older reward chain stop at its next check.
        int flowVersion = ++_postBattleUiFlowVersion;
        AudioManager.Instance.PlayBattleEffect("Audio/Effect/Effect_OpenChest", _showTeamIndex);
        
        //滚动到最左侧
        if(_rewardList.numItems != 0)
        {
            _rewardList.ScrollToView(0);
        }
        else
        {
            Debug.LogError("奖励列表为空");
        }
        // 逐个显示奖励项
        _rewardList.touchable = false;
        // Skips the invisible spacer items at both ends: with 5 items (2 spacers and 3 rewards) it
        // visits 1, 2 and 3, and the last one is scrolled to the right edge instead of the center.
        for (int i = 1; i < _rewardList.numItems - 1; i++)
        {
            if (i == (_rewardList.numItems - 2))
            {
                UIUtils.ScrollToViewRightMost(_rewardList, i);
            }
            else
            {
                UIUtils.ScrollToViewCenter(_rewardList, i);
            }
            
            // 停顿500毫秒
            await UniTask.Delay(500);
            if (flowVersion != _postBattleUiFlowVersion)
                return;

            GComponent item = _rewardList.GetChildAt(i).asCom;
            Transition itemTran = item.GetTransition("Play");
            // Only items whose data was set to true (rarity 3 or more) play the Play transition
            // and hold the sequence until it ends.
            if (itemTran != null && item.data != null && (bool)item.data)
            {
                itemTran.Play();
                await UniTask.WaitUntil(() => !itemTran.playing);
                if (flowVersion != _postBattleUiFlowVersion)
                    return;
            }
        }
        // Input stays blocked during the reveal; an early return leaves it blocked until
        // CancelPostBattleUiFlow restores it.
        _rewardList.touchable = true;
        
        // 停顿1秒
        await UniTask.Delay(1000);
        if (flowVersion != _postBattleUiFlowVersion)
            return;
        
        // 播放奖励界面关闭动画
        Transition closeTran = _menu.GetTransition("RewardClose");
        if (closeTran != null)
        {
            closeTran.Play();
            await UniTask.WaitUntil(() => !closeTran.playing);
            if (flowVersion != _postBattleUiFlowVersion)
                return;
        }
    }
        
    /// <summary>
    /// Boss关卡，播放转圈
    /// </summary>
    /// <returns></returns>
    private async UniTask PlayBossRewardAnim()
    {
        // Takes a new flow version but only reads the auto-play version, so a timer that started
        // this method is still current. Either counter moving afterwards ends the chain.
        int flowVersion = ++_postBattleUiFlowVersion;
        int autoVersion = _autoPlayTimerVersion;
        
        // 播放宝箱打开动画
        AudioManager.Instance.PlayBattleEffect("Audio/Effect/chest_open", _showTeamIndex);
        await PlayBattleAnim("RewardOpen");
        if (flowVersion != _postBattleUiFlowVersion || autoVersion != _autoPlayTimerVersion)
            return;
        // The drop animation reads the same flow version, so it stops together with this chain.
        await PlayEndDropRewardAnim();
        if (flowVersion != _postBattleUiFlowVersion || autoVersion != _autoPlayTimerVersion)
            return;
        
        //Boss宝箱动画 
        Transition tran = _menu.GetTransition("BossRewardOpen");
        // Without a BossRewardOpen transition, the reward list is not revealed item by item and
        // the chain goes straight to the auto-continue timer.
        if (tran != null)
        {
            AudioManager.Instance.PlayBattleEffect("Audio/Effect/Effect_OpenChest", _showTeamIndex);
            //滚动到最左侧
            if (_rewardList.numItems != 0)
            {
                _rewardList.ScrollToView(0);
            }
            tran.Play();
            await UniTask.WaitUntil(() => !tran.playing);
            if (flowVersion != _postBattleUiFlowVersion || autoVersion != _autoPlayTimerVersion)
                return;
            _rewardList.touchable = false;
            // 逐个显示奖励项
            for (int i = 1; i < _rewardList.numItems - 1; i++)
            {
                if (i == (_rewardList.numItems - 2))
                {
                    UIUtils.ScrollToViewRightMost(_rewardList, i);
                }
                else
                {
                    UIUtils.ScrollToViewCenter(_rewardList, i);
                }

                // 停顿500毫秒
                await UniTask.Delay(500);
                if (flowVersion != _postBattleUiFlowVersion || autoVersion != _autoPlayTimerVersion)
                    return;

                GComponent item = _rewardList.GetChildAt(i).asCom;
                Transition itemTran = item.GetTransition("Play");
                if (itemTran != null && item.data != null && (bool)item.data)
                {
                    itemTran.Play();
                    await UniTask.WaitUntil(() => !itemTran.playing);
                    if (flowVersion != _postBattleUiFlowVersion || autoVersion != _autoPlayTimerVersion)
                        return;
                }
            }

            _rewardList.touchable = true;
        }

        // The continue timer starts only if nothing cancelled this chain; starting it increments
        // the auto-play version.
        if (flowVersion == _postBattleUiFlowVersion && autoVersion == _autoPlayTimerVersion)
            await StartAutoRewardContinueTimer();
    }

    /// <summary>
    /// 设置战斗结束奖励界面
    /// </summary>
    private void SetBattleRewardUI(BattleReward reward)
    {
        // The event handler forwards to the public builder.
        SetBattleRewardUIExternal(reward);
    }

    public void SetBattleRewardUIExternal(BattleReward reward)
    {
        // Builds an invisible spacer, then one item per equipment, then one per material, then
        // another spacer; the reveal loops rely on these spacers at both ends.
        _rewardList.RemoveChildrenToPool();
        GComponent firstSpace = _rewardList.AddItemFromPool().asCom;
        firstSpace.visible = false;
        
        foreach (EquipmentObject equip in reward.EquipRewards)
        {
            GComponent itemCom = _rewardList.AddItemFromPool().asCom;
            GComponent iconCom = itemCom.GetChild("Comp_Icon").asCom;
            var equipDetail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
            UIUtils.SetIcon(iconCom.GetChild("icon").asLoader, equipDetail);
            UIUtils.SetRare(iconCom, true, equip.Rare);
            // Equipment rows show no count; material rows show "x" and the count, for example x3.
            itemCom.GetChild("Text_Num").asTextField.text = "";
            // A true value in data marks rarity 3 or more for the reveal transition.
            itemCom.data = equip.Rare >= 3;
            
            // 记录到视图层（可能因额上限被转成货币）
            RecordDropEquip(equip);
        }
        foreach ((int itemId, double num) in reward.MaterialRewards)
        {
            GComponent itemCom = _rewardList.AddItemFromPool().asCom;
            GComponent iconCom = itemCom.GetChild("Comp_Icon").asCom;
            var itemDetail = LubanManager.Instance.GetItemDetail(itemId);
            UIUtils.SetIcon(iconCom.GetChild("icon").asLoader, itemDetail);
            UIUtils.SetRare(iconCom, true, itemDetail.Rare);
            itemCom.GetChild("Text_Num").asTextField.text = "x" + num;
            itemCom.data = itemDetail.Rare >= 3;
            
            // 记录到视图层（用于后续库存增加动画）
            RecordDropItem(itemId, num);
        }
        //最后一个空白
        GComponent lastSpace = _rewardList.AddItemFromPool().asCom;
        lastSpace.visible = false;
        
        _rewardGoldText.asTextField.text = "x" + reward.GoldAmount;
        _rewardExpText.asTextField.text = "x" + reward.ExpAmount;

        // The Mode page comes straight from the reward, and the equipment page always starts at 0.
        _isBossRewardController.selectedIndex = reward.Mode;
        _equipMenuController.selectedIndex = 0;
        // Only Hell rewards fill in the before and after equipment levels.
        if (reward.Mode == (int)BattleMode.Hell)
        {
            _equipPreLevelText.asTextField.text = "Lv." + reward.EquipPreLevel;
            _equipPostLevelText.asTextField.text = "Lv." + reward.EquipPostLevel;
        }
        // Stored for the drop animation and for the Hell page checks in OnEndBossReward and
        // StartAutoRewardContinueTimer.
        _battleReward = reward;
        //滚动到最左侧
        _rewardList.ScrollToView(0);
    }
    //打开章节Boss页面
    private void OpenBossPage(int chapter)
    {
        // Opens the stage window for the chapter; the second argument is passed as true.
        UIManager.Instance.ShowStageWindow(chapter, true);
    }
    #endregion

    #region 投放物体
    /// <summary>
    /// 怪物掉落装备效果
    /// 被动物只是在Log界面显示一下
    /// 并且结算后在结算界面显示
    /// </summary>
    /// <param name="dropData"></param>
    private void OnFighterDropEquipment((FighterEntity entity, EquipmentObject equip) dropData)
    {
        // Unpacks the event tuple and passes it on.
        OnFighterDropEquipmentExternal(dropData.entity, dropData.equip);
    }

    /// <summary>
    /// Shows a drop over the enemy: it is inserted at child index 27 of _menu for draw order, and
    /// its x comes from projecting the enemy's world position with the camera of the displayed
    /// team, or Camera.main when GameDriver is absent.
    /// </summary>
    public void OnFighterDropEquipmentExternal(FighterEntity entity, EquipmentObject equip)
    {
        // 获取敌人的屏幕位置
        var enemyPos = entity.transform.position;
        
        // 从对象池获取DropItem
        GComponent itemComp = GetDropItem();
        itemComp.SetScale(0.7f, 0.7f);
        _menu.AddChildAt(itemComp, 27);
        
        // 转换为屏幕坐标
        Vector3 screenPos = (GameDriver.Instance != null ? GameDriver.Instance.GetCameraForShowTeam(_showTeamIndex) : Camera.main).WorldToScreenPoint(enemyPos);
        Vector2 localPos = GRoot.inst.GlobalToLocal(screenPos);
        // 设置掉落物Y坐标为固定100，X保持敌人屏幕X坐标
        localPos = new Vector2(localPos.x, 100);
        // Only the x of the projection is used; y is fixed at 100, so the screen's upward y axis
        // does not need flipping here.
        itemComp.SetXY(localPos.x, localPos.y);
        
        // 设置图标和稀有度
        GLoader iconLoader = itemComp.GetChild("icon").asLoader;
        var equipDetail = LubanManager.Instance.GetEquipmentDetail(equip.Id);
        string url = UIPackage.GetItemURL("MainPackage", equipDetail.IconLocation);
        iconLoader.url = url;
        // The Rare controller page is set to the equipment's rarity value.
        itemComp.GetController("Rare").selectedIndex = equip.Rare;
        
        PlayDropAnimation(itemComp, localPos);
        // Returned to the pool after two seconds, without waiting.
        RecycleDropItem(itemComp, 2f).Forget();
        
        // 记录到视图层（装备已经绑定到间接获得的角色，这里只记录视图显示）
        RecordDropEquip(equip);
    }

    private void OnFighterDropItem((FighterEntity entity, int itemId) dropData)
    {
        OnFighterDropItemExternal(dropData.entity, dropData.itemId);
    }

    public void OnFighterDropItemExternal(FighterEntity entity, int itemId)
    {
        // 获取怪物的屏幕位置
        var enemyPos = entity.transform.position;
        
        // 从对象池获取DropItem
        GComponent itemComp = GetDropItem();
        // Materials are drawn at 0.85 scale and equipment at 0.7.
        itemComp.SetScale(0.85f, 0.85f);
        _menu.AddChildAt(itemComp, 27);
        
        // 转换为屏幕坐标
        Vector3 screenPos = (GameDriver.Instance != null ? GameDriver.Instance.GetCameraForShowTeam(_showTeamIndex) : Camera.main).WorldToScreenPoint(enemyPos);
        Vector2 localPos = GRoot.inst.GlobalToLocal(screenPos);
        //固定在100
        localPos = new Vector2(localPos.x, 100);
        //设置掉落物的位置：开始坐标
        itemComp.SetXY(localPos.x, localPos.y);
        
        // 设置图标和稀有度
        var itemDetail = LubanManager.Instance.GetItemDetail(itemId);
        string url = UIPackage.GetItemURL("MainPackage", itemDetail.IconLocation);
        GLoader iconLoader = itemComp.GetChild("icon").asLoader;
        itemComp.GetController("Rare").selectedIndex = itemDetail.Rare;
        iconLoader.url = url;
        
        // Uses the random sideways drop, not the fixed offsets of the end-of-battle sequence.
        PlayDropAnimation(itemComp, localPos);
        RecycleDropItem(itemComp, 2f).Forget();
        
        // 记录到视图层（用于后续库存增加动画）
        RecordDropItem(itemId, 1);
    }

    #endregion

    #region Buff图标显示
    /// <summary>
    /// 显示触发技的buff图标
    /// </summary>
    private void ShowBuffIcon((FighterEntity target, string iconPath) data)
    {
        // Trigger-skill buff icons and tower aura icons go through the same display path.
        ShowBuffIconExternal(data.target, data.iconPath);
    }
    /// <summary>
    /// 显示光环BUff图标
    /// </summary>
    /// <param name="data"></param>
    private void ShowTowerBuffIcon((FighterEntity target, string iconPath) data)
    {
        ShowBuffIconExternal(data.target, data.iconPath);
    }

    /// <summary>
    /// Takes an icon from the pool, loads the image from MainPackage, shows it under
    /// _holderBuffIcon, and lets it follow the target for two seconds before returning to the pool.
    /// </summary>
    public void ShowBuffIconExternal(FighterEntity target, string iconPath)
    {
        // 从对象池获取BuffIcon
        GComponent iconComp = GetBuffIcon();
        
        // 设置图标URL
        GLoader loader = iconComp.GetChild("Loader").asLoader;
        string url = UIPackage.GetItemURL("MainPackage", iconPath);
        loader.url = url;
        _holderBuffIcon.AddChild(iconComp);
        
        // 播放显示动画
        Transition showTran = iconComp.GetTransition("Show");
        showTran?.Play();
        
        // 实时更新位置（跟随目标移动）
        UpdateBuffIconPosition(iconComp, target, 2f).Forget();
    }

    /// <summary>
    /// 实时更新Buff图标位置（跟随目标）
    /// </summary>
    private async UniTask UpdateBuffIconPosition(GComponent iconComp, FighterEntity target, float duration)
    {
        // Each frame moves the icon to 55 UI pixels above the target's model, until the duration
        // ends, the icon is no longer alive, or the target or camera is missing.
        try
        {
            float startTime = Time.time;

            while (Time.time - startTime < duration)
            {
                if (!UiPoolAudit.IsAlive(iconComp))
                {
                    // A dead icon is reported and left out, but the finally block below still
                    // passes it to ReturnBuffIcon, which checks again.
                    UiPoolAudit.ReportDiscard(iconComp, "buffIconFollow");
                    return;
                }
                if (target == null) break;

                // 计算屏幕坐标
                Vector3 screenPos = target.GetModelTran().position;
                Camera cam = GameDriver.Instance != null ? GameDriver.Instance.GetCameraForShowTeam(_showTeamIndex) : Camera.main;
                if (cam == null) break;
                Vector3 enemyScreenPos = cam.WorldToScreenPoint(screenPos);
                // Unity screen y grows upward and FairyGUI y grows downward, so y is flipped
                // before converting.
                enemyScreenPos.y = Screen.height - enemyScreenPos.y;
                Vector2 localPos = GRoot.inst.GlobalToLocal(enemyScreenPos);

                // Y轴向上偏移55像素
                localPos = new Vector2(localPos.x, localPos.y - 55);

                // 直接设置位置（跟随目标实时更新）
                iconComp.SetXY(localPos.x, localPos.y);

                // 等待一帧
                await UniTask.Yield();
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"[PanelBattle] UpdateBuffIconPosition aborted: {ex.GetType().Name}: {ex.Message}");
        }
        finally
        {
            // Runs on every exit path (timeout, break, exception), so each shown icon goes back
            // through ReturnBuffIcon.
            ReturnBuffIcon(iconComp);
        }
    }

    /// <summary>
    /// 结算投放物品动画（落向底部区域）
    /// </summary>
    /// <param name="itemComp"></param>
    /// <param name="startPos"></param>
    /// <param name="direction">左右方向：-1向左，1向右，0按位置索引决定</param>
    private void PlayEndDropAnimation(GComponent itemComp, Vector2 startPos, int direction = 0)
    {
        // With direction 0, the first five positions of a cycle go right and the next five left;
        // callers here always pass ±1.
        int dir;
        if (direction == 0)
        {
            // 前半轮向右，后半轮向左
            dir = _dropPositionIndex < FixedDropOffsets.Length ? 1 : -1;
        }
        else
        {
            dir = direction;
        }
        
        // 使用固定重复的偏移量
        float offset = FixedDropOffsets[(_dropPositionIndex / 2) % FixedDropOffsets.Length]; // 70,110,150,190,230循环使用

        // 计算目标位置（在起始位置左右偏移，并限制在屏幕范围内）
        float targetX = math.clamp(startPos.x + dir * offset, 300, 1700);
        Vector2 targetPos = new Vector2(targetX, startPos.y + 22);
        // 完成后更新索引
        _dropPositionIndex++;
        // Wraps after ten drops so that the right/left halves and the offsets repeat.
        if (_dropPositionIndex >= FixedDropOffsets.Length * 2)
        {
            _dropPositionIndex = 0;
        }
        // 使用抛物线动画
        PlayParabolicDrop(itemComp, startPos, targetPos);
    }

    /// <summary>
    /// 战斗UI投放动画（原版）
    /// </summary>
    private void PlayDropAnimation(GComponent itemComp, Vector2 startPos)
    {
        // 计算随机方向和距离
        float randomOffset = UnityEngine.Random.Range(-80f, 80f);
        
        // 计算目标位置（在起始位置左右偏移，并限制在屏幕范围内）
        float targetX = math.clamp(startPos.x + randomOffset, 300, 1700);
        Vector2 targetPos = new Vector2(targetX, startPos.y + 22); // 稍微下落

        // 使用带弧度的投放动画
        PlayParabolicDrop(itemComp, startPos, targetPos);
    }

    /// <summary>
    /// 抛物线投放动画：上抛、下落、落地回弹
    /// </summary>
    private void PlayParabolicDrop(GComponent itemComp, Vector2 startPos, Vector2 targetPos)
    {
        // The arc peaks halfway along x and 50 pixels above the start (smaller y is higher). It
        // rises for 0.1 s and falls for 0.15 s, then dips 10 pixels and returns over 0.3 s, 0.55 s
        // in all.
        float duration = 0.5f;
        float arcHeight = 50f;
        Vector2 peakPos = new Vector2(startPos.x + (targetPos.x - startPos.x) * 0.5f, startPos.y - arcHeight);
        float riseTime = duration * 0.2f;
        float fallTime = duration * 0.3f;

        Sequence seq = DOTween.Sequence();
        // 上抛到顶点
        seq.Append(DOTween.To(() => itemComp.xy, x => itemComp.xy = x, peakPos, riseTime).SetEase(Ease.OutQuad));
        // 下落到目标点
        seq.Append(DOTween.To(() => itemComp.xy, x => itemComp.xy = x, targetPos, fallTime).SetEase(Ease.InQuad));
        // 落地后小幅下沉再弹回
        Vector2 bouncePos = new Vector2(targetPos.x, targetPos.y + 10f);
        seq.Append(DOTween.To(() => itemComp.xy, x => itemComp.xy = x, bouncePos, 0.15f).SetEase(Ease.OutQuad));
        seq.Append(DOTween.To(() => itemComp.xy, x => itemComp.xy = x, targetPos, 0.15f).SetEase(Ease.OutBounce));
        // Runs on independent time, so the arc plays at its set speed whatever the game time scale
        // is.
        seq.SetUpdate(true);
    }

    /// <summary>
    /// 延迟后缩放淡出并回收DropItem
    /// </summary>
    private async UniTask RecycleDropItem(GComponent itemComp, float delay)
    {
        // The delay is cast to int before it is multiplied, so 2f waits 2000 ms.
        try
        {
            await UniTask.Delay((int)delay * 1000);

            // 二次确认列表仍存活，避免退出时 dropItemPool 处 GObject 已被打入淘汰态
            if (!UiPoolAudit.IsAlive(itemComp))
            {
                UiPoolAudit.ReportDiscard(itemComp, "dropItemRecycle");
                return;
            }
            if (_menu == null)
                return;

            // 回收时缩放到0
            itemComp.TweenScale(Vector2.zero, 0.3f)
                .SetEase(EaseType.QuadIn)
                .OnComplete(() =>
                {
                    if (!UiPoolAudit.IsAlive(itemComp))
                    {
                        UiPoolAudit.ReportDiscard(itemComp, "dropItemRecycle");
                        return;
                    }
                    if (_menu != null)
                        _menu.RemoveChild(itemComp);
                    itemComp.GetTransition("Drop")?.Stop();
                    DOTween.Kill(itemComp);
                    itemComp.TweenScale(Vector2.zero, 0.3f)
                        .SetEase(EaseType.QuadIn)
                        .OnComplete(() => ReturnDropItem(itemComp));
                });
        }
        catch (Exception ex)
        {
            // Any failure is logged as a warning rather than passed on, because nobody awaits this
            // task.
            Debug.LogWarning($"[PanelBattle] RecycleDropItem aborted: {ex.GetType().Name}: {ex.Message}");
        }
    }

    /// <summary>
    /// 获取DropItem（从对象池）
    /// </summary>
    private GComponent GetDropItem()
    {
        // Pops until a live component turns up and reports dead ones instead of keeping them; an
        // empty pool creates a new Comp_ItemDrop. A new component keeps its default scale, so
        // callers set the scale.
        while (_dropItemPool.Count > 0)
        {
            GComponent comp = _dropItemPool.Pop();
            if (UiPoolAudit.IsAlive(comp))
            {
                comp.visible = true;
                return comp;
            }
            // 被 FairyGUI AssetCache 触碰过 → 弃而不入栈
            UiPoolAudit.ReportDiscard(comp, "dropItemPool");
        }
        return UIPackage.CreateObject("MainPackage", "Comp_ItemDrop").asCom;
    }

    /// <summary>
    /// 回收DropItem到对象池
    /// </summary>
    private void ReturnDropItem(GComponent comp)
    {
        // Resets the state the recycle tweens changed (parent, visibility, data, zero scale) so
        // that the next GetDropItem gets a visible-ready item at 0.85 scale.
        if (!UiPoolAudit.IsAlive(comp))
        {
            UiPoolAudit.ReportDiscard(comp, "dropItemPool");
            return;
        }
        comp.GetTransition("Drop")?.Stop();
        DOTween.Kill(comp);
        comp.RemoveFromParent();
        comp.data = null;
        comp.visible = false;
        comp.SetScale(0.85f, 0.85f);
        _dropItemPool.Push(comp);
    }
    
    // ==================== BuffIcon对象池 ====================
    
    /// <summary>
    /// 获取BuffIcon（从对象池）
    /// </summary>
    private GComponent GetBuffIcon()
    {
        // Works like the drop pool, creating Comp_BuffIcon when no live icon is left.
        while (_buffIconPool.Count > 0)
        {
            GComponent comp = _buffIconPool.Pop();
            if (UiPoolAudit.IsAlive(comp))
            {
                comp.visible = true;
                return comp;
            }
            UiPoolAudit.ReportDiscard(comp, "buffIconPool");
        }
        return UIPackage.CreateObject("MainPackage", "Comp_BuffIcon").asCom;
    }
    
    /// <summary>
    /// 判断 BuffIcon 组件是否仍然可用（未被销毁 / Dispose）。
    /// 编辑器停止运行时，FGUI 会释放动态加载的 package 并销毁所有 GameObject，
    /// 但对象池栈里保留的 GComponent C# 引用并不会被清空，之后再访问会抛
    /// UnityException: The associated GameObject has been destroyed。
    /// 这里通过检查 gameObject 是否为 null 以及标记是否为 disposed 来过滤掉这类失效实例。
    /// </summary>
    private static bool IsBuffIconUsable(GComponent comp)
    {
        // Checks are ordered from the wrapper inward, so each later member access runs only when
        // the earlier one passed.
        if (comp == null)
            return false;
        if (comp.isDisposed)
            return false;
        var displayObject = comp.displayObject;
        if (displayObject == null)
            return false;
        if (displayObject.isDisposed)
            return false;
        if (displayObject.gameObject == null)
            return false;
        return true;
    }

    /// <summary>
    /// 回收BuffIcon到对象池
    /// </summary>
    private void ReturnBuffIcon(GComponent comp)
    {
        // Dead icons are reported and dropped; live ones are detached, hidden and set back to
        // scale 1 before going back on the stack.
        if (!UiPoolAudit.IsAlive(comp))
        {
            UiPoolAudit.ReportDiscard(comp, "buffIconPool");
            return;
        }
        comp.GetTransition("Drop")?.Stop();
        DOTween.Kill(comp);
        comp.RemoveFromParent();
        comp.visible = false;
        comp.data = null;
        comp.SetScale(1f, 1f);
        _buffIconPool.Push(comp);
    }
    
    private async UniTask RecycleBuffIcon(GComponent iconComp, float delay)
    {
        try
        {
            // Waits whole seconds and then returns the icon; failures are logged rather than
            // thrown.
            await UniTask.Delay((int)delay * 1000);
            ReturnBuffIcon(iconComp);
        }
        catch (Exception ex)
        {
            Debug.LogWarning($"[PanelBattle] RecycleBuffIcon aborted: {ex.GetType().Name}: {ex.Message}");
        }
    }

#endregion

    #region 装备事件区域

    /// <summary>
    /// 记录装备获得到视图层的 LootWindow
    /// 注意：装备已经存在于 AllEquipments 并绑定到间接获得（TeamSlotIndex < 0），
    /// 这里只是记录视图显示信息
    /// </summary>
    private void RecordDropEquip(EquipmentObject equip)
    {
        // 群体 Buff 拾取中时自动转化为原材料（装备不堆积）
        if (CombatManager.Instance.TryAutoHandleDroppedEquipment(equip))
            return;
        _lootWindow?.AddEquipmentTo(_showTeamIndex, equip);
    }

    /// <summary>
    /// 记录材料物品到视图层的 LootWindow（用于后续库存增加动画）
    /// </summary>
    private void RecordDropItem(int itemId, double num = 1)
    {
        // Materials are added under this panel's displayed team with their count; enemy drops pass
        // 1.
        _lootWindow?.AddItemTo(_showTeamIndex, itemId, num);
    }
     
    #endregion
    
    #region 战斗结束——自动进行
    
    private void OnEndBossReward()
    {
        // Cancelling first stops the auto-continue timer, so it cannot advance at the same time as
        // this press.
        CancelPostBattleUiFlow();
        // A Hell reward needs two presses: the first switches to equipment page 1, the second ends
        // the reward. Other modes end on the first press.
        if (_battleReward.Mode == (int)BattleMode.Hell && _equipMenuController.selectedIndex == 0)
        {
            _equipMenuController.selectedIndex = 1;
        }
        else
        {
            EndBossReward();
        }
    }

    // 塔结算后倒计时返回据点
    public void OnTowerResult()
    {
        // Starts the camp countdown without awaiting it.
        CountDownToCamp();
    }

    /// <summary>
    /// 取消战斗结束后的 UI 演出，避免同一批进度在异步等待时被重复提交。
    /// </summary>
    public void CancelPostBattleUiFlow()
    {
        // Bumping all three counters makes every pending chain stop at its next check; widgets are
        // null-checked because this also runs from OnDestroy.
        _postBattleUiFlowVersion++;
        _countDownToCampVersion++;
        _autoPlayTimerVersion++;

        if (_countDownText != null)
            _countDownText.visible = false;
        if (_endCountDownText != null)
            _endCountDownText.visible = false;

        if (_rewardList != null)
        {
            // Restores input on the reward list and stops any reveal transition that was still
            // playing.
            _rewardList.touchable = true;
            for (int index = 0; index < _rewardList.numChildren; index++)
            {
                GComponent item = _rewardList.GetChildAt(index).asCom;
                item?.GetTransition("Play")?.Stop();
            }
        }

        StopBattleAnim("RewardOpen");
        StopBattleAnim("BossRewardOpen");
        StopBattleAnim("RewardClose");
        StopBattleAnim("BattleEnd");

        // End-of-battle drops stop their tweens but stay attached; their own RecycleDropItem tasks
        // still return them later.
        if (_holderEndDrop != null)
        {
            for (int index = 0; index < _holderEndDrop.numChildren; index++)
            {
                GComponent item = _holderEndDrop.GetChildAt(index).asCom;
                item?.GetTransition("Drop")?.Stop();
                if (item != null)
                    DOTween.Kill(item);
            }
        }
    }

    /// <summary>
    /// Another name for the full cancel, so it also stops reward animations and timers, not only
    /// the countdown.
    /// </summary>
    public void CancelCountDownToCamp() => CancelPostBattleUiFlow();
    
    /// <summary>
    /// Close animation, then battle end animation, then the countdown; cancelling during the
    /// countdown stops the rest.
    /// </summary>
    private async UniTask EndBossReward()
    {
        await PlayBattleAnim("RewardClose");
        await PlayBattleAnim("BattleEnd");
        await CountDownToCamp();
    }

    private async UniTask CountDownToCamp()
    {
        // Counts down 3, 2, 1 at one-second steps with the localized format text; each await is
        // followed by a version check, so a cancel or a newer countdown stops this one.
        int countDownVersion = ++_countDownToCampVersion;
        string str = LanguageManager.Instance.GetText("Battle/CountDown");
        _countDownText.visible = true;
        _countDownText.text = string.Format(str, 3);
        await UniTask.Delay(1000);
        if (countDownVersion != _countDownToCampVersion)
            return;
        _countDownText.text = string.Format(str, 2);
        await UniTask.Delay(1000);
        if (countDownVersion != _countDownToCampVersion)
            return;
        _countDownText.text = string.Format(str, 1);
        await UniTask.Delay(1000);
        if (countDownVersion != _countDownToCampVersion)
            return;
        _countDownText.visible = false;
        //变回队伍界面
        if (countDownVersion != _countDownToCampVersion)
            return;
        // Switches to the camp tab only when this panel's team is the one shown on the battle tab
        // and the view is not extended; the steps after it run either way.
        if (UIManager.Instance.IsOnBattleTab() && !UIManager.Instance.IsExtendView() && UIManager.Instance.GetCurrentShowTeamIndex() == showTeamIndex)
            UIManager.Instance.ShowCampTab().Forget();
        _countDownText.visible = false;
        
        // 通知阶段管理器倒计时结束，可以切换下一关
        if (countDownVersion != _countDownToCampVersion)
            return;
        // Returns the team's turrets, ends the displayed team's selection and asks listeners to
        // refresh battle state; the recall confirmation in OnEndBattlePressed runs the same three
        // calls.
        CombatManager.Instance.ReturnAllTurretsToPool(showTeamIndex);
        GlobalStageManager.Instance.ForceEndSelectShowTeam(showTeamIndex);
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
    }
    
    public async UniTask CountDownToCampExternal()
    {
        await CountDownToCamp();
    }
    
    private void OnBossFail()
    {
        BossFail();
    }

    /// <summary>
    /// 玩家手动结束正常战斗时，在战斗 UI 立即尝试召回全部辅助战斗器。
    /// </summary>
    private void OnEndBattlePressed()
    {
        // The recall runs only after the player confirms in the option window.
        UIManager.Instance.ShowOptionWindow(LanguageManager.Instance.GetText("Team/ConfirmRecall"), () =>
        {
            CombatManager.Instance.ReturnAllTurretsToPool(_showTeamIndex);
            GlobalStageManager.Instance.ForceEndSelectShowTeam(_showTeamIndex);
            EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);
        });
    }
    
    private async UniTask BossFail()
    {
        // Unlike EndBossReward there is no reward close animation; it goes straight to battle end
        // and the countdown.
        await PlayBattleAnim("BattleEnd");
        await CountDownToCamp();
    }
    
    /// <summary>
    /// 开始10秒等待计时器
    /// </summary>
    private async UniTask StartAutoPlayWaitTimer()
    {
        // Incrementing makes any earlier wait timer stale; after ten seconds the boss chest opens
        // as if the player had clicked it.
        int version = ++_autoPlayTimerVersion;
        await UniTask.Delay(AUTO_PLAY_WAIT_TIME);
        if (version != _autoPlayTimerVersion)
            return;
        await PlayBossRewardAnim();
    }

    public void StartAutoPlayWaitTimerExternal()
    {
        // Starts the wait without awaiting it.
        StartAutoPlayWaitTimer().Forget();
    }
    
    /// <summary>
    /// 普通战斗奖励展示后的自动继续计时。
    /// </summary>
    private async UniTask StartAutoRewardContinueTimer()
    {
        // After three seconds it advances the reward; a Hell reward first switches to the
        // equipment page and waits three more seconds, six in all, before ending.
        int version = ++_autoPlayTimerVersion;
        int flowVersion = _postBattleUiFlowVersion;
        await UniTask.Delay(AUTO_REWARD_CONTINUE_WAIT_TIME);
        if (version != _autoPlayTimerVersion || flowVersion != _postBattleUiFlowVersion)
            return;

        if (_battleReward.Mode == (int)BattleMode.Hell && _equipMenuController.selectedIndex == 0)
        {
            _equipMenuController.selectedIndex = 1;
            await UniTask.Delay(AUTO_REWARD_CONTINUE_WAIT_TIME);
            if (version != _autoPlayTimerVersion || flowVersion != _postBattleUiFlowVersion)
                return;
        }

        await EndBossReward();
    }
    
    private void OnSpeedBtnPressed()
    {
    }
    #endregion
    
    #region 背包界面
    private void InitBagCom()
    {
        // The shared loot window is given the displayed team at bind time; OnBagStatusChanged sets
        // it again each time the bag opens.
        _lootWindow = UIManager.Instance.GetOrCreateSharedLootWindow();
        _lootWindow.SetCurrentShowTeam(_showTeamIndex);
    }

    private void OnBagStatusChanged()
    {
        // Page 1 opens the bag: the window's menu is moved back under the loot window if needed
        // and placed relative to the bag button, so a button at local y 800 and 60 high puts the
        // menu at y 560.
        if (_bagStatusController.selectedIndex == 1)
        {
            _lootWindow?.SetCurrentShowTeam(_showTeamIndex);

            if (_lootWindow != null && _lootWindow.menu.parent != _lootWindow)
                _lootWindow.AddChild(_lootWindow.menu);

            if (_bagBtn != null)
            {
                Vector2 bagGlobalPos = _bagBtn.LocalToGlobal(Vector2.zero);
                Vector2 bagLocalPos = _lootWindow.GlobalToLocal(bagGlobalPos);
                _lootWindow.menu.y = bagLocalPos.y + _bagBtn.height - 300;
            }

            _lootWindow.menu.visible = true;
            _lootWindow.Show();
        }
        else
        {
            // Any other page hides the window.
            _lootWindow.menu.visible = false;
            _lootWindow.Hide();
        }
    }
    
    // ==================== 事件处理 ====================
    
    /// <summary>
    /// 关闭战利品窗口事件
    /// </summary>
    private void CloseLootWindow()
    {
        // Setting the controller to 0 also fires OnBagStatusChanged, which hides the window.
        _bagStatusController.selectedIndex = 0;
        _lootWindow.menu.visible = false;
    }
    
    /// <summary>
    /// 清空战利品窗口事件
    /// </summary>
    public void ClearLootWindow()
    {
        // The null-conditional makes this a no-op before InitBagCom has run.
        _lootWindow?.Clear();
    }
    
    #endregion
    
    #region 战斗技能
    private void OnSkillTriggered()
    {
        OnSkillTriggeredExternal();
    }

    public void OnSkillTriggeredExternal()
    {
        // A skill trigger restarts the cooldown display from the manager's current state.
        StartCdAnimation();
    }

    private void OnOwnCharBtnClicked(GButton charBtn)
    {
        if (charBtn == null)
            return;

        // Reads the entity stored in the button data by SetCombatUIInternal and opens the
        // character tab only when a fighter with its id exists.
        FighterEntity entity = charBtn.data as FighterEntity;
        if (entity == null || string.IsNullOrEmpty(entity.Id))
            return;

        FighterObject fighter = FighterManager.Instance.GetFighter(entity.Id);
        if (fighter == null)
            return;

        UIManager.Instance.ShowCharacterTabWithFighter(fighter.id);
    }
    
    private void OnAbilityAutoChanged()
    {
        // Page 1 means auto-trigger; the setting is written to the active own team and broadcast
        // with the displayed team index.
        bool autoTrigger = _abilityAutoController.selectedIndex == 1;
        FighterTeam ownTeam = GetActiveOwnTeam();
        if(ownTeam != null)
        {
            ownTeam.AutoTrigger = autoTrigger;
        }
        EventManager.Instance.InvokeEvent<(int _showTeamIndex, bool autoTrigger)>(
            EventType.AutoAbilityChanged, 
            (_showTeamIndex, autoTrigger));
        //播放点击
        EventManager.Instance.InvokeEvent(EventType.ClickAutoAbility);
    }

    private FighterTeam GetActiveOwnTeam()
    {
        // A team id of 0 or -1 is ignored here, so the lookup falls back to the team keyed by the
        // displayed index.
        if (_teamIndex > 0)
        {
            FighterTeam boundTeam = FighterManager.Instance.GetTeam(_teamIndex.ToString());
            if (boundTeam != null)
                return boundTeam;
        }

        return FighterManager.Instance.GetTeam(_showTeamIndex.ToString());
    }
    
    private void OnAbilityBtnPressed()
    {
        //触发按钮点击事件
        EventManager.Instance.InvokeEvent(EventType.ClickAbility);
        
        PlayerBattleSkillManager playerSkillController = PlayerBattleSkillManager.Instance;

        // Fires only when a skill exists with uses left, and updates the cooldown display only
        // when the trigger succeeds.
        if (playerSkillController.GetCurrentSkills(_showTeamIndex) != null && playerSkillController.GetRemainingCount(_showTeamIndex) > 0)
        {
            if(playerSkillController.TriggerSkill(_showTeamIndex))
            {
                StartCdAnimation();
            }
        }
    }

    /// <summary>
    /// 开始CD动画（无CD的技能直接满圈）
    /// </summary>
    private void StartCdAnimation()
    {
        // Kills the running fill tween before deciding, so that two cooldown displays never
        // animate at the same time.
        DOTween.Kill(_cdImage);

        var playerSkillController = PlayerBattleSkillManager.Instance;
        var currentSkill = playerSkillController.GetCurrentSkills(_showTeamIndex);
        _abilityBtn.selected = false;
        
        if (currentSkill == null)
        {
            _cdImage.fillAmount = 0;
            return;
        }
        
        float baseCdTime = playerSkillController.GetCdTime(_showTeamIndex);
        
        // 1. 次数耗尽立即满圈
        if (playerSkillController.GetRemainingCount(_showTeamIndex) <= 0)
        {
            _cdImage.fillAmount = 1;
            return;
        }

        // 2. BUff型技能 (如嘲讽)：避免CD条上升遮挡图标
        if (currentSkill.BuffType.Contains(3) || currentSkill.BuffType.Contains(4))
        {
            _cdImage.fillAmount = 0;
            return;
        }

        // 3. 正常 CD 逻辑
        if (baseCdTime > 0)
        {
            float remainingCd = playerSkillController.GetRemainingCooldown(_showTeamIndex);
            if (remainingCd > 0)
            {
                // Remaining 4 s of a 10 s cooldown starts at 0.4 and drains linearly to 0 over 4
                // s, after which OnCdComplete checks again.
                float startFill = remainingCd / baseCdTime;
                _cdImage.fillAmount = startFill;

                DOTween.To(() => startFill, x => _cdImage.fillAmount = x, 0, remainingCd)
                    .SetEase(Ease.Linear) // 技能CD通常用 Linear 更平滑
                    .OnComplete(OnCdComplete);
            }
            else 
            {
                // 冷却已结束：有使用次数则清空，否则满圈
                if (currentSkill.UseCount > 0)
                {
                    _cdImage.fillAmount = 0;
                }
                else
                {
                    _cdImage.fillAmount = 1;
                }
            }
        }
        else
        {
            // 没有 CD 的技能，默认满圈或恒定图标
            _cdImage.fillAmount = 1;
        }
    }

    private void OnCdComplete()
    {
        // Checks the state again first so a new cooldown or an exhausted count shows correctly,
        // then plays the Refresh transition.
        StartCdAnimation();
        _refreshCdTran?.Play();
    }
    #endregion
    
    #region 显示点击事件
    /// <summary>
    /// 打开信息Tips
    /// </summary>
    /// <param name="onClick"></param>
    public void SetUpPanelPanelClickEvent(Action onClick)
    {
        // Replaces any earlier handler, so only the latest callback runs; the block shape is shown
        // together with the button.
        _eventBtn.onClick.Clear();
        _eventBtn.onClick.Add(() => onClick?.Invoke());
        _eventBtn.visible = true;
        _eventBlock.visible = true;
    }

    public void RemovePanelPanelClickEvent()
    {
        // Clears the callback and hides both the button and the block.
        _eventBtn.onClick.Clear();
        _eventBtn.visible = false;
        _eventBlock.visible = false;
    }
    #endregion
    
    #region 接收功能扩展
    /// <summary>
    /// Vertical step between extended panels: slot 2 puts the panel at y 300.
    /// </summary>
    private const float EXTEND_SLOT_OFFSET = 150f;

    public void SetExtendSlotPosition(int slot)
    {
        _menu.y = slot * EXTEND_SLOT_OFFSET;
    }

    public void SetExtendVisible(bool visible)
    {
        _menu.visible = visible;
    }

    public void SetExtendNormalPosition()
    {
        // Fixed y of the panel when it is not in an extended slot.
        _menu.y = 458;
    }
    #endregion

    #region 被攻击记录
    /// <summary>
    /// The total is rounded, for example 1234.5 to 1235. The attacker is traced back to its main
    /// fighter for the dealt report; the receiver is counted only if it is itself an own main
    /// fighter.
    /// </summary>
    public void RecordDamage(HitParam param)
    {
        long dmg = ConvertDamageToRecordValue(param.DamageBreakdown.TotalDamage);
        if (dmg <= 0)
            return;
        
        // 伤害：子弹 / 召唤物 → 父链 → 主角本体
        FighterEntity dmgOwner = ResolveOwnerToMainFighter(param.Attacker);
        int dmgSlot = GetOwnReportSlot(dmgOwner);
        if (dmgSlot >= 0)
        {
            _dmgReportValues[dmgSlot] += dmg;
            RefreshDamageReportGroup(_dmgReportValues, _dmgReportTexts, _dmgReportBars);
        }
        
        // 受击：只统计本方主角色槽位
        int hitSlot = GetOwnReportSlot(param.Receiver);
        if (hitSlot >= 0)
        {
            _hitReportValues[hitSlot] += dmg;
            RefreshDamageReportGroup(_hitReportValues, _hitReportTexts, _hitReportBars);
        }
    }
    
    /// <summary>
    /// Returns -1 unless the entity is on the left side, belongs to the displayed team, has a slot
    /// recorded in the map, and that slot is inside the report arrays.
    /// </summary>
    private int GetOwnReportSlot(FighterEntity entity)
    {
        if (entity == null)
            return -1;
        if (entity.Team != TeamSide.Left)
            return -1;
        if (entity.BattleTeamIndex != _showTeamIndex)
            return -1;
        
        int idx;
        if (!_ownReportSlots.TryGetValue(entity, out idx))
            return -1;
        
        if (idx < 0 || idx >= FighterTeam.OWN_TEAM_SIZE)
            return -1;
        return idx;
    }
    
    /// <summary>
    /// 把伤害来源归属解析到本方角色：
    /// - 角色自身 → 自己
    /// - 召唤物 (TurretEntity) → Owner 本体
    /// - 其他存在 SummonerOwner 的召唤物 → SummonerOwner
    /// 最多向上追溯 MAX_OWNER_RESOLVE_DEPTH 层，找不到则按原归属返回。
    /// </summary>
    private FighterEntity ResolveOwnerToMainFighter(FighterEntity start)
    {
        // Walks owner links (a turret's Owner, otherwise SummonerOwner) until it reaches a fighter
        // in the slot map; a turret owned by a main fighter resolves in one hop. A dead end, a
        // null link or exhausted depth returns the original attacker.
        if (start == null)
            return null;
        
        FighterEntity current = start;
        for (int depth = 0; depth < MAX_OWNER_RESOLVE_DEPTH; depth++)
        {
            if (current == null)
                return start;
            
            // 已是本方主角色
            if (_ownReportSlots.ContainsKey(current))
                return current;
            
            // 召唤物：继续上溯
            if (current is TurretEntity turret && turret.Owner != null)
            {
                current = turret.Owner;
                continue;
            }
            if (current.SummonerOwner != null)
            {   // 存在 SummonerOwner 的召唤物
                current = current.SummonerOwner;
                continue;
            }
            
            // 无 Owner 可溯，按原归属返回（让非本方召唤物伤害正常回落）
            return start;
        }
        return start;
    }
    
    private long ConvertDamageToRecordValue(float damage)
    {
        // NaN, infinity, zero and negative damage record nothing; halves round away from zero, so
        // 2.5 records 3.
        if (!float.IsFinite(damage) || damage <= 0f)
            return 0;

        return Math.Max(0L, (long)Math.Round(damage, MidpointRounding.AwayFromZero));
    }
    
    private void ResetDamageReport()
    {
        // Zeroes both totals and redraws, which empties the text values and sets every bar width
        // to 0.
        Array.Clear(_dmgReportValues, 0, _dmgReportValues.Length);
        Array.Clear(_hitReportValues, 0, _hitReportValues.Length);
        RefreshDamageReportGroup(_dmgReportValues, _dmgReportTexts, _dmgReportBars);
        RefreshDamageReportGroup(_hitReportValues, _hitReportTexts, _hitReportBars);
    }
    
    /// <summary>
    /// Bar widths are scaled to the group maximum: totals 500, 250, 0, 0 give widths 82, 41, 0, 0;
    /// with all totals at 0 every width is 0.
    /// </summary>
    private void RefreshDamageReportGroup(long[] values, GTextField[] texts, GImage[] bars)
    {
        long maxValue = 0;
        for (int i = 0; i < values.Length; i++)
        {
            if (values[i] > maxValue)
                maxValue = values[i];
        }

        for (int i = 0; i < values.Length; i++)
        {
            texts[i].text = FormatDamageReportNumber(values[i]);
            bars[i].width = maxValue <= 0 ? 0f : Mathf.RoundToInt(DAMAGE_REPORT_MAX_WIDTH * ((float)values[i] / maxValue));
        }
    }

    /// <summary>
    /// Integer division truncates, so 1999 shows "1k" and 2,500,000 shows "2m"; values below 1000
    /// are shown in full.
    /// </summary>
    private string FormatDamageReportNumber(long value)
    {
        if (value < 1000)
            return value.ToString();
        if (value < 1000000)
            return $"{value / 1000}k";
        if (value < 1000000000)
            return $"{value / 1000000}m";
        if (value < 1000000000000)
            return $"{value / 1000000000}b";
        return $"{value / 1000000000000}t";
    }
    #endregion
}
