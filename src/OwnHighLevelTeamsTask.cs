/*
 * Quest condition that needs "Amount" teams whose average member level is at least "MinLevel".
 * GetQualifyingTeamCount does the scan. GetCompleteness calls it until it succeeds and then
 * latches _isCompleted, while GetText runs it again to show the live count beside the target.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// 有 X 个编队成员平均等级至少为 Y的编队任务
/// </summary>
public class OwnHighLevelTeamsTask : TaskInstance
{
    // 需求编队数量
    [JsonProperty]
    private int _targetAmount;

    // 目标等级
    [JsonProperty]
    private int _targetLevel;

    public override void SetParam(int index, Dictionary<string, float> param)
    {
        TaskIndex = index;
        _targetAmount = param.TryGetValue("Amount", out float amount) ? (int)amount : 0;
        _targetLevel = param.TryGetValue("MinLevel", out float level) ? (int)level : 0;
    }

    /// <summary>
    /// 计算当前满足条件的编队数量
    /// </summary>
    private int GetQualifyingTeamCount()
    {
        var teamDict = FighterManager.Instance.GetAllTeam();
        if (teamDict == null) return 0;

        int count = 0;

        foreach (var (id, team) in teamDict)
        {
            // Null teams and null member lists are skipped, not counted as failing.
            if (team == null || team.TeamMembersId == null)
                continue;

            int totalLevel = 0;
            int validMemberCount = 0;

            foreach (var memberId in team.TeamMembersId)
            {
                // Ids that do not resolve to a fighter are left out of both the sum and the
                // divisor.
                var member = FighterManager.Instance.GetFighter(memberId);
                if (member != null)
                {
                    totalLevel += member.Level;
                    validMemberCount++;
                }
            }

            // Dividing as double keeps fractions: levels 10 and 11 average 10.5, which meets
            // MinLevel 10. A team with no resolved members is never counted.
            if (validMemberCount > 0 && (double)totalLevel / validMemberCount >= _targetLevel)
            {
                count++;
            }
        }

        return count;
    }

    public override bool GetCompleteness()
    {
        if (_isCompleted) return true;

        int qualifying = GetQualifyingTeamCount();
        _isCompleted = qualifying >= _targetAmount;
        return _isCompleted;
    }

    public override void UpdateProgress(Dictionary<string, object> progress) { }

    public override string GetText()
    {
        int current = GetQualifyingTeamCount();
        return string.Format(
            LanguageManager.Instance.GetText("Quest/Condition/" + TaskIndex),
            _targetAmount,
            _targetLevel
        ) + $" ({current}/{_targetAmount})";
    }
}
