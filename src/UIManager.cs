/*
 * Acts as a lazily created singleton MonoBehaviour that builds FairyGUI windows and full-screen
 * building views from the MainPackage on first use, then keeps and reuses them. SetMainMenu must
 * run first. It supplies the controller that the tab and battle queries forward to, and the two
 * layers that created components are added to: MainMenu for the equipment comparison window,
 * FrontMainMenu for everything else. It then pre-creates the detail windows and hides them. Popups
 * follow one pattern: lazy creation, a localized-text update, a content refresh, making the window
 * visible and, for several windows, raising it to the top child index. Center views share one
 * rule: opening one hides the others and fires CloseWindowCamp, while _currentCenterViewType
 * records which building view ShowCenterView last opened.
 */
using System;
using System.Collections.Generic;
using cfg.Camp;
using Cysharp.Threading.Tasks;
using FairyGUI;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; it stays set for the life of the application because the created
    /// GameObject survives scene loads.
    /// </summary>
    private static UIManager _instance;
    
    // 界面引用
    private MainMenuController _menu;
    /// <summary>
    /// Hover equipment detail popup in FrontMainMenu; the static window below is built from the
    /// same Window_EquipDetail resource.
    /// </summary>
    private EquipInfoWindow _equipInfoWindow;
    /// <summary>
    /// Second copy of the equipment detail window, marked static and watched for removal from stage
    /// so OnStaticEquipInfoClosed can be raised.
    /// </summary>
    private EquipInfoWindow _secondEquipInfoWindow;
    /// <summary>
    /// Side-by-side comparison window, the only popup added to MainMenu instead of FrontMainMenu.
    /// </summary>
    private TwoEquipInfoWindow _twoEquipInfoWindow;
    private ItemInfoWindow _itemInfoWindow;
    /// <summary>
    /// Item detail window filled through ShowWindowStatic; its removal from stage raises
    /// OnStaticItemInfoClosed.
    /// </summary>
    private ItemInfoWindow _staticItemInfoWindow;
    private CharInfoWindow _characterInfoWindow;
    private PlayerSkillWindow _playerSkillWindow;         // 带同时显示TopTip的版本
    private PlayerSkillWindow _playerSkillWindowNoTop;    // 不带TopTip的版本
    private ErrorWindow _errorWindow;
    private ErrorWindow _errorWindowSysText;
    private NoticeWindow _noticeWindow;
    private AbilityRewardWindow _abilityRewardWindow;
    private CommonRewardWindow _commonRewardWindow;
    /// <summary>
    /// Idle option windows ready for reuse; windows enter it only through ReturnOptionWindowToPool.
    /// </summary>
    private readonly Stack<OptionWindow> _optionWindowPool = new Stack<OptionWindow>();
    /// <summary>
    /// Option windows currently handed out; HideAllOptionWindows hides and forgets them without
    /// pushing them to the pool.
    /// </summary>
    private readonly List<OptionWindow> _activeOptionWindows = new List<OptionWindow>();
    
    /// Tooltips 总区域
    public GComponent MainMenu;

    /// Window 弹出层
    public GComponent FrontMainMenu;
    private SettingWindow _settingWindow;
    private UpgradeWindow _upgradeWindowWood;
    private UpgradeWindow _upgradeWindowStone;
    /// <summary>
    /// True only while ReplaceStaticEquipInfoPopupIfNeeded hides the static equipment window, so
    /// that hide is not reported as a close.
    /// </summary>
    private bool _suppressStaticEquipInfoClosedEvent;
    /// <summary>
    /// Raised when the static equipment window leaves the stage, except during a replacement.
    /// </summary>
    public event Action OnStaticEquipInfoClosed;
    /// <summary>
    /// Raised every time the static item window leaves the stage, with no suppression.
    /// </summary>
    public event Action OnStaticItemInfoClosed;
    
    // 中央视图相关引用
    private LootWindow _sharedLootWindow;
    private BoneFireView _boneFireView;
    private ShopView _shopView;
    private TavernView _tavernView;
    private BlackSmithView _blackSmithView;
    private TrainingView _trainingView;
    private ExploreView _exploreView;
    private StageView _stageView;
    private TowerView _towerView;
    private HelpGuideView _helpView;
    /// <summary>
    /// Building type last opened through ShowCenterView. Any HideAllCenterViews call sets it to
    /// null, and the stage, tower, pvp and help views leave it null.
    /// </summary>
    private BuildingType? _currentCenterViewType;
    private PvpView _pvpView;
    // 单例访问器
    public static UIManager Instance
    {
        get
        {
            // On first access a new GameObject carrying this component is created and marked
            // DontDestroyOnLoad; later accesses return that same component.
            if (_instance == null)
            {
                GameObject go = new GameObject("UIManager");
                _instance = go.AddComponent<UIManager>();
                DontDestroyOnLoad(go);
            }
            
            return _instance;
        }
    }
    
    /// <summary>
    /// Runs from SetMainMenu once both layers exist. Showing item 1 with no parent creates the item
    /// detail window. The three equipment windows are created next, and HideAllWindows then hides
    /// everything just made, so nothing is visible at start.
    /// </summary>
    private void Init()
    {
        ShowItemInfoWindow(1,null);
        
        InitHoverEquipInfoWindow();
        InitStaticEquipInfoWindow();
        // InitTwoEquipInfoWindow has no null check, so this call builds a new comparison component
        // each time Init runs.
        InitTwoEquipInfoWindow();
        HideAllWindows();
    }
    
    // 设置相关面板
    public void SetMainMenu(GComponent menu, GComponent frontMenu, MainMenuController controller)
    {
        // Both layers must be assigned before Init, because each Init method adds its component to
        // one of them.
        MainMenu = menu;
        FrontMainMenu = frontMenu;
        _menu = controller;
        // Init is called on the singleton field, not on the receiver; the two are the same when
        // this method is reached through Instance.
        _instance.Init();
        
    }

    private void Update()
    {
        // F3 opens the PVP view from any screen; the center and map views are hidden first.
        if (Input.GetKeyDown(KeyCode.F3))
        {
            ShowPvpView();
        }
    }

    public MainMenuController GetMainMenuController()
    {
        return _menu;
    }

    public LootWindow GetOrCreateSharedLootWindow()
    {
        // The loot component is built once, localized and wrapped. It is not added to MainMenu or
        // FrontMainMenu here.
        if (_sharedLootWindow == null)
        {
            var lootWindow = UIPackage.CreateObject("MainPackage", "Battle_Bag").asCom;
            LanguageManager.Instance.UpdateObjectText(lootWindow);
            _sharedLootWindow = new LootWindow(lootWindow);
        }

        return _sharedLootWindow;
    }
    
    public void ShowView(BuildingType type)
    {
        // CloseWindowMap fires before ShowCenterView, which in turn fires CloseWindowCamp while
        // hiding the previous view.
        EventManager.Instance.InvokeEvent(EventType.CloseWindowMap);
        ShowCenterView(type);
    }
    
    public TabBase GetTab(TabType type)
    {
        // Maps a tab type to the building view that owns it and returns that view's tab. If the
        // view was never created, its Show method creates and displays it, without hiding other
        // views or updating _currentCenterViewType. Tab types not listed, including Buy and Sell,
        // return null.
        switch (type)
        {
            case TabType.Character:
            case TabType.TeamBuild:
            case TabType.Quest:
                if(_boneFireView == null){
                    ShowBoneFireView();
                }
                return _boneFireView?.GetTab(type);
            case TabType.Bag:
                if(_boneFireView == null){
                    ShowBoneFireView();
                }
                return _boneFireView?.GetTab(type);
            case TabType.Craft:
            case TabType.Salvage:
            case TabType.Enchant:
                if(_blackSmithView == null){
                    ShowBlackSmithView();
                }
                return _blackSmithView?.GetTab(type);
            case TabType.AutoRecruit:
            case TabType.Recruit:
                if(_tavernView == null){
                    ShowTavernView();
                }
                return _tavernView?.GetTab(type);
            case TabType.Gallery:
                if(_trainingView == null){
                    ShowTrainingView();
                }
                return _trainingView?.GetTab(type);
            case TabType.Deploy:
                if(_exploreView == null){
                    ShowExploreView();
                }
                return _exploreView?.GetTab(type);
            default:
                return null;
        }
    }

    public ViewBase GetView(TabType type)
    {
        // Same mapping as GetTab, but returns the owning view. Buy and Sell resolve to the shop
        // view, while Deploy is not listed and returns null. Views are created and shown on
        // demand, just as in GetTab.
        switch (type)
        {
            case TabType.Character:
            case TabType.TeamBuild:
            case TabType.Quest:
                if(_boneFireView == null){
                    ShowBoneFireView();
                }
                return _boneFireView;
            case TabType.Bag:
                if(_boneFireView == null){
                    ShowBoneFireView();
                }
                return _boneFireView;
            case TabType.Craft:
            case TabType.Salvage:
            case TabType.Enchant:
                if(_blackSmithView == null){
                    ShowBlackSmithView();
                }
                return _blackSmithView;
            case TabType.AutoRecruit:
            case TabType.Recruit:
                if(_tavernView == null){
                    ShowTavernView();
                }
                return _tavernView;
            case TabType.Gallery:
                if(_trainingView == null){
                    ShowTrainingView();
                }
                return _trainingView;
            case TabType.Buy:
            case TabType.Sell:
                if(_shopView == null){
                    ShowShopView();
                }
                return _shopView;
            default:
                return null;
        }
    }

    public PanelBattle[] GetAllPanelBattle()
    {
        // This and the following queries dereference the controller from SetMainMenu, so they need
        // it set; only IsExtendView returns false when no controller is present.
        return _menu.GetAllBattlePanel();
    }

    public PanelCamp GetPanelCamp()
    {
        return _menu.GetCampPanel();
    }

    public bool IsOnBattleTab()
    {
        return _menu.IsOnBattleTab();
    }
    public bool IsExtendView()
    {
        return _menu!=null && _menu.IsExtendView();
    }

    public int GetCurrentShowTeamIndex()
    {
        return _menu.GetCurrentShowTeamIndex();
    }
    
    public async UniTask ShowCampTab()
    {
        // The method has no await, so the tab switch runs synchronously and the returned task is
        // already complete.
        _menu.SwitchToCampTab();
    }
    
    /// <summary>
    /// 打开战斗Tab
    /// </summary>
    public void ShowBattleTab()
    {
        _menu.SwitchToBattleTab();
    }

    public void ShowStageWindow(int chapterIndex, bool autoEnterBoss = false)
    {
        // The stage view is opened for the chapter before ClickStage is fired.
        ShowStageView(chapterIndex, autoEnterBoss);
        EventManager.Instance.InvokeEvent(EventType.ClickStage);
    }
    
    public void ShowHoverEquipInfoWindow(EquipmentObject equipObj, GComponent parent)
    {
        // Lazily creates the hover window, makes it visible, then fills it. Null is passed where
        // the static window receives a fighter.
        if (_equipInfoWindow == null)
        {
            InitHoverEquipInfoWindow();
        }
        _equipInfoWindow.menu.visible = true;
        _equipInfoWindow.ShowEquipmentInfo(equipObj, parent, null);
    }

    public void ShowHoverEquipInfoWindow(EquipmentObject equipObj, GLoader parent)
    {
        if (_equipInfoWindow == null)
        {
            InitHoverEquipInfoWindow();
        }
        _equipInfoWindow.menu.visible = true;
        _equipInfoWindow.ShowEquipmentInfo(equipObj, parent, null);
    }
    
    public void ShowHoverEquipInfoWindow(int equipId, int level, int rare, GComponent parent)
    {
        // Overload for equipment described by id, level and rarity instead of an EquipmentObject.
        if (_equipInfoWindow == null)
        {
            InitHoverEquipInfoWindow();
        }
        _equipInfoWindow.menu.visible = true;
        _equipInfoWindow.ShowEquipmentInfo(equipId, level, rare, parent);
    }

    public void ShowStaticEquipInfoWindow(EquipmentObject equipObj, FighterObject fighterObject, GComponent parent)
    {
        // Order matters here. Any previous static popup is hidden without raising
        // OnStaticEquipInfoClosed, and the hover windows are closed so they do not overlap it.
        // Only then is the new equipment shown with its fighter.
        if (_secondEquipInfoWindow == null)
        {
            InitStaticEquipInfoWindow();
        }
        ReplaceStaticEquipInfoPopupIfNeeded();
        HideHoverEquipInfoWindows();
        _secondEquipInfoWindow.menu.visible = true;
        _secondEquipInfoWindow.ShowEquipmentInfo(equipObj, parent, fighterObject);
    }

    public void ShowTwoEquipInfoWindow(EquipmentObject equipped, EquipmentObject bagItem, GComponent parent)
    {
        // Compares the equipped piece with a bag piece in the MainMenu-layer window; the hover
        // windows are not hidden here.
        if (_twoEquipInfoWindow == null)
        {
            InitTwoEquipInfoWindow();
        }
        _twoEquipInfoWindow.menu.visible = true;
        _twoEquipInfoWindow.ShowTwoEquipInfo(equipped, bagItem, parent);
    }

    private void InitTwoEquipInfoWindow()
    {
        // Creates a new comparison component on every call, so its callers check
        // _twoEquipInfoWindow for null first.
        var comp = UIPackage.CreateObject("MainPackage", "Window_TwoEquipDetail").asCom;
        _twoEquipInfoWindow = new TwoEquipInfoWindow(comp);
        MainMenu.AddChild(comp);
        LanguageManager.Instance.UpdateObjectText(comp);
    }

    public void HideTwoEquipInfoWindow()
    {
        HidePopupComponent(_twoEquipInfoWindow?.menu);
    }

    public void HideHoverEquipInfoWindows()
    {
        // Hides the single hover window and the comparison window; the static window stays open.
        HidePopupComponent(_equipInfoWindow?.menu);
        HideTwoEquipInfoWindow();
    }

    public void HideStaticEquipInfoWindow()
    {
        HidePopupComponent(_secondEquipInfoWindow?.menu);
    }

    private void InitHoverEquipInfoWindow()
    {
        if (_equipInfoWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Window_EquipDetail").asCom;
            _equipInfoWindow = new EquipInfoWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
        }
    }

    private void InitStaticEquipInfoWindow()
    {
        // Same resource as the hover window, but marked static and hooked to onRemovedFromStage
        // before it is added to FrontMainMenu.
        if (_secondEquipInfoWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Window_EquipDetail").asCom;
            _secondEquipInfoWindow = new EquipInfoWindow(comp);
            _secondEquipInfoWindow.SetAsStaticWindow();
            _secondEquipInfoWindow.menu.onRemovedFromStage.Add(HandleStaticEquipInfoRemovedFromStage);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
        }
    }

    private void ReplaceStaticEquipInfoPopupIfNeeded()
    {
        // A null menu, or one without a parent, means there is nothing to replace. Otherwise the
        // window is hidden with the flag raised, so a removal-from-stage callback fired during the
        // hide returns early. The flag is lowered right after, so a later genuine close is still
        // reported.
        if (_secondEquipInfoWindow?.menu?.parent == null)
        {
            return;
        }
        _suppressStaticEquipInfoClosedEvent = true;
        HidePopupComponent(_secondEquipInfoWindow.menu);
        _suppressStaticEquipInfoClosedEvent = false;
    }

    private void HandleStaticEquipInfoRemovedFromStage()
    {
        // Reports the static equipment window closing unless the removal came from
        // ReplaceStaticEquipInfoPopupIfNeeded.
        if (_suppressStaticEquipInfoClosedEvent)
        {
            return;
        }
        OnStaticEquipInfoClosed?.Invoke();
    }

    private void HidePopupComponent(GComponent popup)
    {
        // Null is ignored so callers can pass the menu of a window that was never created. The
        // component is closed through GRoot.HidePopup and also made invisible, which covers it
        // whether or not it is open as a popup.
        if (popup == null)
        {
            return;
        }
        GRoot.inst.HidePopup(popup);
        popup.visible = false;
    }

    public void ShowEquipInfoWindow(EquipmentObject equipObj, GComponent parent)
    {
        // Forwards to the hover variant of the same shape.
        ShowHoverEquipInfoWindow(equipObj, parent);
    }

    public void ShowEquipInfoWindow(EquipmentObject equipObj, GLoader parent)
    {
        ShowHoverEquipInfoWindow(equipObj, parent);
    }
    
    public void HideEquipInfoWindow()
    {
        // Forwards to HideHoverEquipInfoWindows, which also closes the comparison window.
        HideHoverEquipInfoWindows();
    }
    
    public void HideSecondEquipInfoWindow()
    {
        // Forwards to HideStaticEquipInfoWindow, which goes through the popup hide and so can
        // raise OnStaticEquipInfoClosed.
        HideStaticEquipInfoWindow();
    }

    public EquipInfoWindow GetEquipInfoWindow()
    {
        // This and the next getters return null until the matching window has been created.
        return _equipInfoWindow;
    }
    
    public EquipInfoWindow GetSecondEquipInfoWindow()
    {
        return _secondEquipInfoWindow;
    }

    public TwoEquipInfoWindow GetTwoEquipInfoWindow()
    {
        return _twoEquipInfoWindow;
    }
    
    // ItemInfoWindow 相关方法
    public void ShowItemInfoWindow(int itemIndex, GComponent parent)
    {
        // Passes null as the cost override; the overload below supplies one.
        if (_itemInfoWindow == null)
        {
            InitItemInfoWindow();
        }
        _itemInfoWindow.menu.visible = true;
        _itemInfoWindow.ShowWindow(itemIndex, parent, null);
    }
    
    public void ShowItemInfoWindow(int itemIndex, GComponent parent, int costOverride)
    {
        if (_itemInfoWindow == null)
        {
            InitItemInfoWindow();
        }
        _itemInfoWindow.menu.visible = true;
        // Same flow as above, with the cost override forwarded to ShowWindow.
        _itemInfoWindow.ShowWindow(itemIndex, parent, costOverride);
    }
    
    public void HideItemInfoWindow()
    {
        // Only clears visibility; unlike the equipment windows it does not go through
        // GRoot.HidePopup.
        if (_itemInfoWindow != null)
        {
            _itemInfoWindow.menu.visible = false;
        }
    }

    private void InitItemInfoWindow()
    {
        if (_itemInfoWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Window_ItemDetail").asCom;
            _itemInfoWindow = new ItemInfoWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
        }
    }

    // 静态ItemInfoWindow相关方法
    public void ShowStaticItemInfoWindow(int itemIndex)
    {
        // Uses its own ItemInfoWindow instance, so the static panel and the hover item panel are
        // separate components that can both be visible.
        if (_staticItemInfoWindow == null)
        {
            InitStaticItemInfoWindow();
        }
        _staticItemInfoWindow.menu.visible = true;
        _staticItemInfoWindow.ShowWindowStatic(itemIndex);
    }

    public void HideStaticItemInfoWindow()
    {
        if (_staticItemInfoWindow != null)
        {
            _staticItemInfoWindow.menu.visible = false;
        }
    }

    private void InitStaticItemInfoWindow()
    {
        if (_staticItemInfoWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Window_ItemDetail").asCom;
            _staticItemInfoWindow = new ItemInfoWindow(comp);
            // Hooked to removal from stage with no suppression flag, so every removal raises
            // OnStaticItemInfoClosed.
            _staticItemInfoWindow.menu.onRemovedFromStage.Add(HandleStaticItemInfoRemovedFromStage);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
        }
    }

    private void HandleStaticItemInfoRemovedFromStage()
    {
        OnStaticItemInfoClosed?.Invoke();
    }
    
    // CharacterInfoWindow 相关方法
    public void ShowCharacterInfoWindow(int charIndex, GComponent parent)
    {
        // Lazy creation as for the other detail windows; it is made visible before ShowWindow
        // fills it for charIndex.
        if (_characterInfoWindow == null)
        {
            InitCharacterInfoWindow();
        }
        _characterInfoWindow.menu.visible = true;
        _characterInfoWindow.ShowWindow(charIndex, parent);
    }

    public void HideCharacterInfoWindow()
    {
        if (_characterInfoWindow != null)
        {
            _characterInfoWindow.menu.visible = false;
        }
    }

    private void InitCharacterInfoWindow()
    {
        if (_characterInfoWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Window_CharDetail").asCom;
            _characterInfoWindow = new CharInfoWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
        }
    }

    public void ShowPlayerSkillWindow(int skillIndex, GComponent parent)
    {
        // Uses the Window_BuffDetailTop variant, built with the constructor flag set to true.
        if (_playerSkillWindow == null)
        {
            InitPlayerSkillWindow();
        }

        _playerSkillWindow.menu.visible = true;
        _playerSkillWindow.ShowWindow(skillIndex, parent);
    }

    public void ShowPlayerSkillWindow(int skillIndex, GLoader parent)
    {
        if (_playerSkillWindow == null)
        {
            InitPlayerSkillWindow();
        }

        _playerSkillWindow.menu.visible = true;
        _playerSkillWindow.ShowWindow(skillIndex, parent);
    }

    /// <summary>
    /// 显示技能窗口（不带TopTip版本）
    /// </summary>
    public void ShowPlayerSkillWindowNoTop(int skillIndex, int showTeam, GComponent parent)
    {
        // Uses the Window_BuffDetail variant built with the flag false; showTeam is forwarded as
        // the third argument.
        if (_playerSkillWindowNoTop == null)
        {
            InitPlayerSkillWindowNoTop();
        }

        _playerSkillWindowNoTop.menu.visible = true;
        _playerSkillWindowNoTop.ShowWindow(skillIndex, parent, showTeam);
    }
    
    public void HidePlayerSkillWindow()
    {
        if (_playerSkillWindow != null)
        {
            _playerSkillWindow.menu.visible = false;
        }
    }

    public void HidePlayerSkillWindowNoTop()
    {
        if (_playerSkillWindowNoTop != null)
        {
            _playerSkillWindowNoTop.menu.visible = false;
        }
    }

    private void InitPlayerSkillWindow()
    {
        if (_playerSkillWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Window_BuffDetailTop").asCom;
            _playerSkillWindow = new PlayerSkillWindow(comp, true);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
            // Created hidden, so it appears only once ShowPlayerSkillWindow sets it visible.
            _playerSkillWindow.menu.visible = false;
        }
    }

    private void InitPlayerSkillWindowNoTop()
    {
        if (_playerSkillWindowNoTop == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Window_BuffDetail").asCom;
            _playerSkillWindowNoTop = new PlayerSkillWindow(comp, false);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
            _playerSkillWindowNoTop.menu.visible = false;
        }
    }
    
    public void ShowErrorWindow(string errorMsg, Action onClose = null)
    {
        // Message and close callback are refreshed before showing. The window is then moved to the
        // last child index of FrontMainMenu so it draws above the other windows in that layer.
        if (_errorWindow == null)
        {
            var errorComp = UIPackage.CreateObject("MainPackage", "Window_Error").asCom;
            _errorWindow = new ErrorWindow(errorComp);
            FrontMainMenu.AddChild(errorComp);
            LanguageManager.Instance.UpdateObjectText(errorComp);
        }
        _errorWindow.RefreshMessage(errorMsg, onClose);
        _errorWindow.menu.visible = true;
        FrontMainMenu.SetChildIndex(_errorWindow.menu, FrontMainMenu.numChildren - 1);
    }
    
    public void ShowErrorWindowSysText(string errorMsg, LanguageType targetLanguage, Action onClose = null)
    {
        // A separate error window whose content font comes from targetLanguage instead of the
        // current language setting. Because it is its own instance, the ordinary error window
        // keeps its font.
        if (_errorWindowSysText == null)
        {
            var errorComp = UIPackage.CreateObject("MainPackage", "Window_Error").asCom;
            _errorWindowSysText = new ErrorWindow(errorComp);
            FrontMainMenu.AddChild(errorComp);
            LanguageManager.Instance.UpdateObjectText(errorComp);
        }
        
        // 在显示前强制指定目标语言的字体（不依赖当前语言配置）
        var contentComp = _errorWindowSysText.menu.GetChild("Text_Content").asTextField;
        // The field is looked up by name; if it is missing, the message is still shown with the
        // existing font.
        if (contentComp != null)
        {
            // The font is set on the format, and the format is assigned back so the text field
            // picks up the change.
            var textFormat = contentComp.textFormat;
            textFormat.font = LanguageManager.Instance.GetLanguageFont(targetLanguage);
            contentComp.textFormat = textFormat;
        }
        
        _errorWindowSysText.RefreshMessage(errorMsg, onClose);
        _errorWindowSysText.menu.visible = true;
        FrontMainMenu.SetChildIndex(_errorWindowSysText.menu, FrontMainMenu.numChildren - 1);
    }

    public void HideErrorWindow()
    {
        if (_errorWindow != null)
        {
            _errorWindow.menu.visible = false;
        }
    }
    
    public void HideErrorWindowSysText()
    {
        if(_errorWindowSysText != null){
            _errorWindowSysText.menu.visible = false;
        }
    }
    public void ShowNoticeWindow(string noticeMsg)
    {
        // The notice window is not raised to the top, so it keeps the child index it was added at.
        if (_noticeWindow == null)
        {
            var noticeComp = UIPackage.CreateObject("MainPackage", "Window_Notice").asCom;
            _noticeWindow = new NoticeWindow(noticeComp);
            FrontMainMenu.AddChild(noticeComp);
            LanguageManager.Instance.UpdateObjectText(noticeComp);
        }
        _noticeWindow.ShowMessage(noticeMsg);
        _noticeWindow.menu.visible = true;
    }

    /// <summary>
    /// 显示结束提示
    /// </summary>
    public void ShowNoticeEndWindow()
    {
        // Shares the notice window with ShowNoticeWindow; only the content set before showing
        // differs.
        if (_noticeWindow == null)
        {
            var noticeComp = UIPackage.CreateObject("MainPackage", "Window_Notice").asCom;
            _noticeWindow = new NoticeWindow(noticeComp);
            FrontMainMenu.AddChild(noticeComp);
            LanguageManager.Instance.UpdateObjectText(noticeComp);
        }
        _noticeWindow.ShowEndMessage();
        _noticeWindow.menu.visible = true;
    }
    
    public void HideNoticeWindow()
    {
        if (_noticeWindow != null)
        {
            _noticeWindow.menu.visible = false;
        }
    }
    
    public void ShowAbilityRewardWindow(int id)
    {
        // The reward for id is filled before showing, and the window is raised to the top of
        // FrontMainMenu.
        if (_abilityRewardWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Window_BuffReward").asCom;
            _abilityRewardWindow = new AbilityRewardWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
        }
        _abilityRewardWindow.ShowWindow(id);
        _abilityRewardWindow.menu.visible = true;
        FrontMainMenu.SetChildIndex(_abilityRewardWindow.menu, FrontMainMenu.numChildren - 1);
    }
    
    public void HideAbilityRewardWindow()
    {
        if (_abilityRewardWindow != null)
        {
            _abilityRewardWindow.menu.visible = false;
        }
    }

    /// <summary>
    /// 显示通用奖励弹窗（OnlineReward / ShareReward / WeekReward / MonthReward / AchieveReward）
    /// </summary>
    public void ShowCommonRewardWindow(cfg.Game.OnlineRewardDetail detail, string titleKey = null)
    {
        // A null detail returns without creating or showing anything. Each common-reward overload
        // follows the same order: create hidden on first use, set the title (null included), fill
        // the content, call Show, then raise to the top.
        if (detail == null)
        {
            return;
        }

        if (_commonRewardWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Comp_CommonReward").asCom;
            _commonRewardWindow = new CommonRewardWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
            _commonRewardWindow.menu.visible = false;
        }

        _commonRewardWindow.SetTitle(titleKey);
        _commonRewardWindow.ShowReward(detail);
        _commonRewardWindow.Show();
        FrontMainMenu.SetChildIndex(_commonRewardWindow.menu, FrontMainMenu.numChildren - 1);
    }

    /// <summary>
    /// 显示每日奖励弹窗（DailyReward）
    /// </summary>
    public void ShowCommonRewardWindow(cfg.Game.DailyRewardDetail detail, string titleKey = null)
    {
        if (detail == null)
        {
            return;
        }

        if (_commonRewardWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Comp_CommonReward").asCom;
            _commonRewardWindow = new CommonRewardWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
            _commonRewardWindow.menu.visible = false;
        }

        _commonRewardWindow.SetTitle(titleKey);
        // 使用 ShowDailyReward 方法处理条件奖励的文本转换
        _commonRewardWindow.ShowDailyReward(detail);
        _commonRewardWindow.Show();
        FrontMainMenu.SetChildIndex(_commonRewardWindow.menu, FrontMainMenu.numChildren - 1);
    }

    /// <summary>
    /// 显示碎片奖励弹窗（Reward_Piece - Key-Value格式）
    /// </summary>
    public void ShowCommonRewardWindow(System.Collections.Generic.IEnumerable<(int id, int count)> items, string titleKey = null)
    {
        // Only a null sequence returns early; an empty one still opens the window.
        if (items == null)
        {
            return;
        }

        if (_commonRewardWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Comp_CommonReward").asCom;
            _commonRewardWindow = new CommonRewardWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
            _commonRewardWindow.menu.visible = false;
        }

        _commonRewardWindow.SetTitle(titleKey);
        _commonRewardWindow.ShowItems(items);
        _commonRewardWindow.Show();
        FrontMainMenu.SetChildIndex(_commonRewardWindow.menu, FrontMainMenu.numChildren - 1);
    }

    /// <summary>
    /// 显示物品+佣兵混合奖励弹窗（FighterReward - fighter前缀格式）
    /// </summary>
    public void ShowCommonRewardWindow(
        System.Collections.Generic.IEnumerable<(int id, int count)> items,
        System.Collections.Generic.IEnumerable<(int fighterId, int level)> fighters,
        string titleKey = null)
    {
        // Returns only when both sequences are null. Either one alone is enough to open the
        // window, and the other is passed through as null.
        if (items == null && fighters == null)
        {
            return;
        }

        if (_commonRewardWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "Comp_CommonReward").asCom;
            _commonRewardWindow = new CommonRewardWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
            _commonRewardWindow.menu.visible = false;
        }

        _commonRewardWindow.SetTitle(titleKey);
        _commonRewardWindow.ShowItemsAndFighters(items, fighters);
        _commonRewardWindow.Show();
        FrontMainMenu.SetChildIndex(_commonRewardWindow.menu, FrontMainMenu.numChildren - 1);
    }

    public void HideCommonRewardWindow()
    {
        _commonRewardWindow?.Hide();
    }
    
    public void ShowOptionWindow(string optionMsg, Action confirmCb, Action cancelCb = null)
    {
        // Only one option window is active at a time, so any active ones are hidden first.
        // Example: the first call with an empty pool creates window A, and the active list becomes
        // [A]. After ReturnOptionWindowToPool(A), the active list is [] and the pool holds A, so
        // the next call pops A instead of creating another.
        HideAllOptionWindows();
        
        OptionWindow optionWindow;
        if (_optionWindowPool.Count > 0)
        {
            optionWindow = _optionWindowPool.Pop();
        }
        else
        {
            optionWindow = CreateOptionWindow();
        }
        
        _activeOptionWindows.Add(optionWindow);
        
        optionWindow.RefreshMessage(optionMsg, confirmCb, cancelCb);

        optionWindow.menu.visible = true;
        // Raised to the top of FrontMainMenu so the choice draws above other windows.
        FrontMainMenu.SetChildIndex(optionWindow.menu, FrontMainMenu.numChildren - 1);
    }
    
    private OptionWindow CreateOptionWindow()
    {
        var comp = UIPackage.CreateObject("MainPackage", "Window_Option").asCom;
        OptionWindow window = new OptionWindow(comp);
        FrontMainMenu.AddChild(comp);
        LanguageManager.Instance.UpdateObjectText(comp);
        return window;
    }
    
    public void ReturnOptionWindowToPool(OptionWindow window)
    {
        // Moves the window from the active list into the pool; it does not hide it.
        _activeOptionWindows.Remove(window);
        _optionWindowPool.Push(window);
    }
    
    public void HideAllOptionWindows()
    {
        // Hidden windows are dropped from the active list without being pushed to the pool, so
        // only ReturnOptionWindowToPool feeds the pool.
        foreach (var window in _activeOptionWindows)
        {
            window.menu.visible = false;
        }
        _activeOptionWindows.Clear();
    }
    
    public void ShowUpgradeWindow(BuildingType type)
    {
        // BlackSmith uses the stone resource and its own cached window, and every other building
        // type shares the wood window. Example: opening for Tavern and then Shop reuses
        // _upgradeWindowWood, refreshed with the type passed each time.
        UpgradeWindow upgradeWindow = type == BuildingType.BlackSmith ? _upgradeWindowStone : _upgradeWindowWood;
        if (upgradeWindow == null)
        {
            GComponent comp;
            if(type == BuildingType.BlackSmith){
                comp = UIPackage.CreateObject("MainPackage", "Window_Upgrade_Stone").asCom;
            }else{
                comp = UIPackage.CreateObject("MainPackage", "Window_Upgrade_Wood").asCom;
            }
            if(type == BuildingType.BlackSmith){
                _upgradeWindowStone = new UpgradeWindow(comp);
            }else{
                _upgradeWindowWood = new UpgradeWindow(comp);
            }
            FrontMainMenu.AddChild(comp);
            // Read again after creation, because upgradeWindow was taken while the field was still
            // null.
            upgradeWindow = type == BuildingType.BlackSmith ? _upgradeWindowStone : _upgradeWindowWood;
            LanguageManager.Instance.UpdateObjectText(comp);
        }
        upgradeWindow.RefreshWindow(type);
        upgradeWindow.Show();
    }
    
    public void HideUpgradeWindow()
    {
        // Both variants are hidden, since either may be open.
        _upgradeWindowStone?.Hide();
        _upgradeWindowWood?.Hide();
    }
    
    
    // 系统设置窗口方法
    public void ShowSettingWindow()
    {
        // Returns before SetMainMenu has supplied the layers.
        if (MainMenu == null)
        {
            return;
        }

        if (_settingWindow == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "SettingView").asCom;
            _settingWindow = new SettingWindow(comp);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(comp);
        }
        _settingWindow.Show();
    }

    public bool IsSettingWindowVisible()
    {
        return _settingWindow != null && _settingWindow.menu.visible;
    }

    public SettingWindow GetSettingWindow()
    {
        return _settingWindow;
    }

    public void HideSettingWindow()
    {
        if (_settingWindow != null)
        {
            // 如果正在等待按键绑定重映射，先取消它，防止窗口关闭后状态残留
            InputManager.Instance?.CancelRebind();
            _settingWindow.ResetBinding();
            _settingWindow.menu.visible = false;
        }
        // Hide runs after the visibility is cleared; the null check skips a window that was never
        // created.
        _settingWindow?.Hide();
    }

    public void RetryTransparentWindow()
    {
        // Forwards to GameDriver when it exists and does nothing otherwise.
        GameDriver.Instance?.RetryTransparentWindow();
    }
    
    /// <summary>
    /// 隐藏所有窗口
    /// </summary>
    public void HideAllWindows()
    {
        // The character info, player skill and notice windows, and the center views, are not
        // touched here.
        HideHoverEquipInfoWindows();
        HideStaticEquipInfoWindow();
        HideItemInfoWindow();
        HideStaticItemInfoWindow();
        HideErrorWindow();
        HideErrorWindowSysText();
        HideAllOptionWindows();
        HideUpgradeWindow(); 
        HideSettingWindow();
        HideAbilityRewardWindow();
        HideCommonRewardWindow();
    }
    
    // ==================== 中央视图控制方法 ====================
    
    /// <summary>
    /// 显示指定类型的中央视图
    /// </summary>
    public void ShowCenterView(BuildingType type)
    {
        // Hiding first clears _currentCenterViewType and fires CloseWindowCamp. The type is stored
        // only afterwards, otherwise the hide would erase it. Building types without a case are
        // recorded but show no view.
        HideAllCenterViews();
        HideMapViews();
        _currentCenterViewType = type;
        
        switch (type)
        {
            case BuildingType.BoneFire:
                ShowBoneFireView();
                break;
            case BuildingType.Shop:
                ShowShopView();
                break;
            case BuildingType.Tavern:
                ShowTavernView();
                break;
            case BuildingType.BlackSmith:
                ShowBlackSmithView();
                break;
            case BuildingType.Training:
                ShowTrainingView();
                // ClickTrain is fired only for the training building, after its view is shown.
                EventManager.Instance.InvokeEvent(EventType.ClickTrain);
                break;
            case BuildingType.Explore:
                ShowExploreView();
                break;
        }
    }

    public void ShowStageView(int chapterIndex, bool autoEnterBoss = false)
    {
        // Hides the center views, which clears _currentCenterViewType, but sets no new type, so
        // IsAnyCenterViewVisible is false while the stage view is up.
        HideAllCenterViews();
        if (_stageView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "StageView").asCom;
            _stageView = new StageView(comp);
            // Each center view is placed at the same 960, 450 position before it is added to
            // FrontMainMenu.
            _stageView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_stageView.contentPane);
        }

        _stageView.SetMenu(chapterIndex, autoEnterBoss);
        _stageView.Show();
    }

    public void ShowTowerView()
    {
        // In demo builds the call returns before anything is hidden, so the current view stays
        // open.
        if (GlobalConfig.IsDemo)
        {
            return;
        }
        HideAllCenterViews();
        if (_towerView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "TowerView").asCom;
            _towerView = new TowerView(comp);
            _towerView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_towerView.contentPane);
        }
        _towerView.Show();
    }

    public void ShowPvpView()
    {
        // Stage and tower are hidden by both calls. The pvp view is hidden by HideAllCenterViews
        // and then shown again below.
        HideAllCenterViews();
        HideMapViews();
        if (_pvpView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "PvpView").asCom;
            _pvpView = new PvpView(comp);
            _pvpView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_pvpView.contentPane);
        }
        _pvpView.Show();
    }

    public void HidePvpView()
    {
        _pvpView?.Hide();
    }

    public PvpView GetPvpView()
    {
        return _pvpView;
    }

    public void ShowHelpView()
    {
        // Like stage and tower, the help view hides the others and records no center type.
        HideAllCenterViews();
        if (_helpView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "HelpView").asCom;
            _helpView = new HelpGuideView(comp);
            _helpView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_helpView.contentPane);
        }
        _helpView.Show();
    }

    /// <summary>
    /// 隐藏所有中央视图
    /// </summary>
    public void HideAllCenterViews()
    {
        // Because of this, any hide, including one started by stage, tower, help or pvp, leaves no
        // current building view. Each created view is then hidden, and CloseWindowCamp fires even
        // when nothing was visible.
        _currentCenterViewType = null;
        
        _boneFireView?.Hide();
        _shopView?.Hide();
        _tavernView?.Hide();
        _blackSmithView?.Hide();
        _trainingView?.Hide();
        _stageView?.Hide();
        _towerView?.Hide();
        _helpView?.Hide();
        _exploreView?.Hide();
        _pvpView?.Hide();
        
        EventManager.Instance.InvokeEvent(EventType.CloseWindowCamp);
    }

    /// <summary>
    /// 隐藏地图相关视图（StageView 和 TowerView）
    /// </summary>
    public void HideMapViews()
    {
        // Covers only stage and tower; ShowCenterView and ShowPvpView call it after
        // HideAllCenterViews.
        _stageView?.Hide();
        _towerView?.Hide();
    }

    /// <summary>
    /// 获取当前显示的中央视图类型
    /// </summary>
    public BuildingType? GetCurrentCenterViewType()
    {
        return _currentCenterViewType;
    }

    /// <summary>
    /// 检查是否有任何中央视图正在显示
    /// </summary>
    public bool IsAnyCenterViewVisible()
    {
        // Counts only views opened through ShowCenterView; the stage, tower, help and pvp views do
        // not count.
        return _currentCenterViewType != null;
    }

    /// <summary>
    /// 关闭当前显示的中央视图
    /// </summary>
    public void CloseCurrentCenterView()
    {
        // HideAllCenterViews clears the type as well and fires CloseWindowCamp.
        _currentCenterViewType = null;
        HideAllCenterViews();
    }

    // ==================== 具体View的生命周期管理 ====================
    
    /// <summary>
    /// 显示营火界面
    /// </summary>
    private void ShowBoneFireView()
    {
        if (_boneFireView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "BoneFireView").asCom;
            _boneFireView = new BoneFireView(comp);
            _boneFireView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_boneFireView.contentPane);
        }
        // Reset runs before Show on every open, not only when the view is created.
        _boneFireView.Reset();
        _boneFireView.Show();
    }

    public void ShowCharacterTabWithFighter(string fighterId)
    {
        // A null or empty id returns without opening anything.
        if (string.IsNullOrEmpty(fighterId))
        {
            return;
        }

        // OpenCharacterTab first selects with an empty id; the requested fighter is selected right
        // after.
        OpenCharacterTab();
        _boneFireView?.ShowCharacterTabWithSelection(fighterId);
    }

    public void OpenCharacterTab()
    {
        // Goes through ShowCenterView, so other views close and BoneFire is recorded as current.
        ShowCenterView(BuildingType.BoneFire);
        _boneFireView?.ShowCharacterTabWithSelection(string.Empty);
    }
    
    /// <summary>
    /// 显示商店界面
    /// </summary>
    private void ShowShopView()
    {
        if (_shopView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "ShopView").asCom;
            _shopView = new ShopView(comp);
            _shopView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_shopView.contentPane);
        }
        _shopView.Show();
    }
    
    /// <summary>
    /// 显示酒馆界面
    /// </summary>
    private void ShowTavernView()
    {
        if (_tavernView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "TavernView").asCom;
            _tavernView = new TavernView(comp);
            _tavernView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
        }
        // Texts are updated on every open here, after Show, not only at creation.
        _tavernView.Show();
        LanguageManager.Instance.UpdateObjectText(_tavernView.contentPane);
    }
    
    /// <summary>
    /// 显示铁匠铺界面
    /// </summary>
    private void ShowBlackSmithView()
    {
        if (_blackSmithView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "BlackSmithView").asCom;
            _blackSmithView = new BlackSmithView(comp);
            _blackSmithView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_blackSmithView.contentPane);
        }
        _blackSmithView.Show();
    }

    public void ShowBlackSmithEnchantTab(EquipmentObject equip)
    {
        // Equipment popups close first. ShowCenterView then guarantees _blackSmithView exists
        // before the enchant tab is opened for equip.
        HideHoverEquipInfoWindows();
        HideStaticEquipInfoWindow();
        ShowCenterView(BuildingType.BlackSmith);
        _blackSmithView.ShowEnchantTab(equip);
    }
    
    /// <summary>
    /// 显示修炼界面
    /// </summary>
    private void ShowTrainingView()
    {
        if (_trainingView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "TrainingView").asCom;
            _trainingView = new TrainingView(comp);
            _trainingView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_trainingView.contentPane);
        }
        _trainingView.Show();
    }
    
    /// <summary>
    /// 显示探索界面
    /// </summary>
    private void ShowExploreView()
    {
        if (_exploreView == null)
        {
            var comp = UIPackage.CreateObject("MainPackage", "ExploreView").asCom;
            _exploreView = new ExploreView(comp);
            _exploreView.contentPane.SetXY(960, 450);
            FrontMainMenu.AddChild(comp);
            LanguageManager.Instance.UpdateObjectText(_exploreView.contentPane);
        }
        _exploreView.Show();
    }

    public void ShowClassChangeTabWithFighter(string fighterId)
    {
        // A null or empty id returns before any view is hidden.
        if (string.IsNullOrEmpty(fighterId))
        {
            return;
        }

        HideAllCenterViews();

        // Creating the view here also shows it; when it already exists, the training view's own
        // ShowClassChangeTabWithFighter shows it again after HideAllCenterViews.
        if (_trainingView == null)
        {
            ShowTrainingView();
        }

        // _trainingView is non-null here: either it already existed or ShowTrainingView just
        // created it.
        _trainingView.ShowClassChangeTabWithFighter(fighterId);
    }
}
