/*
 * Quest condition that counts defeated enemies whose character Role equals the "Type" parameter.
 * Each UpdateProgress call reads a list of enemy ids, looks up each id's role and adds matches,
 * capped at the needed amount.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 击败主职业敌人任务
/// </summary>
public class DefeatMainClassEnemyTask : TaskInstance
{
	// 目标职业
	[JsonProperty]
    private int _targetType;
	// 需击败数量
	[JsonProperty]
    private int _neededAmount;
	// 当前击败数量
	[JsonProperty]
    private int _currentAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetType = param.TryGetValue("Type", out float type) ? (int)type : 0;
        _neededAmount = param.TryGetValue("Amount", out float amount) ? (int)amount : 0;
        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (!progress.TryGetValue("EnemyId", out var ids)) return;
        // The "EnemyId" value must be a List<int>; another type throws InvalidCastException.
        var enemy_ids = (List<int>)ids;
        foreach (var id in enemy_ids)
        {
            // Ids -1 and 0 are skipped before the character lookup.
            if (id == -1 || id == 0) continue;

            if (LubanManager.Instance.GetCharacterDetail(id).Role == _targetType)
            {
                _currentAmount++;
            }
        }

        _currentAmount = Math.Min(_currentAmount, _neededAmount);
    }

    public override string GetText()
    {
        string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        // The displayed name comes from character id _targetType * 100 + 1, so type 3 reads
        // character 301.
        var ins = LubanManager.Instance.GetCharacterDetail(_targetType * 100 + 1);
        string name = LanguageManager.Instance.GetText(ins.NameKey);
        string baseText = string.Format(format, name, _neededAmount.ToString());
        return baseText + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
    }
}
