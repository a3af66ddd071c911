/*
 * Runs the top-level shop panel, which hosts a buy tab and a sell tab switched by the "Tab"
 * controller. It also shows shared header info: gold, the shop building's level and bonuses, the
 * upgrade button state, and a countdown to the next stock refill. InitComponent builds everything
 * once and starts a repeating one-second timer. Show registers event listeners, re-adds the timer
 * and refreshes, while Hide unregisters, hides both tabs, resets to the first tab and stops the
 * timer. New-day, building-level and stock-change events restart the countdown and refresh the
 * level display.
 */
using System.Collections.Generic;
using cfg.Camp;
using cfg.Building;
using cfg;
using FairyGUI;
using UnityEngine;


public class ShopView : ViewBase
{
    private TabBuy _buyTab;
    private TabSell _sellTab;
    
    private GTextField _textGoldCurrency;
    private GTextField _textRefreshTime;
    private GTextField _textBuildingLevel;
    private GTextField _textLevelDesc;
    
    private Controller _tabController;
    private Controller _canUpgradeController;
    private Controller _maxController;
    
    private GButton _upgradeBtn;
    private BuildingUpgradeDetail _detail;
    
    private string _preRefreshTimeText;
    
    /// <summary>
    /// Indexed by the tab controller's selectedIndex, so the order must match the controller pages:
    /// 0 for buy, 1 for sell.
    /// </summary>
    private static readonly string[] _hintTabNames = { "Buy", "Sell" };

    public ShopView(GComponent panel)
    {
        contentPane = panel;
        InitComponent();
    }
    
    public void Show()
    {
        RegisterListener();
        contentPane.visible = true;
        // FairyGUI's Timers keys entries by callback, so adding the same callback again
        // reschedules it rather than adding a second timer. A repeat count of 0 repeats forever.
        Timers.inst.Add(1f, 0, UpdateRefreshTimeDisplayTimer);
        ShowCurrentTab();
        RefreshBuildingLevel();
        RefreshGoldCurrency();
    }

    public void Hide()
    {
        UnRegisterListener();
        contentPane.visible = false;
        HideCurrentTab();
        // The next Show opens on the buy tab.
        _tabController.selectedIndex = 0;
        Timers.inst.Remove(UpdateRefreshTimeDisplayTimer);
    }

    /// <summary>
    /// Returns null for any tab type this view does not host.
    /// </summary>
    public override TabBase GetTab(TabType type)
    {
        switch (type)
        {
            case TabType.Buy:
                return _buyTab;
            case TabType.Sell:
                return _sellTab;
            default:
                return null;
        }
    }

    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshGoldCurrency, RefreshGoldCurrency);
        EventManager.Instance.RegisterEvent(EventType.OnNewDay, UpdateRefreshTimeDisplay);
        // UpdateBuildingLevel has two handlers here. RefreshBuildingLevel is also reached through
        // UpdateRefreshTimeDisplay.
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, UpdateRefreshTimeDisplay);
        EventManager.Instance.RegisterEvent(EventType.ShopStockChanged, UpdateRefreshTimeDisplay);
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
    }

    /// <summary>
    /// Removes exactly the pairs that RegisterListener adds, so repeated Show and Hide cycles do
    /// not stack handlers.
    /// </summary>
    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshGoldCurrency, RefreshGoldCurrency);
        EventManager.Instance.RemoveEvent(EventType.OnNewDay, UpdateRefreshTimeDisplay);
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, UpdateRefreshTimeDisplay);
        EventManager.Instance.RemoveEvent(EventType.ShopStockChanged, UpdateRefreshTimeDisplay);
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
    }
    
    private void InitComponent()
    {
        var winBuy = contentPane.GetChild("Window_Buy").asCom;
        _buyTab = new TabBuy(winBuy, this);
        
        var winSell = contentPane.GetChild("Window_Sell").asCom;
        _sellTab = new TabSell(winSell, this);
        
        _textGoldCurrency = contentPane.GetChild("Text_GoldCurrency").asTextField;
        _upgradeBtn = contentPane.GetChild("Btn_Upgrade").asButton;
        if (_upgradeBtn != null)
        {
            // The upgrade button is optional. Its child fields stay null without it, which is why
            // the later methods null-check them.
            _upgradeBtn.onClick.Add(ShowUpgradeWindow);
            _textBuildingLevel = _upgradeBtn.GetChild("Text_Level").asTextField;
            _textLevelDesc = _upgradeBtn.GetChild("Text_Desc").asTextField;
            _canUpgradeController = _upgradeBtn.GetController("CanUpgrade");
            _maxController = _upgradeBtn.GetController("Max");
        }
        
        _tabController = contentPane.GetController("Tab");
        _tabController.onChanged.Add(OnTabChanged);
        
        contentPane.GetChild("closeButton").asButton.onClick.Add(() =>
        {
            UIManager.Instance.HideAllCenterViews();
        });
        
        // This needs _tabController, which is assigned just above.
        UpdateHintTooltip();
        RefreshGoldCurrency();
        
        _preRefreshTimeText = LanguageManager.Instance.GetText("Shop/TimeToRefresh");
        _textRefreshTime = contentPane.GetChild("Text_RefreshTime").asTextField;
        UpdateRefreshTimeDisplay();
        RefreshBuildingLevel();
        Timers.inst.Add(1f, 0, UpdateRefreshTimeDisplayTimer);
        ShowCurrentTab();
    }
    
    public void RefreshGoldCurrency()
    {
        var goldNumber = PlayerDataManager.Instance.GoldCurrency;
        _textGoldCurrency.text = TextUtil.FormatNumberToKm(goldNumber);
    }
    
    private void UpdateRefreshTimeDisplay()
    {
        // A negative max shop level means there is no shop, so no countdown or level refresh
        // happens.
        if (PlayerDataManager.Instance.GetBuildingMaxLevel(BuildingType.Shop) < 0)
        {
            return;
        }
        // Removing and re-adding restarts the one-second cycle from this moment, and the direct
        // call updates the text without waiting for the first tick.
        Timers.inst.Remove(UpdateRefreshTimeDisplayTimer);
        Timers.inst.Add(1, 0, UpdateRefreshTimeDisplayTimer);
        UpdateRefreshTimeDisplayTimer(null);
        RefreshBuildingLevel();
    }

    private void UpdateRefreshTimeDisplayTimer(object param)
    {
        if (_textRefreshTime == null)
        {
            return;
        }
        
        var timeSpan = ShopManager.Instance.GetRefillRemainingTime();
        // Rounds up and clamps negative values to 0. For example, 125.2 s becomes 126, shown as
        // 02:06. Minutes are capped at 99 to keep two digits, so 7200 s shows 99:00.
        int totalSeconds = Mathf.Max(0, Mathf.CeilToInt((float)timeSpan.TotalSeconds));
        if (totalSeconds <= 0)
        {
            _textRefreshTime.text = _preRefreshTimeText + " 00:00";
            return;
        }
        int minutes = totalSeconds / 60;
        if (minutes > 99)
        {
            minutes = 99;
        }
        int seconds = totalSeconds % 60;
        _textRefreshTime.text = $"{_preRefreshTimeText} {minutes:D2}:{seconds:D2}";
    }

    private void RefreshBuildingLevel()
    {
        if (_textBuildingLevel == null || _textLevelDesc == null)
        {
            return;
        }
        var level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop);
        if (level < 0)
        {
            return;
        }
        _textBuildingLevel.text = "Lv." + level;
        // With no upgrade data for this level, the description is blanked and the upgrade button
        // state is left as it was.
        _detail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        if (_detail == null)
        {
            _textLevelDesc.text = "";
            return;
        }
        RefreshLevelTip();
        CheckCanUpgrade();
    }
    
    private void RefreshLevelTip()
    {
        if (_detail == null || _textLevelDesc == null)
        {
            return;
        }
        // Builds four lines with UBB color tags. The fractional bonuses are multiplied by 100 and
        // rounded by F0, so an SSellBonus of 0.15 shows +15%. The "0.##" format prints 1.5 days as
        // 1.5 and 2 as 2.
        var tip = "";
        // 1. 刷新间隔天数
        tip += LanguageManager.Instance.GetText("Upgrade/sRefillDays") + 
               ": [color=#000000]" + 
               _detail.SRefillDays.ToString("0.##") + 
               "[/color]\n";
        // 2. 出售加成 (转换为百分比)
        var sellBonus = _detail.SSellBonus * 100f;
        tip += LanguageManager.Instance.GetText("Upgrade/sSellBonus") + 
               ": [color=#000000]+" + 
               sellBonus.ToString("F0") + 
               "%[/color]\n";
        // 3. 购买折扣 (转换为百分比)
        var buyDiscount = _detail.SBuyDiscount * 100f;
        tip += LanguageManager.Instance.GetText("Upgrade/sBuyDiscount") + 
               ": [color=#000000]-" + 
               buyDiscount.ToString("F0") + 
               "%[/color]\n";
        // 5. 出售物品数量上限
        var boardSpace = _detail.SBoardSpace;
        tip += LanguageManager.Instance.GetText("Upgrade/sBoardSpace") + 
               ": [color=#000000]" + 
               boardSpace.ToString("0.##") + 
               "[/color]";
        _textLevelDesc.text = tip;
    }
    
    private void CheckCanUpgrade()
    {
        if (_canUpgradeController == null || _upgradeBtn == null)
        {
            return;
        }
        var canUpgrade = PlayerDataManager.Instance.CanBuildingUpgrade(BuildingType.Shop);
        // Controller page 1 marks an available upgrade, and on the Max controller it marks the
        // hard max level.
        _canUpgradeController.selectedIndex = canUpgrade ? 1 : 0;
        var isMaxLevel = GlobalConfig.IsBuildingAtHardMaxLevel(PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Shop));
        _maxController.selectedIndex = isMaxLevel ? 1 : 0;
        // Clearing removes every click listener, including the one InitComponent added. Re-adding
        // only below the hard max keeps a single handler and leaves the button inert at max level.
        _upgradeBtn.onClick.Clear();
        if (!isMaxLevel)
        {
            _upgradeBtn.onClick.Add(ShowUpgradeWindow);
        }
    }

    private void ShowUpgradeWindow()
    {
        UIManager.Instance.ShowUpgradeWindow(BuildingType.Shop);
    }

    private void ShowCurrentTab()
    {
        var selectedIndex = _tabController.selectedIndex;
        // Only pages 0 and 1 show a tab.
        switch (selectedIndex)
        {
            case 0:
                _buyTab.Show();
                break;
            case 1:
                _sellTab.Show();
                break;
        }
    }
    
    private void HideCurrentTab()
    {
        // Both tabs are hidden without checking which one was visible.
        _buyTab.Hide();
        _sellTab.Hide();
    }
    
    private void OnTabChanged()
    {
        // Hides both tabs and then shows the tab for the newly selected page.
        HideCurrentTab();
        ShowCurrentTab();
        UpdateHintTooltip();
    }

    private void UpdateHintTooltip()
    {
        // selectedIndex must be 0 or 1 to index _hintTabNames. The key becomes "Hint/Buy" or
        // "Hint/Sell".
        var key = "Hint/" + _hintTabNames[_tabController.selectedIndex];
        var hindBtn = contentPane.GetChild("Btn_Hint").asButton;
        hindBtn.tooltips = LanguageManager.Instance.GetText(key);
    }
}
