/*
 * Quest condition met once reported gold spending reaches "Amount". Each report is added as an int
 * and clamped to the target.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 消耗 X 金币任务
/// </summary>
public class UseGoldTask : TaskInstance
{
	// 需消耗金额
	[JsonProperty]
    private int _targetAmount;
	// 当前消耗金额
	[JsonProperty]
    private int _currentAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetAmount = param.TryGetValue("Amount", out float amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _targetAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        // Reports after completion are ignored, so the counter stays at the target.
        if (_currentAmount >= _targetAmount)
            return;

        if (progress.TryGetValue("Amount", out var amount))
        {
            // The "Amount" value must be boxed as an int. Spending 700 then 500 toward 1000 leaves
            // 1000.
            _currentAmount += (int)amount;
            _currentAmount = Math.Min(_currentAmount, _targetAmount);
        }
    }

    public override string GetText()
    {
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex),
            _targetAmount) + $"({_currentAmount}/{_targetAmount})";
    }
}
