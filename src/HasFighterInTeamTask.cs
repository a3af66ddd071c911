/*
 * Quest condition met when any team holds a fighter whose Type, as an int, equals the "Index"
 * parameter. GetCompleteness scans all teams until it finds a match, then sets the inherited
 * _isCompleted flag. UpdateProgress does nothing because the state is read live.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 任意编队中包含X战斗者任务
/// </summary>
public class HasFighterInTeamTask : TaskInstance
{
    // 目标战斗者类型
    [JsonProperty]
    private int _targetIndex;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetIndex = param.TryGetValue("Index", out float target) ? (int)target : 0;
    }

    public override bool GetCompleteness()
    {
        if (_isCompleted)
            return true;

        Dictionary<string, FighterTeam> teamDict = FighterManager.Instance.GetAllTeam();
        foreach (var (id, team) in teamDict)
        {
            foreach (var memberId in team.TeamMembersId)
            {
                var member = FighterManager.Instance.GetFighter(memberId);
                // Member ids with no fighter are skipped.
                if (member == null) continue;

                if ((int)member.Type == _targetIndex)
                {
                    _isCompleted = true;
                    return true;
                }
            }
        }
        return false;
    }

    public override void UpdateProgress(Dictionary<string, object> progress) { }

    public override string GetText()
    {
        // The same _targetIndex value is used as a character id to fetch the displayed name.
        var target = LubanManager.Instance.GetCharacterDetail(_targetIndex);
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex),
            LanguageManager.Instance.GetText(target.NameKey));
    }
}
