/*
 * Quest condition met once the chosen building type reaches the "Level" parameter. The level is
 * read live from player data, so UpdateProgress tracks nothing, and the text fills in the
 * building's localized name and target level.
 */
using System.Collections.Generic;
using cfg.Camp;
using Newtonsoft.Json;

/// <summary>
/// 升级 X 类 Y 级建筑任务
/// </summary>
public class UpgradeStructureTask : TaskInstance
{
	// 建筑目标
	[JsonProperty]
    private BuildingType _buildingIndex;
	// 需达成等级
	[JsonProperty]
    private int _targetLevel;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        // A missing "Building" key gives type 0 and a missing "Level" gives 0. The float level is
        // truncated, so 3.9 becomes 3.
        _buildingIndex = (BuildingType)(param.TryGetValue("Building", out float buildingIndex) ? (int)buildingIndex : 0);
        _targetLevel = param.TryGetValue("Level", out float targetLevel) ? (int)targetLevel : 0;
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.GetBuildingLevel(_buildingIndex) >= _targetLevel;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {

    }

    public override string GetText()
    {
        string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        string targetName = LanguageManager.Instance.GetText("Building/" + _buildingIndex.ToString());
        return string.Format(format, targetName, _targetLevel);
    }
}
