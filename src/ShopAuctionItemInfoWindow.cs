/*
 * Shows an auction slot's item in a FairyGUI popup and passes the purchase request back to the
 * caller. ShowWindow stores the slot index and data, fills the texts through SetInfo, then opens
 * the popup above or below the parent depending on where the parent sits on screen. Whether the
 * item can be bought is worked out in UpdatePurchaseState from the slot's purchased flag, the
 * cached total cost and the player's gold. HideWindow and any failed lookup reset the state
 * through ClearItemInfo, after which a click on the select button only logs an error.
 */
using cfg.Prop;
using FairyGUI;
using Unity.VisualScripting;
using UnityEngine;

public class ShopAuctionItemInfoWindow : Window
{
    private GTextField _itemNameText;
    private GTextField _itemPriceText;
    private GTextField _itemDescText;
    private GTextField _itemTotalPriceText;
    private GTextField _itemTypeText;
    private GTextField _itemOwnNumberText;
    private GComponent _itemIconComp;
    private GButton _selectButton;

    private GGroup _groupAll;
    private GGroup _groupText;

    public GComponent menu;
    /// <summary>
    /// Cached from the slot's TotalCost so UpdatePurchaseState can compare it with gold; reset to 0
    /// on clear.
    /// </summary>
    private int _curTotalCost = 0;

    /// <summary>
    /// -1 marks that no slot is shown; OnSelectButtonClicked refuses to fire OnPurchase while it is
    /// negative.
    /// </summary>
    private int _slotIndex = -1;
    private ShopAuctionSlotSaveData _slotData;
    /// <summary>
    /// Receives the slot index, not the slot data; this window does not hide itself after invoking
    /// it.
    /// </summary>
    public System.Action<int> OnPurchase { get; set; }

    public ShopAuctionItemInfoWindow(GComponent comp)
    {
        menu = comp;
        InitComponent();
    }

    private void InitComponent()
    {
        _itemNameText = menu.GetChild("Text_Name").asTextField;
        _itemPriceText = menu.GetChild("Text_Price").asTextField;
        _itemDescText = menu.GetChild("Text_Desc").asTextField;
        _itemTotalPriceText = menu.GetChild("Text_TotalPrice").asTextField;
        _itemTypeText = menu.GetChild("Text_Group").asTextField;
        _itemOwnNumberText = menu.GetChild("Text_OwnNumber").asTextField;
        _itemIconComp = menu.GetChild("ItemIcon").asCom;

        _selectButton = menu.GetChild("SelectButton").asButton;
        // If the child is not a GButton the field is null, and UpdatePurchaseState then returns
        // without changing anything.
        _selectButton?.onClick.Add(OnSelectButtonClicked);

        _groupAll = menu.GetChild("Group_All").asGroup;
        _groupText = menu.GetChild("Group_Text").asGroup;

        // Stops clicks inside the popup from bubbling up to ancestor click handlers.
        menu.onClick.Add(context =>
        {
            context.StopPropagation();
        });
    }

    public void ShowWindow(int slotIndex, ShopAuctionSlotSaveData slotData,GComponent parent = null)
    {
        _slotIndex = slotIndex;
        _slotData = slotData;
        // Content is filled before ShowPopup, so the popup is placed using the updated group
        // bounds.
        SetInfo(slotData);

        //判断弹出位置：如果是UI底部二分之一往上，反转对齐方式，否则正常
        if (parent != null)
        {
            // Compares the parent's top-left corner in stage coordinates with half the stage
            // height; with a 1080-high stage, a parent at y 600 opens the popup upward and one at
            // y 300 opens it downward.
            if (parent.LocalToGlobal(Vector2.zero).y >= Stage.inst.size.y * 0.5f)
            {
                GRoot.inst.ShowPopup(menu, parent, PopupDirection.Up);
                return;
            }
        }

        // A null parent also reaches this line, so it always uses the downward direction.
        GRoot.inst.ShowPopup(menu, parent, PopupDirection.Down);
    }

    /// <summary>
    /// 供外部UI在金币数量变化时调用，刷新购买按钮与文字颜色
    /// </summary>
    public void RefreshState()
    {
        UpdatePurchaseState();
    }

    public void HideWindow()
    {
        // The popup is hidden only when it is visible, but the item info is cleared in either
        // case.
        if (menu != null && menu.visible)
        {
            GRoot.inst.HidePopup(menu);
        }

        ClearItemInfo();
    }

    /// <summary>
    /// 设置信息展示
    /// </summary>
    private void SetInfo(ShopAuctionSlotSaveData slotData)
    {
        // A missing slot, or a TableId with no item detail below, blanks the window instead of
        // leaving stale data.
        if (slotData == null)
        {
            ClearItemInfo();
            return;
        }

        // 获取物品详细信息
        var itemDetail = LubanManager.Instance.GetItemDetail(slotData.TableId);
        if (itemDetail == null)
        {
            ClearItemInfo();
            return;
        }

        // 设置基本信息
        UIUtils.SetTitle(_itemNameText, itemDetail);
        UIUtils.SetDesc(_itemDescText, itemDetail);

        // 设置物品类型（中文/多语言）
        _itemTypeText.text = LanguageManager.Instance.GetText("Item/Type" + itemDetail.Type.ToString());

        // 设置拥有数量
        _itemOwnNumberText.text = LanguageManager.Instance.GetText("Item/Own") + TextUtil.FormatNumberToKm(
            ItemManager.Instance.GetMaterialQuantity(slotData.TableId));

        // 设置价格
        _itemPriceText.text = slotData.TotalCost.ToString();
        _itemTotalPriceText.text = slotData.TotalCost.ToString();
        // Both price fields show the same TotalCost; this cached copy drives the affordability
        // check.
        _curTotalCost = slotData.TotalCost;

        // 设置图标和稀有度
        UIUtils.SetIcon(_itemIconComp.GetChild("icon").asLoader, itemDetail);
        UIUtils.SetRare(_itemIconComp, true, itemDetail.Rare);

        // 统一刷新购买状态（基于当前总价）
        UpdatePurchaseState();
        // 更新内容后标记组件约束尺寸
        _groupText.EnsureBoundsCorrect();
        _groupAll.EnsureBoundsCorrect();
        menu.InvalidateBatchingState();
    }

    /// <summary>
    /// 当点击购买按钮
    /// </summary>
    private void OnSelectButtonClicked(EventContext context)
    {
        // Catches clicks made after ClearItemInfo has reset the slot.
        if (_slotData == null || _slotIndex < 0)
        {
            Debug.LogError("Auction slot is invalid.");
            return;
        }

        OnPurchase?.Invoke(_slotIndex);
    }

    /// <summary>
    /// 清空物品信息
    /// </summary>
    private void ClearItemInfo()
    {
        _slotIndex = -1;
        _slotData = null;
        _curTotalCost = 0;
        _itemNameText.text = "";
        _itemDescText.text = "";
        _itemPriceText.text = "0";
        _itemTotalPriceText.text = "0";
        _itemTypeText.text = "";
        _itemOwnNumberText.text = "";
        // Clearing does not call UpdatePurchaseState, so the button keeps its last grey and touch
        // state until the next SetInfo or RefreshState.
        _itemIconComp.GetChild("icon").asLoader.url = null;
    }

    /// <summary>
    /// 根据当前总价与货币情况刷新按钮可用性和文字颜色
    /// </summary>
    private void UpdatePurchaseState()
    {
        if (_selectButton == null)
            return;

        // Gold 500 against TotalCost 600 gives false, so the button is greyed and untouchable and
        // the total turns red; gold 600 gives true unless the slot is already purchased.
        bool canBuy = _slotData != null && !_slotData.IsPurchased && PlayerDataManager.Instance.GoldCurrency >= _curTotalCost;
        _selectButton.grayed = !canBuy;
        _selectButton.touchable = canBuy;

        // 更新总价显示颜色
        Color normalColor = canBuy ? Color.black : Color.red;
        _itemTotalPriceText.color = normalColor;
    }
}
