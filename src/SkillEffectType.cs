/// <summary>
/// Skill effect kinds with explicit values. General effects run from 0 to 26 without gaps, and
/// custom effects run from 101 to 106, with None as the zero default. The next free general number
/// is 27, and the next free custom number is 107.
/// </summary>
public enum SkillEffectType
{
    None = 0,
    Damage = 1,
    Spell = 2,
    Projectile = 3,
    Heal = 4,
    Buff = 5,
    DeBuff = 6,
    Movement = 7,
    Summon = 8,
    Animation = 9,
    Projectile45 = 10,
    KnockBack = 11,
    SelfShield = 12,
    SelfBuff = 13,
    RefreshLock = 14,
    AoeContinuousDamage = 15,
    Shield = 16,
    AOESpell = 17,//从下方召唤AOE法术
    Transfigure = 18,
    Revive = 19,
    RemoveAllDeBuff = 20,
    Turret = 21,//召唤炮台
    StealMana = 22,
    ProjectileParabola = 23, // 抛物线飞行道具,直接进AttackFsm(),自己处理命中效果
    AddPassive = 24, // 添加被动技能,被动技能挂在自身,会有自动编号
    Clone = 25,
    FaceEnemy = 26,

    PoisonStack = 101, //放SpellSkill Remains和TriggerRemains用的自定义效果,现在每一层都会吃独立的Dot
    Remains = 102,
    TriggerRemains = 103,
    LightningWaveEffect = 104,
    WorldRoot = 105,
    LuminBlast = 106//任何地方的角色放了第一个光弹，后续光弹全会到走到第一枚光弹的位置，执行爆炸效果
}
