/*
 * Quest condition met once the summed gold gain reaches "Amount". Gains arrive through
 * UpdateProgress and are summed as doubles with no cap.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 获得 X 金币任务
/// </summary>
public class GainGoldTask : TaskInstance
{
	// 需获金额
	[JsonProperty]
    private double _targetAmount;
	// 当前获金额
	[JsonProperty]
    private double _currentAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        // The float parameter is truncated to int before it is stored as a double, so 1500.7
        // becomes 1500.
        _targetAmount = param.TryGetValue("Amount", out float amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _targetAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (progress.TryGetValue("Amount", out var amount))
        {
            // The "Amount" value must be boxed as a double; unboxing a boxed int this way throws
            // InvalidCastException.
            var num = (double)amount;
            _currentAmount += num;
        }
    }

    public override string GetText()
    {
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex),
            TextUtil.FormatNumberWithCommas(_targetAmount)) + $"({_currentAmount}/{_targetAmount})";
    }
}
