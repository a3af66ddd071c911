/*
 * Quest condition that picks a random item type and needed amount from numbered "Type" and
 * "Amount" parameters. It then sums the bought quantities of matching items in each reported shop
 * cart until the target is reached.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 在商店购买特定类型物品任务
/// </summary>
public class RandShopPurchaseByTypeTask : TaskInstance
{
	// 目标物品类型
	[JsonProperty]
    private int _itemType;
	// 需求数量
	[JsonProperty]
    private int _neededAmount;
	// 当前获取数量
	[JsonProperty]
    private int _currentAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        var types = new List<int>();
        var amounts = new List<int>();

        // Type1 through Type99 are read until the first missing key. Amounts are read the same way
        // and drawn independently.
        for (int i = 1; i < 100; i++)
        {
            string key = string.Format("Type{0}", i);
            if (!param.TryGetValue(key, out var type))
            {
                break;
            }

            types.Add((int)type);
        }

        for (int i = 1; i < 100; i++)
        {
            string key = string.Format("Amount{0}", i);
            if (!param.TryGetValue(key, out var am))
            {
                break;
            }

            amounts.Add((int)am);
        }

        if (types.Count > 0)
        {
            int r = Random.Range(0, types.Count);
            _itemType = types[r];
        }

        if (amounts.Count > 0)
        {
            int r = Random.Range(0, amounts.Count);
            _neededAmount = amounts[r];
        }

        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> param)
    {
        if (_currentAmount >= _neededAmount)
            return;

        if (param.TryGetValue("Cart", out var cart))
        {
            // The "Cart" value must be a Dictionary<cfg.Shop.ShopDetail, int> that maps each shop
            // entry to its bought count.
            foreach (var (key, value) in (Dictionary<cfg.Shop.ShopDetail, int>) cart)
            {
                var shopDetail = key;
                int count = value;

                int tableId = shopDetail.TableId;
                
                // The item's table Type is shifted up by 3 before the compare, so item type 1
                // matches a picked type of 4, and a picked type of 0 accepts every item.
                // Quantities are added with no cap, so one cart can push the count past the
                // target.
                if ((int)LubanManager.Instance.GetItemDetail(tableId).Type + 3 == _itemType || _itemType == 0)
                {
                    _currentAmount += count;
                }
            }
        }
    }

    public override string GetText()
    {
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), 
            LanguageManager.Instance.GetText("Equip/" + _itemType.ToString()), _neededAmount) 
            + $" ({_currentAmount}/{_neededAmount})";
    }
}
