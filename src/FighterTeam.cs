/*
 * Serializable team record holding member fighter ids, which are looked up through FighterManager
 * to compute total cost, total power and a display order by configured spawn point. Fighters not
 * found by id are skipped in both totals and placed first in the display order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using cfg.Fighter;

[Serializable]
public class FighterTeam
{
    // 己方队伍人数上限（战斗面板按槽位 0..3 统计伤害）
    public const int OWN_TEAM_SIZE = 4;

    public string id; // 队伍唯一编号
    public TeamState State;

    public List<string> TeamMembersId = new List<string>();
       
    // 显示所用的队伍id
    public int ShowTeamIndex;
    
    // 自动开始
    public bool AutoTrigger;

    // 玩家在战斗中装配的技能ID（-1表示未装配）
    public int PlayerSkillId = -1;

    // 构造函数
    public FighterTeam(int Id ,List<string> teamMembersId)
    {
       // The member list is stored by reference, so later changes to the caller's list also change
       // the team.
       id = Id.ToString();
       TeamMembersId = teamMembersId;
    }
    
    public FighterTeam()
    {
    }

    /// <summary>
    /// 按配置表中的 SpawnPoint 对队伍成员排序
    /// - 仅前端战斗时使用，方便前端按正确位置排布角色
    /// - 不会改变队伍本身 TeamMembersId 的顺序
    /// </summary>
    /// <returns>排序后的角色ID列表（备份）</returns>
    public List<string> SortFightersByPos()
    {
        // 先为每个成员计算一个 sortPos（必须为 float，不能直接用 ?? 运算符）
        var sortedList = TeamMembersId
            .Select(id =>
            {
                FighterObject fighter = FighterManager.Instance.GetFighter(id);

                // A missing fighter gets -1, and so does any fighter whose configured SpawnPoint
                // is itself -1; both sort ahead of all others.
                float sortPos = fighter != null
                    ? LubanManager.Instance
                        .GetCharacterDetail(fighter.Type)
                        .SpawnPoint
                    : -1f;

                // OrderBy and ThenBy are stable, so fighters with equal positions keep their
                // TeamMembersId order; for example, positions 2, -1, 1 come out as -1, 1, 2.
                return new { id, pos = sortPos };
            })
            // -1 的放最前
            .OrderBy(x => x.pos == -1f ? 0 : 1)
            .ThenBy(x => x.pos)
            // 只保留排序用到的 id（Select 出来的 x.id）
            .Select(x => x.id)
            .ToList();

        return sortedList;
    }

    //计算队伍总COST
    public int TeamCostCalculate()
    {
        int currTeamCost = 0;

        // Adds the configured Cost of each found fighter's type; an empty team gives 0.
        foreach (var fighterId in TeamMembersId)
        {
            FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);
            if (fighter != null)
            {
                currTeamCost += LubanManager.Instance.GetCharacterDetail(fighter.Type).Cost;
            }
        }
        
        return currTeamCost;
    }

    //计算队伍总战力
    public int TeamPowerCalculate()
    {
        int teamTotalPower = 0;
        foreach (var fighterId in TeamMembersId)
        {
            FighterObject fighter = FighterManager.Instance.GetFighter(fighterId);
            if (fighter != null)
            {
                teamTotalPower += FighterPowerCalculator.CalculateTotalFighterPower(fighter);
            }
        }
        
        return teamTotalPower;
    }
}
