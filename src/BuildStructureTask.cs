/*
 * Quest condition met once the player has a building of the type given by the "Building"
 * parameter. Completion is read live from the player's building level, and the text fills the
 * building's localized name into the condition format.
 */
using System.Collections.Generic;
using cfg.Camp;
using Newtonsoft.Json;

/// <summary>
/// 建造 X 类
/// </summary>
public class BuildStructureTask : TaskInstance
{
	// 建筑目标
	[JsonProperty]
    private BuildingType _buildingIndex;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        // A missing "Building" key casts 0 to BuildingType.
        _buildingIndex = (BuildingType)(param.TryGetValue("Building", out float buildingIndex) ? (int)buildingIndex : 0);
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.GetBuildingLevel(_buildingIndex) >= 0;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {

    }

    public override string GetText()
    {
        string format = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        string targetName = LanguageManager.Instance.GetText("Building/" + _buildingIndex.ToString());
        return string.Format(format, targetName);
    }

}
