/*
 * Quest condition that picks a random needed amount from Amount1 onward, stopping at the first
 * missing key. It then sums reported experience spending, capped at that amount.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 消耗经验任务
/// </summary>
public class RandUseExperienceTask : TaskInstance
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

        // With no Amount keys, _neededAmount keeps its prior value, and a value of 0 completes at
        // once.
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
            // The "Amount" value must be boxed as a double. Fractional spending adds up, so 2.5
            // and 3.5 reach a target of 6.
            _currentAmount += (double)amount;
            _currentAmount = Math.Min(_currentAmount, _neededAmount);
        }
    }

    public override string GetText()
    {
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex),
            _neededAmount.ToString()) + $" ({_currentAmount}/{_neededAmount})";
    }
}
