/// <summary>
/// Confirmation window for building or upgrading any building type. RefreshWindow(type) records the
/// type and the next level's upgrade row, then lists wood, stone, gold and any extra materials as
/// held amount against needed amount. It enables or disables the confirm button, checking the hard
/// maximum first, then the level cap, then materials. OnConfirmPressed uses that same cached row
/// and type: it removes the costs, writes the new level, raises UpgradeBuildingLevel, opens the
/// building's view and closes the popup, so RefreshWindow has to run before the window can be
/// confirmed.
/// </summary>
public class UpgradeWindow : FairyGUI.Window
{
    public FairyGUI.GComponent menu;

    private FairyGUI.GList _materialList;
    private FairyGUI.GTextField _titleText;
    private FairyGUI.GTextField _warningText;
    private FairyGUI.GButton _confirmBtn;
    private FairyGUI.Controller _canBuildController;
    private cfg.Building.BuildingUpgradeDetail _detail;
    /// <summary>
    /// Set by RefreshWindow and read by OnConfirmPressed and ShowTargetUI.
    /// </summary>
    private cfg.Camp.BuildingType _curType;

    public UpgradeWindow(FairyGUI.GComponent com)
    {
        menu = com;
        contentPane = com;

        // 设置中心点为component的中心
        contentPane.SetPivot(0.5f, 0.5f);
        // 将component定位到屏幕中央
        contentPane.SetXY(960f - 0.5f * contentPane.width, 490f - 0.5f * contentPane.height);
        InitComponent();
    }

    public void Show()
    {
        FairyGUI.GRoot.inst.ShowPopup(menu);

        // On every Show the window is re-centred on the root's real size, replacing the fixed
        // centre point (960, 490) used in the constructor.
        float x = FairyGUI.GRoot.inst.width / 2f - contentPane.width / 2f;
        float y = FairyGUI.GRoot.inst.height / 2f - contentPane.height / 2f;
        contentPane.SetXY(x, y);
    }

    public void Hide()
    {
        FairyGUI.GRoot.inst.HidePopup(menu);
    }

    private void InitComponent()
    {
        menu.GetChild("Btn_Close").onClick.Add(Hide);

        _confirmBtn = menu.GetChild("Btn_Confirm").asButton;
        _confirmBtn.onClick.Add(OnConfirmPressed);
        _titleText = menu.GetChild("Text_Title").asTextField;
        _warningText = menu.GetChild("Text_Warning").asTextField;
        _materialList = menu.GetChild("List_Material").asList;
        _canBuildController = menu.GetController("CanBuild");
    }

    public void RefreshWindow(cfg.Camp.BuildingType type)
    {
        _curType = type;

        var curLevel = PlayerDataManager.Instance.GetBuildingLevel(type);
        // A negative level means the building is not built yet, so the build title is used; its
        // {0} receives the localized building name.
        var textKey = curLevel >= 0 ? "Upgrade/ConfirmUpgrade" : "Upgrade/ConfirmBuild";
        var confirmTitle = LanguageManager.Instance.GetText(textKey);
        _titleText.text = string.Format(confirmTitle, LanguageManager.Instance.GetText("Building/" + type.ToString()));

        _materialList.RemoveChildrenToPool();

        _warningText.text = string.Empty;

        // At the hard maximum, _detail becomes null and the list stays empty, so OnConfirmPressed
        // returns without doing anything.
        if (GlobalConfig.IsBuildingAtHardMaxLevel(curLevel))
        {
            _detail = null;
            _warningText.text = LanguageManager.Instance.GetText("Upgrade/MaxLevel");
            _canBuildController.selectedIndex = 1;
            SetConfirmButtonInteractable(false);
            return;
        }

        // The row for the next level is used: level 3 reads row 4, and an unbuilt building (-1)
        // reads row 0.
        _detail = LubanManager.Instance.GetBuildingUpgradeDetail(curLevel + 1);
        // This enabling is only provisional; the checks at the end decide the button's final
        // state.
        SetConfirmButtonInteractable(true);

        var wood = _materialList.AddItemFromPool().asCom;
        var woodNum = ItemManager.Instance.GetMaterialQuantity((int)ThinginType.Wood);
        var needWoodNum = _detail.WoodCost;
        var textWoodNum = wood.GetChild("Text_Num").asTextField;
        var textWoodNeedNum = wood.GetChild("Text_Need").asTextField;
        textWoodNum.text = TextUtil.FormatNumberToKm(woodNum);
        textWoodNeedNum.text = $"/{needWoodNum}";
        // The held amount turns red when it is short, so holding 80 with 100 needed shows a red
        // "80" next to "/100".
        textWoodNum.color = woodNum >= needWoodNum ? UnityEngine.Color.white : UnityEngine.Color.red;
        var woodUrl = LubanManager.Instance.GetItemDetail((int)ThinginType.Wood).IconLocation;
        UIUtils.SetIcon(wood.GetChild("Icon").asLoader, woodUrl);

        var stone = _materialList.AddItemFromPool().asCom;
        var stoneNum = ItemManager.Instance.GetMaterialQuantity((int)ThinginType.Rock);
        var needStoneNum = _detail.StoneCost;
        var textStoneNum = stone.GetChild("Text_Num").asTextField;
        var textStoneNeedNum = stone.GetChild("Text_Need").asTextField;
        textStoneNum.text = TextUtil.FormatNumberToKm(stoneNum);
        textStoneNeedNum.text = $"/{needStoneNum}";
        textStoneNum.color = stoneNum >= needStoneNum ? UnityEngine.Color.white : UnityEngine.Color.red;
        var stoneUrl = LubanManager.Instance.GetItemDetail((int)ThinginType.Rock).IconLocation;
        UIUtils.SetIcon(stone.GetChild("Icon").asLoader, stoneUrl);

        var gold = _materialList.AddItemFromPool().asCom;
        var goldNum = PlayerDataManager.Instance.GoldCurrency;
        var needGoldNum = _detail.GoldCost;
        var textGoldNum = gold.GetChild("Text_Num").asTextField;
        var textNeedGoldNum = gold.GetChild("Text_Need").asTextField;
        textGoldNum.text = TextUtil.FormatNumberToKm(goldNum);
        textNeedGoldNum.text = $"/{needGoldNum}";
        textGoldNum.color = goldNum >= needGoldNum ? UnityEngine.Color.white : UnityEngine.Color.red;
        // Gold uses the icon of item id 1.
        var goldUrl = LubanManager.Instance.GetItemDetail(1).IconLocation;
        UIUtils.SetIcon(gold.GetChild("Icon").asLoader, goldUrl);

        foreach (var material in _detail.ExtraCost)
        {
            var extra = _materialList.AddItemFromPool().asCom;
            var extraNum = ItemManager.Instance.GetMaterialQuantity(material.Id);
            var needNum = material.Num;
            var textExtraNum = extra.GetChild("Text_Num").asTextField;
            var textNeedExtraNum = extra.GetChild("Text_Need").asTextField;
            textExtraNum.text = TextUtil.FormatNumberToKm(extraNum);
            textNeedExtraNum.text = $"/{needNum}";
            textExtraNum.color = extraNum >= needNum ? UnityEngine.Color.white : UnityEngine.Color.red;
            var extraUrl = LubanManager.Instance.GetItemDetail(material.Id).IconLocation;
            UIUtils.SetIcon(extra.GetChild("Icon").asLoader, extraUrl);
        }

        // The level cap is checked before materials, so only one warning text is shown even when
        // both checks fail.
        if (!PlayerDataManager.Instance.CheckBuildingPassLevelCap(_curType))
        {
            _warningText.text = LanguageManager.Instance.GetText("Upgrade/LevelCap");
            _canBuildController.selectedIndex = 1;
            SetConfirmButtonInteractable(false);
        }
        else if (!PlayerDataManager.Instance.CheckBuildingUpgradeHasMaterials(_curType))
        {
            _warningText.text = LanguageManager.Instance.GetText("Upgrade/NotEnoughMaterial");
            _canBuildController.selectedIndex = 1;
            SetConfirmButtonInteractable(false);
        }
        else
        {
            _canBuildController.selectedIndex = 0;
            SetConfirmButtonInteractable(true);
        }
    }

    private void OnConfirmPressed()
    {
        // The level cap is checked again here, so a state that changed after RefreshWindow cannot
        // upgrade past the cap.
        if (_detail == null || !PlayerDataManager.Instance.CheckBuildingPassLevelCap(_curType))
        {
            return;
        }

        // Wood, stone, gold and ExtraCost items are removed here.
        foreach (var material in _detail.ExtraCost)
        {
            ItemManager.Instance.RemoveItem(material.Id, material.Num, true);
        }
        ItemManager.Instance.RemoveItem((int)ThinginType.Wood, _detail.WoodCost, true);
        ItemManager.Instance.RemoveItem((int)ThinginType.Rock, _detail.StoneCost, true);
        PlayerDataManager.Instance.MinusGold(_detail.GoldCost);
        var curLevel = PlayerDataManager.Instance.GetBuildingLevel(_curType);
        // The new level is the Level of the row that RefreshWindow cached.
        var newLevel = _detail.Level;

        //訓練場の初期設定
        if (_curType == cfg.Camp.BuildingType.Training && curLevel == -1)
        {
            newLevel = 1;
        }
        PlayerDataManager.Instance.SetBuildingLevel(_curType, newLevel);
        // The event carries a (type, level) tuple and is not raised when the new level is -1.
        if (newLevel != -1)
        {
            EventManager.Instance.InvokeEvent(EventType.UpgradeBuildingLevel, (_curType, newLevel));
        }

        // The building's view is opened first, and the popup is closed afterward.
        ShowTargetUI();
        Hide();
    }

    private void ShowTargetUI()
    {
        UIManager.Instance.ShowView(_curType);
    }

    /// <summary>
    /// When disabled, the button ignores touches and is greyed out.
    /// </summary>
    private void SetConfirmButtonInteractable(bool interactable)
    {
        _confirmBtn.touchable = interactable;
        _confirmBtn.grayed = !interactable;
    }
}
