/*
 * Quest condition met when the team chosen by "Index" has every member slot filled by an existing
 * fighter. Once true, the result is latched into the inherited _isCompleted flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 特定编队满员任务
/// </summary>
public class MaxOutTeamTask : TaskInstance
{
    // 目标编队
    [JsonProperty]
    private int _targetTeam;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetTeam = param.TryGetValue("Index", out float target) ? (int)target : 0;
    }

    public override bool GetCompleteness()
    {
        if (_isCompleted)
            return true;

        // Team keys are zero-based strings while the parameter is one-based, so Index 1 looks up
        // team "0".
        var team = FighterManager.Instance.GetTeam((_targetTeam - 1).ToString());
        bool maxOut = true;
        if (team == null)
            return false;

        foreach (var member_id in team.TeamMembersId)
        {
            // An empty id, or an id with no fighter, marks the team as not full and stops the
            // scan.
            if (member_id != "")
            {
                var member = FighterManager.Instance.GetFighter(member_id);
                if (member != null) continue;
                maxOut = false;
                break;
            }

            maxOut = false;
            break;
        }

        _isCompleted = maxOut;
        return maxOut;
    }

    public override void UpdateProgress(Dictionary<string, object> progress) { }

    public override string GetText()
    {
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _targetTeam);
    }
}
