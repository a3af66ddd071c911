/*
 * Builds the main menu's two FairyGUI panels at runtime and keeps them in step with game state
 * through EventManager events. Awake blanks both UIPanels' package and component names. Start then
 * runs InitializeMainMenu once: it loads the packages, creates both UIs, attaches sub-panel
 * behaviours, and caches controllers, text fields, transitions and buttons. The controllers on the
 * front panel (Tab, Map, Extend, ShowTeam) drive the view, and their onChanged callbacks copy
 * selectedIndex onto matching controllers on the main panel and the battle-base container. The
 * _isExtendView flag, set only when the Extend controller changes, gates tab switching, hints and
 * team reminders. A coroutine moves the OS window after the mouse while the move button is held.
 */
using Idle;
using System.Linq;
using UnityEngine;
using FairyGUI;
using cfg.Camp;
using System;
using System.Collections;
using UnityEngine.PlayerLoop;
using System.Collections.Generic;
using Idle.Manager;
using UnityEngine.Rendering;

using cfg.Fighter;
using cfg.Quest;


using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// Sits on the GameObject that owns the main UIPanel, which Awake fetches with GetComponent. The
/// second UIPanel comes from the inspector. Event handlers dereference fields cached by
/// InitializeMainMenu, so they rely on it having run.
/// </summary>
public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// Package and component names handed to the two UIPanels by ConfigurePanel. The package itself
    /// is added from the FGUI/MainPackage path just before CreateUI.
    /// </summary>
    private const string MainPackageName = "MainPackage";
    private const string MainComponentName = "Panel_Main";
    private const string FrontComponentName = "Panel_MainFront";

    private GComponent _mainMenu;
    [SerializeField]
    private UIPanel _frontUIPanel;
    private GComponent _frontPanel;
    private UIPanel _mainUIPanel;
    private bool _initialized;
    private Coroutine _initializeCoroutine;
    /// <summary>
    /// Both arrays hold one slot per battle team, indexed 0 to 2. A slot stays null when the
    /// matching Panel_Battle child is not found.
    /// </summary>
    private PanelBattle[] _panelBattles = new PanelBattle[3];
    private GComponent[] _panelBattleBases = new GComponent[3];
    private PanelStart _startPanel;
    private PanelCamp _campPanel;
    private PanelMap _mapPanel;
    private RightOptionView _rightOptionView;
    private WishListReminderWindow _wishListReminderWindow;
    private OnlineRewardContainer _onlineRewardContainer;
    private GComponent _panelBattleContainer;
    private GList _showTeamBtnList;
    private Controller _showTeamController;
    private Controller _baseShowTeamController;
    /// <summary>
    /// Written only by OnShowTeamChanged after its range check. RefreshBattleState uses it to index
    /// the battle chapter list.
    /// </summary>
    private int _currentDisplayTeamIndex = 0;

    private Controller _inBattleController;
    private Controller _mapFrontController;
    private Controller _mapController;
    private Controller _tabFrontController;
    private Controller _tabController;
    private Controller _rightOptionCtrl;
    private Controller _startGameCtrl;
    private Controller _wishListController;
    private Controller _failFlagShowTeamController;
    private Controller _extendController;
    private Controller _baseExtendController;
    private Controller _battleExtendController;
    private Controller _battleBasesExtendController;
    private Controller _extendNumController;
    private Controller _blockBattleController;
    private Controller _battleReminderController;
    /// <summary>
    /// One BattleRemind controller per team button, indexed like the show-team list.
    /// InitMultiTeamBattlePanel fills it from the list items, so the list may hold at most three
    /// items.
    /// </summary>
    private Controller[] _teamBtnBattleRemind = new Controller[3];

    private Transition _gainGoldTransition;
    private Transition _gainExperienceTransition;
    private Transition _gainFollowerTransition;
    private Transition _stageFailTransition;
    private Transition _dialogHintTransition;
    private Transition _wishListTran;
    
    private GTextField _dateText;
    private GTextField _goldText;
    private GTextField _expText;
    private GTextField _followerText;
    private GTextField _woodText;
    private GTextField _stoneText;
    private GTextField _gainGoldText;
    private GTextField _gainExperienceText;
    private GTextField _gainFollowerText;
    private GTextField _stageFailText;
    private GTextField _versionText;

    private Transition _extendHoverTran;
    private Transition _extendUnHoverTran;
    private Transition _collapseHoverTran;
    private Transition _collapseUnHoverTran;
    /// <summary>
    /// True exactly while the Extend controller is on index 1. It blocks the battle tab, stage-fail
    /// messages, dialog hints and pause reminders.
    /// </summary>
    private bool _isExtendView = false;
    
    private GGroup _dialogHint;
    private GButton _battlePageBtn;
    private GButton _campPageBtn;
    private GButton _btnExpend;
    private GButton _btnAlwaysTop;
    private GButton _btnHideApp;
    private GButton _btnMove;
    private GButton _tavernBtn;
    private GButton _characterBtn;
    private GButton _btnExtend;
    private GButton _btnCollapse;
    private bool _isMoveButtonHeld;
    private Vector2Int _moveMouseWindowOffset;
    private Coroutine _moveFollowCoroutine;

    /// <summary>
    /// Starts at -1, which matches no tab index, so the first PlayTabMusic call always plays a
    /// track.
    /// </summary>
    private int _currentMusicType = -1;
    [SerializeField]
    private float _moveFollowInterval = 0.5f;
    [SerializeField]
    private TransparentWindow transparentWindow;
    /// <summary>
    /// Vertical step between battle-base slots in extend mode. Slots 0, 1 and 2 give y values of 0,
    /// 150 and 300.
    /// </summary>
    private const float EXTEND_SLOT_OFFSET = 150f;
    private const float EXTEND_FIRST_SLOT_Y = 0f;
    private const float NORMAL_UI_Y = 450f;

    void Awake()
    {
        // Each panel's names are blanked here, so neither component holds a package reference
        // until InitializeMainMenu has added the packages and calls CreateUI itself.
        _mainUIPanel = GetComponent<UIPanel>();
        PreparePanelForRuntimeCreation(_mainUIPanel);
        PreparePanelForRuntimeCreation(_frontUIPanel);
    }

    
    void OnEnable()
    {
        // Each registration here has a matching RemoveEvent in OnDisable, so adding a handler
        // needs both. The generic payload type must match the one the invoker uses, or the handler
        // is not the same subscription.
        EventManager.Instance.RegisterEvent(EventType.CloseWindowMap, CloseWindowMap);
        EventManager.Instance.RegisterEvent(EventType.SwitchToBattleTab,SwitchToBattleTab);
        EventManager.Instance.RegisterEvent(EventType.SwitchToCampTab,SwitchToCampTab);
        EventManager.Instance.RegisterEvent(EventType.RefreshBattleState, RefreshBattleState);
        EventManager.Instance.RegisterEvent(EventType.OnStartGameComplete, OnStartGameComplete);
        EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, ReturnToMain);
        EventManager.Instance.RegisterEvent(EventType.RefreshGoldCurrency, RefreshGoldCurrency);
        EventManager.Instance.RegisterEvent(EventType.RefreshExpCurrency, RefreshExpCurrency);
        EventManager.Instance.RegisterEvent(EventType.RefreshFollower, RefreshFollower);
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.GainGold, OnGainGold);
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.GainExperience, OnGainExp);
        EventManager.Instance.RegisterEvent<Dictionary<string, object>>(EventType.GainFollower, OnGainFollower);
        EventManager.Instance.RegisterEvent(EventType.OnNewDay, RefreshDate);
        EventManager.Instance.RegisterEvent(EventType.RefreshMaterial, RefreshMaterial);
        EventManager.Instance.RegisterEvent(EventType.OpenMap, OpenWindowMap);
        EventManager.Instance.RegisterEvent(EventType.CloseRightOption, CloseRightOption);
        EventManager.Instance.RegisterEvent<(int, int)>(EventType.FarmStageFail, FarmStageFail);
        EventManager.Instance.RegisterEvent(EventType.ShowDialogHint, ShowDialogHint);
        EventManager.Instance.RegisterEvent(EventType.ShowWishListReminder, ShowWistListReminder);
        EventManager.Instance.RegisterEvent<int>(EventType.OnPauseDialogOpened, OnPauseDialogOpened);
        EventManager.Instance.RegisterEvent<int>(EventType.OnPauseDialogClosed, OnPauseDialogClosed);
        EventManager.Instance.RegisterEvent<int>(EventType.SwitchShowBattleTeam, OnSwitchShowBattleTeam);


        EventManager.Instance.RegisterEvent<HitParam>(EventType.RecordDamage, RecordDamage);
        EventManager.Instance.RegisterEvent<int>(EventType.SyncAlwaysTopState, OnSyncAlwaysTopState);
        
    }
    

    void OnDisable()
    {
        // Ends any drag first, so a disabled menu does not keep moving the window.
        StopMoveFollow();

        EventManager.Instance.RemoveEvent(EventType.CloseWindowMap, CloseWindowMap);
        EventManager.Instance.RemoveEvent(EventType.SwitchToBattleTab,SwitchToBattleTab);
        EventManager.Instance.RemoveEvent(EventType.SwitchToCampTab,SwitchToCampTab);
        EventManager.Instance.RemoveEvent(EventType.RefreshBattleState, RefreshBattleState);
        EventManager.Instance.RemoveEvent(EventType.OnStartGameComplete, OnStartGameComplete);
        EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, ReturnToMain);
        EventManager.Instance.RemoveEvent(EventType.RefreshGoldCurrency, RefreshGoldCurrency);
        EventManager.Instance.RemoveEvent(EventType.RefreshExpCurrency, RefreshExpCurrency);
        EventManager.Instance.RemoveEvent(EventType.RefreshFollower, RefreshFollower);
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.GainGold, OnGainGold);
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.GainExperience, OnGainExp);
        EventManager.Instance.RemoveEvent<Dictionary<string, object>>(EventType.GainFollower, OnGainFollower);
        EventManager.Instance.RemoveEvent(EventType.OnNewDay, RefreshDate);
        EventManager.Instance.RemoveEvent(EventType.RefreshMaterial, RefreshMaterial);
        EventManager.Instance.RemoveEvent(EventType.OpenMap, OpenWindowMap);
        EventManager.Instance.RemoveEvent(EventType.CloseRightOption, CloseRightOption);
        EventManager.Instance.RemoveEvent<(int, int)>(EventType.FarmStageFail, FarmStageFail);
        EventManager.Instance.RemoveEvent(EventType.ShowDialogHint, ShowDialogHint);
        EventManager.Instance.RemoveEvent(EventType.ShowWishListReminder, ShowWistListReminder);
        EventManager.Instance.RemoveEvent<int>(EventType.OnPauseDialogOpened, OnPauseDialogOpened);
        EventManager.Instance.RemoveEvent<int>(EventType.OnPauseDialogClosed, OnPauseDialogClosed);
        EventManager.Instance.RemoveEvent<int>(EventType.SwitchShowBattleTeam, OnSwitchShowBattleTeam);

        EventManager.Instance.RemoveEvent<HitParam>(EventType.RecordDamage, RecordDamage);
        EventManager.Instance.RemoveEvent<int>(EventType.SyncAlwaysTopState, OnSyncAlwaysTopState);
    }

    void OnDestroy()
    {
        StopMoveFollow();
        // Stops initialization if the object is destroyed before the coroutine has finished.
        if(_initializeCoroutine != null)
        {
            StopCoroutine(_initializeCoroutine);
            _initializeCoroutine = null;
            
        }
    }

    void PreparePanelForRuntimeCreation(UIPanel panel)
    {
        // Tolerates an unassigned inspector panel. InitializeMainMenu still calls CreateUI on both
        // panels without a check.
        if (panel == null)
        {
            return;
        }

        panel.packageName = string.Empty;
        panel.componentName = string.Empty;
    }

    void ConfigurePanel(UIPanel panel, string componentName)
    {
        if (panel == null)
        {
            return;
        }

        // Must run before CreateUI so the panel knows which package component to build.
        panel.packageName = MainPackageName;
        panel.componentName = componentName;
    }

    void Start()
    {
        // StartCoroutine runs the body up to its first yield immediately, so the menu is fully
        // built during Start.
        _initializeCoroutine = StartCoroutine(InitializeMainMenuWhenStable());
    }

    IEnumerator<object> InitializeMainMenuWhenStable()
    {
        // Builds everything synchronously, then yields a single frame and ends.
        // _initializeCoroutine is not cleared afterwards.
        InitializeMainMenu();
        yield return null;
    }

    void InitializeMainMenu()
    {
        // _initialized is set only on the last line, so a repeat call after a complete run does
        // nothing. A run that throws partway leaves the flag false.
        if (_initialized)
        {
            return;
        }

        // Both packages must be added before CreateUI, because the components and the tooltip URL
        // below refer to them.
        UIPackage.AddPackage("FGUI/MainPackage");
        UIPackage.AddPackage("FGUI/Tutorial");

        ConfigurePanel(_mainUIPanel, MainComponentName);
        ConfigurePanel(_frontUIPanel, FrontComponentName);

        _mainUIPanel.CreateUI();
        _frontUIPanel.CreateUI();

        // The created roots are handed to UIManager, so other systems reach the same GComponents
        // through it.
        _mainMenu = _mainUIPanel.ui;
        _frontPanel = _frontUIPanel.ui;
        UIManager.Instance.SetMainMenu(_mainMenu, _frontPanel, this);
        UIConfig.tooltipsWin = "ui://MainPackage/Window_ToolTip";
        
        // Each sub-panel follows the same pattern: find the child component, add a MonoBehaviour
        // to its display object's GameObject, and pass the component in through SetMenu.
        GComponent _startComp = _frontPanel.GetChild("Panel_Start").asCom;
        _startPanel = _startComp.displayObject.gameObject.AddComponent<PanelStart>();
        _startPanel.SetMenu(_startComp);

        GComponent _campComp = _mainMenu.GetChild("Panel_Camp").asCom;
        // The camp view is split across both panels, so PanelCamp receives one component from
        // each.
        GComponent _campFrontComp = _frontPanel.GetChild("Panel_Camp_Front").asCom;

        _campPanel = _campComp.displayObject.gameObject.AddComponent<PanelCamp>();
        _campPanel.SetMenu(_campComp, _campFrontComp);

        _tavernBtn = _campComp.GetChild("Btn_Tavern").asButton;
        
        GComponent _mapComp = _frontPanel.GetChild("Panel_Map").asCom;
        _mapPanel = _mapComp.displayObject.gameObject.AddComponent<PanelMap>();
        _mapPanel.SetMenu(_mapComp);
        
        GComponent _questComp = _frontPanel.GetChild("Comp_QuickQuest").asCom;
        var _questPanel = _questComp.displayObject.gameObject.AddComponent<QuickQuestView>();
        _questPanel.SetMenu(_questComp);
        
        GComponent _rightOptionComp = _frontPanel.GetChild("Comp_RightOption").asCom;
        _rightOptionView = _rightOptionComp.displayObject.gameObject.AddComponent<RightOptionView>();
        _rightOptionView.SetMenu(_rightOptionComp);
        _rightOptionCtrl = _frontPanel.GetController("RightOption");
    
        _tabFrontController = _frontPanel.GetController("Tab");
        // The front Tab controller drives the tabs. OnBattleTabChanged copies its index to
        // _tabController on the main panel.
        _tabFrontController.onChanged.Add(OnBattleTabChanged);
        _tabController = _mainMenu.GetController("Tab");
    
        _inBattleController = _frontPanel.GetController("InBattle");
    
        _mapFrontController = _frontPanel.GetController("Map");
        // The Map controller pair is handled the same way, mirrored in OnMapTabChanged.
        _mapFrontController.onChanged.Add(OnMapTabChanged);
    
        _mapController = _mainMenu.GetController("Map");

        _goldText = _frontPanel.GetChild("Text_Gold").asTextField;
        _expText = _frontPanel.GetChild("Text_Exp").asTextField;
        _followerText = _frontPanel.GetChild("Text_Follower").asTextField;
        _dateText = _frontPanel.GetChild("Text_Day").asTextField;

        _woodText = _frontPanel.GetChild("Text_Wood").asTextField;
        _stoneText = _frontPanel.GetChild("Text_Stone").asTextField;

        _gainGoldText = _frontPanel.GetChild("Text_GainGold").asTextField;
        _gainExperienceText = _frontPanel.GetChild("Text_GainExp").asTextField;
        _gainFollowerText = _frontPanel.GetChild("Text_GainFollower").asTextField;
        _stageFailText  = _frontPanel.GetChild("Text_FailChapter").asTextField;
        _versionText = _frontPanel.GetChild("Text_version").asTextField;
        // The version label is optional and is filled only when both the field and VersionManager
        // exist.
        if (_versionText != null && VersionManager.Instance != null)
        {
            _versionText.text = VersionManager.Instance.Current.PlayerWithBuildDisplay;
        }

        _gainGoldTransition = _frontPanel.GetTransition("GainGoldAnim");
        _gainExperienceTransition = _frontPanel.GetTransition("GainExpAnim");
        _gainFollowerTransition = _frontPanel.GetTransition("GainFollowerAnim");
        _stageFailTransition = _frontPanel.GetTransition("StageFail");
        _dialogHintTransition = _frontPanel.GetTransition("PauseDialog");

        // The camp tab button is looked up by the child name n67.
        _campPageBtn = _frontPanel.GetChild("n67").asButton;
        _campPageBtn.onClick.Add(OnClickCampPageBtn);

        _battlePageBtn = _frontPanel.GetChild("Btn_Battle").asButton;
        _blockBattleController = _frontPanel.GetController("BlockBattle");
        _battlePageBtn.onClick.Add(OnClickBattlePageBtn);
        // Syncs both tab buttons to the Tab controller's starting index.
        RefreshTabButtonSelectedState();

        _startGameCtrl = _frontPanel.GetController("StartGame");

        _extendController = _frontPanel.GetController("Extend");
        _baseExtendController = _mainMenu.GetController("Extend");
        // Every change of the front Extend controller flows through OnExtendTabChanged, which
        // mirrors it to three other controllers.
        _extendController.onChanged.Add(OnExtendTabChanged);

        _extendNumController = _frontPanel.GetController("ExtendNum");

        GButton btnOpenBag = _frontPanel.GetChild("Btn_QuickBag").asButton;
        btnOpenBag.onClick.Add(OpenBagWindow);

        _dialogHint = _frontPanel.GetChild("Group_DialogHint").asGroup;
        
        GButton returnToBattleBtn = _frontPanel.GetChild("Btn_ToBattle").asButton;
        returnToBattleBtn.onClick.Add(SwitchToBattlePauseShowTeam);
        // transparentWindow is a serialized field and must be assigned in the inspector for this
        // call.
        transparentWindow.SetUI(GRoot.inst);
        // Needs _frontPanel and _mainMenu. It must run before RefreshBattleState below, which uses
        // the show-team list and controller it caches.
        InitMultiTeamBattlePanel();

        _wishListController = _frontPanel.GetController("WishList");
        _wishListTran = _frontPanel.GetTransition("WishList");

        _failFlagShowTeamController = _frontPanel.GetController("FailShowTeam");

        GComponent wishListComp = _frontPanel.GetChild("Window_WishList").asCom;
        _wishListReminderWindow = new WishListReminderWindow(wishListComp);

        GComponent onlineRewardComp = _frontPanel.GetChild("Comp_OnlineReward").asCom;
        // If the child is absent nothing happens. If the feature is off, the component is hidden.
        // In both cases _onlineRewardContainer stays null, and GetOnlineRewardContainer returns
        // null.
        if (onlineRewardComp != null)
        {
            if (GlobalConfig.OnlineRewardEnabled)
            {
                _onlineRewardContainer = onlineRewardComp.displayObject.gameObject.AddComponent<OnlineRewardContainer>();
                _onlineRewardContainer.SetMenu(onlineRewardComp);
                OnlineRewardManager.Instance.Initialize();
            }
            else
            {
                onlineRewardComp.visible = false;
            }
        }

        // Runs last among the battle setup, once every controller and button it touches has been
        // cached.
        RefreshBattleState();
        AudioManager.Instance.SetEffectMuted(true); // 主菜单 使用Music模块播音乐
        
        // Falls back to English when no language has been stored.
        int language = PlayerPrefs.GetInt("Language", (int)LanguageType.En);
        LanguageManager.Instance.LoadLanguage((LanguageType)language);

        var btnExtend = _frontPanel.GetChild("Btn_Extend").asButton;
        btnExtend.onRollOver.Add(HoverExtendBtn);
        btnExtend.onRollOut.Add(UnHoverExtendBtn);
        btnExtend.onClick.Add(ClickExtendBtn);
        _btnExtend = btnExtend;

        var btnCollapse = _frontPanel.GetChild("Btn_Collapes").asButton;
        btnCollapse.onRollOver.Add(HoverCollapesBtn);
        btnCollapse.onRollOut.Add(UnHoverCollapesBtn);
        btnCollapse.onClick.Add(ClickCollapesBtn);
        _btnCollapse = btnCollapse;

        // The hover transitions belong to the buttons themselves, not to the front panel.
        _extendHoverTran = btnExtend.GetTransition("Hover");
        _extendUnHoverTran = btnExtend.GetTransition("Unhover");
        _collapseHoverTran = btnCollapse.GetTransition("Hover");
        _collapseUnHoverTran = btnCollapse.GetTransition("Unhover");

        _btnExpend = _frontPanel.GetChild("Btn_Expend").asButton;
        _btnAlwaysTop = _frontPanel.GetChild("Btn_AlwaysTop").asButton;
        _btnAlwaysTop.onClick.Add(OnClickAlwaysTop);
        
        _btnMove = _frontPanel.GetChild("Btn_Move").asButton;
        // The move button is optional, so dragging is wired only when it exists.
        if (_btnMove != null)
        {
            _btnMove.onTouchBegin.Add(OnMoveButtonTouchBegin);
            _btnMove.onTouchEnd.Add(OnMoveButtonTouchEnd);
        }
        
        _btnHideApp = _frontPanel.GetChild("Btn_HideApp").asButton;
        _btnHideApp.onClick.Add(OnClickHideApp);
        
        _characterBtn = _frontPanel.GetChild("Btn_Character").asButton;
        if (_characterBtn != null)
        {
            _characterBtn.onClick.Add(OnClickCharacterBtn);
        }

        // The always-on-top button starts from the value SettingWindow reports.
        RefreshAlwaysTopButtonState();
        _initialized = true;
    }

    private void InitMultiTeamBattlePanel()
    {
        // Battle panels live on the front panel, and their bases live in a container on the main
        // panel. Each side has its own Extend controller.
        _panelBattleContainer = _frontPanel.GetChild("Panel_BattleContainer").asCom;
        _battleExtendController = _panelBattleContainer.GetController("Extend");

        GComponent battleBaseContainer = _mainMenu.GetChild("Panel_BattleBaseContainer").asCom;
        _battleBasesExtendController = battleBaseContainer.GetController("Extend");

        // 初始化 3 个战斗面板
        for (int i = 0; i < 3; i++)
        {
            // Children are named with one-based suffixes, Panel_Battle1 to Panel_Battle3, while
            // array slots are zero-based. A base is fetched only when its battle panel exists.
            GComponent battleComp = _panelBattleContainer.GetChild($"Panel_Battle{i + 1}").asCom;
            if (battleComp != null)
            {
                _panelBattles[i] = battleComp.displayObject.gameObject.AddComponent<PanelBattle>();
                _panelBattles[i].SetMenu(battleComp);
                _panelBattles[i].SetTeamIndex(i);

                _panelBattleBases[i] = battleBaseContainer.GetChild($"Panel_BattleBase{i + 1}").asCom;
            }
        }

        // 初始化队伍切换按钮
        _showTeamBtnList = _panelBattleContainer.GetChild("List_ShowTeamBtn").asList;

        for (int i = 0; i < _showTeamBtnList.numItems; i++) 
        {
            GButton btn = _showTeamBtnList.GetChildAt(i).asButton;
            _teamBtnBattleRemind[i] = btn.GetController("BattleRemind");
        }
        _battleReminderController = _frontPanel.GetController("BattleReminder");

        _showTeamController = _panelBattleContainer.GetController("ShowTeam");
        if (_showTeamController != null)
        {
            _showTeamController.onChanged.Add(OnShowTeamChanged);
        }

        _baseShowTeamController = battleBaseContainer.GetController("ShowTeam");

        // 初始化队伍按钮状态
        for (int i = 0; i < _showTeamBtnList.numItems; i++)
        {
            // Every team button starts greyed and untouchable. RefreshShowTeamBtnLock then
            // overwrites touchable for unlocked buttons.
            UpdateTeamButtonState(i, false);
        }

        RefreshShowTeamBtnLock();
    }

    /// <summary>
    /// 根据 MaxTeamNumber 刷新 showTeamBtn 列表中各按钮的解锁 Controller
    /// 仅调整 Controller，不操作 VISIBLE
    /// </summary>
    private void RefreshShowTeamBtnLock()
    {
        // Example: with MaxTeamNumber 2 and chapters [5,0,0], button 0 is unlocked and touchable.
        // Button 1 is unlocked but untouchable. Button 2 gets Lock index 1 and is untouchable.
        // Because this runs after UpdateTeamButtonState, its touchable value wins, while grayed
        // keeps the earlier value.
        int maxTeam = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
        for (int i = 0; i < _showTeamBtnList.numItems; i++)
        {
            GButton btn = _showTeamBtnList.GetChildAt(i).asButton;
            if (i >= maxTeam)
            {
                // 等级不足，未解锁
                btn.touchable = false;
                Controller lockCtrl = btn.GetController("Lock");
                lockCtrl.selectedIndex = 1; // lock
            }
            else
            {
                // 已解锁：仅在战斗中的队伍可点击
                List<int> chapters = GlobalStageManager.Instance.GetCurrentBattleChapters();
                // Checking i against Count keeps a short chapter list from being read past its
                // end. A chapter value of 0 means the team is not fighting.
                bool inBattle = i < chapters.Count && chapters[i] != 0;
                btn.touchable = inBattle;
                Controller lockCtrl = btn.GetController("Lock");
                lockCtrl.selectedIndex = 0; // unlock
            }
        }
    }

    /// <summary>
    /// 根据当前 MaxTeamNumber 刷新 extend/collapse 按钮的可用状态
    /// - 开始游戏完成后调用
    /// - 切换到战斗tab时调用
    /// </summary>
    private void RefreshExtendButtons()
    {
        // With a single team the extend mode has nothing to stack, so all three related buttons
        // are greyed out below two teams.
        bool canExtend = PlayerDataManager.Instance.PlayerData.MaxTeamNumber >= 2;
        SetButtonEnabled(_btnExtend, canExtend);
        SetButtonEnabled(_btnCollapse, canExtend);
        SetButtonEnabled(_btnExpend, canExtend);
    }

    /// <summary>
    /// 设置按钮可点击/不可点击状态（禁用时置灰）
    /// </summary>
    void SetButtonEnabled(GButton btn, bool enabled)
    {
        // A null button is ignored. Otherwise greying always matches the loss of touch input.
        if (btn == null) return;
        btn.touchable = enabled;
        btn.grayed = !enabled;
    }

    /// <summary>
    /// 切换显示的战斗队伍
    /// </summary>
    private void OnSwitchShowBattleTeam(int showTeamIndex)
    {
        if (_showTeamController != null)
        {
            // Setting selectedIndex fires OnShowTeamChanged only when the value actually changes.
            // The range check happens there.
            _showTeamController.selectedIndex = showTeamIndex;
        }
    }

    /// <summary>
    /// 切换显示的战斗队伍
    /// </summary>
    void OnShowTeamChanged()
    {
        if (_showTeamController != null)
        {
            int maxTeam = PlayerDataManager.Instance.PlayerData.MaxTeamNumber;
            // Example: with MaxTeamNumber 2, selecting index 2 resets the controller to 0. That
            // change re-enters this callback with 0, which passes and propagates. The return stops
            // the rejected index from propagating too.
            if (_showTeamController.selectedIndex >= maxTeam)
            {
                // 拦截超出范围的切换，回退到第一个队伍
                _showTeamController.selectedIndex = 0;
                return;
            }

            // The accepted index is pushed to the base container, CombatManager and the shared
            // loot window, so all three show the same team.
            _currentDisplayTeamIndex = _showTeamController.selectedIndex;

            // 当前显示基地
            _baseShowTeamController.selectedIndex = _currentDisplayTeamIndex;
            CombatManager.Instance.SetCurrentDisplayTeam(_currentDisplayTeamIndex);
            UIManager.Instance.GetOrCreateSharedLootWindow().SetCurrentShowTeam(_currentDisplayTeamIndex);
        }
    }

    /// <summary>
    /// 更新队伍按钮状态
    /// </summary>
    public void UpdateTeamButtonState(int teamIndex, bool inBattle)
    {
        // Indexes outside the list are ignored, so callers may pass any team number.
        if (teamIndex < 0 || teamIndex >= _showTeamBtnList.numItems)
        {
            return;
        }

        GButton btn = _showTeamBtnList.GetChildAt(teamIndex).asButton;
        btn.touchable = inBattle;
        btn.grayed = !inBattle; // 未在战斗中则置灰
    }

    private void RefreshTeamButtonState()
    {
        // The chapter list is indexed directly for each list item, so it needs at least as many
        // entries as the list has buttons.
        List<int> battleChapters = GlobalStageManager.Instance.GetCurrentBattleChapters();
        for(int i = 0; i < _showTeamBtnList.numItems; i++)
        {
            UpdateTeamButtonState(i, battleChapters[i] != 0);
        }

        // Runs after the greying pass, so lock state and battle state settle touchable together.
        RefreshShowTeamBtnLock(); // 确保锁定状态正确
    }

    /// <summary>
    /// 获取指定战斗面板的底座
    /// </summary>
    public GComponent GetPanelBattleBase(int index)
    {
        // Returns null for indexes outside 0 to 2, and also when that team's battle child was
        // missing at setup.
        if (index < 0 || index >= 3)
            return null;
        return _panelBattleBases[index];
    }

    public PanelBattle GetPanelBattle(int index)
    {
        if (index < 0 || index >= 3 || index >= _panelBattles.Length)
            return null;
        return _panelBattles[index];
    }

    /// <summary>
    /// 获取当前显示的队伍索引
    /// </summary>
    public int GetCurrentDisplayTeamIndex()
    {
        return _currentDisplayTeamIndex;
    }

    private void OpenWindowMap()
    {
        // Index 1 opens the map. The work happens in OnMapTabChanged.
        _mapFrontController.selectedIndex = 1;
    }

    private void OnClickBattlePageBtn()
    {
        // Extend mode and the BlockBattle controller both turn the click into a no-op.
        if (_isExtendView)
        {
            // 扩展状态下跳过战斗tab切换，避免Controller被重新激活
            return;
        }

        if (_blockBattleController != null && _blockBattleController.selectedIndex == 1)
        {
            // 屏蔽战斗tab
            return;
        }

        List<int> battleChapters = GlobalStageManager.Instance.GetCurrentBattleChapters();
        // At least one team is fighting when any chapter entry is non-zero.
        bool inBattle = battleChapters.Exists(x => x != 0);

        if (inBattle)
        {
            EventManager.Instance.InvokeEvent(EventType.ClickBattleTabBtn);
            SwitchToBattleTab();
        }
        else
        {
            // With no battle, the tab controller is left unchanged. The buttons' selected flags
            // are re-synced to it and the map opens instead.
            RefreshTabButtonSelectedState();
            OpenWindowMap();
        }
    }

    /// <summary>
    /// 点击露营按钮：切露营tab
    /// </summary>
    private void OnClickCampPageBtn()
    {
        EventManager.Instance.InvokeEvent(EventType.ClickCampTabBtn);
        SwitchToCampTab();
    }

    private void RefreshTabButtonSelectedState()
    {
        bool isBattleTab = _tabFrontController != null && _tabFrontController.selectedIndex == 1;
        if (_campPageBtn != null)
        {
            // Any tab index other than 1 counts as the camp tab.
            _campPageBtn.selected = !isBattleTab;
        }
        if (_battlePageBtn != null)
        {
            _battlePageBtn.selected = isBattleTab;
        }
    }

    private void OnMapTabChanged()
    {
        // Both map controllers stay equal. Only opening, index 1, does the extra work. Closing is
        // handled by CloseWindowMap.
        _mapController.selectedIndex = _mapFrontController.selectedIndex;
        if (_mapFrontController.selectedIndex == 1)
        {
            _mapPanel.OnShow();

            UIManager.Instance.HideAllCenterViews();
            EventManager.Instance.InvokeEvent(EventType.ClickMap);
        }
    }

    private void CloseWindowMap()
    {
        // Setting 0 triggers OnMapTabChanged, which only mirrors the index, so the map views are
        // hidden here explicitly.
        _mapFrontController.selectedIndex = 0;
        UIManager.Instance.HideMapViews();
    }

    public void SwitchToBattleTab()
    {
        if (_isExtendView)
        {
            // 扩展状态下不允许切换到战斗tab
            return;
        }

        // Fires OnBattleTabChanged when the index changes. SwitchToCampTab has no matching extend
        // check.
        _tabFrontController.selectedIndex = 1;
    }

    public void SwitchToCampTab()
    {
        _tabFrontController.selectedIndex = 0;
    }

    private void OnBattleTabChanged()
    {
        _tabController.selectedIndex = _tabFrontController.selectedIndex;
        
        // The order matters: the mirror and SetIsOnBattleTab go out first, then button state and
        // music follow the new index.
        EventManager.Instance.InvokeEvent<bool>(EventType.SetIsOnBattleTab, _tabFrontController.selectedIndex == 1);
        RefreshTabButtonSelectedState();
        // 播放不同tab对应的音乐
        PlayTabMusic(_tabFrontController.selectedIndex);

        if (_tabFrontController.selectedIndex == 1)
        {
            // 切换到战斗tab时，刷新extend按钮的MaxTeamNumber限制
            RefreshExtendButtons();
        }
    }
    
    private void PlayTabMusic(int tabIndex)
    {
        // Re-selecting the same tab leaves the current track playing. Only indexes 0 and 1 start
        // music. Any other index is recorded but plays nothing.
        if (_currentMusicType == tabIndex) return;
        
        _currentMusicType = tabIndex;
        
        if (tabIndex == 0)
        {
            AudioManager.Instance.PlayMusic("Audio/Bgm/Bgm_Camp", true, 1.0f);
            AudioManager.Instance.SetEffectMuted(true); // 主菜单 使用Music模块播音乐
        }
        else if (tabIndex == 1)
        {
            AudioManager.Instance.PlayMusic("Audio/Bgm/Bgm_Battle", true, 1.0f);
            AudioManager.Instance.SetEffectMuted(false); // 开始游戏 使用Effect模块播音乐
        }
    }

    private void RefreshBattleState()
    {
        List<int> battleChapters = GlobalStageManager.Instance.GetCurrentBattleChapters();
        // Example: with chapters [0,7,0] and display team 0, inBattle is true and chapter 0 is
        // empty. The loop selects team 1 through the ShowTeam controller, which runs
        // OnShowTeamChanged.
        bool inBattle = battleChapters.Exists(x => x != 0);

        _inBattleController.selectedIndex = inBattle ? 1 : 0;

        bool isBattleBlocked = _blockBattleController != null && _blockBattleController.selectedIndex == 1;
        _battlePageBtn.touchable = !_isExtendView && !isBattleBlocked;

        // 显示当前战斗队伍
        if (inBattle && battleChapters[_currentDisplayTeamIndex] == 0)
        {
            for (int i = 0; i < battleChapters.Count; i++)
            {
                if (battleChapters[i] != 0)
                {
                    _showTeamController.selectedIndex = i;
                    break;
                }
            }
        }
        else if (!inBattle)
        {
            // With no team fighting, the view falls back to the camp tab.
            _tabFrontController.selectedIndex = 0;
        }

        RefreshTeamButtonState();

        // 战斗结束后，如果处于 extend 状态需要刷新布局（否则 extendPosition 会残留）
        if (_isExtendView)
        {
            // Extend mode stacks only teams that are fighting, so the stack is rebuilt whenever
            // battle state changes.
            RefreshExtendLayout();
        }
    }

    public PanelCamp GetCampPanel()
    {
        return _campPanel;
    }

    public OnlineRewardContainer GetOnlineRewardContainer()
    {
        return _onlineRewardContainer;
    }

    public PanelMap GetMapPanel()
    {
        return _mapPanel;
    }

    private void OnStartGameComplete()
    {
        // StartGame index 1 switches the front panel to its in-game state. ReturnToMain sets it
        // back to 0.
        _startGameCtrl.selectedIndex = 1;

        _startPanel.GetMenu().visible = false;
        _startPanel.CloseSaveWindow();
        
        RefreshGoldCurrency();
        RefreshDate();

        PassengerManager.Instance.StartPassengerCoroutines();

        // 开始游戏完成后，刷新extend/collapse按钮的可用状态（MaxTeamNumber可能已变化）
        RefreshExtendButtons();
    }

    private void ReturnToMain()
    {
        // 1) 在销毁对象池之前保存：脏数据会同步到 PlayerData，再写盘
        try
        {
            // Saving comes first and sits in its own try block, so a failed save is logged and the
            // teardown below still runs.
            GameDriver.Instance?.SaveBeforeForceEnd();
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[MainMenuController.ReturnToMain] SaveBeforeForceEnd 异常：{e}");
        }

        // 2) 关闭战斗
        GlobalStageManager.Instance.ForceEndSelectShowTeam(0);
        GlobalStageManager.Instance.ForceEndSelectShowTeam(1);
        GlobalStageManager.Instance.ForceEndSelectShowTeam(2);
        GlobalStageManager.Instance.ResetAll();

        UIManager.Instance.HideAllWindows();
        // Goes through EventManager, so it reaches this class's RefreshBattleState and any other
        // listeners.
        EventManager.Instance.InvokeEvent(EventType.RefreshBattleState);

        // 3) 切回开始界面
        _startGameCtrl.selectedIndex = 0;
        _campPanel.HideAllViews();
        _mapPanel.HideAllWindows();
        PassengerManager.Instance.StopPassengerCoroutines();

        // 切换到开始界面后 关闭地图
        CloseWindowMap();

        _startPanel.GetMenu().visible = true;
        _rightOptionCtrl.selectedIndex = 0;
        
        // If Extend was on, this change fires OnExtendTabChanged, whose collapse branch selects
        // tab 1. The tab resets below must therefore come after it.
        _extendController.selectedIndex = 0;
        _baseExtendController.selectedIndex = 0;
        _battleExtendController.selectedIndex = 0;
        _battleBasesExtendController.selectedIndex = 0;
        
        _tabController.selectedIndex = 0;
        _tabFrontController.selectedIndex = 0;
    }

    private void RefreshGoldCurrency()
    {
        // Each currency label shows the current total formatted by TextUtil.FormatNumberToKm.
        _goldText.text = TextUtil.FormatNumberToKm(PlayerDataManager.Instance.GoldCurrency);
    }

    private void RefreshExpCurrency()
    {
        _expText.text = TextUtil.FormatNumberToKm(PlayerDataManager.Instance.ExperienceCurrency);
    }

    private void RefreshFollower()
    {
        _followerText.text = TextUtil.FormatNumberToKm(PlayerDataManager.Instance.Follower);
    }

    private void RefreshMaterial()
    {
        _woodText.text = TextUtil.FormatNumberToKm(ItemManager.Instance.GetMaterialQuantity((int)ThinginType.Wood));
        _stoneText.text = TextUtil.FormatNumberToKm(ItemManager.Instance.GetMaterialQuantity((int)ThinginType.Rock));
    }

    private void RefreshDate()
    {
        var player = PlayerDataManager.Instance.PlayerData;

        // One in-game day is ten minutes of play, starting from DAY 1. Example: 25 minutes stored
        // plus 7 minutes since StartTime makes 32 minutes, floor(3.2) + 1 = 4, so the label shows
        // DAY 4.
        var playTime = player.PlayTime + (DateTime.Now - player.StartTime);
        var date = (int)Math.Floor(playTime.TotalMinutes / 10d) + 1;
        _dateText.text = $"DAY {date}";
    }

    private void OnGainGold(Dictionary<string,object> param)
    {
        // A missing Amount key does nothing. The value is unboxed with a cast to double, so it
        // must be boxed as a double; a boxed int makes the cast throw.
        if (param.TryGetValue("Amount", out var amount))
        {
            _gainGoldText.text = "+"+TextUtil.FormatNumberToKm(((double)amount));
            _gainGoldTransition.Play();
        }
    }

    private void OnGainExp(Dictionary<string,object> param)
    {
        if (param.TryGetValue("Amount", out var amount))
        {
            _gainExperienceText.text = "+"+TextUtil.FormatNumberToKm(((double)amount));
            _gainExperienceTransition.Play();
        }
    }
    
    private void OnGainFollower(Dictionary<string,object> param)
    {
        if (param.TryGetValue("Amount", out var amount))
        {
            _gainFollowerText.text = "+"+TextUtil.FormatNumberToKm(((double)amount));
            _gainFollowerTransition.Play();
        }
    }
    
    #region 右侧选项

    private void CloseRightOption()
    {
        // Index 0 closes the right options and index 1 opens them. IsRightOptionOpen reads the
        // same index.
        _rightOptionCtrl.selectedIndex = 0;
    }

    public void OpenRightOption()
    {
        _rightOptionCtrl.selectedIndex = 1;
    }

    public bool IsRightOptionOpen()
    {
        return _rightOptionCtrl.selectedIndex == 1;
    }

    /// <summary>
    /// 当前是否在打怪 tab（战斗界面）
    /// </summary>
    public bool IsOnBattleTab()
    {
        return _tabFrontController.selectedIndex == 1;
    }

    /// <summary>
    /// 当前是否在 Extend/Collapse 模式（three boots）
    /// </summary>
    public bool IsExtendView()
    {
        return _isExtendView;
    }

    /// <summary>
    /// 当前 Tab 下实际显示的 team ID（0/1/2）
    /// </summary>
    public int GetCurrentShowTeamIndex()
    {
        return _currentDisplayTeamIndex;
    }

    #endregion
    private void FarmStageFail((int,int) param)
    {
        // Suppressed in extend mode, like the dialog hint.
        if (_isExtendView) return;

        var (stageId, chapter) = param;
        var stageCfg = LubanManager.Instance.GetChapterDetail(stageId);

        // The second tuple element picks the FailShowTeam controller page. The first looks up the
        // chapter detail, whose NameKey follows the localized fail text on a new line.
        _failFlagShowTeamController.selectedIndex = chapter;

        _stageFailText.text = LanguageManager.Instance.GetText("Stage/StageFail") + "\n" + LanguageManager.Instance.GetText(stageCfg.NameKey);
        _stageFailTransition.Play();
    }

    private void OpenBagWindow()
    {
        // Opens nothing unless both the bag tab and the bonfire view are found.
        if (!TryOpenBagTab(out var bagTab, out var boneFireView))
        {
            return;
        }

        bagTab.Show();
    }

    private bool TryOpenBagTab(out BagTab bagTab, out BoneFireView boneFireView)
    {
        // Both lookups use TabType.Bag. The bonfire building view is shown and switched to its bag
        // tab before OpenBagWindow calls Show.
        bagTab = UIManager.Instance.GetTab(TabType.Bag) as BagTab;
        boneFireView = UIManager.Instance.GetView(TabType.Bag) as BoneFireView;

        if (bagTab == null || boneFireView == null)
        {
            return false;
        }

        UIManager.Instance.ShowView(BuildingType.BoneFire);
        boneFireView.SwitchToBagTab();
        return true;
    }
    void ShowDialogHint()
    {
        if(_isExtendView) return; 
        _dialogHintTransition.Play();
    }

    public void ShowWistListReminder()
    {
        // A stored HasWishList of 1 suppresses the reminder entirely.
        if(PlayerPrefs.GetInt("HasWishList", 0) == 1)
        {
            return;
        }
        _wishListReminderWindow.Show();
        _wishListController.selectedIndex = 1;
        _wishListTran.Play();
    }

    public PanelBattle[] GetAllBattlePanel()
    {
        // Returns the array itself, so callers see and share its live entries.
        return _panelBattles;
    }


    public int GetCurDisplayTeamIndex()
    {
        return _currentDisplayTeamIndex;
    }

    private void SwitchToBattlePauseShowTeam()
    {
        _dialogHint.visible = false;

        // -1 means no pause dialog is active. In that case only the hint is hidden.
        int paused = PauseDialogManager.Instance.GetActiveDialogTeamIndex();
        if (paused == -1) return;

        // In extend mode the tab stays on camp. Otherwise the battle tab opens, and the paused
        // team is selected through the ShowTeam controller.
        _tabFrontController.selectedIndex = _isExtendView ? 0 : 1;
        _showTeamController.selectedIndex = paused;
    }

    #region Extend/Collapse三靴模式

    /// <summary>
    /// extend Controller 变化时的回调
    /// </summary>
    private void OnExtendTabChanged()
    {
        int extendIndex = _extendController.selectedIndex;
        _battleExtendController.selectedIndex = extendIndex;
        _baseExtendController.selectedIndex = extendIndex;
        _battleBasesExtendController.selectedIndex = extendIndex;

        // The flag is set before the tab changes and RefreshBattleState below, so both see the new
        // mode. RefreshBattleState re-enables the battle button only when the flag is false.
        _isExtendView = extendIndex == 1;
        GameDriver.Instance.ToggleExtendView(extendIndex == 1);

        if (_isExtendView)
        {
            _tabController.selectedIndex = 0;
            _tabFrontController.selectedIndex = 0;
            _battlePageBtn.touchable = false;
        }
        else
        {
            // Collapsing returns to the battle tab. RefreshBattleState may then move it back to
            // camp when no team is fighting.
            _tabController.selectedIndex = 1;
            _tabFrontController.selectedIndex = 1;
            // 复原时刷新战斗状态和按下队伍
            RefreshBattleState();
            _extendNumController.selectedIndex = 0;
        }

        // Layout and reminders are refreshed for both directions, once the flag and tabs have
        // settled.
        RefreshExtendLayout();
        RefreshBattleRemindState();
    }

    /// <summary>
    /// 刷新面板、底座的显示状态和位置。
    /// - 非 Extend：3 个面板显示在底部，位置复原（extendPosition = -1）
    /// - Extend：所有面板都有棋子的从底部往上堆，没棋子的隐藏
    /// </summary>
    private void RefreshExtendLayout()
    {
        if (!_isExtendView)
        {
            // Outside extend mode, every existing panel and base is shown, and each base sits at y
            // 458.
            for (int i = 0; i < 3; i++)
            {
                if (_panelBattles[i] != null)
                {
                    _panelBattles[i].SetExtendVisible(true);
                    _panelBattles[i].SetExtendNormalPosition();
                }
                if (_panelBattleBases[i] != null)
                {
                    _panelBattleBases[i].y = 458f;
                    _panelBattleBases[i].visible = true;
                }
            }
            return;
        }

        // Extend：收集所有有棋子的队伍，从底部往上堆
        var chapters = GlobalStageManager.Instance.GetCurrentBattleChapters();
        var inBattleList = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            if (chapters[i] != 0) inBattleList.Add(i);
        }

        // ExtendNum gets the number of fighting teams, from 0 to 3.
        _extendNumController.selectedIndex = inBattleList.Count;

        for (int i = 0; i < 3; i++)
        {
            if (_panelBattles[i] != null)
                _panelBattles[i].SetExtendVisible(false);

            if (_panelBattleBases[i] != null)
                _panelBattleBases[i].visible = false;
        }

        for (int i = 0; i < inBattleList.Count; i++)
        {
            int teamIdx = inBattleList[i];
            // Occupied slots always end at slot 2. Example: with chapters [4,0,9] the list is
            // [0,2]. Team 0 gets slot 3-2+0 = 1 at base y 150, and team 2 gets slot 2 at base y
            // 300. Team 1 stays hidden.
            int slotIndex = 3 - inBattleList.Count + i; // 有棋子的从 slot 3-count 开始往上堆

            _panelBattles[teamIdx].SetExtendSlotPosition(slotIndex);
            _panelBattles[teamIdx].SetExtendVisible(true);

            if (_panelBattleBases[teamIdx] != null)
            {
                _panelBattleBases[teamIdx].y = slotIndex * EXTEND_SLOT_OFFSET;

                _panelBattleBases[teamIdx].visible = true;
            }
        }

        // GameDriver refreshes its own layout after the panels have been placed.
        GameDriver.Instance.RefreshExtendLayout();
    }
   

    void HoverExtendBtn()
    {
        // Each hover handler stops the opposite transition first, so the two never play at once.
        _extendUnHoverTran.Stop();
        _extendHoverTran.Play();
    }

    void UnHoverExtendBtn()
    {
        _extendHoverTran.Stop();
        _extendUnHoverTran.Play();
    }
    
    void HoverCollapesBtn()
    {
        _collapseUnHoverTran.Stop();
        _collapseHoverTran.Play();
        
    }

    void UnHoverCollapesBtn()
    {
        _collapseHoverTran.Stop();
        _collapseUnHoverTran.Play();
    }
    
    void ClickExtendBtn()
    {
        // A click plays the unhover transition, returning the button to its resting look.
        _extendUnHoverTran.Play();
        
    }
    
    void ClickCollapesBtn()
    {
        _collapseUnHoverTran.Play();
    }

    void OnClickAlwaysTop()
    {
        // Reads the button's selected state after the click. The value is stored in SettingWindow,
        // applied to the OS window, pushed to the settings UI and broadcast.
        int index = _btnAlwaysTop.selected ? 1 : 0;
        SettingWindow.SetTopmostEnabled(index == 1);

        GameDriver.Instance.ApplyTopmostState(index == 1);
        SyncSettingTopmostState(index);
        EventManager.Instance.InvokeEvent(EventType.SyncAlwaysTopState, index);
    }

    void OnSyncAlwaysTopState(int index)
    {
        if(_btnAlwaysTop == null)
        {
            return;
        }
        // This class also receives its own SyncAlwaysTopState broadcast. It sets the same selected
        // value again, so the button stays unchanged.
        _btnAlwaysTop.selected = index == 1;
    }

    void SyncSettingTopmostState(int index)
    {
        UIManager.Instance.GetSettingWindow()?.SyncTopmostController(index);
    }

    
    void OnClickHideApp()
    {
        // 程序最小化
        GameDriver.Instance.MinimizeWindow();
    }
    void OnClickCharacterBtn()
    {
        UIManager.Instance.OpenCharacterTab();
    }

    void OnMoveButtonTouchBegin(EventContext context)
    {
        // Ignores a second touch while a drag is running, and does nothing when the window
        // rectangle cannot be read.
        if (_isMoveButtonHeld)
        {
            return;
        }

        var driver = GameDriver.Instance;
        if (driver == null)
        {
            return;
        }

        if (!driver.TryGetWindowRect(out Vector2Int windowPosition, out Vector2Int windowSize))
        {
            return;
        }

        Vector2Int mouseScreenPosition = GetMouseScreenPosition(windowPosition, windowSize);
        // The mouse's offset inside the window is fixed at press time, so the window keeps that
        // point under the cursor while it moves.
        _moveMouseWindowOffset = mouseScreenPosition - windowPosition;
        _isMoveButtonHeld = true;

        // Any previous follow routine is stopped before a new one starts, so only one routine
        // moves the window.
        if (_moveFollowCoroutine != null)
        {
            StopCoroutine(_moveFollowCoroutine);
        }

        _moveFollowCoroutine = StartCoroutine(MoveWindowFollowMouseRoutine());
    }

    void OnMoveButtonTouchEnd(EventContext context)
    {
        StopMoveFollow();
    }

    IEnumerator MoveWindowFollowMouseRoutine()
    {
        float interval = Mathf.Max(0.01f, _moveFollowInterval);
        while (_isMoveButtonHeld)
        {
            var driver = GameDriver.Instance;
            if (driver != null && driver.TryGetWindowRect(out Vector2Int windowPosition, out Vector2Int windowSize))
            {
                Vector2Int mouseScreenPosition = GetMouseScreenPosition(windowPosition, windowSize);
                // Example: window at (100,200) and mouse at (130,210) give an offset of (30,10).
                // When the mouse later reaches (400,300), the window moves to (370,290).
                Vector2Int targetWindowPosition = mouseScreenPosition - _moveMouseWindowOffset;

                driver.MoveWindowToPosition(targetWindowPosition.x, targetWindowPosition.y);
            }

            // WaitForSecondsRealtime ignores Time.timeScale, so dragging keeps its pace when the
            // game is paused or slowed.
            yield return new WaitForSecondsRealtime(interval);
        }

        // The routine clears its own handle when the flag ends the loop.
        _moveFollowCoroutine = null;
    }

    Vector2Int GetMouseScreenPosition(Vector2Int windowPosition, Vector2Int windowSize)
    {
        // 鼠标的Y轴是以左上角为0，往下为正，因此需要转换过来得到屏幕的Y
        int mouseScreenX = Mathf.RoundToInt(windowPosition.x + Input.mousePosition.x);
        // Example: a window at y 200 with height 600 and a mouse y of 100 gives a screen y of 200
        // + 600 - 100 = 700.
        int mouseScreenY = Mathf.RoundToInt(windowPosition.y + windowSize.y - Input.mousePosition.y);
        return new Vector2Int(mouseScreenX, mouseScreenY);
    }

    void StopMoveFollow()
    {
        // Clearing the flag also makes a running routine leave its loop at its next check.
        _isMoveButtonHeld = false;

        if (_moveFollowCoroutine != null)
        {
            StopCoroutine(_moveFollowCoroutine);
            _moveFollowCoroutine = null;
        }
    }

    void RefreshAlwaysTopButtonState()
    {
        if (_btnAlwaysTop == null)
        {
            return;
        }

        _btnAlwaysTop.selected = SettingWindow.GetTopmostEnabled();
    }
    #endregion

    private void RecordDamage(HitParam param)
    {
        FighterEntity payer = param.Receiver;
        FighterEntity attacker = param.Attacker; 
        if(payer == null && attacker == null)
        {
            return;
        }

        // Only fighters on TeamSide.Left belong to a player battle panel. When both fighters
        // qualify, the receiver's team index is used.
        bool isPayerInBattle = payer != null && payer.Team == TeamSide.Left;
        bool isAttackerInBattle = attacker != null && attacker.Team == TeamSide.Left;

        if(!isPayerInBattle && !isAttackerInBattle)
        {
            return;
        }
        int battleTeam = isPayerInBattle ? payer.BattleTeamIndex : attacker.BattleTeamIndex;
        // Team indexes outside the array, or a slot whose panel was never created, drop the hit
        // silently.
        if(battleTeam < 0 || battleTeam >= _panelBattles.Length)
        {
            return;
        }
        if(_panelBattles[battleTeam] == null)
        {
            return;
        }
        _panelBattles[battleTeam].RecordDamage(param);
    }

    private void OnPauseDialogOpened(int teamIndex)
    {
        if (_isExtendView)
        {
            return;
        }

        // Lights the global reminder and the opened team's button. Out-of-range indexes light only
        // the global one.
        _battleReminderController.selectedIndex = 1;

        if (teamIndex >= 0 && teamIndex < 3 && _teamBtnBattleRemind[teamIndex] != null)
        {
            _teamBtnBattleRemind[teamIndex].selectedIndex = 1;
        }
    }

    private void OnPauseDialogClosed(int teamIndex)
    {
        // Rebuilds all reminder state from PauseDialogManager instead of clearing only the closed
        // team.
        RefreshBattleRemindState();
    }

    private void RefreshBattleRemindState()
    {
        // Extend mode clears every reminder, whatever dialogs are open.
        if (_isExtendView)
        {
            _battleReminderController.selectedIndex = 0;
            for (int i = 0; i < 3; i++)
            {
                if (_teamBtnBattleRemind[i] != null)
                {
                    _teamBtnBattleRemind[i].selectedIndex = 0;
                }
            }
            return;
        }

        int paused = PauseDialogManager.Instance.GetActiveDialogTeamIndex();
        bool anyPaused = paused != -1;

        _battleReminderController.selectedIndex = anyPaused ? 1 : 0;
        for (int i = 0; i < 3; i++)
        {
            if (_teamBtnBattleRemind[i] != null)
            {
                // PauseDialogManager reports a single active team, so at most one team button
                // shows the reminder.
                _teamBtnBattleRemind[i].selectedIndex = (i == paused) ? 1 : 0;
            }
        }
    }
}
