/*
 * Shows every fighter in a list and a class page of 13 icon buttons. Clicking a fighter whose role
 * is accepted loads that role's class upgrade detail, binds the 13 UpgradeInfo entries to the
 * buttons, and previews the entry matching the fighter's current type. Clicking an icon previews
 * that entry: its names, a level requirement and the needed materials with the quantities held.
 * The change button applies the previewed upgrade only when CheckRequirement passes: it consumes
 * the materials, sets level 1 and the new type, and rebuilds the list.
 */
using System.Collections.Generic;
using System.Linq;
using cfg.Fighter;
using FairyGUI;
using UnityEngine;

public class SchoolWindow : Window
{
    public SchoolWindow(GComponent panel)
    {
        _menu = panel;
        InitComponent();
    }

    /// <summary>
    /// The list is rebuilt whenever a RefreshCharacter event fires.
    /// </summary>
    protected override void RegisterListener()
    {
        EventManager.Instance.RegisterEvent(EventType.RefreshCharacter, LoadFighterList);
    }

    protected override void UnRegisterListener()
    {
        EventManager.Instance.RemoveEvent(EventType.RefreshCharacter, LoadFighterList);
    }

    private void InitComponent()
    {
        _charList = _menu.GetChild("CharacterList").asList;
        _charList.onClickItem.Add(RefreshDetails);
        _charLoader = _menu.GetChild("CharLoader").asLoader;
        _classNameText = _menu.GetChild("ClassName").asTextField;
        _rankingText = _menu.GetChild("RankingText").asTextField;
        _baseClassText = _menu.GetChild("DefaultClassName").asTextField;
        _requireLevelText = _menu.GetChild("RequireLevelText").asTextField;
        _requireMaterialList = _menu.GetChild("RequirementList").asList;
        _changeButton = _menu.GetChild("ChangeButton").asButton;
        _changeButton.onClick.Add(TryFighterChangeJob);

        //Init ClassPart 1-13 Only
        for (var i = 1; i <= 13; i++)
        {
            // Buttons IconButton1 to IconButton13 land at indices 0 to 12, which RefreshClassPage
            // pairs with UpgradeInfo entries 0 to 12.
            var iconButton = _menu.GetChild("IconButton" + i).asButton;
            _charIconButtons.Add(iconButton);
        }

        LoadFighterList();
    }

    /// <summary>
    /// Adds one pooled CharacterItem per fighter, titled with its type and showing its level, with
    /// the FighterObject in the button's data for RefreshDetails.
    /// </summary>
    private void LoadFighterList()
    {
        _charList.RemoveChildrenToPool();
        foreach (var vFighterObject in FighterManager.Instance.GetAllFighters())
        {
            var url = UIPackage.GetItemURL("MainPackage", "CharacterItem");
            var item = _charList.AddItemFromPool(url).asButton;
            item.title = vFighterObject.Value.Type.ToString();
            item.GetChild("LvText").asTextField.text = vFighterObject.Value.Level.ToString();
            item.data = vFighterObject.Value;
        }
    }

    private void RefreshDetails(EventContext context)
    {
        var obj = context.data as GObject;
        var btn = obj?.asButton;

        if (btn == null)
        {
            return;
        }

        var fighterObject = (FighterObject)btn.data;
        _curFighterDetail = LubanManager.Instance.GetCharacterDetail(fighterObject.Type);
        // Only fighters whose role is in _acceptList go on; for others the page keeps the previous
        // fighter's state.
        if (!_acceptList.Contains(_curFighterDetail.Role)) return;
        _curClassDetail = LubanManager.Instance.GetClassUpgradeDetail(_curFighterDetail.Role);
        _curFighterObject = fighterObject;
        RefreshClassPage();
        // Selects the icon whose upgrade FighterId equals the fighter's current type and previews
        // it, so the page opens on the fighter's present class.
        foreach (var t in _charIconButtons)
        {
            t.selected = false;
            if (!(t.data is UpgradeInfo info)) continue;
            if (info.FighterId != (int)_curFighterObject.Type) continue;
            t.selected = true;
            ShowDetailPreview(info);
        }
    }

    /// <summary>
    /// Binds the first 13 upgrade entries to the icon buttons in order.
    /// </summary>
    private void RefreshClassPage()
    {
        var currentInfos = _curClassDetail.UpgradeInfo;
        for (var i = 0; i < 13; i++)
        {
            var info = currentInfos[i];
            var button = _charIconButtons[i];
            button.data = info;

            // Clearing first keeps repeated refreshes from stacking click handlers on the same
            // button.
            button.onClick.Clear();
            button.onClick.Add(OnIconButtonClicked);
        }
    }

    private void OnIconButtonClicked(EventContext context)
    {
        var currentButton = context.sender as GButton;
        foreach (var t in _charIconButtons)
        {
            t.selected = false;
        }

        currentButton.selected = true;
        ShowDetailPreview(currentButton.data as UpgradeInfo);
    }

    private void ShowDetailPreview(UpgradeInfo info)
    {
        _curUpgrade = info;
        var path = LubanManager.Instance.GetCharacterDetail(info.FighterId).Path;
        var url = UIPackage.GetItemURL("MainPackage", path);
        _charLoader.url = url;
        // The base class is the entry with ClassRank 0, and its RoleName fills the default class
        // text.
        var baseInfo = _curClassDetail.UpgradeInfo.FirstOrDefault(obj => obj.ClassRank == 0);
        if (info == null || baseInfo == null)
        {
            Debug.LogError("Luban cannot find info!");
            return;
        }

        _classNameText.text = _curFighterObject.Name;
        _rankingText.text = "阶级" + info.ClassRank;
        _baseClassText.text = baseInfo.RoleName;
        // The requirement text and material list appear only for a class other than the current
        // one; a level 7 fighter reads 7/10.
        if ((int)_curFighterObject.Type != info.FighterId)
        {
            _requireLevelText.text = $"需要等级： {_curFighterObject.Level}/{LevelRequiredToUpgrade}";
            SetUpRequirementList();
        }
        else
        {
            _requireLevelText.text = "";
            _requireMaterialList.RemoveChildrenToPool();
        }
    }

    private void SetUpRequirementList()
    {
        _requireMaterialList.RemoveChildrenToPool();
        foreach (var t in _curUpgrade.RequireMaterial)
        {
            var url = UIPackage.GetItemURL("MainPackage", "TextItem");
            var item = _requireMaterialList.AddItemFromPool(url).asCom;
            var itemDetail = LubanManager.Instance.GetItemDetail(t.Id);
            var currentNum = ItemManager.Instance.GetMaterialQuantity(t.Id);
            item.GetChild("Text").asTextField.text =
                $"{LanguageManager.Instance.GetText(itemDetail.NameKey)}: {currentNum}/{t.Num}";
        }
    }

    /// <summary>
    /// Applies the previewed upgrade only after CheckRequirement passes: each required material is
    /// removed, the level resets to 1 and the type becomes the upgrade's FighterId.
    /// </summary>
    private void TryFighterChangeJob()
    {
        if (_curUpgrade == null || _curFighterObject == null || !CheckRequirement(_curUpgrade)) return;
        foreach (var t in _curUpgrade.RequireMaterial)
        {
            ItemManager.Instance.RemoveItem(t.Id, t.Num, true);
        }

        _curFighterObject.Level = 1;
        _curFighterObject.Type = (CharacterTypes)_curUpgrade.FighterId;
        LoadFighterList();
    }

    /// <summary>
    /// Returns false when the fighter already has this class, is below level 10, or holds fewer
    /// than the required number of any material.
    /// </summary>
    private bool CheckRequirement(UpgradeInfo info)
    {
        if (_curFighterObject.Type == (CharacterTypes)info.FighterId)
            return false;
        if (_curFighterObject.Level < LevelRequiredToUpgrade) return false;
        foreach (var t in info.RequireMaterial)
        {
            if (ItemManager.Instance.GetMaterialQuantity(t.Id) < t.Num) return false;
        }

        return true;
    }

    private GComponent _menu;
    private GList _charList;
    private GLoader _charLoader;
    private GTextField _classNameText;
    private GTextField _rankingText;
    private GTextField _baseClassText;
    private GTextField _requireLevelText;
    private GList _requireMaterialList;
    private GButton _changeButton;

    private ClassUpgradeDetail _curClassDetail;
    private CharacterDetail _curFighterDetail;
    private FighterObject _curFighterObject;
    private UpgradeInfo _curUpgrade;
    private const int LevelRequiredToUpgrade = 10;

    private readonly List<GButton> _charIconButtons = new();

    /// <summary>
    /// Roles allowed on the class page; it holds only 1.
    /// </summary>
    private readonly List<int> _acceptList = new()
    {
        1,
    };
}
