/// <summary>
/// Fills a popup that compares two pieces of equipment and opens it beside a parent component. Both
/// pieces share one layout: every child name gets a suffix, "" for the first piece and "1" for the
/// second, so RefreshSingleEquipDetail is simply called twice. For each piece it looks up the
/// config row, fills the icon, name, part, level, power, inherent and random passives and both stat
/// lists, then hides the empty sections and shrinks the attribute panel to the height of what
/// remains. The popup opens upward or downward depending on which half of the stage the parent sits
/// in.
/// </summary>
public class TwoEquipInfoWindow
{
    public FairyGUI.GComponent menu;

    public TwoEquipInfoWindow(FairyGUI.GComponent com)
    {
        menu = com;
    }
    public void ShowTwoEquipInfo(EquipmentObject equip1, EquipmentObject equip2, FairyGUI.GComponent parent)
    {
        RefreshSingleEquipDetail(equip1, null, "");
        RefreshSingleEquipDetail(equip2, null, "1");
        // The parent's top-left corner is converted to stage coordinates; on a 1080-high stage, a
        // y of 600 is at least 540, so the popup opens upward.
        if (parent.LocalToGlobal(new UnityEngine.Vector2(0, 0)).y >= FairyGUI.Stage.inst.size.y * 0.5f)
        {
            FairyGUI.GRoot.inst.ShowPopup(menu, parent, FairyGUI.PopupDirection.Up);
        }
        else
        {
            FairyGUI.GRoot.inst.ShowPopup(menu, parent, FairyGUI.PopupDirection.Down);
        }
    }

    private void RefreshSingleEquipDetail(EquipmentObject equipObj, FighterObject fighterObject, string suffix)
    {
        // This config row supplies the icon, the name key, the equipment type and the digit that
        // selects the class.
        var config = LubanManager.Instance.GetEquipmentDetail(equipObj.Id);

        var attrCom = menu.GetChild("Comp_Attr" + suffix).asCom;

        var iconCom = menu.GetChild("Button_Icon" + suffix).asCom.GetChild("Comp_Icon").asCom;
        UIUtils.SetIcon(iconCom.GetChild("icon").asLoader, config);
        UIUtils.SetRare(iconCom, true, equipObj.Rare);

        // A piece counts as equipped whenever it has a fighter id; that decides whether
        // Image_Equiped is shown at the end.
        var isEquiped = equipObj.CurrentEquipFighterId != null;

        //名称
        var nameText = menu.GetChild("Text_Name" + suffix).asTextField;
        nameText.text = LanguageManager.Instance.GetText(config.LangKey);
        nameText.color = EquipAttr.GetRareColor(equipObj.Rare);
        // The group's DetailType is cast to EquipmentType, and that enum name forms the
        // "Equip/..." key for the part text.
        var group = LubanManager.Instance.GetEquipStatDetail(config.IdEqType);
        //部位
        {
            var localEqType = LanguageManager.Instance.GetText("Equip/" + ((cfg.Item.EquipmentType)group.DetailType).ToString());
            var partText = menu.GetChild("Text_Group" + suffix).asTextField;
            partText.text = localEqType;
        }

        //等级
        var levelText = menu.GetChild("Text_Level" + suffix).asTextField;
        levelText.text = "Lv. " + equipObj.Level.ToString();

        //战力
        var powerText = menu.GetChild("Text_Power" + suffix).asTextField;
        powerText.text = equipObj.Power.ToString();
        

        //固有词条
        {
            var legendGroup = attrCom.GetChild("Group_Legend").asGroup;
            var legendText = attrCom.GetChild("Text_LegendPassive").asTextField;
            var extraText = attrCom.GetChild("Text_LegendPassiveClass").asTextField;
            // An index of 0 means the piece has no inherent passive.
            if (equipObj.LegendPassiveIndex != 0)
            {
                legendGroup.visible = true;
                var passiveConfig = LubanManager.Instance.GetPassiveDetail(equipObj.LegendPassiveIndex);
                legendText.text = LanguageManager.Instance.GetText(passiveConfig.DescKey);

                if(equipObj.Rare == 5)
                {
                    //職業限定のパッシブはレア度ストライクなので、下にLegendPassiveClassから職業を表示する
                    var equipTypeIndex = (config.IdEq / 1000) % 10; //職業
                    var unlockText = LanguageManager.Instance.GetText("Equip/ClassOnly");
                    var classTye = GetBaseClass(equipTypeIndex);
                    var classText = LanguageManager.Instance.GetText($"Char/{classTye}");
                    // The ClassOnly text is a format string whose {0} receives the localized class
                    // name looked up under "Char/" plus the enum name.
                    extraText.text = string.Format(unlockText, classText);
                    extraText.visible = true;
                }
                else
                {
                    extraText.visible=false;
                }
            }
            else
            {
                // Hidden groups are also moved to y 0, so they no longer sit at their old offset
                // when the group bounds are measured below.
                legendGroup.visible =false;
                legendGroup.SetXY(legendGroup.x, 0f);
                legendText.text = "";
                extraText.text = "";
            }
        }

        //ランダムパッシブ
        {
            var randGroup = attrCom.GetChild("Group_Passive").asGroup;
            var randText = attrCom.GetChild("Text_Passive").asTextField;
            if(equipObj.PassiveIndex != 0)
            {
                randGroup.visible = true;
            }
            else
            {
                randGroup.visible = false;
                randGroup.SetXY(randGroup.x, 0f);
                randText.text = "";
            }
            if(equipObj.PassiveIndex != 0)
            {
                var passiveConfig = LubanManager.Instance.GetPassiveDetail(equipObj.PassiveIndex);
                randText.text = LanguageManager.Instance.GetText(passiveConfig.DescKey);
            }
        }

        var fixedList = attrCom.GetChild("List_Fix").asList;
        var fixGroup = attrCom.GetChild("Group_Attr").asGroup;
        // Returning the rows to the pool first means a second showing reuses rows instead of
        // adding to the old ones.
        fixedList.RemoveChildrenToPool();
        if (equipObj.BaseStat.Attributes.Count > 0)
        {
            fixGroup.visible = true;
        }
        else
        {
            fixGroup.visible = false;
            fixGroup.SetXY(fixGroup.x, 0f);
        }
        if (equipObj.BaseStat.Attributes.Count > 0)
        {
            foreach (EquipAttr statObj in equipObj.BaseStat.Attributes)
            {
                var packageName = FairyGUI.UIPackage.GetItemURL("MainPackage", "EquipStatComp");
                var com = fixedList.AddItemFromPool(packageName).asCom;

                var title = com.GetChild("Text_Title").asTextField;
                var value = com.GetChild("Text_Value").asTextField;
                title.text = GetStatString(statObj.Type);
                // Percent stats are stored as fractions and shown with two decimals (0.125 becomes
                // "12.50%"); flat stats are rounded to a whole number (37.6 becomes "38").
                value.text = statObj.IsPercent ? string.Format("{0:F2}%", statObj.Value*100f): string.Format("{0:0}", statObj.Value);
                value.color = EquipAttr.GetRareColor(statObj.Rare);
            }

            // The list's height now matches its rows, which the group bound checks below depend
            // on.
            fixedList.ResizeToFit();
        }

        var randomList = attrCom.GetChild("List_Extra").asList;
        var randomGroup = attrCom.GetChild("Group_Rand").asGroup;
        randomList.RemoveChildrenToPool();
        if (equipObj.BaseStat.ExtraAttr.Count > 0)
        {
            randomGroup.visible = true;
        }
        else
        {
            randomGroup.visible = false;
            randomGroup.SetXY(randomGroup.x, 0f);
        }
        if (equipObj.BaseStat.ExtraAttr.Count > 0)
        {
            foreach (EquipAttr statObj in equipObj.BaseStat.ExtraAttr)
            {
                var packageName = FairyGUI.UIPackage.GetItemURL("MainPackage", "EquipStatComp");
                var com = randomList.AddItemFromPool(packageName).asCom;

                var title = com.GetChild("Text_Title").asTextField;
                var value = com.GetChild("Text_Value").asTextField;
                title.text = GetStatString(statObj.Type);
                value.text = statObj.IsPercent ? string.Format("{0:F2}%", statObj.Value * 100f) : string.Format("{0:0}", statObj.Value);
                value.color = EquipAttr.GetRareColor(statObj.Rare);
            }

            randomList.ResizeToFit();
        }


        var AllGroup = attrCom.GetChild("Group_All").asGroup;
        // The inner groups are measured before Group_All, so its bounds include their new sizes.
        attrCom.GetChild("Group_Legend").asGroup.EnsureBoundsCorrect();
        attrCom.GetChild("Group_Passive").asGroup.EnsureBoundsCorrect();
        fixGroup.EnsureBoundsCorrect();
        randomGroup.EnsureBoundsCorrect();
        AllGroup.EnsureBoundsCorrect();
        // The attribute panel takes Group_All's measured height, so empty sections do not leave
        // blank space.
        attrCom.SetSize(attrCom.width,AllGroup.height);


        menu.GetChild("Image_Equiped" + suffix).asImage.visible = isEquiped;
        // Controller index 1 shows the locked state and index 0 the unlocked one.
        menu.GetController("Lock" + suffix).selectedIndex = equipObj.IsLock ? 1 : 0;

        // This runs after every child has changed, so the menu's bounds and draw batching reflect
        // the final layout.
        menu.EnsureBoundsCorrect();
        menu.InvalidateBatchingState();
    }

    /// <summary>
    /// 屬性文本轉換
    /// </summary>
    private string GetStatString(cfg.Fighter.StatisticType type)
    {
        // The key is "Stat/" followed by the enum name of the stat type.
        var key = $"Stat/{type}";
        return LanguageManager.Instance.GetText(key);
    }

    /// <summary>
    /// Maps the digits 1 to 7 to base classes; any other digit, including 0, gives None.
    /// </summary>
    private cfg.Fighter.CharacterTypes GetBaseClass(int index)
    {
        switch (index)
        {
            case 1: return cfg.Fighter.CharacterTypes.Warrior;
            case 2: return cfg.Fighter.CharacterTypes.Mage;
            case 3: return cfg.Fighter.CharacterTypes.Priest;
            case 4: return cfg.Fighter.CharacterTypes.Archer;
            case 5: return cfg.Fighter.CharacterTypes.Thief;
            case 6: return cfg.Fighter.CharacterTypes.Orcish;
            case 7: return cfg.Fighter.CharacterTypes.Elf;
            default: return cfg.Fighter.CharacterTypes.None;
        }
    }
}
