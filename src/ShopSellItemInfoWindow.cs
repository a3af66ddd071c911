/*
 * Runs a popup for picking how many of one selected item or piece of equipment to sell. ShowWindow
 * opens the popup, and SetInfo stores the selection, fills the texts and icon, and enables or
 * disables every control through CheckAffordable. Every change to the amount goes through the
 * SellAmount setter, which raises OnSellAmountChanged so the slider position, the amount label and
 * the total price stay in step. The slider and the +1, −1, +10, +100 and Max buttons all clamp
 * against _maxSellAmount. The select button hands the detail, type and amount to OnAddToSell, then
 * clears the state and hides the popup.
 */
using System;
using System.Linq;
using cfg.Prop;
using FairyGUI;
using UnityEngine;


public class ShopSellItemInfoWindow : Window
{
    public GComponent menu;
    private GSlider _sellSlider;
    private GTextField _sellAmountText;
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
    
    private double _sellAmount;
    private double _maxSellAmount;
    private int _curItemSellPrice; 
    private object _selectedDetail; // 当前选中的详情（Item或Equipment）
    private SellableType _selectedType; // 当前选中的物品类型
    
    /// <summary>
    /// Handlers run in the order InitComponent subscribes them: slider position, then amount text,
    /// then total price.
    /// </summary>
    private event Action<double> OnSellAmountChanged;

    /// <summary>
    /// Assigned by the owner, which receives the selected detail, its type and the chosen amount
    /// when the select button is clicked.
    /// </summary>
    public Action<object, SellableType, double> OnAddToSell { get; set; }

    public enum SellableType
    {
        Item,       // 消耗品
        Equipment   // 装备
    }

    public ShopSellItemInfoWindow(GComponent comp)
    {
        menu = comp;
        InitComponent();
    }
    
    private void InitComponent()
    {
        _sellSlider = menu.GetChild("BuySlider").asSlider;
        _sellSlider.onChanged.Add(OnSliderChanged);
        _sellAmountText = _sellSlider?.GetChild("grip").asButton?.GetChild("Text_Amount").asTextField;
        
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
        
        // Stops clicks inside the popup from bubbling up to click handlers on parent components.
        menu.onClick.Add((context) =>
        {
            context.StopPropagation();
        });
        
        OnSellAmountChanged += UpdateSlider;
        OnSellAmountChanged += UpdateSellAmountText;
        OnSellAmountChanged += UpdateItemTotalPrice;
    }

    public void ShowWindow(object detail, SellableType type, double maxAmount, int sellPrice, string name, string desc, GComponent parent = null)
    {
        GRoot.inst.ShowPopup(menu, parent);
        // The slider is reset and the amount set to 1 before SetInfo. The event is then raised
        // explicitly because the setter skips unchanged values, and the slider, text and total
        // must reflect the new stock and price.
        _sellSlider.value = 0;
        SellAmount = 1;
        SetInfo(detail, type, maxAmount, sellPrice, name, desc);
        OnSellAmountChanged?.Invoke(_sellAmount);
    }

    public void HideWindow()
    {
        // The state is cleared even when the popup is already hidden.
        if (menu != null && menu.visible)
        {
            GRoot.inst.HidePopup(menu);
        }
    
        ClearItemInfo();
    }

    public void SetInfo(object detail, SellableType type, double maxAmount, int sellPrice, string name, string desc)
    {
        _selectedDetail = detail;
        _selectedType = type;
        _maxSellAmount = maxAmount;
        _curItemSellPrice = sellPrice;

        _itemNameText.text = name;
        _itemDescText.text = desc;
        _itemPriceText.text = sellPrice.ToString();

        // Only consumables get an icon and rarity frame; equipment gets empty type and owned-count
        // texts.
        if (type == SellableType.Item)
        {
            var itemDetail = (ItemDetail)detail;
            UIUtils.SetIcon(_itemIconComp.GetChild("icon").asLoader, itemDetail);
            UIUtils.SetRare(_itemIconComp, true, itemDetail.Rare);
        }
        else
        {
            _itemTypeText.text = "";
            _itemOwnNumberText.text = "";
        }

        switch (type)
        {
            case SellableType.Item:
                // For items, UIUtils rewrites the name and description set above. The type text
                // comes from the key "Item/Type" plus the item's type, and the owned count is read
                // from ItemManager and formatted by FormatNumberToKm.
                ItemDetail itemDetail = (ItemDetail)detail;
                UIUtils.SetTitle(_itemNameText, itemDetail);
                UIUtils.SetDesc(_itemDescText, itemDetail);
                _itemTypeText.text = LanguageManager.Instance.GetText("Item/Type" + itemDetail.Type);
                _itemOwnNumberText.text = LanguageManager.Instance.GetText("Item/Own") +
                                          TextUtil.FormatNumberToKm(ItemManager.Instance
                                              .GetMaterialQuantity(itemDetail.Id));
                break;
        }

        // CheckAffordable resets the amount and toggles the controls. The groups then recompute
        // their bounds because the text lengths have just changed.
        CheckAffordable(_maxSellAmount);
        _groupText.EnsureBoundsCorrect();
        _groupAll.EnsureBoundsCorrect();
    }
    
    private double SellAmount
    {
        get => _sellAmount;
        set
        {
            // Repeated values raise no event, so listeners only run on a real change.
            if (_sellAmount == value)
            {
                return;
            }
            _sellAmount = value;
            OnSellAmountChanged?.Invoke(_sellAmount);
        }
    }
    
    /// <summary>
    /// The slider value is read as a 0–100 percentage of the stock. For example, with a max of 37
    /// and a value of 50, floor(0.5 × 37) = 18. Setting the amount then snaps the slider through
    /// UpdateSlider to 18/37 × 100 ≈ 48.6. With no stock, the slider input is ignored.
    /// </summary>
    private void OnSliderChanged(EventContext context)
    {
        if (context.sender is not GSlider slider)
        {
            return;
        }
        if (_maxSellAmount <= 0)
        {
            return;
        }
        SellAmount = Math.Floor(slider.value / 100 * _maxSellAmount);
        // The far left still yields 1, so the slider can never select zero.
        if (SellAmount < 1) SellAmount = 1;
    }
    
    private void OnPlusButtonClicked(EventContext context)
    {
        // Clamped to the stock. For example, with an amount of 100 and a max of 100, the amount
        // stays 100.
        SellAmount = Math.Min(SellAmount + 1, _maxSellAmount);
    }

    private void OnMinusButtonClicked(EventContext context)
    {
        // Never drops below 1, even when the stock is 0.
        SellAmount = Math.Max(1, SellAmount - 1);
    }

    private void OnPlus10ButtonClicked(EventContext context)
    {
        SellAmount = Math.Min(SellAmount + 10, _maxSellAmount);
    }

    private void OnPlus100ButtonClicked(EventContext context)
    {
        SellAmount = Math.Min(SellAmount + 100, _maxSellAmount);
    }

    private void OnMaxButtonClicked(EventContext context)
    {
        SellAmount = _maxSellAmount;
    }

    private void OnSelectButtonClicked(EventContext context)
    {
        // Rejects a missing selection and an amount of 0, which CheckAffordable sets when there is
        // no stock.
        if (_selectedDetail == null || SellAmount <= 0)
        {
            Debug.LogError("未选中物品或出售数量无效。");
            return;
        }

        // Invoked before ClearItemInfo, which nulls the detail and resets the amount.
        OnAddToSell?.Invoke(_selectedDetail, _selectedType, SellAmount);

        ClearItemInfo();
        HideWindow();
    }

    private void UpdateSlider(double value)
    {
        if (_maxSellAmount <= 0)
        {
            _sellSlider.value = 0;
            return;
        }
        
        // Converts the amount back to a percentage. For example, 25 of 200 gives 0.125, shown as
        // 12.5.
        var percent = (float)value / _maxSellAmount;
        _sellSlider.value = percent * 100;
    }

    private void UpdateSellAmountText(double value)
    {
        _sellAmountText.text = "x" + value;
    }

    private void UpdateItemTotalPrice(double currentSellAmount)
    {
        // The amount is cast to long before multiplying, so the total uses 64-bit arithmetic. For
        // example, 3 × 50 shows 150.
        var sellPrice = (long)currentSellAmount * _curItemSellPrice;
        _itemTotalPriceText.text = sellPrice.ToString();
    }

    private void CheckAffordable(double maxSellAmount)
    {
        // Only an exactly zero stock disables the controls. The amount becomes 0, so the select
        // guard also rejects.
        if (maxSellAmount == 0)
        {
            _sellSlider.enabled = false;
            SellAmount = 0;
            _sellSlider.value = 0;
            _plusButton.enabled = false;
            _minusButton.enabled = false;
            _plus10Button.enabled = false;
            _plus100Button.enabled = false;
            _maxButton.enabled = false;
            _selectButton.enabled = false;
            return;
        }
        
        _sellSlider.enabled = true;
        // Any positive stock re-enables every control and restarts the amount at 1.
        SellAmount = 1;
        _plusButton.enabled = true;
        _minusButton.enabled = true;
        _plus10Button.enabled = true;
        _plus100Button.enabled = true;
        _maxButton.enabled = true;
        _selectButton.enabled = true;
    }
    
    private void ClearItemInfo()
    {
        // The amount is reset first, while the old stock is still stored, so the triggered slider
        // update does not see a max of 0.
        SellAmount = 1;
        _maxSellAmount = 0;
        _curItemSellPrice = 0;
        _selectedDetail = null;
        _selectedType = default;
        
        _itemNameText.text = "";
        _itemPriceText.text = "0";
        _itemTotalPriceText.text = "0";
        
        _itemTypeText.text = "";
        _itemOwnNumberText.text = "";
        
        // A null url empties the icon loader.
        _itemIconComp.GetChild("icon").asLoader.url = null;
    }
}
