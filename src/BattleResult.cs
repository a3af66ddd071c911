/*
 * Win flag plus one FighterEntity list for each side; both lists are null until assigned.
 */
using System.Collections.Generic;

/// <summary>
/// 实际战斗结果，把参与战斗的角色一起传过来
/// </summary>
public struct BattleResult
{
    public List<FighterEntity> Fighters;
    public List<FighterEntity> Enemies;

    public bool Win;
}
