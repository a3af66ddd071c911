/// <summary>
/// Damage source kinds numbered 0 to 8, with None as the zero default.
/// </summary>
public enum DamageSourceType
{
    None = 0,
    Physical = 1,
    Fire = 2,
    Ice = 3,
    Thunder = 4,
    Light = 5,
    Dark = 6,
    Poison = 7,
    Bleed = 8
}
