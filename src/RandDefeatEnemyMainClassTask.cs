/*
 * Quest task that asks for a number of kills of enemies with one character role. SetParam draws
 * the target role and the needed amount at random from the configured lists and resets progress.
 * UpdateProgress counts the ids in the "EnemyId" list whose role matches, capped at the needed
 * amount, and GetCompleteness and GetText read the three fields that JsonProperty saves.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 随机击败主职业敌人任务
/// </summary>
public class RandDefeatEnemyMainClassTask : TaskInstance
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

    /// <summary>
    /// The role is drawn from "Type1", "Type2"... and the amount from "Amount1", "Amount2"...,
    /// each read up to the first gap.
    /// </summary>
    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        var types = new List<int>();
        var amounts = new List<int>();

        // Keys run from 1 to 99 at most; with Type1, Type2 and Type4, only the first two are read.
        for (int i = 1; i < 100; i++)
        {
            if (!param.TryGetValue(string.Format("Type{0}", i), out var type))
            {
                break;
            }

            types.Add((int)type);
        }

        for (int i = 1; i < 100; i++)
        {
            if (!param.TryGetValue(string.Format("Amount{0}", i), out var am))
            {
                break;
            }

            amounts.Add((int)am);
        }

        // With no types the role keeps its old value (0 on a new task).
        if (types.Count > 0)
        {
            // The upper bound of the int Range is exclusive, so each listed role is equally
            // likely.
            _targetType = types[UnityEngine.Random.Range(0, types.Count)];
        }

        if (amounts.Count > 0)
        {
            _neededAmount = amounts[UnityEngine.Random.Range(0, amounts.Count)];
        }

        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        // A needed amount of 0 is complete at once.
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (!progress.TryGetValue("EnemyId", out var ids)) return;
        // The value must be a List<int>; any other type throws here.
        var enemyIds = (List<int>)ids;
        foreach (var id in enemyIds)
        {
            // Ids -1 and 0 are skipped without a lookup.
            if (id == -1 || id == 0) continue;

            if (LubanManager.Instance.GetCharacterDetail(id).Role == _targetType)
            {
                _currentAmount++;
            }
        }

        // Capped, so the text never shows more kills than needed, such as 7/5.
        _currentAmount = Math.Min(_currentAmount, _neededAmount);
    }

    public override string GetText()
    {
        string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        // The role's base class (role x 100 + 1) names the target.
        var ins = LubanManager.Instance.GetCharacterDetail(_targetType * 100 + 1);
        string name = LanguageManager.Instance.GetText(ins.NameKey);
        string baseText = string.Format(format, name, _neededAmount.ToString());
        // Appends the progress, as " (3/5)".
        return baseText + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
    }
}
