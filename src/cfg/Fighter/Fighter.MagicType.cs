/*
 * Fire is 1 here but 2 in DamageType, so the two enums' values do not line up.
 */
namespace cfg.Fighter
{
    public enum MagicType
    {
        None = 0,

        Fire = 1,

        Ice = 2,

        Thunder = 3,

        Light = 4,

        Dark = 5,

        Poison = 6,
    }

}
