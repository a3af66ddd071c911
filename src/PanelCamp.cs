/*
 * Drives the camp menu: six building buttons, a combined quest/map button, an explore-reward claim
 * button, floating coin pop-ups and a seasonal background, all FairyGUI objects looked up once by
 * SetMenu. SetMenu has to run before any event arrives, because the handlers registered in Start
 * use those buttons and controllers, most of them without null checks. Building levels read from
 * PlayerDataManager set each button's Status and Level controllers and choose its click handler.
 * Quest markers are set by events and also polled once a second. Animations run as fire-and-forget
 * UniTasks, tracked by two sets and a shared version counter that OnDestroy bumps so pending waits
 * stop touching the UI.
 */
using cfg;
using cfg.Camp;
using DG.Tweening;
using FairyGUI;
using FairyGUI.Utils;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.U2D;

/// <summary>
/// A MonoBehaviour, so Start and OnDestroy bracket the event and timer subscriptions while SetMenu
/// supplies the UI.
/// </summary>
public class PanelCamp:MonoBehaviour
{
    /// <summary>
    /// Camp menu root: every button and controller is looked up from it, and coin pop-ups are added
    /// to it as children.
    /// </summary>
    private GComponent _menu;
    /// <summary>
    /// Front layer, held only so GetFrontPanel can hand it back.
    /// </summary>
    private GComponent _frontCom;
    private GButton _bonfireBtn;
    private GButton _shopBtn;
    private GButton _tavernBtn;
    private GButton _blackSmithBtn;
    private GButton _trainingBtn;
    private GButton _exploreBtn;

    /// <summary>
    /// Controllers on the menu and its buttons; most are driven as 0/1 flags, and the season
    /// controller takes one index per background.
    /// </summary>
    Controller _claimExploreController;
    Controller _bmHammerController;
    Controller _questMapBattleController;
    Controller _hasNewQuestController;
    Controller _completeQuestController;
    Controller _seasonController;


    /// <summary>
    /// Looked up in InitComponent and slowed to a tenth of its normal playback speed.
    /// </summary>
    Transition _cloudTran;

    /// <summary>
    /// Transitions currently driven by PlayOnce or a Build animation; being in the set blocks a
    /// restart of the same transition and lets OnDestroy stop them all.
    /// </summary>
    private readonly HashSet<Transition> _activeOnceTransitions = new HashSet<Transition>();
    /// <summary>
    /// Buildings whose Build animation is still pending, so a second upgrade event for the same
    /// building is ignored until the first one ends.
    /// </summary>
    private readonly HashSet<BuildingType> _buildingAnimPlaying = new HashSet<BuildingType>();
    /// <summary>
    /// Bumped by each new Build animation and by OnDestroy; a pending wait whose captured version
    /// no longer matches ends at once and skips restoring its button.
    /// </summary>
    private int _buildingAnimVersion = 0;
    /// <summary>
    /// Chapter of the first boss that RefreshQuestMapBattleState found ready, or -1 when there is
    /// none; the map button challenges it directly when it is positive.
    /// </summary>
    private int _readyBossStageIndex = -1;

    public PanelCamp() { }
    /// <summary>
    /// Stores the camp component and the front layer, then resolves all children; call it before
    /// events can fire, since RefreshBuildingLevel and other handlers dereference the buttons
    /// unguarded.
    /// </summary>
    public void SetMenu(GComponent com,GComponent frontCom)
    {
        _menu = com;
        _frontCom = frontCom;
        InitComponent();
    }
    /// <summary>
    /// Pairs with OnDestroy, which removes each registration made here with the same handler and
    /// generic type arguments.
    /// </summary>
    private void Start()
    {
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
        //打开游戏，进入营地场景就刷新，确保建筑等级信息是最新的
        EventManager.Instance.RegisterEvent<int>(EventType.StartGame, RefreshBuildingLevel);
        EventManager.Instance.RegisterEvent<Dictionary<BuildingType,int>>(EventType.PreviewBuildingLevel, PreviewBuildingLevel);
        EventManager.Instance.RegisterEvent<(Vector3,int,OptionalWaypoint)>(EventType.PassengerPopUp, OnPassengerPopUp);
        EventManager.Instance.RegisterEvent(EventType.RefreshExploreDeploy, RefreshClaimExploreGroup);
        EventManager.Instance.RegisterEvent(EventType.OnStartGameComplete, RefreshClaimExploreGroup);
        EventManager.Instance.RegisterEvent<(BuildingType,int)>(EventType.UpgradeBuildingLevel, OnUpgradeBuildingLevel);

        // Three events trigger the boss-ready recheck; ReturnToMainScreen also has a second
        // handler, OnReturnToMainScreen, registered below.
        EventManager.Instance.RegisterEvent(EventType.RefreshFollower, RefreshQuestMapBattleState);
        EventManager.Instance.RegisterEvent(EventType.RefreshBattleState, RefreshQuestMapBattleState);
        EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, RefreshQuestMapBattleState);

        // 营地任务播报：监听任务生命周期事件
        EventManager.Instance.RegisterEvent(EventType.AddQuest, OnNewQuestAdded);
        EventManager.Instance.RegisterEvent(EventType.RefreshHasNewQuest, RefreshQuestMapNewQuestState);
        EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
        EventManager.Instance.RegisterEvent(EventType.OnNewDay, OnNewDay);

        // 季节背景：玩家存档就绪时按 Follow System 映射显示；SettingSeasonChanged 实时响应设置变更
        EventManager.Instance.RegisterEvent(EventType.OnStartGameComplete, OnStartGameComplete);
        EventManager.Instance.RegisterEvent<int>(EventType.SettingSeasonChanged, OnSettingSeasonChanged);

        _hasSupportPackDlc = DlcManager.HasSupportPack;

        //营地不是实时检测的，所以每秒钟更新一次
        Timers.inst.Add(1, 0, OnPollTimer);
    }

    /// <summary>
    /// Timer callback; its argument is not used.
    /// </summary>
    private void OnPollTimer(object obj)
    {
        PollCompleteQuestState();
    }

    /// <summary>
    /// 定时轮询刷新任务完成态
    /// </summary>
    private void PollCompleteQuestState()
    {
        RefreshQuestMapCompleteState();
    }
    private void OnDestroy()
    {
        // 挂起的 PlayBuildingAnimAsync 再恢复时，第一时间看到"版本已变"立刻退出，
        // 不再轮询本界面已销毁的按钮（视图切换时最长 5 秒无意义存活）
        _buildingAnimVersion++;

        // Each removal mirrors a registration in Start one for one, including the tuple and
        // dictionary type arguments.
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
        EventManager.Instance.RemoveEvent<int>(EventType.StartGame, RefreshBuildingLevel);
        EventManager.Instance.RemoveEvent<Dictionary<BuildingType, int>>(EventType.PreviewBuildingLevel, PreviewBuildingLevel);
        EventManager.Instance.RemoveEvent<(Vector3, int, OptionalWaypoint)>(EventType.PassengerPopUp, OnPassengerPopUp);
        EventManager.Instance.RemoveEvent(EventType.RefreshExploreDeploy, RefreshClaimExploreGroup);
        EventManager.Instance.RemoveEvent(EventType.OnStartGameComplete, RefreshClaimExploreGroup);
        EventManager.Instance.RemoveEvent<(BuildingType, int)>(EventType.UpgradeBuildingLevel, OnUpgradeBuildingLevel);

        EventManager.Instance.RemoveEvent(EventType.RefreshFollower, RefreshQuestMapBattleState);
        EventManager.Instance.RemoveEvent(EventType.RefreshBattleState, RefreshQuestMapBattleState);
        EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, RefreshQuestMapBattleState);

        // 营地任务播报：取消任务生命周期事件订阅
        EventManager.Instance.RemoveEvent(EventType.AddQuest, OnNewQuestAdded);
        EventManager.Instance.RemoveEvent(EventType.RefreshHasNewQuest, RefreshQuestMapNewQuestState);
        EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, OnReturnToMainScreen);
        EventManager.Instance.RemoveEvent(EventType.OnNewDay, OnNewDay);
        EventManager.Instance.RemoveEvent(EventType.OnStartGameComplete, OnStartGameComplete);
        EventManager.Instance.RemoveEvent<int>(EventType.SettingSeasonChanged, OnSettingSeasonChanged);

        // Stops the once-a-second poll so it no longer reads the controllers of this destroyed
        // panel.
        Timers.inst.Remove(OnPollTimer);
        // 停掉仍在播放的 once 型过渡，避免视图切换后按钮侧滑动效在隐藏视图里跑完
        foreach (var tran in _activeOnceTransitions)
            tran?.Stop();
        // Cleared after stopping; pending PlayOnceAsync and PlayBuildingAnimAsync tasks remove
        // their own entries later, which does nothing on an empty set.
        _activeOnceTransitions.Clear();
        _buildingAnimPlaying.Clear();
    }

    /// <summary>
    /// Resolves every child by its package name; if a name is missing, GetChild gives null and the
    /// following .asButton or member access throws, so names must match the FairyGUI package.
    /// </summary>
    void InitComponent()
    {
        _bonfireBtn = _menu.GetChild("Btn_Bonefire").asButton;
        // A scaleX of -1 mirrors the icon loader horizontally on the bonfire and shop buttons.
        _bonfireBtn.GetChild("icon").asLoader.scaleX = -1;
        _shopBtn = _menu.GetChild("Btn_Shop").asButton;
        _shopBtn.GetChild("icon").asLoader.scaleX = -1;

        _tavernBtn = _menu.GetChild("Btn_Tavern").asButton;
        _blackSmithBtn = _menu.GetChild("Btn_BlackSmith").asButton;
        _bmHammerController = _blackSmithBtn.GetController("AnimStatus");
        _trainingBtn = _menu.GetChild("Btn_Training").asButton;
        _exploreBtn = _menu.GetChild("Btn_Explore").asButton;

        // The quest/map button is a composite: its three controllers show the boss-ready,
        // new-quest and completable-quest markers, and its two inner buttons open the quest tab or
        // the map.
        var btn = _menu.GetChild("Btn_MapQuest").asButton;
        _questMapBattleController = btn.GetController("BattleState");
        _hasNewQuestController = btn.GetController("HasNewQuest");
        _completeQuestController = btn.GetController("CompleteQuest");
        btn.GetChild("Btn_Quest").asButton.onClick.Add(ShowQuestTab);
        // The condition is checked at click time, so it reflects the last
        // RefreshQuestMapBattleState: BattleState 1 with chapter 2 stored opens the stage window
        // for 2, otherwise OpenMap is raised.
        btn.GetChild("Btn_Map").asButton.onClick.Add(() =>
        {
            // 有Boss战就绪时直接挑战，否则打开地图
            if (_questMapBattleController != null && _questMapBattleController.selectedIndex == 1 && _readyBossStageIndex > 0)
                UIManager.Instance.ShowStageWindow(_readyBossStageIndex, true);
            else
                EventManager.Instance.InvokeEvent(EventType.OpenMap);
        });

        _cloudTran = _menu.GetTransition("CloudLoop");
        _cloudTran.timeScale = 0.1f;

        _seasonController = _menu.GetController("Season");
        // Runs at once so the background starts in a defined state; until Start or
        // OnStartGameComplete reads DLC ownership, _hasSupportPackDlc is false and this selects
        // index 0.
        RefreshSeasonController();

        // The claim button is wired here; its marker is refreshed by explore events, by
        // RefreshBuildingLevel and after each claim.
        var btnClaim = _menu.GetChild("Btn_ClaimExplore").asButton;
        btnClaim.onClick.Add(ClaimExploreReward);
        _claimExploreController = _menu.GetController("HasExploreReward");
    }

    public GComponent GetFrontPanel() => _frontCom;

    public void HideAllViews()
    {

    }

    

    /// <summary>
    /// Adapter for StartGame; the int argument is ignored.
    /// </summary>
    private void RefreshBuildingLevel(int saveIndex) { RefreshBuildingLevel(); }

    /// <summary>
    /// Repeats one block per building: read its level, map it to Status through
    /// GetBuildingSelectIndex, derive the Level art, then rewire onClick. Level -1 opens the build
    /// window, 0 or above toggles the building page, and any other negative value, such as -2, only
    /// plays ShowCannotBuild.
    /// </summary>
    private void RefreshBuildingLevel()
    {
        var level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BoneFire);
        _bonfireBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level);
        // Clearing before adding keeps repeated refreshes from stacking handlers, so a click runs
        // only the one action chosen below.
        _bonfireBtn.onClick.Clear();
        // Level index: -1 gives 0; otherwise it is 1 + level/3 clamped to 0..4, so levels 0-2 give
        // 1, 7 gives 3 and 12 or more give 5. Integer division truncates toward zero, so -2 gives
        // 1.
        _bonfireBtn.GetController("Level").selectedIndex = level == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level / 3, 0, 4);

        if (level == -1)
        {
            _bonfireBtn.onClick.Add(() => ShowBuildingWindow(BuildingType.BoneFire));
            _bonfireBtn.title = LanguageManager.Instance.GetText("Building/BoneFire") + "\n"+LanguageManager.Instance.GetText("Building/ReadyToBuild");
        }
        else if (level >= 0)
        {
            // A built building keeps its title; only the hover label is set here.
            _bonfireBtn.onClick.Add(() => ToggleBuildingPage(BuildingType.BoneFire));
            _bonfireBtn.GetChild("Text_HoverTitle").text = LanguageManager.Instance.GetText("Building/BoneFire");
        }
        else
        {
            _bonfireBtn.title = LanguageManager.Instance.GetText("Building/BoneFire") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
            // PlayOnce ignores further clicks while this button's ShowCannotBuild transition is
            // still running.
            _bonfireBtn.onClick.Add(() => PlayOnce(_bonfireBtn, "ShowCannotBuild"));
        }

        level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith);
        _blackSmithBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level);
        _blackSmithBtn.onClick.Clear();
        _blackSmithBtn.GetController("Level").selectedIndex = level == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level / 3, 0, 4);

        if (level == -1)
        {
            _blackSmithBtn.onClick.Add(() => ShowBuildingWindow(BuildingType.BlackSmith));
            _blackSmithBtn.title = LanguageManager.Instance.GetText("Building/BlackSmith") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
        }
        else if (level >= 0)
        {
            _blackSmithBtn.onClick.Add(() => ToggleBuildingPage(BuildingType.BlackSmith));
            _blackSmithBtn.GetChild("Text_HoverTitle").text = LanguageManager.Instance.GetText("Building/BlackSmith");
        }
        else
        {
            _blackSmithBtn.title = LanguageManager.Instance.GetText("Building/BlackSmith") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
            _blackSmithBtn.onClick.Add(() => PlayOnce(_blackSmithBtn, "ShowCannotBuild"));
        }

        level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);
        _tavernBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level);
        _tavernBtn.onClick.Clear();
        _tavernBtn.GetController("Level").selectedIndex = level == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level / 3, 0, 4);

        if (level == -1)
        {
            _tavernBtn.onClick.Add(() => ShowBuildingWindow(BuildingType.Tavern));
            _tavernBtn.title = LanguageManager.Instance.GetText("Building/Tavern") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
        }
        else if (level >= 0)
        {
            _tavernBtn.onClick.Add(() => ToggleBuildingPage(BuildingType.Tavern));
            _tavernBtn.GetChild("Text_HoverTitle").text = LanguageManager.Instance.GetText("Building/Tavern");
        }
        else
        {
            _tavernBtn.title = LanguageManager.Instance.GetText("Building/Tavern") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
            _tavernBtn.onClick.Add(() => PlayOnce(_tavernBtn, "ShowCannotBuild"));
        }

        level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        _shopBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level);
        _shopBtn.onClick.Clear();
        _shopBtn.GetController("Level").selectedIndex = level == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level / 3, 0, 4);

        if (level == -1)
        {
            _shopBtn.onClick.Add(() => ShowBuildingWindow(BuildingType.Shop));
            _shopBtn.title = LanguageManager.Instance.GetText("Building/Shop") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
        }
        else if (level >= 0)
        {
            _shopBtn.onClick.Add(() => ToggleBuildingPage(BuildingType.Shop));
            _shopBtn.GetChild("Text_HoverTitle").text = LanguageManager.Instance.GetText("Building/Shop");
        }
        else
        {
            _shopBtn.title = LanguageManager.Instance.GetText("Building/Shop") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
            _shopBtn.onClick.Add(() => PlayOnce(_shopBtn, "ShowCannotBuild"));
        }

        level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        _trainingBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level);
        _trainingBtn.onClick.Clear();
        _trainingBtn.GetController("Level").selectedIndex = level == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level / 3, 0, 4);

        if (level == -1)
        {
            _trainingBtn.onClick.Add(() => ShowBuildingWindow(BuildingType.Training));
            _trainingBtn.title = LanguageManager.Instance.GetText("Building/Training") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
        }
        else if (level >= 0)
        {
            _trainingBtn.onClick.Add(() => ToggleBuildingPage(BuildingType.Training));
            _trainingBtn.GetChild("Text_HoverTitle").text = LanguageManager.Instance.GetText("Building/Training");
        }
        else
        {
            _trainingBtn.title = LanguageManager.Instance.GetText("Building/Training") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
            _trainingBtn.onClick.Add(() => PlayOnce(_trainingBtn, "ShowCannotBuild"));
        }


        level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Explore);
        _exploreBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level);
        _exploreBtn.onClick.Clear();
        _exploreBtn.GetController("Level").selectedIndex = level == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level / 3, 0, 4);

        if (level == -1)
        {
            _exploreBtn.onClick.Add(() => ShowBuildingWindow(BuildingType.Explore));
            _exploreBtn.title = LanguageManager.Instance.GetText("Building/Explore") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
        }
        else if (level >= 0)
        {
            _exploreBtn.onClick.Add(() => ToggleBuildingPage(BuildingType.Explore));
            _exploreBtn.GetChild("Text_HoverTitle").text = LanguageManager.Instance.GetText("Building/Explore");
            // Only a built explore building refreshes the claim marker here; in the other cases
            // HasExploreReward keeps its previous index.
            RefreshClaimExploreGroup();
        }
        else
        {
            _exploreBtn.title = LanguageManager.Instance.GetText("Building/Explore") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
            _exploreBtn.onClick.Add(() => PlayOnce(_exploreBtn, "ShowCannotBuild"));
        }
    }

    /// <summary>
    /// Visual-only preview for the given buildings: Status, Level and the title change, but click
    /// handlers stay as RefreshBuildingLevel left them. Keys without a case are ignored, and for
    /// levels 0 and up the title is left unchanged, so restoring the real state takes a later
    /// RefreshBuildingLevel.
    /// </summary>
    private void PreviewBuildingLevel(Dictionary<BuildingType,int> buildingLevels)
    {
        foreach (var level in buildingLevels)
        {
            switch (level.Key)
            {
                case BuildingType.BoneFire:
                        _bonfireBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level.Value);
                        _bonfireBtn.GetController("Level").selectedIndex = level.Value == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level.Value / 3, 0, 4);

                        if (level.Value == -1)
                            _bonfireBtn.title = LanguageManager.Instance.GetText("Building/BoneFire") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
                        else if(level.Value < 0)
                            _bonfireBtn.title = LanguageManager.Instance.GetText("Building/BoneFire") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
                    break;
                case BuildingType.BlackSmith:
                        _blackSmithBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level.Value);
                        _blackSmithBtn.GetController("Level").selectedIndex = level.Value == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level.Value / 3, 0, 4);
                        if (level.Value == -1)
                            _blackSmithBtn.title = LanguageManager.Instance.GetText("Building/BlackSmith") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
                        else if (level.Value < 0)
                            _blackSmithBtn.title = LanguageManager.Instance.GetText("Building/BlackSmith") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
                    break;
                case BuildingType.Tavern:
                        _tavernBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level.Value);
                        _tavernBtn.GetController("Level").selectedIndex = level.Value == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level.Value / 3, 0, 4);
                        if (level.Value == -1)
                            _tavernBtn.title = LanguageManager.Instance.GetText("Building/Tavern") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
                        else if (level.Value < 0)
                            _tavernBtn.title = LanguageManager.Instance.GetText("Building/Tavern") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
                    break;
                case BuildingType.Shop:
                        _shopBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level.Value);
                        _shopBtn.GetController("Level").selectedIndex = level.Value == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level.Value / 3, 0, 4);
                        if (level.Value == -1)
                            _shopBtn.title = LanguageManager.Instance.GetText("Building/Shop") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
                        else if (level.Value < 0)
                            _shopBtn.title = LanguageManager.Instance.GetText("Building/Shop") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
                    break;
                case BuildingType.Training:
                        _trainingBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level.Value);
                        _trainingBtn.GetController("Level").selectedIndex = level.Value == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level.Value / 3, 0, 4);

                        if (level.Value == -1)
                            _trainingBtn.title = LanguageManager.Instance.GetText("Building/Training") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
                        else if (level.Value < 0)
                            _trainingBtn.title = LanguageManager.Instance.GetText("Building/Training") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
                    break;
                case BuildingType.Explore:
                        _exploreBtn.GetController("Status").selectedIndex = GetBuildingSelectIndex(level.Value);
                        _exploreBtn.GetController("Level").selectedIndex = level.Value == -1 ? 0 : 1 + UnityEngine.Mathf.Clamp(level.Value / 3, 0, 4);

                        if (level.Value == -1)
                            _exploreBtn.title = LanguageManager.Instance.GetText("Building/Explore") + "\n" + LanguageManager.Instance.GetText("Building/ReadyToBuild");
                        else if (level.Value < 0)
                            _exploreBtn.title = LanguageManager.Instance.GetText("Building/Explore") + "\n" + LanguageManager.Instance.GetText("Building/NotUnlock");
                    break;
            }
        }
    }

    /// <summary>
    /// Maps a building level to the Status controller: -2 gives 0, -1 gives 1 and every other value
    /// gives 2.
    /// </summary>
    private int GetBuildingSelectIndex(int level)
    {
        if (level == -2)
            return 0;

        if (level == -1)
            return 1;
        return 2;
    }

    /// <summary>
    /// Works as a toggle: clicking the building whose page is the current center view closes it,
    /// and any other building replaces it. Only the bonfire also raises ClickBF, and only when
    /// opening.
    /// </summary>
    void ToggleBuildingPage(BuildingType type)
    {
        if (UIManager.Instance.GetCurrentCenterViewType() == type)
        {
            UIManager.Instance.CloseCurrentCenterView();
        }
        else
        {
            UIManager.Instance.ShowCenterView(type);
            if (type == BuildingType.BoneFire)
            {
                EventManager.Instance.InvokeEvent(EventType.ClickBF);
            }
        }
    }

    void ShowBuildingWindow(BuildingType type)
    {
        UIManager.Instance.ShowUpgradeWindow(type);
    }

    /// <summary>
    /// 点击任务日志按钮：切换到篝火界面的任务栏
    /// </summary>
    void ShowQuestTab()
    {
        // The view is fetched before ShowView; if the lookup gives null or another type,
        // SwitchToQuestTab is skipped and the bonfire view stays on its current tab.
        var bf = UIManager.Instance.GetView(TabType.Quest) as BoneFireView;
        UIManager.Instance.ShowView(BuildingType.BoneFire);
        bf?.SwitchToQuestTab();
    }
    /// <summary>
    /// Unpacks the event tuple and starts the pop-up without awaiting the returned task, so the
    /// event dispatch returns immediately.
    /// </summary>
    private void OnPassengerPopUp((Vector3, int cost,OptionalWaypoint) dropData)
    {
        var (pos, cost, waypoint) = dropData;
        PlayPassengerPopUp(pos, cost, waypoint);
    }
    /// <summary>
    /// Takes a pooled pop-up, places it at pos inside the menu, picks its look by waypoint and
    /// schedules its return to the pool. For any waypoint other than Shop, BlackSmith or Tavern the
    /// item is added with no transition and is still returned after 3 seconds.
    /// </summary>
    async UniTask PlayPassengerPopUp(Vector3 pos,int cost,OptionalWaypoint waypoint)
    {
        var itemComp = GetPopCoinsItem();
        _menu.AddChild(itemComp);
        itemComp.SetXY(pos.x,pos.y);
        
        if(waypoint == OptionalWaypoint.Shop)
        {
            // Shop shows Status 1 for a visit costing 0 and Status 0 otherwise; the cost text is
            // set in both cases.
            itemComp.GetController("Status").selectedIndex = cost == 0 ? 1 : 0;
            itemComp.GetChild("Text_Cost").asTextField.text = cost.ToString();
            itemComp.GetTransition("PopCoins").Play();
        }
        else if(waypoint == OptionalWaypoint.BlackSmith)
        {
            itemComp.GetChild("Text_Cost").asTextField.text = cost.ToString();
            itemComp.GetController("Status").selectedIndex = 2;//Many Pops
            var smeltBar = itemComp.GetChild("Bar_SmeltBar").asProgress;
            if(smeltBar!=null)
            {
                smeltBar.value = 0;
                var max = smeltBar.max;
                // Killing tweens by the bar as id stops one left running on a reused pooled item
                // before the new 0-to-max fill starts; SetId tags the new tween the same way.
                DOTween.Kill(smeltBar);

                DOTween.To(() => smeltBar.value, v => smeltBar.value = v, max, 2f).SetId(smeltBar);
                // The blacksmith hammer animates for the 2-second fill; a null bar skips the fill,
                // the hammer and the wait.
                _bmHammerController.selectedIndex = 1;
                await UniTask.Delay(2000);
            }

            // After the fill the item switches to Status 0 and pops, so a blacksmith pop-up lives
            // about 5 seconds in all: the 2 s fill plus the 3 s return delay.
            itemComp.GetController("Status").selectedIndex = 0;
            itemComp.GetTransition("PopCoins").Play();
            _bmHammerController.selectedIndex = 0;
        }
        else if(waypoint == OptionalWaypoint.Tavern)
        {
            var statusCtl = itemComp.GetController("Status");
            var costTextField = itemComp.GetChild("Text_Cost").asTextField;
            if(cost == 0)
            {
                // Tavern uses Status 3 for cost 0 and leaves the cost text untouched; otherwise it
                // shows Status 0 with the amount.
                statusCtl.selectedIndex = 3;
            }
            else
            {
                statusCtl.selectedIndex = 0;
                costTextField.text = cost.ToString();
            }

            itemComp.GetTransition("PopCoins").Play();
        }

        // Scheduled after any blacksmith wait, so the 3-second delay counts from the pop, not from
        // when the item was added.
        ReturnPopCoinItem(itemComp, 3).Forget();
    }

    /// <summary>
    /// 从对象池中获取一个Camp_PopCoins组件，如果池中没有可用的组件，则动态创建一个新的
    /// </summary>
    /// <returns></returns>
    GComponent GetPopCoinsItem()
    {
        // Pooled items are hidden, not destroyed, so reuse only makes them visible again;
        // localized text is applied once, when an item is created.
        if(_popCoinsItemPool.Count>0)
        {
            var item = _popCoinsItemPool.Pop();
            item.visible = true;
            return item;
        }
        else
        {
            var comp = UIPackage.CreateObject("MainPackage", "Camp_PopCoins").asCom;
            LanguageManager.Instance.UpdateObjectText(comp);
            return comp;
        }
    }

    /// <summary>
    /// 在延迟一段时间后将Camp_PopCoins组件归还对象池
    /// </summary>
    /// <param name="comp"></param>
    /// <param name="delay"></param>
    /// <returns></returns>
    async UniTask ReturnPopCoinItem(GComponent comp,float delay)
    {
        if(comp==null)
        {
            return;
        }

        // (int)delay truncates before the multiplication, so 3 gives 3000 ms, while 2.5 would give
        // 2000 ms.
        await UniTask.Delay((int)delay * 1000);

        // Stopping, hiding and detaching leave the item ready for GetPopCoinsItem; the pool has no
        // cap and grows to the largest number of pop-ups shown at once.
        comp.GetTransition("PopCoins")?.Stop();
        comp.visible = false;
        comp.RemoveFromParent();
        _popCoinsItemPool.Push(comp);
    }

    /// <summary>
    /// LIFO pool of hidden Camp_PopCoins items, filled by ReturnPopCoinItem and drained by
    /// GetPopCoinsItem.
    /// </summary>
    private Stack<GComponent> _popCoinsItemPool = new Stack<GComponent>();

    /// <summary>
    /// Lets other code place components on the camp menu layer.
    /// </summary>
    public void AddChild(GComponent comp)
    {
        _menu.AddChild(comp);
    }

    /// <summary>
    /// Refreshes right after claiming so HasExploreReward reflects the claim without waiting for an
    /// explore event.
    /// </summary>
    void ClaimExploreReward()
    {
        ExploreManager.Instance.ClaimAllRewards();
        RefreshClaimExploreGroup();
    }
    /// <summary>
    /// Index 1 when ExploreManager reports any accumulated reward, otherwise 0.
    /// </summary>
    public void RefreshClaimExploreGroup()
    {
        var hasReward = ExploreManager.Instance.HasAnyAccumulatedReward();
        _claimExploreController.selectedIndex = hasReward ? 1 : 0;
    }

    /// <summary>
    /// Resets the stored chapter, then scans chapters 1 to MAX_CHAPTER and stops at the first one
    /// that has enough followers, is cleared and has an unfought boss; chapters without boss data
    /// are skipped. With chapters 2 and 3 both ready, chapter 2 is stored.
    /// </summary>
    private void RefreshQuestMapBattleState()
    {
        if (_questMapBattleController == null) return;

        bool anyReady = false;
        _readyBossStageIndex = -1;
        for (int chapter = 1; chapter <= GlobalConfig.MAX_CHAPTER; chapter++)
        {
            var bossDetail = LubanManager.Instance.GetChapterBossDetail(chapter);
            if (bossDetail == null) continue;

            // 要求：已到解锁人气、关卡已通关、Boss未挑战
            if (PlayerDataManager.Instance.Follower >= bossDetail.UnLockFans
                && PlayerDataManager.Instance.GetMapClearState(chapter)
                && !PlayerDataManager.Instance.GetStageBossCompleteState(chapter))
            {
                anyReady = true;
                _readyBossStageIndex = chapter;
                break;
            }
        }

        _questMapBattleController.selectedIndex = anyReady ? 1 : 0;
    }

    /// <summary>
    /// Negative levels play no Build animation.
    /// </summary>
    private void OnUpgradeBuildingLevel((BuildingType, int) args)
    {
        var (type, level) = args;
        if (level >= 0)
            PlayBuildingAnimWithCallback(type);
    }

    /// <summary>
    /// 建筑升级/解锁后播放按钮上的 Build 动画，播放完成后恢复建筑等级显示
    /// </summary>
    /// <param name="type">建筑类型</param>
    private void PlayBuildingAnimWithCallback(BuildingType type)
    {
        var btn = type switch
        {
            BuildingType.BoneFire => _bonfireBtn,
            BuildingType.BlackSmith => _blackSmithBtn,
            BuildingType.Tavern => _tavernBtn,
            BuildingType.Shop => _shopBtn,
            BuildingType.Training => _trainingBtn,
            BuildingType.Explore => _exploreBtn,
            _ => null
        };
        // A building type with no button here is ignored.
        if (btn == null) return;

        // 同一建筑的动画假如上一次还在播，就不播了
        if (_buildingAnimPlaying.Contains(type)) return;

        var tran = btn.GetTransition("Build");
        if (tran == null) return;

        // Registered before Play so the guard above and OnDestroy see it; the new version also
        // makes any other building's pending wait end without restoring its Status.
        _buildingAnimPlaying.Add(type);
        int version = ++_buildingAnimVersion;
        _activeOnceTransitions.Add(tran);
        // Stop before Play restarts the transition from its beginning.
        tran.Stop();
        tran.Play();
        PlayBuildingAnimAsync(btn, tran, type, version).Forget();
    }

    // 逐帧等待动画结束（最多 5 秒），版本变化或界面销毁时立即收尾；
    // 结束后若版本未变，按最新建筑等级恢复按钮状态
    async UniTaskVoid PlayBuildingAnimAsync(GButton btn, Transition tran, BuildingType type, int version)
    {
        try
        {
            float waited = 0f;
            // Waits frame by frame on unscaled time, so a changed Time.timeScale does not stretch
            // the 5-second cap; this != null turns false once Unity destroys the component.
            while (tran.playing && waited < 5f && _buildingAnimVersion == version && this != null)
            {
                await UniTask.Yield();
                waited += Time.unscaledDeltaTime;
            }

            // A newer animation or OnDestroy now owns the state, so the transition is left alone;
            // finally still clears this building's entries.
            if (_buildingAnimVersion != version) return;
            tran.Stop();
        }
        finally
        {
            // Finally runs on every exit path, including the early return, so neither set keeps a
            // stale entry.
            _activeOnceTransitions.Remove(tran);
            _buildingAnimPlaying.Remove(type);
            // Restores Status from the saved level, e.g. a just-built level 0 gives index 2, so
            // the button ends in the state its saved level calls for.
            if (_buildingAnimVersion == version)
                btn.GetController("Status").selectedIndex = GetBuildingSelectIndex(PlayerDataManager.Instance.GetBuildingLevel(type));
        }
    }

    /// <summary>
    /// 播放一次性过渡动画；同一过渡仍在播放时忽略重复调用，最多等待 5 秒后停止。
    /// </summary>
    void PlayOnce(GComponent target, string transitionName)
    {
        if (target == null) return;

        var tran = target.GetTransition(transitionName);
        if (tran == null) return;

        // Keyed by the transition object, so each button's ShowCannotBuild is deduplicated on its
        // own.
        if (_activeOnceTransitions.Contains(tran)) return;

        _activeOnceTransitions.Add(tran);
        tran.Stop();
        tran.Play();
        PlayOnceAsync(tran).Forget();
    }

    /// <summary>
    /// Same frame wait as PlayBuildingAnimAsync but without a version check: it ends when the
    /// transition stops, after 5 unscaled seconds or when the panel is destroyed, then stops the
    /// transition.
    /// </summary>
    async UniTaskVoid PlayOnceAsync(Transition tran)
    {
        try
        {
            float waited = 0f;
            while (tran.playing && waited < 5f && this != null)
            {
                await UniTask.Yield();
                waited += Time.unscaledDeltaTime;
            }
            tran.Stop();
        }
        finally
        {
            _activeOnceTransitions.Remove(tran);
        }
    }

    #region 营地任务状态播报
    /// <summary>
    /// 添加了新任务/任务脚本执行了AddTask
    /// </summary>
    private void OnNewQuestAdded()
    {
        // Sets the marker directly without scanning quests; RefreshQuestMapNewQuestState
        // recomputes it from the quest data.
        if (_hasNewQuestController == null) return;
        _hasNewQuestController.selectedIndex = 1;
    }

    /// <summary>
    /// 刷新是否有新任务
    /// </summary>
    private void RefreshQuestMapNewQuestState()
    {
        if (_hasNewQuestController == null) return;

        // 存在未点击过的任务即视为有新任务
        bool hasAnyNew = false;
        // A single unclicked quest is enough to set the marker; an empty quest list gives 0.
        foreach (var quest in QuestManager.Instance.GetAllQuests())
        {
            if (!quest.Clicked)
            {
                hasAnyNew = true;
                break;
            }
        }

        _hasNewQuestController.selectedIndex = hasAnyNew ? 1 : 0;
    }
    /// <summary>
    /// 刷新是否有可完成的任务
    /// </summary>
    private void RefreshQuestMapCompleteState()
    {
        // Polled every second by the timer, so the marker can lag a newly completable quest by up
        // to a second.
        if (_completeQuestController == null)
            return;

        bool hasCompleteQuest = QuestManager.Instance.HasCompletableQuest();

        _completeQuestController.selectedIndex = hasCompleteQuest ? 1 : 0;
    }

    /// <summary>
    /// 回到主画面时将任务状态重置为无
    /// </summary>
    private void OnReturnToMainScreen()
    {
        //不需要经过检测，直接设置为无
        if (_hasNewQuestController != null)
            _hasNewQuestController.selectedIndex = 0;
        if(_completeQuestController != null)
            _completeQuestController.selectedIndex = 0;
    }
    #endregion

    #region 季节背景
    // DLC 探测缓存：存档就绪后再刷新一次，刚启动时 DlcManager 可能尚未初始化
    private bool _hasSupportPackDlc = false;

    /// <summary>
    /// 新的一天：重判营地季节背景
    /// </summary>
    private void OnNewDay()
    {
        RefreshSeasonController();
    }

    /// <summary>
    /// 玩家存档就绪（含读档起局）：DLC 探测至此才可靠，重判季节背景
    /// </summary>
    private void OnStartGameComplete()
    {
        _hasSupportPackDlc = DlcManager.HasSupportPack;
        RefreshSeasonController();
    }

    /// <summary>
    /// 季节设置变更：实时重判
    /// </summary>
    private void OnSettingSeasonChanged(int settingType)
    {
        // The passed setting value is ignored; RefreshSeasonController reads the saved setting
        // itself.
        RefreshSeasonController();
    }

    /// <summary>
    /// 按当前季节设置刷新 Season 控制器
    /// </summary>
    private void RefreshSeasonController()
    {
        // Index 0 means no seasonal art. Setting 2 forces 0, settings 3 to 6 map to 1 to 4
        // (setting 4 gives 2), and any other value follows SteamManager.CurrentSeason plus one.
        if (_seasonController == null) return;

        // 未持有 DLC：不显示季节背景
        if (!_hasSupportPackDlc)
        {
            _seasonController.selectedIndex = 0;
            return;
        }

        int settingType = SettingWindow.GetSavedSeasonSettingType();
        int index;
        if (settingType == 2)
        {
            index = 0;
        }
        else if (settingType >= 3 && settingType <= 6)
        {
            // 手动指定的季节设置项 = 设置值 - 2
            index = settingType - 2;
        }
        else
        {
            // 跟随系统：当前季节 + 1 对应 Season 控制器
            index = (int)SteamManager.CurrentSeason + 1;
        }
        _seasonController.selectedIndex = index;
    }

    /// <summary>
    /// 刷新营地季节背景
    /// </summary>
    public void RefreshSeason()
    {
        // Public entry for other code, running the same recompute as the event handlers.
        RefreshSeasonController();
    }
    #endregion
}
