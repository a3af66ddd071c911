/*
 * Lets the player choose how many units of a shop item to add to the cart, using a slider and step
 * buttons in a FairyGUI popup. SetInfo works out the discounted unit price and caps the amount by
 * gold and by stock minus what is already in the cart. Every change goes through the BuyAmount
 * property, whose OnBuyAmountChanged event keeps the slider position, the amount label and the
 * total price in step. The select button passes the item and amount to OnAddToCart, then clears
 * and hides the window.
 */
using System;
using cfg.Prop;
using FairyGUI;
using UnityEngine; 

/// <summary>
/// 信息窗口界面类，用于显示商品信息
/// </summary>
public class ShopItemInfoWindow : Window
{
    private GSlider _buySlider;
    private GTextField _buyAmountText;
    private GButton _plusButton;
    private GButton _minusButton;
    private GButton _plus10Button;
    private GButton _plus100Button;
    private GButton _maxButton;
    private GButton _selectButton;

    private GGroup _groupAll;
    private GGroup _groupText;

    private GTextField _itemNameText;
    private GTextField _itemPriceText;
    private GTextField _itemDescText;
    private GTextField _itemTotalPriceText;
    private GTextField _itemTypeText;
    private GTextField _itemOwnNumberText;
    private GComponent _itemIconComp;

    // 当前购买总数量
    private int _buyAmount;

    // 最大购买数量（存储值）
    private int _maxBuyAmount;

    // 当前物品单价（已考虑商店折扣）
    private int _curItemPrice;

    // 添加事件
    private event Action<int> OnBuyAmountChanged;

    /// <summary>
    /// 当前购买总数量，修改时自动更新相关显示的属性
    /// </summary>
    private int BuyAmount
    {
        get => _buyAmount;
        set
        {
            // Setting an equal value raises no event, so the slider, label and total are not
            // refreshed; ClearItemInfo setting 1 when the amount is already 1 leaves the label as
            // it was.
            if (_buyAmount == value)
                return;
            _buyAmount = value;
            OnBuyAmountChanged?.Invoke(_buyAmount);
        }
    }

    
    /// <summary>
    /// 当前选中的聚合商品
    /// </summary>
    private AggregateShopItem _selectedItem;

    /// <summary>
    /// 当前选中的物品详情
    /// </summary>
    private ItemDetail _selectedItemDetail;
    public GComponent menu;

    /// <summary>
    /// 添加到购物车的回调
    /// </summary>
    public Action<AggregateShopItem, int> OnAddToCart { get; set; }

    /// <summary>
    /// 获取物品最大可购买数量
    /// </summary>
    public Func<int, int> GetMaxBuyAmount { get; set; }

    public ShopItemInfoWindow(GComponent comp)
    {
        menu = comp;
        InitComponent();
    }

    private void InitComponent()
    {

        _buySlider = menu.GetChild("BuySlider").asSlider;
        _buySlider.onChanged.Add(OnSliderChanged);
        // The amount label sits inside the slider's grip button, so it moves with the handle.
        _buyAmountText = _buySlider?.GetChild("grip").asButton?.GetChild("Text_Amount").asTextField;

        _plusButton = menu.GetChild("PlusButton").asButton;
        _plusButton.onClick.Add(OnPlusButtonClicked);
        _minusButton = menu.GetChild("MinusButton").asButton;
        _minusButton.onClick.Add(OnMinusButtonClicked);

        _selectButton = menu.GetChild("SelectButton").asButton;
        _selectButton.onClick.Add(OnSelectButtonClicked);

        _plus10Button = menu.GetChild("+10Button").asButton;
        _plus10Button.onClick.Add(OnPlus10ButtonClicked);
        _plus100Button = menu.GetChild("+100Button").asButton;
        _plus100Button.onClick.Add(OnPlus100ButtonClicked);
        _maxButton = menu.GetChild("MaxButton").asButton;
        _maxButton.onClick.Add(OnMaxButtonClicked);


        _itemNameText = menu.GetChild("Text_Name").asTextField;
        _itemPriceText = menu.GetChild("Text_Price").asTextField;
        _itemDescText = menu.GetChild("Text_Desc").asTextField;
        _itemTotalPriceText = menu.GetChild("Text_TotalPrice").asTextField;
        _itemTypeText = menu.GetChild("Text_Group").asTextField;
        _itemOwnNumberText = menu.GetChild("Text_OwnNumber").asTextField;
        _itemIconComp = menu.GetChild("ItemIcon").asCom;

        _groupAll = menu.GetChild("Group_All").asGroup;
        _groupText = menu.GetChild("Group_Text").asGroup;

        menu.onClick.Add(context =>
        {
            context.StopPropagation();
        });

        //添加绑定
        OnBuyAmountChanged += UpdateSlider;
        OnBuyAmountChanged += UpdateBuyAmountText;
        OnBuyAmountChanged += UpdateItemTotalPrice;

    }

    public void ShowWindow(AggregateShopItem aggregate, int alreadyInCart = 0, GComponent parent = null)
    {
        // CheckAffordable inside SetInfo later sets the final starting amount to 1 or 0.
        _buySlider.value = 0;
        BuyAmount = 1;
        SetInfo(aggregate, alreadyInCart);
        GRoot.inst.ShowPopup(menu,parent);
    }

    public void HideWindow()
    {
        if (menu != null && menu.visible)
        {
            GRoot.inst.HidePopup(menu);
        }

        ClearItemInfo();
    }

    /// <summary>
    /// 设置信息展示
    /// </summary>
    /// <param name="aggregate">聚合的商品</param>
    /// <param name="alreadyInCart">已在购物车中的数量</param>
    public void SetInfo(AggregateShopItem aggregate, int alreadyInCart = 0)
    {
        _selectedItem = aggregate;
        
        // 计算可购买数量
        int buildingLevel = PlayerDataManager.Instance.GetBuildingLevel(cfg.Camp.BuildingType.Shop);
        int aggregateStock = ShopManager.Instance.GetAggregateStock(aggregate.TableId, aggregate.Cost, buildingLevel);
        // Stock 5 with 4 already in the cart leaves 1; the result is floored at 0.
        int availableStock = Math.Max(0, aggregateStock - alreadyInCart);
        
        // 获取物品详细信息
        _selectedItemDetail = LubanManager.Instance.GetItemDetail(aggregate.TableId);
        ItemDetail itemDetail = _selectedItemDetail;
        
        // 计算单价（商店折扣）
        int baseCost = aggregate.Cost;
        float shopDiscount = 0f;
        var levelCfg = LubanManager.Instance.GetBuildingUpgradeDetail(buildingLevel);
        if (levelCfg != null)
            shopDiscount = Mathf.Clamp(levelCfg.SBuyDiscount, 0f, 1f);
        // A cost of 100 with a 0.2 discount gives 80; a cost of 1 with a 0.9 discount rounds to 0
        // and is raised to the minimum price of 1.
        _curItemPrice = Math.Max(1, Mathf.RoundToInt(baseCost * (1f - shopDiscount)));

        // 计算金币能买的最大数量
        int maxByGold = _curItemPrice > 0 ? Mathf.FloorToInt((float)(PlayerDataManager.Instance.GoldCurrency / _curItemPrice)) : 0;
        // If 3 units are affordable but only 1 is in stock, the cap is 1.
        _maxBuyAmount = Math.Min(maxByGold, availableStock);

        // 设置基本信息
        UIUtils.SetTitle(_itemNameText, itemDetail);
        UIUtils.SetDesc(_itemDescText, itemDetail);

        // 设置物品类型（中文/多语言）
        _itemTypeText.text = LanguageManager.Instance.GetText("Item/Type" + itemDetail.Type.ToString());

        // 设置拥有数量
        _itemOwnNumberText.text = LanguageManager.Instance.GetText("Item/Own") + TextUtil.FormatNumberToKm(ItemManager.Instance.GetMaterialQuantity(aggregate.TableId));

        // 设置图标和稀有度
        UIUtils.SetIcon(_itemIconComp.GetChild("icon").asLoader, itemDetail);
        UIUtils.SetRare(_itemIconComp, true, itemDetail.Rare);

        // 设置价格
        _itemPriceText.text = _curItemPrice.ToString();

        // 检查购买可用性
        CheckAffordable(_maxBuyAmount);
        
        // 更新总价显示
        UpdateItemTotalPrice(_buyAmount);

        // 更新内容后标记组件约束尺寸
        _groupText.EnsureBoundsCorrect();
        _groupAll.EnsureBoundsCorrect();
        menu.InvalidateBatchingState();
    }

    /// <summary>
    /// 当滑动条值改变时
    /// </summary>
    private void OnSliderChanged(EventContext context)
    {
        if (!(context.sender is GSlider slider))
            return;
            
        // 如果没有可购买的数量，不处理
        if (_maxBuyAmount <= 0)
            return;
            
        // 根据滑动条百分比和最大购买量计算购买数量
        BuyAmount = Mathf.FloorToInt((float)slider.value / 100f * _maxBuyAmount);

        // Low positions floor to 0, for example a value of 5 with a maximum of 7, so the slider
        // never yields less than 1.
        if(BuyAmount < 1)
            BuyAmount = 1;
    }

    /// <summary>
    /// 当点击加按钮
    /// </summary>
    private void OnPlusButtonClicked(EventContext context)
    {
        // Capped at _maxBuyAmount; the +10 and +100 handlers use the same cap.
        BuyAmount = Math.Min(BuyAmount + 1, _maxBuyAmount);
    }

    /// <summary>
    /// 当点击减按钮
    /// </summary>
    private void OnMinusButtonClicked(EventContext context)
    {
        // Floor of 1; when nothing is affordable the button is disabled, so an amount of 0 stays
        // 0.
        BuyAmount = Math.Max(1, BuyAmount - 1);
    }

    /// <summary>
    /// 当点击+10按钮
    /// </summary>
    private void OnPlus10ButtonClicked(EventContext context)
    {
        BuyAmount = Math.Min(BuyAmount + 10, _maxBuyAmount);
    }

    /// <summary>
    /// 当点击+100按钮
    /// </summary>
    private void OnPlus100ButtonClicked(EventContext context)
    {
        BuyAmount = Math.Min(BuyAmount + 100, _maxBuyAmount);
    }

    /// <summary>
    /// 当点击max按钮
    /// </summary>
    private void OnMaxButtonClicked(EventContext context)
    {
        // Jumps straight to the cap; the event then moves the slider to 100.
        BuyAmount = _maxBuyAmount;
    }

    /// <summary>
    /// 当点击购买按钮
    /// </summary>
    private void OnSelectButtonClicked(EventContext context)
    {
        // Rejects a missing representative item or an amount of 0, such as the 0 CheckAffordable
        // sets when nothing is affordable.
        if (_selectedItem.Representative == null || BuyAmount <= 0)
        {
            Debug.LogError("未选中物品或购买数量无效。");
            return;
        }
       
        // 调用回调添加到购物车
        OnAddToCart?.Invoke(_selectedItem, BuyAmount);
        
        // The window is cleared before the popup is hidden, and HideWindow clears it again.
        ClearItemInfo();
        HideWindow();
    }

    /// <summary>
    /// 更新滑动条当前值
    /// </summary>
    private void UpdateSlider(int value)
    {
        // Avoids dividing by zero when nothing can be bought.
        if (_maxBuyAmount <= 0)
        {
            _buySlider.value = 0;
            return;
        }
        
        // This is the inverse of OnSliderChanged: an amount of 3 out of a maximum of 7 sets the
        // slider to about 42.9.
        float progress = (float)value / _maxBuyAmount;
        _buySlider.value = progress * 100f;
    }

    /// <summary>
    ///  更新滑动条按钮展示的数字
    /// </summary>
    private void UpdateBuyAmountText(int value)
    {
        _buyAmountText.text = "x" + value;
    }

    /// <summary>
    /// 更新总价展示
    /// </summary>
    private void UpdateItemTotalPrice(int currentBuyAmount)
    {
        // Uses the cached discounted price, so 3 units at 80 show 240.
        int totalPrice = currentBuyAmount * _curItemPrice;
        _itemTotalPriceText.text = totalPrice.ToString();
    }

    /// <summary>
    /// 是否能买得起
    /// </summary>
    private void CheckAffordable(int maxBuyAmount)
    {
        // A cap of zero disables the slider and every step button and sets the amount to 0, which
        // the select button then rejects.
        if (maxBuyAmount == 0)
        {
            _buySlider.enabled = false;
            BuyAmount = 0;
            _buySlider.value = 0;
            _plusButton.enabled = false;
            _minusButton.enabled = false;
            _plus10Button.enabled = false;
            _plus100Button.enabled = false;
            _maxButton.enabled = false;
            return;
        }
        _buySlider.enabled = true;
        BuyAmount = 1;
        _plusButton.enabled = true;
        _minusButton.enabled = true;
        _plus10Button.enabled = true;
        _plus100Button.enabled = true;
        _maxButton.enabled = true;
    }

    /// <summary>
    /// 清空物品信息
    /// </summary>
    private void ClearItemInfo()
    {
        // Raises the change event only if the amount was not already 1.
        BuyAmount = 1; 
        _maxBuyAmount = 0;
        _curItemPrice = 0;
        // The item is reset with default rather than null.
        _selectedItem = default;
        _selectedItemDetail = null;
        _itemNameText.text = "";
        _itemPriceText.text = "0";
        _itemTotalPriceText.text = "0";
        _itemTypeText.text = "";
        _itemOwnNumberText.text = "";
        _itemIconComp.GetChild("icon").asLoader.url = null;
    }


}
