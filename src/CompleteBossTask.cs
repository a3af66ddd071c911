/*
 * Quest condition met once a configured stage's boss is cleared. SetParam stores the stage id,
 * completion is read live from player data, and the text fills the chapter name into a localized
 * condition string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;


public class CompleteBossTask : TaskInstance
{
    
    [JsonProperty]
    private int _stageId;
    
    public override void SetParam(int index,Dictionary<string, float> param)
    {
        TaskIndex = index;
        // Throws if Stage is missing; the float value is truncated to an int.
        _stageId = (int)param["Stage"];
    }
    
    public override bool GetCompleteness()
    {
        return PlayerDataManager.Instance.GetStageBossCompleteState(_stageId);
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
 
    }
    
    public override string GetText()
    {
        var chapterCfg = LubanManager.Instance.GetChapterDetail(_stageId);
        var str = LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex);
        var name = LanguageManager.Instance.GetText(chapterCfg.NameKey);
        return string.Format(str,name?? "");
    }
}
