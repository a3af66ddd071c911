/// <summary>
/// Who a projectile hits: compared with ProjectileDetail.Target.
/// </summary>
public static class FighterTarget
{
    public enum Target
    {
        Enemy = 1,
        Self = 2,
        Circle = 3,
    }
}
