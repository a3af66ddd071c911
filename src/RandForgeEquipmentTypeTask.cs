/*
 * Quest condition that picks a random equipment type and needed amount from numbered "Type" and
 * "Amount" parameters. It then adds one for each reported forge of that type until the target is
 * reached.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 在村庄装备铁匠铺打造特定装备任务
/// </summary>
public class RandForgeEquipmentTypeTask : TaskInstance
{
	// 目标类
	[JsonProperty]
    private int _equipmentType;
	// 需打造数量
	[JsonProperty]
    private int _neededAmount;
	// 当前打造数量
	[JsonProperty]
    private int _currentAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        var types = new List<int>();
        var amounts = new List<int>();

        // Type1 through Type99 are read until the first gap, and amounts the same way. Each list
        // is drawn from independently.
        for (int i = 1; i < 100; i++)
        {
            string key = string.Format("Type{0}", i);
            if (!param.TryGetValue(key, out var type))
            {
                break;
            }

            types.Add((int)type);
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

        if (types.Count > 0)
        {
            int r = Random.Range(0, types.Count);
            _equipmentType = types[r];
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

        if (param.TryGetValue("Type", out var Type))
        {
            // Type 0 accepts any reported forge; otherwise the boxed "Type" must be an int equal
            // to the picked type. Each matching call adds exactly one.
            if (_equipmentType == 0 || (int)Type == _equipmentType)
                _currentAmount++;
        }
    }

    public override string GetText()
    {
        // The type is used as an "Equip/" text key, so type 2 reads "Equip/2".
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), 
            LanguageManager.Instance.GetText("Equip/" + _equipmentType.ToString()), _neededAmount) 
            + $" ({_currentAmount}/{_neededAmount})";
    }
}
