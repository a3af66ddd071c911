/*
 * Quest condition that counts defeated enemy minions of one summon effect. SetParam finds the
 * summon effect id from the target character's ability skill. UpdateProgress adds matches from
 * each battle record's minion list, and GetText shows the target character's name with a capped
 * progress counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// 击败特定子敌人任务
/// </summary>
public class DefeatClassSummonTask : TaskInstance
{
    // 目标项
    [JsonProperty]
    private int _targetIndex;
    // 需击败数量
    [JsonProperty]
    private int _neededAmount;
    // 当前击败数量
    [JsonProperty]
    private int _currentAmount;

    // 随从目标
    [JsonProperty]
    private int _minionTarget;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetIndex = param.TryGetValue("Index", out float target) ? (int)target : 0;
        _neededAmount = param.TryGetValue("Amount", out float amount) ? (int)amount : 0;

        // Ids -1 and 0 skip the lookup, so _minionTarget is left unchanged.
        if (_targetIndex != -1 && _targetIndex != 0)
        {
            var charDetail = LubanManager.Instance.GetCharacterDetail(_targetIndex);
            var skillDetail = LubanManager.Instance.GetSkillDetail(charDetail.AbiSkill);

            // If several skill entries are Summon effects, the last one's EffectID wins.
            foreach (var item in skillDetail.SkillParam)
            {
                if (item.EffectType == (int)SkillEffectType.Summon)
                {
                    _minionTarget = item.Param["EffectID"];
                }
            }
        }

        _currentAmount = 0;
    }

    public override bool GetCompleteness()
    {
        return _currentAmount >= _neededAmount;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (!progress.TryGetValue("Record", out var record)) return;
        // The "Record" value must be a BattleRecord. Each id in EnemyMinionList that equals
        // _minionTarget adds one, so [7, 7, 3] with target 7 adds 2.
        var enemy_minions = ((BattleRecord)record).EnemyMinionList;
        _currentAmount += enemy_minions.Count(id => id == _minionTarget);
        // Capping at _neededAmount keeps the shown counter from passing the target.
        _currentAmount = Math.Min(_currentAmount, _neededAmount);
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
