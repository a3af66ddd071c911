using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 通关战塔第 X 层
/// </summary>
public class TowerCompleteTask : TaskInstance
{
    [JsonProperty]
    private int _towerLevel;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        // A missing "Tower" key throws; the float value is truncated.
        _towerLevel = (int)param["Tower"];
    }

    public override bool GetCompleteness()
    {
        // Reads live tower progress: a floor below TowerProgress is cleared.
        return PlayerDataManager.Instance.GetTowerLevelState(_towerLevel) == 2;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
    }

    public override string GetText()
    {
        var str = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        return string.Format(str, _towerLevel);
    }
}
