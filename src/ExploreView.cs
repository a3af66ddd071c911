/// <summary>
/// Drives the Explore building panel: it wires the close and hint buttons, builds the deploy tab,
/// and keeps the upgrade button showing the building's level, its bonuses from the upgrade table,
/// and whether it can be upgraded or is already at the hard maximum. The constructor does one
/// refresh, and Show refreshes again after registering for UpdateBuildingLevel events; Hide removes
/// that handler. RefreshBuildingLevel reads the level, caches the matching upgrade row in _detail,
/// and only then calls RefreshLevelTip and CheckCanUpgrade, which both rely on that cached row
/// being current.
/// </summary>
public class ExploreView : ViewBase
{
    private TabDeploy _tabDeploy;

    private FairyGUI.GTextField _textBuildingLevel;
    private FairyGUI.GTextField _textLevelDesc;

    /// <summary>
    /// Upgrade row for the current level; written by RefreshBuildingLevel and read by
    /// RefreshLevelTip, and null when the table has no row for that level.
    /// </summary>
    private cfg.Building.BuildingUpgradeDetail _detail;

    private FairyGUI.Controller _canUpgradeController;
    private FairyGUI.Controller _maxController;
    private FairyGUI.GButton _upgradeBtn;

    public ExploreView(FairyGUI.GComponent panel)
    {
        contentPane = panel;
        InitComponent();
    }

    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
    }

    private void InitComponent()
    {
        contentPane.GetChild("closeButton").asButton.onClick.Add(() => {
            UIManager.Instance.HideAllCenterViews();
        });

        UpdateHintTooltip();

        var deploy = contentPane.GetChild("Tab_Deploy").asCom;
        _tabDeploy = new TabDeploy(deploy);

        _upgradeBtn = contentPane.GetChild("Btn_Upgrade").asButton;

        // Without Btn_Upgrade every upgrade field stays null, and both refresh methods then return
        // early.
        if (_upgradeBtn != null)
        {
            _upgradeBtn.onClick.Add(ShowUpgradeWindow);

            _textBuildingLevel = _upgradeBtn.GetChild("Text_Level").asTextField;
            _textLevelDesc = _upgradeBtn.GetChild("Text_Desc").asTextField;

            _canUpgradeController = _upgradeBtn.GetController("CanUpgrade");
            _maxController = _upgradeBtn.GetController("Max");
        }

        RefreshBuildingLevel();
    }

    public void Show()
    {
        // Show and Hide should alternate, because each one adds or removes the event handler
        // exactly once.
        RegisterListener();
        contentPane.visible = true;
        RefreshBuildingLevel();
        _tabDeploy.Show();
    }

    public void Hide()
    {
        UnRegisterListener();
        contentPane.visible = false;
        _tabDeploy.Hide();
    }

    private void CheckCanUpgrade()
    {
        if (_canUpgradeController == null || _upgradeBtn == null)
        {
            return;
        }

        var state = PlayerDataManager.Instance.CanBuildingUpgrade(cfg.Camp.BuildingType.Explore);
        _canUpgradeController.selectedIndex = state ? 1 : 0;

        var max = GlobalConfig.IsBuildingAtHardMaxLevel(PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.Explore));
        _maxController.selectedIndex = max ? 1 : 0;

        // Clear drops every click handler on the button, including the one added in InitComponent,
        // so at max level a click does nothing.
        _upgradeBtn.onClick.Clear();
        if (!max) _upgradeBtn.onClick.Add(ShowUpgradeWindow);
    }

    private void ShowUpgradeWindow()
    {
        UIManager.Instance.ShowUpgradeWindow(cfg.Camp.BuildingType.Explore);
    }

    private void RefreshBuildingLevel()
    {
        if (_textBuildingLevel == null || _textLevelDesc == null)
        {
            return;
        }

        var level = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.Explore);
        // A negative level means the building does not exist yet, so the texts keep whatever they
        // showed before.
        if (level < 0)
        {
            return;
        }

        _textBuildingLevel.text = "Lv." + level.ToString();
        _detail = LubanManager.Instance.GetBuildingUpgradeDetail(level);

        // With no row, CheckCanUpgrade is skipped too, so both controllers keep their earlier
        // states.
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

        string text = "";

        // The bonus is stored as a fraction, so 0.15 is displayed as "+15".
        float eCurrencyBonus = _detail.ECurrencyBonus * 100f;
        text += LanguageManager.Instance.GetText("Upgrade/eCurrencyBonus") + ": " +
                string.Format("[color=#000000]+{0}[/color]\n", eCurrencyBonus);

        text += LanguageManager.Instance.GetText("Upgrade/eDeployTeam") + ": " +
                string.Format("[color=#000000]{0}[/color]", $"{_detail.EDeployTeam}");

        _textLevelDesc.text = text;
    }

    private void UpdateHintTooltip()
    {
        // Only the first tab name is used, which gives the key "Hint/Deploy".
        var key = $"Hint/{_hintTabNames[0]}";
        contentPane.GetChild("Btn_Hint").asButton.tooltips = LanguageManager.Instance.GetText(key);
    }

    private static readonly string[] _hintTabNames = new string[] { "Deploy" };
}
