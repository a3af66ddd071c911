/// <summary>
/// Ids of the hit, heal and effect animations: keys of the fighter_animation table, passed uncast
/// to AnimationManager.CastAnimation(int ...). The hit ids follow the hit sounds (1002 long-range
/// physical ... 1008 poison).
/// </summary>
public static class AnimationType
{
    public const int ShortAttackHit = 1001;
    public const int LongAttackHit = 1002;
    public const int FireAttackHit = 1003;
    public const int IceAttackHit = 1004;
    public const int ThunderAttackHit = 1005;
    public const int LightAttackHit = 1006;
    public const int DarkAttackHit = 1007;
    public const int PoisonAttackHit = 1008;

    public const int FireDotHit = 1011;
    public const int PoisonDotHit = 1012;
    public const int BleedDotHit = 1013;

    public const int Block = 1021;
    public const int Heal = 1022;

    public const int Teleport = 1031;
    public const int CyberRing = 1032;
}
