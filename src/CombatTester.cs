using System;

/// <summary>
/// Test setups for combat (GameInputHelper's inspector fields).
/// </summary>
public class CombatTester
{
    /// <summary>
    /// One test piece of equipment; an id of 0 is an empty slot.
    /// </summary>
    [Serializable]
    public struct EquipmentTester
    {
        public int id;
        public int level;
        public int rare;
        public int passiveConfigId;
        public EquipmentStat stat;
    }
}
