/*
 * Quest condition met after enough progress ticks in one stage. SetParam reads "Stage" and
 * "Duration", UpdateProgress counts ticks, and GetText fills in the chapter's area, section and
 * wanted minutes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 在特定关卡停留特定时间任务
/// </summary>
public class ExploreStageWithDurationTask : TaskInstance
{
	// 目标关卡
	[JsonProperty]
    private int _targetStage;
	// 需求时长
	[JsonProperty]
    private int _wantedMinutes;
	// 当前已停留时长
	[JsonProperty]
    private int _curMinutes;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetStage = param.TryGetValue("Stage", out float stage) ? (int)stage : 0;
        _wantedMinutes = param.TryGetValue("Duration", out float duration) ? (int)duration : 0;

        _curMinutes = 0;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {
        if (progress.TryGetValue("Stage", out var stage) && (int)stage == _targetStage)
        {
            // Each call with a matching "Stage" adds one minute, so the count tracks calls, not
            // measured time. It is not capped, so the shown counter can pass the target.
            _curMinutes++;
        }
    }

    public override bool GetCompleteness()
    {
        return _curMinutes >= _wantedMinutes;
    }

    public override string GetText()
    {
        var chapter = LubanManager.Instance.GetChapterDetail(_targetStage);
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex),
            chapter.Area, chapter.Section, _wantedMinutes) + $"({_curMinutes}/{_wantedMinutes})";
    }
}
