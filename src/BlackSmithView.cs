/*
 * Drives the blacksmith panel: three tabs (crafting, salvage, enchant) switched by the "Tab"
 * controller, plus the gold label, the building level and the upgrade button. The constructor
 * wires the children and fills the labels once. Show then registers event listeners, returns to
 * the crafting tab and shows it, and Hide undoes this. Tab changes hide all three tabs before
 * showing the selected one. RefreshBuildingLevel loads the level's upgrade detail into _detail,
 * which both locks the tab buttons and fills the level tip.
 */
using FairyGUI;
using cfg.Camp;

public class BlackSmithView : ViewBase
{
    private TabCrafting _craftingTab;
    private TabSalvage _salvageTab;
    private TabEnchant _enchantTab;

    private GTextField _textGoldCurrency;
    private GTextField _textBuildingLevel;
    private GTextField _textLevelDesc;
    private GList _tabBtns;

    private Controller _tabController;
    private Controller _canUpgradeController;
    private Controller _maxController;
    private GButton _upgradeBtn;

    /// <summary>
    /// Indexed by the Tab controller's selectedIndex in UpdateHintTooltip, so the controller must
    /// not have more than three pages.
    /// </summary>
    private static readonly string[] _hintTabNames = { "Craft", "Salvage", "Enchant" };

    /// <summary>
    /// Set only by RefreshBuildingLevel when the level is not negative, and read by RefreshLevelTip
    /// right after.
    /// </summary>
    private cfg.Building.BuildingUpgradeDetail _detail;

    public BlackSmithView(GComponent panel)
    {
        this.contentPane = panel;
        InitComponent();
    }

    public void Show()
    {
        // Listeners are only registered while the view is shown, so level and gold events received
        // while hidden do not refresh it; Show refreshes the level and gold itself.
        RegisterListener();
        contentPane.visible = true;
        // Reopening the view always starts on the crafting tab, whatever tab was open before.
        _tabController.selectedIndex = 0;
        RefreshBuildingLevel();
        RefreshGoldCurrency();
        ShowCurrentTab();
    }

    public void Hide()
    {
        UnRegisterListener();
        contentPane.visible = false;
        // Hides all three tabs rather than only the visible one.
        HideCurrentTab();
        UIManager.Instance.HideErrorWindow();
    }

    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
        EventManager.Instance.RegisterEvent(EventType.RefreshGoldCurrency, RefreshGoldCurrency);
        EventManager.Instance.RegisterEvent(EventType.ReturnToMainScreen, ResetAllTabs);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
        EventManager.Instance.RemoveEvent(EventType.RefreshGoldCurrency, RefreshGoldCurrency);
        EventManager.Instance.RemoveEvent(EventType.ReturnToMainScreen, ResetAllTabs);
    }

    public override TabBase GetTab(TabType type)
    {
        switch (type)
        {
            case TabType.Craft:
                return _craftingTab;
            case TabType.Salvage:
                return _salvageTab;
            case TabType.Enchant:
                return _enchantTab;
            default:
                return null;
        }
    }

    private void InitComponent()
    {
        GComponent craftPanel = contentPane.GetChild("Window_Craft").asCom;
        _craftingTab = new TabCrafting(craftPanel);

        GComponent salvagePanel = contentPane.GetChild("Window_Salvage").asCom;
        _salvageTab = new TabSalvage(salvagePanel);

        GComponent enchantPanel = contentPane.GetChild("Window_Enchant").asCom;
        _enchantTab = new TabEnchant(enchantPanel);

        _textGoldCurrency = contentPane.GetChild("Text_GoldCurrency").asTextField;

        _upgradeBtn = contentPane.GetChild("Btn_Upgrade").asButton;
        // This handler is replaced by CheckCanUpgrade, which clears onClick and re-adds it only
        // below the hard max level.
        _upgradeBtn.onClick.Add(ShowUpgradeWindow);
        _textBuildingLevel = _upgradeBtn.GetChild("Text_Level").asTextField;
        _textLevelDesc = _upgradeBtn.GetChild("Text_Desc").asTextField;
        _canUpgradeController = _upgradeBtn.GetController("CanUpgrade");
        _maxController = _upgradeBtn.GetController("Max");

        _tabController = contentPane.GetController("Tab");
        _tabController.onChanged.Add(OnTabChanged);

        contentPane.GetChild("closeButton").asButton.onClick.Add(() =>
        {
            UIManager.Instance.HideAllCenterViews();
        });

        UpdateHintTooltip();

        // Must be assigned before the RefreshBuildingLevel call below, which iterates these
        // buttons.
        _tabBtns = contentPane.GetChild("List_TabBtn").asList;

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
        int level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith);
        // A negative level leaves the level text, tab locks, tip and _detail as they were.
        if (level < 0)
            return;

        _textBuildingLevel.text = "Lv." + level.ToString();
        _detail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        for (int i = 0; i < _tabBtns.numItems; i++)
        {
            GButton button = _tabBtns.GetChildAt(i).asButton;
            if (button != null)
            {
                // BmUnlock is a count of unlocked tabs counted from the first; with BmUnlock 2,
                // buttons 0 and 1 get Lock page 0 and stay touchable, while button 2 gets Lock
                // page 1 and ignores touches. Both branches keep the button visible.
                if (i <= _detail.BmUnlock - 1)
                {
                    button.visible = true;
                    // Any exception from the Lock controller is swallowed so the touchable flag
                    // below is still set.
                    try
                    {
                        Controller lockController = button.GetController("Lock");
                        if (lockController != null)
                        {
                            lockController.SetSelectedIndex(0);
                        }
                    }
                    catch { }
                    button.touchable = true;
                }
                else
                {
                    button.visible = true;
                    try
                    {
                        Controller lockController = button.GetController("Lock");
                        if (lockController != null)
                        {
                            lockController.SetSelectedIndex(1);
                        }
                    }
                    catch { }
                    button.touchable = false;
                }
            }
        }

        // Runs on every level refresh, including the one during construction.
        _craftingTab.RefreshEquipmentList();

        // Reads the _detail assigned just above.
        RefreshLevelTip();

        CheckCanUpgrade();
    }

    private void CheckCanUpgrade()
    {
        if (_canUpgradeController == null || _upgradeBtn == null) return;
        bool canUpgrade = PlayerDataManager.Instance.CanBuildingUpgrade(BuildingType.BlackSmith);
        _canUpgradeController.selectedIndex = canUpgrade ? 1 : 0;
        // The max check uses the hard max level from GlobalConfig, separate from
        // CanBuildingUpgrade; on each controller page 1 means true.
        bool isMaxLevel = GlobalConfig.IsBuildingAtHardMaxLevel(PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith));
        _maxController.selectedIndex = isMaxLevel ? 1 : 0;
        // Clearing drops every click listener, including the one added in InitComponent, so the
        // button never holds duplicate handlers and does nothing at max level.
        _upgradeBtn.onClick.Clear();
        if (!isMaxLevel)
        {
            _upgradeBtn.onClick.Add(ShowUpgradeWindow);
        }
    }

    private void ShowUpgradeWindow()
    {
        UIManager.Instance.ShowUpgradeWindow(BuildingType.BlackSmith);
    }

    private void RefreshLevelTip()
    {
        string tip = "";
        // Ratios become whole percents with F0 rounding, for example 0.15 gives "+15%". The color
        // tags are FairyGUI UBB markup.
        tip += LanguageManager.Instance.GetText("Upgrade/bmCraftingSpeedBonus") + ": [color=#000000]+" + (_detail.BmCraftingSpeedBonus * 100).ToString("F0") + "%[/color]\n";
        string rareProb = LanguageManager.Instance.GetText("Upgrade/bmRareProb") + ": ";
        // Entry i is colored by rarity i + 1; for [0.6, 0.3, 0.1] this gives "60%,30%,10%" with
        // each value in its rarity color.
        for (int i = 0; i < _detail.BmRareProb.Count; i++)
        {
            float rare = _detail.BmRareProb[i];
            string color = TextUtil.ColorToHex(EquipAttr.GetRareColor(i + 1));
            rareProb += "[color=" + color + "]" + (rare * 100).ToString("F0") + "%[/color],";
        }
        // Drops the trailing comma. An empty list adds no comma, so only the label text remains.
        if (rareProb.EndsWith(","))
        {
            rareProb = rareProb.Remove(rareProb.Length - 1);
        }
        tip += rareProb + "\n";
        tip += LanguageManager.Instance.GetText("Upgrade/bmSellBonus") + ": [color=#000000]+" + (_detail.BmSellBonus * 100).ToString("F0") + "%[/color]\n";
        // The last line has no trailing newline.
        tip += LanguageManager.Instance.GetText("Upgrade/bmEnchantDiscount") + ": [color=#000000]-" + (_detail.BmEnchantDiscount * 100).ToString("F0") + "%[/color]";
        _textLevelDesc.text = tip;
    }
    private void ShowCurrentTab()
    {
        int tabIndex = _tabController.selectedIndex;
        // Indexes other than 0, 1 and 2 show no tab.
        if (tabIndex == 0)
        {
            _craftingTab.Show();
        }
        else if (tabIndex == 1)
        {
            _salvageTab.Show();
        }
        else if (tabIndex == 2)
        {
            _enchantTab.Show();
        }
    }

    private void HideCurrentTab()
    {
        _craftingTab.Hide();
        _salvageTab.Hide();
        _enchantTab.Hide();
    }

    private void OnTabChanged()
    {
        // All tabs are hidden before the newly selected one is shown.
        HideCurrentTab();
        ShowCurrentTab();
        // Keeps the hint button's tooltip in step with the selected tab.
        UpdateHintTooltip();
    }

    private void UpdateHintTooltip()
    {
        string hintKey = "Hint/" + _hintTabNames[_tabController.selectedIndex];
        contentPane.GetChild("Btn_Hint").asButton.tooltips = LanguageManager.Instance.GetText(hintKey);
    }

    /// <summary>
    /// Reached through ReturnToMainScreen only while the view is shown, because the listener is
    /// registered only then.
    /// </summary>
    public void ResetAllTabs()
    {
        _craftingTab.ResetState();
        _salvageTab.ResetState();
        _enchantTab.ResetState();
    }

    /// <summary>
    /// 切换到强化标签页并选中指定装备
    /// </summary>
    public void ShowEnchantTab(EquipmentObject equip)
    {
        // Showing the enchant tab goes through the controller's onChanged handler, OnTabChanged;
        // the equipment is selected afterwards.
        _tabController.selectedIndex = 2; // Tab 2 = Enchant
        _enchantTab.SelectEquipment(equip);
    }
}
