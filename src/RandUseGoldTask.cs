/*
 * Quest condition that draws a random needed gold amount from Amount1 onward, stopping at the
 * first missing key. It then adds each reported gold spending until that amount is reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 消耗金币任务
/// </summary>
public class RandUseGoldTask : TaskInstance
{
	// 需消耗数量
	[JsonProperty]
    private int _neededAmount;
	// 当前消耗量
	[JsonProperty]
    private double _currentAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        var amounts = new List<int>();

        for (int i = 1; i < 100; i++)
        {
            string key = string.Format("Amount{0}", i);
            if (!param.TryGetValue(key, out var am))
            {
                break;
            }

            amounts.Add((int)am);
        }

        if (amounts.Count > 0)
        {
            int r = UnityEngine.Random.Range(0, amounts.Count);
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

        if (param.TryGetValue("Amount", out var amount))
        {
            // Unlike the experience task, the "Amount" value must be boxed as an int; a boxed
            // double throws InvalidCastException. The sum is stored as a double, but only whole
            // amounts are added.
            _currentAmount += (int)amount;
            // With the cap, spending 300 then 900 toward a target of 1000 shows 1000, not 1200.
            _currentAmount = Math.Min(_currentAmount, _neededAmount);
        }
    }

    public override string GetText()
    {
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex),
            _neededAmount.ToString()) + $" ({_currentAmount}/{_neededAmount})";
    }
}
