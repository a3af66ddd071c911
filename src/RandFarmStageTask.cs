/*
 * Quest condition that picks a random stage and needed amount from numbered "Stage" and "Amount"
 * parameters. It then counts won, non-boss battles in that stage that reach the last entry of the
 * chapter's enemy list, and stops counting once the target is reached.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 在特定关卡击败Boss前的所有敌人任务
/// </summary>
public class RandFarmStageTask : TaskInstance
{
	// 目标关卡
	[JsonProperty]
    private int _stageId;
	// 需击败数量
	[JsonProperty]
    private int _neededAmount;
	// 当前击败数量
	[JsonProperty]
    private int _currentAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        var stages = new List<int>();
        var amounts = new List<int>();

        // Stage1 onward is read up to Stage99, stopping at the first missing key. Amounts are read
        // the same way and drawn independently.
        for (int i = 1; i < 100; i++)
        {
            string key = string.Format("Stage{0}", i);
            if (!param.TryGetValue(key, out var type))
            {
                break;
            }

            stages.Add((int)type);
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

        if (stages.Count > 0)
        {
            int r = Random.Range(0, stages.Count);
            _stageId = stages[r];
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
        
        // All four keys are required and checked in order. The boxed values must be int, bool,
        // bool and int, and short-circuiting means later keys are not read once a check fails.
        if (param.TryGetValue("Stage", out var Stage) && (int)Stage == _stageId &&
            param.TryGetValue("IsWin", out var IsWin) && (bool)IsWin &&
            param.TryGetValue("IsBoss", out var IsBoss) && (bool)IsBoss == false &&
            param.TryGetValue("StageIndex", out var StageIndex))
        {
            var chapter = LubanManager.Instance.GetChapterDetail((int)Stage);
            // Only the battle at the last index counts: with five entries in EnemyIDAndLevel,
            // StageIndex 4 adds one and indices 0 to 3 add nothing.
            if ((int)StageIndex == chapter.EnemyIDAndLevel.Count - 1)
                _currentAmount++;
        }
    }

    public override string GetText()
    {
        var chapter = LubanManager.Instance.GetChapterDetail(_stageId);
        string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        string name = LanguageManager.Instance.GetText(chapter.NameKey);
        string baseText = string.Format(format, name, _neededAmount.ToString());
        return baseText + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
    }
}
