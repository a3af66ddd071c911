/*
 * Reward bundle for a battle: equipment objects, int-keyed material amounts, gold, experience, a
 * mode number and equipment levels before and after.
 */
using System.Collections.Generic;

public struct BattleReward
{
    public List<EquipmentObject> EquipRewards;
    /// <summary>
    /// Values are doubles, so fractional material amounts can be stored.
    /// </summary>
    public Dictionary<int, double> MaterialRewards;

    public long GoldAmount;
    public long ExpAmount;
    public int Mode;
    public int EquipPreLevel;
    public int EquipPostLevel;
}
