/*
 * Quest condition met once a configured stage's map is cleared. Completion is read live from
 * player data, and the text puts the chapter name into the localized condition string for this
 * task index.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


public class PassStageTask : TaskInstance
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
        return PlayerDataManager.Instance.GetMapClearState(_stageId);
    }

    /// <summary>
    /// Progress updates are ignored because completion is read live from player data.
    /// </summary>
    public override void UpdateProgress(Dictionary<string, object> progress)
    {
    }
    
    public override string GetText()
    {
        var chapterCfg = LubanManager.Instance.GetChapterDetail(_stageId);
        var str = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var name = LanguageManager.Instance.GetText(chapterCfg.NameKey);
        return string.Format(str, name ?? "");
    }
}
