/*
 * Drives a tabbed panel with character, team, quest and bag tabs plus an upgrade button for
 * BuildingType.BoneFire. The constructor finds child components by name and wraps each tab
 * component in its tab class. It then wires the buttons and the Page controller, refreshes
 * currency, level and upgrade state, and calls Show. Every page change goes through OnPageChanged,
 * which hides the tab recorded in _preTabPage and shows the newly selected one. A one-second timer
 * updates the quest-complete badge, but only while the panel is visible.
 */
using cfg.Building;
using cfg.Camp;
using FairyGUI;
using UnityEngine;

public class BoneFireView : ViewBase
{
    /// <summary>
    /// Each name is both a Page controller page name and the suffix of a Hint/ text key.
    /// </summary>
    private static readonly string[] _hintTabNames = { "Character", "Team", "Quest", "Bag" };
    private CharacterTab _characterTab;
    private TeamTab _teamTab;
    private QuestTab _questTab;
    private BagTab _bagTab;
    /// <summary>
    /// Name of the page last handled by OnPageChanged; it is null until the first call, so that
    /// call hides no tab.
    /// </summary>
    private string _preTabPage;
    private Controller _pageController;
    private BuildingUpgradeDetail _detail;
    /// <summary>
    /// These three stay null when Btn_Upgrade is missing, which is why every method that uses them
    /// checks for null first.
    /// </summary>
    private GTextField _textBuildingLevel = null;
    private GTextField _textLevelDesc = null;
    private Controller _canUpgradeController;
    private Controller _questCompleteController = null;
    private Transition _notEnoughExpTransition;


    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshExpCurrency, RefreshExpCurrency);
        EventManager.Instance.RegisterEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
        EventManager.Instance.RegisterEvent(EventType.NotEnoughExp, OnNotEnoughExp);
    }

    /// <summary>
    /// Must mirror RegisterListener entry for entry, or a handler stays registered after this runs.
    /// </summary>
    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshExpCurrency, RefreshExpCurrency);
        EventManager.Instance.RemoveEvent(EventType.UpdateBuildingLevel, RefreshBuildingLevel);
        EventManager.Instance.RemoveEvent(EventType.NotEnoughExp, OnNotEnoughExp);
    }

    private void OnNotEnoughExp()
    {
        _notEnoughExpTransition.Play();
    }

    public void Reset()
    {
        _characterTab.Reset();
    }

    /// <summary>
    /// Polling starts first; OnPageChanged then re-shows the current tab, hiding nothing because
    /// the page equals _preTabPage.
    /// </summary>
    public void Show()
    {
        contentPane.visible = true;
        StartQuestCompletePolling();
        OnPageChanged();
        CheckCanUpgrade();
    }

    /// <summary>
    /// Show runs first. Switching to Character then hides the old tab if the page differs. The
    /// fighter is selected last, so the selection lands in the tab that is now showing. A null or
    /// empty id leaves the selection unchanged.
    /// </summary>
    public void ShowCharacterTabWithSelection(string fighterId)
    {
        Show();
        SwitchToCharacterTab();

        if (!string.IsNullOrEmpty(fighterId)) _characterTab.SelectFighter(fighterId);
    }

    /// <summary>
    /// Stops the timer and closes the floating item and equipment windows. It then returns to the
    /// Character page so the next Show starts there.
    /// </summary>
    public void Hide()
    {
        contentPane.visible = false;
        StopQuestCompletePolling();
        UIManager.Instance.HideHoverEquipInfoWindows();
        UIManager.Instance.HideStaticEquipInfoWindow();
        UIManager.Instance.HideStaticItemInfoWindow();

        SwitchToCharacterTab();
        if (_characterTab != null) _characterTab.CloseTalentUpgradeWindow();
    }

    /// <summary>
    /// TabType.TeamBuild maps to the team tab; any other unlisted value yields null.
    /// </summary>
    public override TabBase GetTab(TabType type)
    {
        switch (type)
        {
            case TabType.Character:
                return _characterTab;
            case TabType.TeamBuild:
                return _teamTab;
            case TabType.Quest:
                return _questTab;
            case TabType.Bag:
                return _bagTab;
        }

        return null;
    }

    /// <summary>
    /// The Page listener is attached before the final Show, so the first OnPageChanged call has a
    /// controller to read.
    /// </summary>
    public BoneFireView(GComponent com)
    {
        contentPane = com;
        _menu = com;

        var characterTabCom = contentPane.GetChild("Tab_Character").asCom;
        _characterTab = new CharacterTab(characterTabCom);

        var teamTabCom = contentPane.GetChild("Tab_Team").asCom;
        _teamTab = new TeamTab(teamTabCom);

        var questTabCom = contentPane.GetChild("Tab_Quest").asCom;
        _questTab = new QuestTab(questTabCom);
        
        var bagTabCom = contentPane.GetChild("Tab_Bag").asCom;
        _bagTab = new BagTab(bagTabCom);

        contentPane.GetChild("Btn_TabChar").asButton.onClick.Add(OnClickCharTabBtn);
        contentPane.GetChild("Btn_TabTeam").asButton.onClick.Add(OnClickTeamTabBtn);

        _pageController = contentPane.GetController("Page");
        _pageController.onChanged.Add(OnPageChanged);

        _questCompleteController = contentPane.GetController("QuestComplete");
        // Only raises ClickQuestTabBtn; it does not change the Page controller itself.
        contentPane.GetChild("Btn_QuestTab").onClick.Add(() => { EventManager.Instance.InvokeEvent(EventType.ClickQuestTabBtn); });

        _notEnoughExpTransition = contentPane.GetTransition("NoEnoughExp");

        var upgradeBtn = contentPane.GetChild("Btn_Upgrade").asButton;
        if (upgradeBtn != null)
        {
            _textBuildingLevel = upgradeBtn.GetChild("Text_Level").asTextField;
            _textLevelDesc = upgradeBtn.GetChild("Text_Desc").asTextField;
            _canUpgradeController = upgradeBtn.GetController("CanUpgrade");
            upgradeBtn.onClick.Add(() => UIManager.Instance.ShowUpgradeWindow(BuildingType.BoneFire));
        }

        contentPane.GetChild("closeButton").asButton.onClick.Add(() => { UIManager.Instance.HideAllCenterViews(); });

        UpdateHintTooltip();
        RefreshExpCurrency();
        RefreshBuildingLevel();
        CheckCanUpgrade();
        Show();
    }

    public Controller GetPageController()
    {
        return _pageController;
    }

    public void SwitchToCharacterTab()
    {
        if (_pageController == null) return;

        _pageController.selectedPage = "Character";
    }

    public void SwitchToTeamTab()
    {
        if (_pageController == null) return;

        _pageController.selectedPage = "Team";
    }

    public void SwitchToQuestTab()
    {
        if (_pageController == null) return;

        _pageController.selectedPage = "Quest";
    }
    
    public void SwitchToBagTab()
    {
        if (_pageController == null) return;

        _pageController.selectedPage = "Bag";
    }

    private void RefreshExpCurrency()
    {
        _menu.GetChild("Text_ExpPoint").asTextField.text =
            TextUtil.FormatNumberToKm(PlayerDataManager.Instance.ExperienceCurrency);
    }

    /// <summary>
    /// Example: moving from Quest to Bag calls _questTab.CloseTab, then _bagTab.Show, then records
    /// Bag. When the page is unchanged, nothing is hidden, but the current tab's Show runs again,
    /// and for Quest the OpenQuestTab event fires again.
    /// </summary>
    private void OnPageChanged()
    {
        var page = _pageController.selectedPage;
        if (page != _preTabPage)
        {
            if (_preTabPage == "Quest")
            {
                _questTab.CloseTab();
            }
            else if (_preTabPage == "Character")
            {
                _characterTab.Hide();
            }
            else if (_preTabPage == "Team")
            {
                _teamTab.Hide();
            }
            else if (_preTabPage == "Bag")
            {
                _bagTab.Hide();
            }
        }

        if (page == "Quest")
        {
            _questTab.ShowTab();
            EventManager.Instance.InvokeEvent(EventType.OpenQuestTab);
        }
        else if (page == "Character")
        {
            _characterTab.Show();
        }
        else if (page == "Bag")
        {
            _bagTab.Show();
        }
        else if (page == "Team")
        {
            _teamTab.Show();
        }

        _preTabPage = page;
        UpdateHintTooltip();
    }

    /// <summary>
    /// An unmatched page name leaves tabIndex at 0, so the Character hint is used. Example: page
    /// Quest matches index 2 and gives the key Hint/Quest.
    /// </summary>
    private void UpdateHintTooltip()
    {
        var page = _pageController.selectedPage;
        var tabIndex = 0;
        for (var i = 0; i < _hintTabNames.Length; i++)
            if (_hintTabNames[i] == page)
            {
                tabIndex = i;
                break;
            }

        var hintKey = "Hint/" + _hintTabNames[tabIndex];
        contentPane.GetChild("Btn_Hint").asButton.tooltips = LanguageManager.Instance.GetText(hintKey);
    }

    /// <summary>
    /// A negative level returns before anything changes, leaving the previous text and detail in
    /// place. Example: level 3 writes Lv.3, loads the level-3 upgrade row, and pushes its team
    /// count and team cost into PlayerDataManager.
    /// </summary>
    private void RefreshBuildingLevel()
    {
        var level = PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BoneFire);
        if (level < 0)
        {
            return;
        }
        if (_textBuildingLevel != null)
        {
            _textBuildingLevel.text = "Lv." + level;
        }

        _detail = LubanManager.Instance.GetBuildingUpgradeDetail(level);
        if (_detail != null)
        {
            PlayerDataManager.Instance.SetMaxTeamNumber(_detail.BfTeamNum);
            PlayerDataManager.Instance.SetTeamCost(_detail.BfTeamCost);
            RefreshLevelTip();
        }
    }

    /// <summary>
    /// Builds five "label: value" lines with UBB color tags, and the last line has no trailing
    /// newline. Example: a BfLevelCap of 20 gives the cap label followed by ":
    /// [color=#000000]Lv.20[/color]".
    /// </summary>
    private void RefreshLevelTip()
    {
        if (_detail == null || _textLevelDesc == null) return;

        var desc = "";

        desc += LanguageManager.Instance.GetText("Upgrade/bfLevelCap") + ": " +
                string.Format("[color=#000000]Lv.{0}[/color]\n", _detail.BfLevelCap);

        desc += LanguageManager.Instance.GetText("Upgrade/bfTeamNum") + ": " +
                string.Format("[color=#000000]{0}[/color]\n", _detail.BfTeamNum);

        desc += LanguageManager.Instance.GetText("Upgrade/bfTeamCost") + ": " +
                string.Format("[color=#000000]{0}[/color]\n", _detail.BfTeamCost);

        desc += LanguageManager.Instance.GetText("Upgrade/bfRandQuestNum") + ": " +
                string.Format("[color=#000000]{0}[/color]\n", _detail.BfRandQuestNum);

        desc += LanguageManager.Instance.GetText("Upgrade/bfRandQuestMax") + ": " +
                string.Format("[color=#000000]{0}[/color]", _detail.BfRandQuestMax);
        
        _textLevelDesc.text = desc;
    }

    private void CheckCanUpgrade()
    {
        if (_canUpgradeController == null) return;

        var canUpgrade = PlayerDataManager.Instance.CanBuildingUpgrade(BuildingType.BoneFire);
        // Page 1 of CanUpgrade marks the button as upgradable, and page 0 marks it as not.
        _canUpgradeController.selectedIndex = canUpgrade ? 1 : 0;
    }

    private void RefreshQuestCompleteState()
    {
        if (_questCompleteController == null) return;

        _questCompleteController.selectedIndex = QuestManager.Instance.HasCompletableQuest() ? 1 : 0;
    }

    /// <summary>
    /// Removing before adding stops repeated Show calls from stacking timers. The timer fires every
    /// second, and a repeat count of 0 keeps it running until it is removed.
    /// </summary>
    private void StartQuestCompletePolling()
    {
        Timers.inst.Remove(RefreshQuestCompleteStateTimer);
        Timers.inst.Add(1f, 0, RefreshQuestCompleteStateTimer);
    }

    private void StopQuestCompletePolling()
    {
        Timers.inst.Remove(RefreshQuestCompleteStateTimer);
    }

    private void RefreshQuestCompleteStateTimer(object param)
    {
        if (!contentPane.visible) return;

        RefreshQuestCompleteState();
    }

    private void OnClickCharTabBtn()
    {
        EventManager.Instance.InvokeEvent(EventType.ClickBFCharTab);
    }

    private void OnClickTeamTabBtn()
    {
        EventManager.Instance.InvokeEvent(EventType.ClickBFTeamTab);
    }
}
