/*
 * Drives the training building screen: a Page controller switches between a gallery tab and a
 * class-change tab, and a footer button shows the building level, its config bonuses and whether
 * it can be upgraded. InitComponent fills every field the refresh methods use, so it runs in the
 * constructor before any Show. Registered events refresh gold and level. An upgrade event for this
 * building plays a transition and starts a coroutine that lists the characters unlocked at the new
 * level. Page changes go through OnPageChanged, which hides the previous tab and shows the new
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using cfg.Building;
using cfg.Camp;
using cfg.Fighter;
using FairyGUI;
using UnityEngine;

public class TrainingView : ViewBase
{
    private GTextField _textGoldCurrency;
    private GalleryTab _galleryTab;
    private TabClassChange _classChangeTab;

    // 厅堂升级相关
    private BuildingUpgradeDetail _detail;
    private GTextField _textBuildingLevel;
    private GTextField _textLevelDesc;
    private Controller _canUpgradeController;
    private Controller _maxController;
    private GButton _upgradeBtn;

    private Controller _pageController;
    private Controller _upgradeController; 
    private Transition _levelUpTran;
    private Coroutine _levelUpCoroutine;
    
    // 特殊解锁相关的
    private GList _charIconList;
    
    // 防止重进的情况
    private int _preTabIndex = -1;
    /// <summary>
    /// Indexed by the Page controller's selectedIndex, so that controller may only have pages 0 and
    /// 1; any other index throws in UpdateHintTooltip.
    /// </summary>
    private static readonly string[] _hintTabNames = { "Gallery", "ClassChange" };

    public TrainingView(GComponent panel)
    {
        contentPane = panel;

        InitComponent();
    }

    /// <summary>
    /// The level is refreshed from PlayerDataManager on every Show, so the footer is current when
    /// the view is reopened; only pages 0 and 1 have tab content.
    /// </summary>
    public void Show()
    {
        contentPane.visible = true;
        RefreshBuildingLevel();
        
        // 根据当前Tab显示内容
        if (_pageController.selectedIndex == 0)
        {
            _galleryTab.ShowTab();
        }
        else if (_pageController.selectedIndex == 1)
        {
            _classChangeTab.ShowTab();
        }
    }
    
    // 显示并跳转到指定角色的换职
    public void ShowClassChangeTabWithFighter(string fighterId)
    {
        // Show first shows the current page's tab; the class-change tab is then selected and
        // shown, and a fighter is selected only when the id is non-empty.
        Show();
        // 切换到换职Tab
        _pageController.selectedIndex = 1;
        _classChangeTab.ShowTab();
        // 选中指定的角色
        if (!string.IsNullOrEmpty(fighterId))
        {
            _classChangeTab.SelectFighter(fighterId);
        }
    }

    public void Hide()
    {
        contentPane.visible = false;
        // The page is reset to 0 before the check, so the branch below hides the gallery tab and
        // the next Show opens on the gallery.
        _pageController.selectedIndex = 0;
        // 根据当前Tab隐藏内容
        if (_pageController.selectedIndex == 0)
        {
            _galleryTab.HideTab();
        }
        else if (_pageController.selectedIndex == 1)
        {
            _classChangeTab.HideTab();
        }
    }

    protected override void RegisterListener()
    {
        // Each handler is removed with the same method group in UnRegisterListener, so the two
        // lists must stay in step.
        EventManager.Instance.RegisterEvent(EventType.RefreshGoldCurrency, RefreshGoldCurrency);
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
        EventManager.Instance.RegisterEvent<(BuildingType, int)>(EventType.UpgradeBuildingLevel, PlayLevelUpAnim);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshGoldCurrency, RefreshGoldCurrency);
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
        EventManager.Instance.RemoveEvent<(BuildingType, int)>(EventType.UpgradeBuildingLevel, PlayLevelUpAnim);
    }

    /// <summary>
    /// Tab types other than Gallery and ClassChange give null.
    /// </summary>
    public override TabBase GetTab(TabType type)
    {
        switch (type)
        {
            case TabType.Gallery:
                return _galleryTab;
            case TabType.ClassChange:
                return _classChangeTab;
            default:
                return null;
        }
    }

    private void InitComponent()
    {
        // 初始化画廊页面组件
        GComponent galleryPanel = contentPane.GetChild("Tab_Gallery").asCom;
        _galleryTab = new GalleryTab(galleryPanel);

        // 初始化角色转职Tab内容
        GComponent classChangeComponent = contentPane.GetChild("Tab_ClassChange").asCom;
        _classChangeTab = new TabClassChange(classChangeComponent);

        // 界面右上方
        _textGoldCurrency = contentPane.GetChild("Text_GoldOwn").asTextField;

        // 界面右下方
        _upgradeBtn = contentPane.GetChild("Btn_Upgrade").asButton;
        // Without the upgrade button the level fields stay null; the refresh methods check for
        // that and skip their work.
        if (_upgradeBtn != null)
        {
            _textBuildingLevel = _upgradeBtn.GetChild("Text_Level").asTextField;
            _textLevelDesc = _upgradeBtn.GetChild("Text_Desc").asTextField;
            _canUpgradeController = _upgradeBtn.GetController("CanUpgrade");
            _maxController = _upgradeBtn.GetController("Max");
            _upgradeBtn.onClick.Add(ShowUpgradeWindow);
        }
        
        // 为升级动画播放做准备
        GComponent upAnimComponent = contentPane.GetChild("Comp_Upgrade").asCom;
        _charIconList = upAnimComponent.GetChild("List_CharIcon").asList;
        _levelUpTran = contentPane.GetTransition("Upgrade");
        _upgradeController = contentPane.GetController("Unlock");

        _pageController = contentPane.GetController("Page");
        _pageController.onChanged.Add(OnPageChanged);
        
        GButton closeButton = contentPane.GetChild("closeButton").asButton;
        closeButton.onClick.Add(() => { UIManager.Instance.HideAllCenterViews();});

        // Runs after _pageController is fetched, since the tooltip key is chosen by the current
        // page index.
        UpdateHintTooltip();
        RefreshGoldCurrency();
        RefreshBuildingLevel();
    }

    private void RefreshGoldCurrency()
    {
        double gold = PlayerDataManager.Instance.GoldCurrency;
        _textGoldCurrency.text = TextUtil.FormatNumberToKm(gold);
    }

    private void RefreshBuildingLevel()
    {
        int curLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        // A negative level leaves the footer as it was.
        if (curLevel < 0)
        {
            return;
        }

        if (_textBuildingLevel != null)
        {
            _textBuildingLevel.text = "Lv." + curLevel.ToString();
        }

        // The config row for the current level feeds both the tip text and the upgrade check
        // below.
        _detail = LubanManager.Instance.GetBuildingUpgradeDetail(curLevel);
        RefreshLevelTip();
        CheckCanUpgrade();
    }
    
    private void RefreshLevelTip()
    {
        if (_detail == null || _textLevelDesc == null) return;
        
        string tipText = "";
        string tipKey = "Upgrade/trainCharTier";
        tipText += LanguageManager.Instance.GetText(tipKey) + ": " + string.Format("[color=#000000]{0}[/color]\n", _detail.TrainCharTier);
        tipKey = "Upgrade/trainCharDiscount";
        // The discount is a fraction: 0.2 becomes "20" and displays as 20%.
        string discount = (_detail.TrainCharDiscount * 100f).ToString("F0");
        tipText += LanguageManager.Instance.GetText(tipKey) + ": [color=#000000]" + discount + "%[/color]";
        _textLevelDesc.text = tipText;
    }
    
    private void CheckCanUpgrade()
    {
        if (_canUpgradeController == null || _upgradeBtn == null)
        {
            return;
        }

        bool canUpgrade = PlayerDataManager.Instance.CanBuildingUpgrade(BuildingType.Training);
        // Controller page 1 is the upgradable look and 0 the normal one; the Max controller is set
        // the same way.
        _canUpgradeController.selectedIndex = canUpgrade ? 1 : 0;

        var curLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Training);
        bool isMax = GlobalConfig.IsBuildingAtHardMaxLevel(curLevel);
        _maxController.selectedIndex = isMax ? 1 : 0;
        // Clearing first drops the handler added in InitComponent, so ShowUpgradeWindow is never
        // attached twice; at the hard max level no handler remains and clicks do nothing.
        _upgradeBtn.onClick.Clear();
        if (!isMax)
        {
            _upgradeBtn.onClick.Add(ShowUpgradeWindow);
        }
    }
    
    private void ShowUpgradeWindow()
    {
        UIManager.Instance.ShowUpgradeWindow(BuildingType.Training);
    }
    
     /// <summary>
     /// Upgrades of other buildings are ignored; Item2, the target level, picks which unlocks are
     /// listed.
     /// </summary>
     private void PlayLevelUpAnim((BuildingType, int) args)
    {
        if (args.Item1 != BuildingType.Training)
        {
            return;
        }
        
        _levelUpTran.Play();
        _upgradeController.selectedIndex = 1;
        
        // A running routine is stopped so a second upgrade doesn't keep adding icons from the
        // first one into the cleared list.
        if (_levelUpCoroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(_levelUpCoroutine);
        }
        _levelUpCoroutine = CoroutineHelper.Instance.StartCoroutine(LevelUpRoutine(args.Item2));
    }
    
    private IEnumerator LevelUpRoutine(int tarLevel)
    {
        List<RecruitUnlockDetail> listRecruitDetail = LubanManager.Instance.GetAllRecruitUnlockDetail()
            .FindAll(x => x.Level == tarLevel);
        // In the demo build only characters with no detail, or with a Role outside the
        // Ranger..Cleric span of the enum, are shown.
        if (GlobalConfig.IsDemo)
        {
            listRecruitDetail = listRecruitDetail.FindAll(
                x =>
                {
                    CharacterDetail detail = LubanManager.Instance.GetCharacterDetail(x.IdChar);
                    return detail == null || detail.Role < CharacterRole.Ranger || detail.Role > CharacterRole.Cleric;
                });
        }

        _charIconList.RemoveChildrenToPool();
        string emptyIconUrl = UIPackage.GetItemURL("MainPackage", "Comp_UpAnimLoaderEmpty");
        // Two empty entries lead the list, so the first real icon sits at index 2; that is why
        // counter starts at 2 and ScrollToView targets each new item.
        _charIconList.AddItemFromPool(emptyIconUrl);
        _charIconList.AddItemFromPool(emptyIconUrl);

        int counter = 2;
        foreach (var detail in listRecruitDetail)
        {
            GComponent charCom = _charIconList.AddItemFromPool().asCom;
            CharacterDetail charDetail = LubanManager.Instance.GetCharacterDetail(detail.IdChar);
            // A missing character detail leaves the loader with a null url.
            charCom.GetChild("Loader_Anim").asLoader.url = charDetail != null ? UIPackage.GetItemURL("MainPackage", charDetail.Path) : null;
            charCom.GetTransition("Play").Play();
            _charIconList.ScrollToView(counter, animate: true);
            counter++;
            // A realtime wait keeps icons appearing one per second even when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(1f);
        }
    }
    
    // -------------------下方tab显示隐藏逻辑----------------------- //
        private void OnPageChanged()
        {
            // The tooltip refreshes on every change, while the tab swap runs only when the index
            // differs from the last one handled.
            UpdateHintTooltip();
            int newIndex = _pageController.selectedIndex;
            if (_preTabIndex == newIndex)
            {
                return;
            }
    
            if (_preTabIndex == 1)
            {
                _classChangeTab.HideTab();
            }
            else if (_preTabIndex == 0)
            {
                _galleryTab.HideTab();
            }
    
            if (newIndex == 0)
            {
                _galleryTab.ShowTab();
            }
            else if (newIndex == 1)
            {
                _classChangeTab.ShowTab();
            }
    
            _preTabIndex = newIndex;
        }
    
        private void UpdateHintTooltip()
        {
            var curPageIndex = _pageController.selectedIndex;
            var tabName = _hintTabNames[curPageIndex];
            string hintKey = "Hint/" + tabName;
            GButton hintBtn = contentPane.GetChild("Btn_Hint").asButton;
            hintBtn.tooltips = LanguageManager.Instance.GetText(hintKey);
        }
}
