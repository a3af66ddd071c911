/*
 * Minion kinds use 2001 to 2005, above every CharacterTypes value, the largest being 1001.
 */
namespace cfg.Fighter
{
    /// <summary>
    /// 小兵类型
    /// </summary>
    public enum MinionTypes
    {
        DeathKnight = 2001,

        DeathSoldier = 2002,

        DeathDemon = 2003,

        DeathMinion = 2004,

        DeathLord = 2005,
    }

}
