/*
 * Holds the fighter roster keyed by id and the teams keyed by a team-number string; ExploreManager
 * reaches a team by calling ToString on its integer team index. Most mutators raise
 * RefreshCharacter or RefreshTeam so views redraw. The cleanup methods keep team slots consistent
 * with the roster by blanking member ids rather than removing slots. ExploreRewardData is a plain
 * snapshot of one deployment's rates, filled by ExploreManager.GetCachedReward.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExploreRewardData
{
    public double GoldReward;
    public double ExpReward;
    public double ExpBookReward;
    public List<ExploreRewardItem> MaterialRewards = new List<ExploreRewardItem>();
    public List<ExploreEquipReward> EquipRewards = new List<ExploreEquipReward>();
    public List<float> RarityWeights = new List<float>();
}

public class FighterManager : MonoBehaviour
{
    private static FighterManager _instance;
    private Dictionary<string, FighterObject> _fighterList;
    private List<FighterObject> _autoRecFighterList;
    /// <summary>
    /// Maps a team-number string to its team. Entries equal to the empty string in each
    /// TeamMembersId mark vacant slots.
    /// </summary>
    private Dictionary<string, FighterTeam> _teamList = new();

    private FighterManager()
    {
        // The roster dictionary is built here, so lookups work before SetAllFighters replaces it.
        _fighterList = new Dictionary<string, FighterObject>();
    }

    public static FighterManager Instance
    {
        get
        {
            // There is no scene search and no DontDestroyOnLoad here; if no instance is stored
            // yet, a new GameObject is created.
            if (_instance == null)
            {
                GameObject obj = new GameObject("FighterManager");
                _instance = obj.AddComponent<FighterManager>();
            }
            return _instance;
        }
    }

    public void AddFighter(FighterObject fighter)
    {
        _fighterList[fighter.id] = fighter;
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
    }

    public void RemoveFighter(FighterObject fighter)
    {
        // Equipment pointing at this fighter is released before the fighter leaves the roster.
        if (fighter.Weapon != null) fighter.Weapon.CurrentEquipFighterId = null;
        if (fighter.Armor != null) fighter.Armor.CurrentEquipFighterId = null;
        if (fighter.Accessory != null) fighter.Accessory.CurrentEquipFighterId = null;

        _fighterList.Remove(fighter.id);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
    }

    public FighterObject GetFighter(string index)
    {
        if (_fighterList.TryGetValue(index, out FighterObject fighter))
        {
            return fighter;
        }
        return null;

    }

    public void UpdateFighter(FighterObject fighter)
    {
        _fighterList[fighter.id] = fighter;
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
    }

    public Dictionary<string, FighterObject> GetAllFighters()
    {
        // Returns the live dictionary, so callers' changes go straight into the roster.
        return _fighterList;
    }
    public List<FighterObject> GetAutoRecruitFighters()
    {
        return _autoRecFighterList;
    }

    public void SetAllFighters(Dictionary<string, FighterObject> fighterList)
    {
        // The given dictionary is stored directly, not copied.
        _fighterList = fighterList;
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
    }
    public void SetAutoRecruitFighters(List<FighterObject> fighterList)
    {
        _autoRecFighterList = fighterList;
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
    }

    public void ClearFighters()
    {
        _fighterList.Clear();
    }



    /// <summary>
    /// 分队
    /// </summary>

    public Dictionary<string, FighterTeam> GetAllTeam()
    {
        return _teamList;
    }

    public void SetAllTeam(Dictionary<string, FighterTeam> fighterTeams)
    {
        _teamList = fighterTeams;
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
    }

    public void SetTeamMember(string teamNumber, FighterTeam team)
    {
        _teamList[teamNumber] = team;
    }

    public FighterTeam GetTeam(string teamNumber)
    {
        if (_teamList.ContainsKey(teamNumber))
        {
            return _teamList[teamNumber];
        }
        return null;
    }

    public List<string> GetTeamMemberIdList(string teamNumber)
    {
        if (!_teamList.TryGetValue(teamNumber, out FighterTeam team))
        {
            // Asking for an unknown team number creates and stores an empty team, so this getter
            // can grow _teamList.
            _teamList[teamNumber] = new FighterTeam();
            team = _teamList[teamNumber];
        }
        return team.TeamMembersId;
    }

    public void SetTeamMemberIdList(string teamNumber, List<string> memberIds)
    {
        // An unknown team number is ignored and no event fires.
        if (_teamList.TryGetValue(teamNumber, out FighterTeam team))
        {
            team.TeamMembersId = memberIds;
            EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
        }
    }
    public void ResetBattleTeamsToIdle()
    {
        foreach (FighterTeam team in _teamList.Values)
        {
            // Only teams in Battle state are reset; teams in Explore keep their state and
            // ShowTeamIndex.
            if (team.State == TeamState.Battle)
            {
                team.State = TeamState.Idle;
                team.ShowTeamIndex = -1;
            }
        }
    }

    /// <summary>
    /// 检查队伍是否有效（队伍存在且至少有一名成员不为空）
    /// </summary>
    /// <param name="teamNumber">队伍编号</param>
    /// <returns>队伍有效返回true，否则返回false</returns>
    public bool CheckValidTeam(string teamNumber)
    {
        FighterTeam team = GetTeam(teamNumber);
        if (team == null)
        {
            return false;
        }
        foreach (string memberId in team.TeamMembersId)
        {
            // The first member id that is not the empty string makes the team valid.
            if (memberId != "")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 扫描所有队伍成员列表，将未持有（已被清除）的武将ID清空为空字符串。
    /// 用于检测并清理失效编队引用。
    /// </summary>
    public void CleanInvalidFightersFromTeams()
    {
        bool changed = false;
        foreach (var team in _teamList.Values)
        {
            for (int i = 0; i < team.TeamMembersId.Count; i++)
            {
                string fid = team.TeamMembersId[i];
                if (!string.IsNullOrEmpty(fid) && !_fighterList.ContainsKey(fid))
                {
                    // The slot is blanked, not removed, so the other members keep their positions.
                    // RefreshTeam fires only if something changed.
                    team.TeamMembersId[i] = "";
                    changed = true;
                }
            }
        }
        if (changed)
        {
            EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
        }
    }

    /// <summary>
    /// 清空所有队伍引用的武将，并将所有武将的队伍状态重置为未上阵状态
    /// </summary>
    public void ClearAllTeamReference()
    {
        foreach (var fighter in _fighterList.Values)
        {
            // -1, -1 is the same pair the other methods here pass when a fighter leaves its team.
            fighter.AddToTeam(-1, -1);
        }
        foreach (var team in _teamList.Values)
        {
            for (int i = 0; i < team.TeamMembersId.Count; i++)
            {
                team.TeamMembersId[i] = "";
            }
        }
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
    }

    /// <summary>
    /// 将单个武将的队伍状态重置为未上阵状态
    /// </summary>
    /// <param name="fighterId">武将ID</param>
    public void CleanFighterTeamReference(string fighterId)
    {
        var fighter = GetFighter(fighterId);
        if (fighter != null)
        {
            fighter.AddToTeam(-1, -1);
        }
    }

    /// <summary>
    /// 校验所有队伍的费用是否超限，超限则移除高费武将直到合法为止。
    /// 逐个队伍独立计算（共用同一费用上限）。
    /// </summary>
    public void ValidateAllTeamsCost()
    {
        int costLimit = PlayerDataManager.Instance.GetTeamCost();
        foreach (var kv in _teamList)
        {
            var team = kv.Value;
            if (team == null) continue;

            int totalCost = team.TeamCostCalculate();
            // Teams already within the shared limit are skipped.
            if (totalCost <= costLimit) continue;

            // 收集所有有效成员的 (id, cost) 并按费用降序排列
            var membersWithCost = new List<(string id, int cost)>();
            foreach (string memberId in team.TeamMembersId)
            {
                if (string.IsNullOrEmpty(memberId)) continue;
                var fighter = GetFighter(memberId);
                if (fighter == null) continue;
                int cost = LubanManager.Instance.GetCharacterDetail(fighter.Type).Cost;
                membersWithCost.Add((memberId, cost));
            }
            // Descending cost order removes the most expensive member first. For example, with a
            // limit of 10 and costs 6, 4 and 3 (total 13), removing the 6 leaves 7 and the loop
            // stops.
            membersWithCost.Sort((a, b) => b.cost.CompareTo(a.cost));

            // 从高费开始移除，直到不超过费用上限
            foreach (var (memberId, _) in membersWithCost)
            {
                // The team's cost is asked again before every removal, so no more members are
                // blanked than needed.
                if (team.TeamCostCalculate() <= costLimit) break;
                int idx = team.TeamMembersId.IndexOf(memberId);
                if (idx >= 0)
                {
                    team.TeamMembersId[idx] = "";
                    var fighter = GetFighter(memberId);
                    if (fighter != null) fighter.AddToTeam(-1, -1);
                }
            }
        }
        // Both refresh events fire even when no team was over the limit.
        EventManager.Instance.InvokeEvent(EventType.RefreshTeam);
        EventManager.Instance.InvokeEvent(EventType.RefreshCharacter);
    }
}
