/// <summary>
/// Buff kinds with explicit values that serve as stable numbers. General effects run from 0 to 12,
/// class- and skill-specific buffs run from 101 to 134 with no gaps, and tower buffs run from 1001
/// to 1010. Declaration order is not value order: PaladinAbility2 (133) and MoveJump (134) are
/// declared between 105 and 106. A new member needs an unused number, because C# accepts duplicate
/// values and two names would then compare equal. Empty, at 0, is the default.
/// </summary>
public enum BuffType
{
    Empty = 0,
    StatAdjust = 1,
    Dot = 2,
    Heal = 3,
    Cc = 4,
    DotPercent = 5,
    Invincible = 6,
    Block = 7,
    MinusEnergy = 8,
    Taunt = 9,
    ElementalDamage = 10,
    AntiKnockBack = 11,
    //On Hit, Skill, , Basic Attack, Arrow Damage Bonus
    OnHitTriggerSkill = 12,
    BardInspiration1 = 101,
    BardInspiration2 = 102,
    SageAbilityBuff = 103,
    ClericHeal = 104,
    PaladinAbility = 105,
    PaladinAbility2 = 133,
    MoveJump = 134,
    BishopAbilityBuff = 106,
    //Minstrel Shields
    MinstrelShieldBuff = 107,
    MinstrelBuff = 108,
    TransFigBuff = 109,//目前只有水融斩在用，作用是触发一种会重复施法的结束技能
    Fear = 110,//恐惧，继承CC，增加Attribute Debuff，使单位不能进入攻击状态
    TemplarBuff = 111,
    MustCritical = 112,
    SniperMark = 113,
    WindRiderDeBuff = 114,
    MPHealBuff = 115,
    CrusaderBuff = 116,
    SeerBuff = 117,
    SeerBlock = 118,
    JudicatorBlock = 119,
    VirtuosoBuff = 120,
    PhantomDeBuffStack = 121,
    PhantomDeBuffStackExplode = 122,
    IceRoadDebuff = 123,
    EmperorBleed = 124,
    SwampPoison = 125,
    RainShield = 126,
    TeamShieldLight = 127,
    KnockbackBuff = 128,
    FullEvasionOnce = 129,
    FullEvasion = 130,
    AntiHeal = 131,
    FullCritOnce = 132,

    TowerBuffWither = 1001,
    TowerBuffReverseBlade = 1002,
    TowerBuffReverseBladePlayer = 1003,
    TowerBuffAbyssRage = 1004,
    TowerBuffBoneArmor = 1005,
    TowerBuffSoulLock = 1006,
    TowerBuffPhantom = 1007,
    TowerBuffAntiMagic = 1008,
    TowerBuffBloodPact = 1009,
    TowerBuffUnstopable = 1010
}
