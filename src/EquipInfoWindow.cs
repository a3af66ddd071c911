/*
 * Shows a popup for one piece of equipment: its name, type, level, power, passives, fixed and
 * extra stat lists, plus lock, equip and enchant controls. The constructor calls Start, which
 * caches child objects and wires the buttons. Each ShowEquipmentInfo overload stores the equipment
 * and optional fighter, calls RefreshWindow, then opens the popup above its anchor when the
 * anchor's top-left lies in the lower half of the stage, otherwise below it. Lock and unlock
 * change IsLock on the shown object, redraw and raise RefreshEquipment; equip and unequip hand off
 * to ItemManager and close the popup.
 */
using cfg.Building;
using cfg.Camp;
using cfg.Fighter;
using cfg.Item;
using FairyGUI;
using UnityEngine;

public class EquipInfoWindow : Window
{
    public GComponent menu;

    private GList _fixAttrList;     // Stat list, state fix + extra
    private GList _randAttrList;    // Stat list, state fix + extra
    private GTextField _textLegendPassiveClass;    // LegendPassive name + Class
    private GTextField _textLegendPassive;    // LegendPassive name + Class
    private GTextField _textPassive;    // Passive name
    private GImage _bar1;   // seperate bar
    private GImage _bar2;   // seperate bar
    private GImage _equiped;    // if current equip info windows opened at bag, show equiped on it
    private GButton _equipButton;   // button equip
    private GButton _unEquipButton; // button unequip
    private GGroup _groupPassive;
    private GGroup _groupLegendPassive;
    private GGroup _groupAttr;
    private GGroup _groupRand;
    private GGroup _groupButton;
    private GGroup _groupAll;
    private GGroup _groupEnchant;

    /// <summary>
    /// Set only through SetAsStaticWindow and never cleared; the enchant group can show only while
    /// it is true.
    /// </summary>
    private bool _isStaticWindow;

    // Data
    private EquipmentObject _curEquipmentObject;
    /// <summary>
    /// The fighter that the Equip button targets. It is null in preview mode and when no fighter
    /// was passed, and in those cases the button group is hidden.
    /// </summary>
    private FighterObject _curFighterObject;

    private GComponent _compAttr;

    public EquipInfoWindow(GComponent com)
    {
        menu = com;
        Start();
    }

    /// <summary>
    /// RefreshWindow reads this flag on every redraw, so it takes effect from the next show.
    /// </summary>
    public void SetAsStaticWindow()
    {
        _isStaticWindow = true;
    }

    private void Start()
    {
        _compAttr = menu.GetChild("Comp_Attr").asCom;
        _fixAttrList = _compAttr.GetChild("List_Fix").asList;
        _randAttrList = _compAttr.GetChild("List_Extra").asList;
        _textLegendPassiveClass = _compAttr.GetChild("Text_LegendPassiveClass").asTextField;
        _textLegendPassive = _compAttr.GetChild("Text_LegendPassive").asTextField;
        _textPassive = _compAttr.GetChild("Text_Passive").asTextField;
        _bar1 = _compAttr.GetChild("Image_Bar1").asImage;
        _bar2 = _compAttr.GetChild("Image_Bar2").asImage;
        _equiped = menu.GetChild("Image_Equiped").asImage;

        _equipButton = menu.GetChild("Btn_Equip").asButton;
        // These lambdas read _curEquipmentObject when clicked, not when wired, so the buttons act
        // on whatever equipment was shown last.
        _equipButton.onClick.Add(() => { EquipEquipment(_curEquipmentObject); });
        _unEquipButton = menu.GetChild("Btn_UnEquip").asButton;
        _unEquipButton.onClick.Add(() => { UnEquipEquipment(_curEquipmentObject); });

        //Group>> refresh same component by group
        _groupPassive = _compAttr.GetChild("Group_Passive").asGroup;
        _groupLegendPassive = _compAttr.GetChild("Group_Legend").asGroup;
        _groupAttr = _compAttr.GetChild("Group_Attr").asGroup;
        _groupRand = _compAttr.GetChild("Group_Rand").asGroup;
        _groupButton = menu.GetChild("Group_Button").asGroup;
        _groupAll = _compAttr.GetChild("Group_All").asGroup;
        _groupEnchant = menu.GetChild("Group_Enchant").asGroup;

        menu.GetChild("Btn_Lock").asButton.onClick.Add(LockEquipment);
        menu.GetChild("Btn_Unlock").asButton.onClick.Add(UnLockEquipment);
        menu.GetChild("Btn_Enchant").asButton.onClick.Add(OnBtnEnchantClick);
    }

    /// <summary>
    /// For owned equipment. The button group shows only when a fighter is given, because equipping
    /// passes that fighter to ItemManager.
    /// </summary>
    public void ShowEquipmentInfo(EquipmentObject equipObj, GComponent parent, FighterObject fighterObject = null)
    {
        _curFighterObject = fighterObject;
        _curEquipmentObject = equipObj;
        _groupButton.visible = fighterObject != null;
        RefreshWindow();

        // LocalToGlobal of (0, 0) gives the anchor's top-left in stage coordinates. On a stage
        // 1080 high, an anchor at y 700 opens the popup upward and one at y 300 opens it downward.
        if (parent.LocalToGlobal(new Vector2(0, 0)).y >= Stage.inst.size.y * 0.5f)
        {
            GRoot.inst.ShowPopup(menu, parent, PopupDirection.Up);
        }
        else
        {
            GRoot.inst.ShowPopup(menu, parent, PopupDirection.Down);
        }
    }

    /// <summary>
    /// Same as the GComponent overload, but anchored to a loader.
    /// </summary>
    public void ShowEquipmentInfo(EquipmentObject equipObj, GLoader parent, FighterObject fighterObject = null)
    {
        _curFighterObject = fighterObject;
        _curEquipmentObject = equipObj;
        _groupButton.visible = fighterObject != null;
        RefreshWindow();

        if (parent.LocalToGlobal(new Vector2(0, 0)).y >= Stage.inst.size.y * 0.5f)
        {
            GRoot.inst.ShowPopup(menu, parent, PopupDirection.Up);
        }
        else
        {
            GRoot.inst.ShowPopup(menu, parent, PopupDirection.Down);
        }
    }

    /// <summary>
    /// Builds a preview EquipmentObject from config rather than showing an owned one, and hides the
    /// buttons. EqRarity 1 forces rare 5 and EqRarity 2 forces 6; otherwise a non-zero rare
    /// argument wins, else EqRarity is used. So EqRarity 0 with rare 3 gives 3, and EqRarity 0 with
    /// rare 0 gives 0.
    /// </summary>
    public void ShowEquipmentInfo(int equipId, int level, int rare, GComponent parent)
    {
        _curFighterObject = null;

        EquipmentDetail detail = LubanManager.Instance.GetEquipmentDetail(equipId);
        int finalRare;
        if (detail.EqRarity == 1)
        {
            finalRare = 5;
        }
        else if (detail.EqRarity == 2)
        {
            finalRare = 6;
        }
        else if (rare != 0)
        {
            finalRare = rare;
        }
        else
        {
            finalRare = detail.EqRarity;
        }
        // Stats are computed from the level and the final rare, so they match the rare shown on
        // the icon.
        EquipmentStat equipStat = EquipmentStat.GetPreviewStatWithLevelRareBonus(equipId, level, finalRare);
        var previewEquip = new EquipmentObject(equipId, level, finalRare, equipStat);

        _curEquipmentObject = previewEquip;
        _groupButton.visible = false;
        RefreshWindow();

        if (parent.LocalToGlobal(new Vector2(0, 0)).y >= Stage.inst.size.y * 0.5f)
        {
            GRoot.inst.ShowPopup(menu, parent, PopupDirection.Up);
        }
        else
        {
            GRoot.inst.ShowPopup(menu, parent, PopupDirection.Down);
        }
    }

    /// <summary>
    /// Redraws every part from _curEquipmentObject, which must be set first; each show overload and
    /// both lock handlers call it. Hidden sections are moved to y 0 and their text cleared, then
    /// the groups are measured to size the panel.
    /// </summary>
    private void RefreshWindow()
    {
        var equipData = LubanManager.Instance.GetEquipmentDetail(_curEquipmentObject.Id);

        var titleText = menu.GetChild("Text_Name").asTextField;

        var iconComp = menu.GetChild("Button_Icon").asCom.GetChild("Comp_Icon").asCom;
        UIUtils.SetIcon(iconComp.GetChild("icon").asLoader, equipData);
        UIUtils.SetRare(iconComp, true, _curEquipmentObject.Rare);

        // Equipped means an equipping fighter id is present. This drives the Equiped image, the
        // Equiped controller and the option label.
        bool isEquipped = _curEquipmentObject.CurrentEquipFighterId != null;

        titleText.text = LanguageManager.Instance.GetText(equipData.LangKey);
        titleText.color = EquipAttr.GetRareColor(_curEquipmentObject.Rare);

        var equipTypeData = LubanManager.Instance.GetEquipStatDetail(equipData.IdEqType);
        // The key is "Equip/" plus the EquipmentType enum name for the stat row's DetailType.
        string groupText = LanguageManager.Instance.GetText("Equip/" + (EquipmentType)equipTypeData.DetailType);
        menu.GetChild("Text_Group").asTextField.text = groupText;
        menu.GetChild("Text_Level").asTextField.text = "Lv. " + _curEquipmentObject.Level.ToString();
        var textPowerText = menu.GetChild("Text_Power").asTextField;
        textPowerText.text = "" + _curEquipmentObject.Power;

        if (_curEquipmentObject.LegendPassiveIndex != 0)
        {
            _groupLegendPassive.visible = true;
            var passiveDetail = LubanManager.Instance.GetPassiveDetail(_curEquipmentObject.LegendPassiveIndex);
            _textLegendPassive.text = LanguageManager.Instance.GetText(passiveDetail.DescKey);

            // Only rare 5 shows the class-only line. The class comes from the thousands digit of
            // IdEq: 23456 / 1000 is 23, and 23 % 10 is 3, which GetBaseClass maps to Priest.
            if (_curEquipmentObject.Rare == 5)
            {
                int equipClassIndex = equipData.IdEq / 1000 % 10;
                var classOnlyTitle = LanguageManager.Instance.GetText("Equip/ClassOnly");
                CharacterTypes classType = GetBaseClass(equipClassIndex);
                string className = LanguageManager.Instance.GetText($"Char/{classType}");
                _textLegendPassiveClass.text = string.Format(classOnlyTitle, className);
                _textLegendPassiveClass.visible = true;
            }
            else
            {
                _textLegendPassiveClass.visible = false;
            }
        }
        else
        {
            _groupLegendPassive.visible = false;
            _groupLegendPassive.SetXY(_groupLegendPassive.x, 0);
            _textLegendPassiveClass.text = "";
            _textLegendPassive.text = "";
        }

        // Visibility and text for the passive group are set in two steps that use the same test;
        // the text is filled only when PassiveIndex is non-zero.
        if (_curEquipmentObject.PassiveIndex != 0)
        {
            _groupPassive.visible = true;
        }
        else
        {
            _groupPassive.visible = false;
            _groupPassive.SetXY(_groupPassive.x, 0);
            _textPassive.text = "";
        }

        //refresh Group_Passive
        if (_curEquipmentObject.PassiveIndex != 0)
        {
            var passiveDetail = LubanManager.Instance.GetPassiveDetail(_curEquipmentObject.PassiveIndex);
            _textPassive.text = LanguageManager.Instance.GetText(passiveDetail.DescKey);
        }

        //refresh Group_Attr
        _fixAttrList.RemoveChildrenToPool();
        if (_curEquipmentObject.BaseStat.Attributes.Count > 0)
        {
            _groupAttr.visible = true;
        }
        else
        {
            _groupAttr.visible = false;
            _groupAttr.SetXY(_groupAttr.x, 0);
        }
        if (_curEquipmentObject.BaseStat.Attributes.Count > 0)
        {
            foreach (EquipAttr attr in _curEquipmentObject.BaseStat.Attributes)
            {
                string url = UIPackage.GetItemURL("MainPackage", "EquipStatComp");
                // After RemoveChildrenToPool, rows come back from the list's pool, so repeated
                // refreshes reuse components.
                GComponent fixAttrComp = _fixAttrList.AddItemFromPool(url).asCom;
                fixAttrComp.GetChild("Text_Title").asTextField.text = GetStatString(attr.Type);
                var valueText = fixAttrComp.GetChild("Text_Value").asTextField;
                // Percent values are scaled by 100 and shown with two decimals, so 0.125 reads
                // 12.50%; other values are rounded to a whole number, so 37.6 reads 38. Each value
                // takes the colour of its own Rare.
                valueText.text = attr.IsPercent ? $"{attr.Value * 100f:F2}%" : $"{attr.Value:0}";
                valueText.color = EquipAttr.GetRareColor(attr.Rare);
            }
            // ResizeToFit makes the list as tall as its rows, so the group measurements below
            // match the content.
            _fixAttrList.ResizeToFit();
        }

        //refresh Group_Random
        _randAttrList.RemoveChildrenToPool();
        if (_curEquipmentObject.BaseStat.ExtraAttr.Count > 0)
        {
            _groupRand.visible = true;
        }
        else
        {
            _groupRand.visible = false;
            _groupRand.SetXY(_groupRand.x, 0);
        }
        if (_curEquipmentObject.BaseStat.ExtraAttr.Count > 0)
        {
            foreach (EquipAttr attr in _curEquipmentObject.BaseStat.ExtraAttr)
            {
                string url = UIPackage.GetItemURL("MainPackage", "EquipStatComp");
                GComponent randAttrComp = _randAttrList.AddItemFromPool(url).asCom;
                randAttrComp.GetChild("Text_Title").asTextField.text = GetStatString(attr.Type);
                var valueText = randAttrComp.GetChild("Text_Value").asTextField;
                valueText.text = attr.IsPercent ? $"{attr.Value * 100f:F2}%" : $"{attr.Value:0}";
                valueText.color = EquipAttr.GetRareColor(attr.Rare);
            }
            _randAttrList.ResizeToFit();
        }

        _equiped.visible = isEquipped;

        // Lock is on page 1 when the item is locked and Equiped is on page 1 when it is equipped;
        // otherwise both are on page 0.
        menu.GetController("Lock").selectedIndex = _curEquipmentObject.IsLock ? 1 : 0;
        menu.GetController("Equiped").selectedIndex = isEquipped ? 1 : 0;
        string optionText = LanguageManager.Instance.GetText(isEquipped ? "Bag/UnEquip" : "Bag/Equip");
        menu.GetChild("Text_Option").asTextField.text = optionText;

        bool isBmUnlocked = false;
        // The blacksmith upgrade row for the player's current blacksmith level decides enchant
        // access. BmUnlock of 3 or more unlocks it, and a missing row leaves it locked.
        var t = LubanManager.Instance.GetBuildingUpgradeDetail(PlayerDataManager.Instance.GetBuildingLevel(BuildingType.BlackSmith));
        if (t != null)
        {
            isBmUnlocked = t.BmUnlock >= 3;
        }
        // Enchant shows only when both the static flag and the unlock hold.
        _groupEnchant.visible = _isStaticWindow & isBmUnlocked;
        _compAttr = menu.GetChild("Comp_Attr").asCom;

        // Sizes the stat panel to the measured height of all visible groups, so the popup shrinks
        // when sections are hidden. The inner groups are measured before Group_All, so its bounds
        // include their new sizes.
        _groupLegendPassive.EnsureBoundsCorrect();
        _groupPassive.EnsureBoundsCorrect();
        _groupAttr.EnsureBoundsCorrect();
        _groupRand.EnsureBoundsCorrect();
        _groupAll.EnsureBoundsCorrect();
        _compAttr.SetSize(_compAttr.width, _groupAll.height);

        menu.InvalidateBatchingState();
        menu.EnsureBoundsCorrect();
    }

    /// <summary>
    /// Returns the localized label for a stat, keyed as "Stat/" plus the enum name.
    /// </summary>
    private string GetStatString(StatisticType type)
    {
        string statKey = $"Stat/{type}";
        return LanguageManager.Instance.GetText(statKey);
    }

    //equip
    private void EquipEquipment(EquipmentObject equip)
    {
        // Passes the current fighter, which only the owned-equipment overloads set; the popup then
        // closes.
        ItemManager.Instance.EquipEquipment(equip, _curFighterObject);
        GRoot.inst.HidePopup(menu);
        menu.visible = false;
    }

    private void UnEquipEquipment(EquipmentObject equip)
    {
        ItemManager.Instance.UnEquipEquipment(equip);
        GRoot.inst.HidePopup(menu);
        menu.visible = false;
    }

    private void LockEquipment()
    {
        if (_curEquipmentObject != null)
        {
            // Changes the shown object in place, redraws so the Lock controller flips, then raises
            // RefreshEquipment for listeners. Does nothing before any equipment is shown.
            _curEquipmentObject.IsLock = true;
            RefreshWindow();
            EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        }
    }

    private void UnLockEquipment()
    {
        if (_curEquipmentObject != null)
        {
            // Same flow as locking, with IsLock cleared.
            _curEquipmentObject.IsLock = false;
            RefreshWindow();
            EventManager.Instance.InvokeEvent(EventType.RefreshEquipment);
        }
    }

    private void OnBtnEnchantClick()
    {
        // Hands the shown equipment to the blacksmith enchant tab; does nothing before any
        // equipment is shown.
        if (_curEquipmentObject == null) return;
        UIManager.Instance.ShowBlackSmithEnchantTab(_curEquipmentObject);
    }

    /// <summary>
    /// Maps class digits 1 to 7 to character types. Digits 0, 8 and 9 give None, whose "Char/None"
    /// text is then looked up.
    /// </summary>
    private CharacterTypes GetBaseClass(int index)
    {
        switch (index)
        {
            case 1: return CharacterTypes.Warrior;
            case 2: return CharacterTypes.Mage;
            case 3: return CharacterTypes.Priest;
            case 4: return CharacterTypes.Archer;
            case 5: return CharacterTypes.Thief;
            case 6: return CharacterTypes.Orcish;
            case 7: return CharacterTypes.Elf;
        }
        return CharacterTypes.None;
    }
}
