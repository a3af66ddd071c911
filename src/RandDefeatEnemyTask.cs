/*
 * Quest condition that picks one target enemy and one needed amount at random from numbered
 * parameters at setup. It then counts matching ids in each reported list of defeated enemies,
 * capped at the needed amount.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 随机击败敌人任务
/// </summary>
public class RandDefeatEnemyTask : TaskInstance
{
	// 目标敌人
	[JsonProperty]
    private int _targetIndex;
	// 需击败数量
	[JsonProperty]
    private int _neededAmount;
	// 当前击败数量
	[JsonProperty]
    private int _currentAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        var indexs = new List<int>();
        var amounts = new List<int>();

        // Keys Index1, Index2 and onward are read in order up to Index99, stopping at the first
        // missing number. So Index1 and Index3 without Index2 yield only Index1.
        for (int i = 1; i < 100; i++)
        {
            string key = string.Format("Index{0}", i);
            if (!param.TryGetValue(key, out var ind))
            {
                break;
            }

            indexs.Add((int)ind);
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

        // The enemy and the amount are drawn independently. Unity's integer Random.Range excludes
        // its upper bound, so r covers every list position. An empty list leaves the field at its
        // prior value.
        if (indexs.Count > 0)
        {
            int r = Random.Range(0, indexs.Count);
            _targetIndex = indexs[r];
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

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (!progress.TryGetValue("EnemyId", out var ids)) return;

        var enemyIds = (List<int>)ids;
        // Every occurrence counts, so [5, 5, 8] with target 5 adds 2.
        _currentAmount += enemyIds.Count(id => id == _targetIndex);
        _currentAmount = Mathf.Min(_currentAmount, _neededAmount);
    }

    public override string GetText()
    {
        string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var ins = LubanManager.Instance.GetCharacterDetail(_targetIndex);
        string name = LanguageManager.Instance.GetText(ins.NameKey);
        string baseText = string.Format(format, name, _neededAmount.ToString());
        return baseText + string.Format(" ({0}/{1})", _currentAmount, _neededAmount);
    }
}
