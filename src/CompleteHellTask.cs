/*
 * Quest condition met once a configured stage's hell mode is cleared. Completion is read live from
 * player data, and the text puts the chapter name into the localized condition string for this
 * task index.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


public class CompleteHellTask : TaskInstance
{

    [JsonProperty]
    private int _stageId;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _stageId = (int)param["Stage"];
    }

    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.GetStageHellCompleteState(_stageId);
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
    }
    
    public override string GetText()
    {
        var chapterCfg = LubanManager.Instance.GetChapterDetail(_stageId);
        var str = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var name = LanguageManager.Instance.GetText(chapterCfg.NameKey);
        // A null localized name is formatted as an empty string.
        return string.Format(str, name ?? "");
    }
}
