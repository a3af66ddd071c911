/// <summary>
/// A character Role value (CharacterDetail.Role), one per base class, 1 to 7.
/// </summary>
public enum MageIndex
{
    Warrior = 1,
    Mage = 2,
    Priest = 3,
    Archer = 4,
    Thief = 5,
    Orcish = 6,
    Elf = 7,
}
