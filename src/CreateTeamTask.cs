/*
 * Quest condition that needs at least "Amount" teams containing a fighter. GetCompleteness scans
 * FighterManager's teams on each call until it succeeds, then the inherited _isCompleted flag
 * skips further scans.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 创建至少 X 编队任务
/// </summary>
public class CreateTeamTask : TaskInstance
{
    // 目标编队数量
    [JsonProperty]
    private int _targetAmount;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetAmount = param.TryGetValue("Amount", out float amount) ? (int)amount : 0;
    }

    public override bool GetCompleteness()
    {
        if (_isCompleted)
            return true;

        Dictionary<string, FighterTeam> teamDict = FighterManager.Instance.GetAllTeam();
        int cnt = 0;

        // A team counts once, on its first member id that resolves to a fighter, and the break
        // stops it being counted per member. Example: teams [a, b] and [missing] give cnt 1.
        foreach (var (id, team) in teamDict)
        {
            foreach (var memberId in team.TeamMembersId)
            {
                if (FighterManager.Instance.GetFighter(memberId) != null)
                {
                    cnt += 1;
                    break;
                }
            }
        }

        _isCompleted = cnt >= _targetAmount;
        return _isCompleted;
    }

    public override void UpdateProgress(Dictionary<string, object> progress)
    {

    }

    public override string GetText()
    {
        return string.Format(LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex), _targetAmount);
    }
}
