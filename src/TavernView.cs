/*
 * Shows the tavern view, with a recruit tab and an auto-recruit tab switched by its "Page"
 * controller, plus an upgrade button showing level, odds and talent cap. Show registers the
 * building-level listener, shows the current tab and refreshes the level info. Hide undoes those
 * steps and resets the page to 0. Level info comes from the upgrade and recruit config for the
 * current tavern level, formatted as colored percentages.
 */
using System.Collections.Generic;
using cfg.Camp;
using FairyGUI;
using UnityEngine;

public class TavernView : ViewBase
{
    /// <summary>
    /// Indexed by page index 0 and 1. A page index outside this array would throw in
    /// UpdateHintTooltip.
    /// </summary>
    private static readonly string[] _hintTabNames = { "Recruit", "AutoRecruit" };

    private RecruitTab _recruitTab;
    private AutoRecruitTab _autoRecruitTab;
    private int _timer;
    private cfg.Building.BuildingUpgradeDetail _detail;

    // 升级显示UI引用
    private GTextField _textBuildingLevel;
    private GTextField _textLevelDesc;
    private Controller _canUpgradeController;
    private Controller _maxController;
    private GButton _upgradeBtn;
    private Controller _pageController;
    private Controller _ungradeController;
    /// <summary>
    /// -1 means no tab has been shown yet. HideCurrentTab uses this stored index because the
    /// controller has already moved by the time pages change.
    /// </summary>
    private int _shownPageIndex = -1;

    public TavernView(GComponent com)
    {
        contentPane = com;
        _menu = com;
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
        var recruitTab = _menu.GetChild("Tab_Recruit").asCom;
        _recruitTab = new RecruitTab(recruitTab);
        var upgradeAutoRecruitTab = _menu.GetChild("Tab_AutoRecruit").asCom;
        _autoRecruitTab = new AutoRecruitTab(upgradeAutoRecruitTab);

        // 初始化升级UI
        _upgradeBtn = _menu.GetChild("Btn_Upgrade").asButton;
        // The upgrade UI is optional. RefreshBuildingLevel, RefreshLevelTip and CheckCanUpgrade
        // skip their parts when these fields are null.
        if (_upgradeBtn != null)
        {
            _textBuildingLevel = _upgradeBtn.GetChild("Text_Level").asTextField;
            _textLevelDesc = _upgradeBtn.GetChild("Text_Desc").asTextField;
            _canUpgradeController = _upgradeBtn.GetController("CanUpgrade");
            _maxController = _upgradeBtn.GetController("Max");
            _upgradeBtn.onClick.Add(ShowUpgradeWindow);
        }

        _pageController = _menu.GetController("Page");
        _pageController.onChanged.Add(OnPageChanged);
        _ungradeController = _menu.GetController("Upgrade");

        _menu.GetChild("Btn_Close").asButton.onClick.Add(() => { UIManager.Instance.HideAllCenterViews(); });

        UpdateHintTooltip();
        RefreshBuildingLevel();
    }

    public override TabBase GetTab(TabType type)
    {
        return type switch
        {
            TabType.AutoRecruit => _autoRecruitTab,
            TabType.Recruit => _recruitTab,
            _ => null
        };
    }

    private void ShowCurrentTab()
    {
        // Records the page before showing, so the next hide targets this tab.
        _shownPageIndex = _pageController.selectedIndex;
        if (_pageController.selectedIndex == 0)
        {
            _recruitTab.ShowTab();
        }
        else if (_pageController.selectedIndex == 1)
        {
            _autoRecruitTab.ShowTab();
        }
    }

    private void HideCurrentTab()
    {
        if (_shownPageIndex == 0)
        {
            _recruitTab.HideTab();
        }
        else if (_shownPageIndex == 1)
        {
            _autoRecruitTab.HideTab();
        }
    }

    /// <summary>
    /// At this point the controller already holds the new page, so HideCurrentTab hides the tab
    /// that was last shown, not the new page's tab.
    /// </summary>
    private void OnPageChanged()
    {
        if (contentPane.visible)
        {
            HideCurrentTab();
            ShowCurrentTab();
        }
        UpdateHintTooltip();
    }

    private void UpdateHintTooltip()
    {
        var hintKey = "Hint/" + _hintTabNames[_pageController.selectedIndex];
        var hintText = LanguageManager.Instance.GetText(hintKey);
        _menu.GetChild("Btn_Hint").asButton.tooltips = hintText;
    }

    public void Show()
    {
        // Registering before showing means level changes are received while the view is visible.
        RegisterListener();
        contentPane.visible = true;
        ShowCurrentTab();
        RefreshBuildingLevel();
    }

    public void Hide()
    {
        UnRegisterListener();
        HideCurrentTab();
        contentPane.visible = false;
        // The page resets after the view is hidden, so the resulting OnPageChanged only updates
        // the tooltip.
        _pageController.selectedIndex = 0;
    }

    private void RefreshBuildingLevel()
    {
        int currentLevel = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern);

        // A negative level leaves all level UI unchanged.
        if (currentLevel < 0) return;

        if (_textBuildingLevel != null)
        {
            _textBuildingLevel.text = "Lv." + currentLevel;
        }

        _detail = LubanManager.Instance.GetBuildingUpgradeDetail(currentLevel);
        RefreshLevelTip();

        // 检查升级按钮状态
        CheckCanUpgrade();
    }

    private void RefreshLevelTip()
    {
        if (_detail == null || _textLevelDesc == null)
            return;

        string levelTip = "";

        // Each tier weight becomes a whole percentage colored by rarity i+1, for example 0.25
        // gives "25%". The trailing comma is removed below.
        string tTierText = LanguageManager.Instance.GetText("Upgrade/tTierWeight") + ": ";
        for (int i = 0; i < _detail.TTierWeight.Count; i++)
        {
            float weight = _detail.TTierWeight[i];
            string colorHex = TextUtil.ColorToHex(EquipAttr.GetRareColor(i + 1));
            tTierText += "[color=" + colorHex + "]" + (weight * 100).ToString("F0") + "%[/color],";
        }
        // 去掉最后一个逗号
        if (tTierText.EndsWith(","))
            tTierText = tTierText.Remove(tTierText.Length - 1);
        levelTip += tTierText + "\n";

        string tTalentText = LanguageManager.Instance.GetText("Upgrade/tTalentWeight") + ": ";
        // Talent rarity odds are worked out from the recruit config for the detail's level.
        List<float> talentRareRates = CalculateRecruitRareRate(_detail.Level);
        for(int i = 0; i < talentRareRates.Count; i++)
        {
            float weight = talentRareRates[i];
            string colorHex = TextUtil.ColorToHex(EquipAttr.GetRareColor(i + 1));
            tTalentText += "[color=" + colorHex + "]" + (weight * 100).ToString("F0") + "%[/color],";
        }
        if (tTalentText.EndsWith(","))
            tTalentText = tTalentText.Remove(tTalentText.Length - 1);
        levelTip += tTalentText + "\n";

        // The cap letter maps to 0..6 and is multiplied by 6 before the rarity lookup. For
        // example, "B" gives 4, then 24.
        string talentCapColorHex = TextUtil.ColorToHex(EquipAttr.GetRareColor(FighterTalent.GetTalentRare(TranslateTalentLevel(_detail.TTalentCap) * 6)));
        levelTip += LanguageManager.Instance.GetText("Upgrade/tTalentCap") + ": [color=" + talentCapColorHex + "]" + _detail.TTalentCap + "[/color]";

        _textLevelDesc.text = levelTip;
    }

    /// <summary>
    /// Any letter outside F..S maps to 0, the same as "F".
    /// </summary>
    private int TranslateTalentLevel(string level)
    {
        switch (level)
        {
            case "F": return 0;
            case "E": return 1;
            case "D": return 2;
            case "C": return 3;
            case "B": return 4;
            case "A": return 5;
            case "S": return 6;
            default: return 0;
        }
    }

    /// <summary>
    /// Sets the CanUpgrade and Max controller pages. A click opens the upgrade window only below
    /// the hard max level.
    /// </summary>
    private void CheckCanUpgrade()
    {
        if (_canUpgradeController == null || _upgradeBtn == null)
            return;

        bool canUpgrade = PlayerDataManager.Instance.CanBuildingUpgrade(BuildingType.Tavern);
        _canUpgradeController.selectedIndex = canUpgrade ? 1 : 0;

        bool maxLevel = GlobalConfig.IsBuildingAtHardMaxLevel(PlayerDataManager.Instance.GetBuildingLevel(BuildingType.Tavern));
        _maxController.selectedIndex = maxLevel ? 1 : 0;

        // 清空之前的点击事件，避免重复添加
        _upgradeBtn.onClick.Clear();

        if (!maxLevel)
        {
            _upgradeBtn.onClick.Add(ShowUpgradeWindow);
        }
    }

    private void ShowUpgradeWindow()
    {
        UIManager.Instance.ShowUpgradeWindow(BuildingType.Tavern);
    }

    /// <summary>
    /// 计算招工所在给定等级下每个稀有度的出现概率
    /// </summary>
    /// <param name="tavernLevel">招工所等级</param>
    /// <returns>稀有度概率列表，下标0-4对应稀有度1-5，概率值在0-1之间</returns>
    private List<float> CalculateRecruitRareRate(int tavernLevel)
    {
        // All five rates stay zero when config is missing, when the chance and value counts
        // differ, or when the total chance is zero.
        List<float> rareRates = new List<float> { 0f, 0f, 0f, 0f, 0f };

        var recruitDetail = LubanManager.Instance.GetRecruitDetail(tavernLevel);
        if (recruitDetail?.Chances == null || recruitDetail?.Value == null) return rareRates;

        // 检查配置是否完整
        if (recruitDetail.Chances.Count != recruitDetail.Value.Count) return rareRates;

        int[] rateCounts = { 0, 0, 0, 0, 0 };
        int totalChance = 0;

        // Adds each chance to the bucket of its value's rarity. Rarities outside 1..5 are skipped
        // and left out of the total. Example: chances [60, 30, 10] with rarities [1, 2, 2] give a
        // total of 100 and rates [0.6, 0.4, 0, 0, 0].
        for (int i = 0; i < recruitDetail.Chances.Count; i++)
        {
            int talentRare = FighterTalent.GetTalentRare(recruitDetail.Value[i]);
            if (talentRare < 1 || talentRare > 5) continue;

            int chanceValue = recruitDetail.Chances[i];
            rateCounts[talentRare - 1] += chanceValue;
            totalChance += chanceValue;
        }

        if (totalChance <= 0) return rareRates;

        for (int i = 0; i < 5; i++)
        {
            // The float cast avoids integer division, which would give 0 for every bucket below
            // the total.
            rareRates[i] = (float)rateCounts[i] / totalChance;
        }

        return rareRates;
    }
}
