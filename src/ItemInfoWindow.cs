/*
 * A popup showing one item's icon, rarity, name, description, type, cost and owned quantity, all
 * looked up by item index. ShowWindow anchors it to an optional parent, while ShowWindowStatic
 * opens it without one; both redraw through RefreshMenu.
 */
using cfg.Prop;
using FairyGUI;

/// <summary>
/// Show Hover Item Info Windows
/// </summary>
public class ItemInfoWindow : Window
{
    public GComponent menu;
    private GComponent _iconComp;
    private GTextField _nameText;
    private GTextField _descText;
    private GTextField _typeText;
    private GTextField _costText;
    private GTextField _ownNumberText;
    private GGroup _groupAll;
    private GGroup _groupText;

    public ItemInfoWindow(GComponent comp)
    {
        menu = comp;
        InitComponent();
    }

    private void InitComponent()
    {
        _iconComp = menu.GetChild("Comp_Icon").asCom;
        _nameText = menu.GetChild("Text_Name").asTextField;
        _descText = menu.GetChild("Text_Desc").asTextField;
        _typeText = menu.GetChild("Text_Group").asTextField;
        _costText = menu.GetChild("Text_Cost").asTextField;
        _ownNumberText = menu.GetChild("Text_OwnNumber").asTextField;
        _groupAll = menu.GetChild("Group_All").asGroup;
        _groupText = menu.GetChild("Group_Text").asGroup;
    }

    public void ShowWindow(int itemIndex, GComponent parent = null, int? costOverride = null)
    {
        // Here the popup opens before its content is filled, the reverse of the order in
        // ShowWindowStatic.
        GRoot.inst.ShowPopup(menu, parent);
        RefreshMenu(itemIndex, costOverride);
    }

    public void ShowWindowStatic(int itemIndex, int? costOverride = null)
    {
        RefreshMenu(itemIndex, costOverride);
        GRoot.inst.ShowPopup(menu);
    }

    /// <summary>
    /// When costOverride has a value it replaces the item's SellCost, so an override of 0 shows 0.
    /// The text group is measured before Group_All so the outer group includes the new text size.
    /// </summary>
    private void RefreshMenu(int itemIndex, int? costOverride = null)
    {
        ItemDetail itemDetail = LubanManager.Instance.GetItemDetail(itemIndex);
        var iconLoader = _iconComp.GetChild("icon").asLoader;
        UIUtils.SetIcon(iconLoader, itemDetail);
        UIUtils.SetRare(_iconComp, true, itemDetail.Rare);
        UIUtils.SetTitle(_nameText, itemDetail);
        UIUtils.SetDesc(_descText, itemDetail);
        _typeText.text = LanguageManager.Instance.GetText("Item/Type" + itemDetail.Type);
        _costText.text = costOverride.HasValue ? costOverride.Value.ToString() : itemDetail.SellCost.ToString();
        // The owned count is formatted with TextUtil.FormatNumberToKm and appended to the
        // localized prefix.
        _ownNumberText.text = LanguageManager.Instance.GetText("Item/Own") + TextUtil.FormatNumberToKm(ItemManager.Instance.GetMaterialQuantity(itemIndex));
        _groupText.EnsureBoundsCorrect();
        _groupAll.EnsureBoundsCorrect();
        menu.InvalidateBatchingState();
    }
}
