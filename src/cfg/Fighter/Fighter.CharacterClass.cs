namespace cfg.Fighter
{
    /// <summary>
    /// The base class of each role: the values are CharacterDetail.Role, 1 to 7.
    /// </summary>
    public enum CharacterClass
    {
        Character01_Knight = 1,

        Character02_Mage = 2,

        Character03_Priest = 3,

        Character04_Archer = 4,

        Character05_Thief = 5,

        Character06_Orcish = 6,

        Character07_Elf = 7,
    }

}
