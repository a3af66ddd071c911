/*
 * Quest condition met while the player's Follower count is at least "Amount". Completion is read
 * live from player data on each call, so UpdateProgress tracks nothing and the result is not
 * latched.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 拥有 X 随从任务
/// </summary>
public class HasFollowerTask : TaskInstance
{
	// 需求数量
	[JsonProperty]
    private int _targetAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetAmount = param.TryGetValue("Amount", out float amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.PlayerData.Follower >= _targetAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {

    }

    public override string GetText()
    {
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _targetAmount);
    }

}
