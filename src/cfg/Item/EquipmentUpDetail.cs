/*
 * Holds one row of equipment growth values for one level range: an equipment id, a slot type, a
 * level range and a set of float stats that use the same JSON keys as EquipmentRandDetail. The
 * constructor reads every key in a fixed order and throws SerializationException at the first one
 * that is absent or not numeric. EquipmentUpgrade indexes these rows by the pair (EqType,
 * LevelRange), so those two fields act as the row's key there, while IdEq plays no part in that
 * lookup.
 */
namespace cfg.Item
{
using Luban;

/// <summary>
/// 装备基础属性明细表
/// </summary>
public sealed class EquipmentUpDetail :  Luban.BeanBase 
{
    /// <summary>
    /// The JSON keys are the field names with a lowercase first letter; for example, key levelRange
    /// fills LevelRange.
    /// </summary>
    public EquipmentUpDetail(SimpleJSON.JSONNode _buf) 
    {
        // idEq, eqType and levelRange are the only integer fields; everything after them is read
        // as float.
        if(!_buf["idEq"].IsNumber) { throw new SerializationException(); }  IdEq = (int)_buf["idEq"]; 
        // eqType together with levelRange must be unique across the rows EquipmentUpgrade loads,
        // because its dictionary throws on a repeated pair.
        if(!_buf["eqType"].IsNumber) { throw new SerializationException(); }  EqType = (int)_buf["eqType"]; 
        // levelRange is used as an exact key. For eqType 1 and levelRange 3, the row is found by
        // EquipmentUpgrade.Get(1, 3) and by no other pair.
        if(!_buf["levelRange"].IsNumber) { throw new SerializationException(); }  LevelRange = (int)_buf["levelRange"]; 
        // The stats from here on are floats, unlike the int stats in EquipmentRandDetail, so
        // fractional values such as 0.5 keep their fraction.
        if(!_buf["hp"].IsNumber) { throw new SerializationException(); }  Hp = (float)_buf["hp"]; 
        // Each stat has its own required key. A flat value and its percentage partner (hp, hpPer)
        // are independent, and neither is derived from the other.
        if(!_buf["hpPer"].IsNumber) { throw new SerializationException(); }  HpPer = (float)_buf["hpPer"]; 
        if(!_buf["phyAtt"].IsNumber) { throw new SerializationException(); }  PhyAtt = (float)_buf["phyAtt"]; 
        if(!_buf["phyAttPer"].IsNumber) { throw new SerializationException(); }  PhyAttPer = (float)_buf["phyAttPer"]; 
        // apAtt/apAttPer and the defence pairs below repeat the flat-then-percent pattern.
        if(!_buf["apAtt"].IsNumber) { throw new SerializationException(); }  ApAtt = (float)_buf["apAtt"]; 
        if(!_buf["apAttPer"].IsNumber) { throw new SerializationException(); }  ApAttPer = (float)_buf["apAttPer"]; 
        if(!_buf["phyDef"].IsNumber) { throw new SerializationException(); }  PhyDef = (float)_buf["phyDef"]; 
        // phyDefPer and apDefPer are read as floats like the rest; nothing here limits them to any
        // range such as 0 to 100.
        if(!_buf["phyDefPer"].IsNumber) { throw new SerializationException(); }  PhyDefPer = (float)_buf["phyDefPer"]; 
        if(!_buf["apDef"].IsNumber) { throw new SerializationException(); }  ApDef = (float)_buf["apDef"]; 
        if(!_buf["apDefPer"].IsNumber) { throw new SerializationException(); }  ApDefPer = (float)_buf["apDefPer"]; 
        // mpGet, critical and criticalDmg are single keys with no percentage partner.
        if(!_buf["mpGet"].IsNumber) { throw new SerializationException(); }  MpGet = (float)_buf["mpGet"]; 
        if(!_buf["critical"].IsNumber) { throw new SerializationException(); }  Critical = (float)_buf["critical"]; 
        if(!_buf["criticalDmg"].IsNumber) { throw new SerializationException(); }  CriticalDmg = (float)_buf["criticalDmg"]; 
        // Attack speed and move speed exist only as percentage keys.
        if(!_buf["attspdPer"].IsNumber) { throw new SerializationException(); }  AttspdPer = (float)_buf["attspdPer"]; 
        if(!_buf["speedPer"].IsNumber) { throw new SerializationException(); }  SpeedPer = (float)_buf["speedPer"]; 
        // evasion, resistance and bloodSteal are likewise flat floats with no percent key.
        if(!_buf["evasion"].IsNumber) { throw new SerializationException(); }  Evasion = (float)_buf["evasion"]; 
        if(!_buf["resistance"].IsNumber) { throw new SerializationException(); }  Resistance = (float)_buf["resistance"]; 
        if(!_buf["bloodSteal"].IsNumber) { throw new SerializationException(); }  BloodSteal = (float)_buf["bloodSteal"]; 
        // Damage block: seven keys in the order phy, fire, ice, thunder, light, dark, poison. The
        // penetration and resistance blocks below use the same order, and ToString repeats it.
        if(!_buf["phyDmg"].IsNumber) { throw new SerializationException(); }  PhyDmg = (float)_buf["phyDmg"]; 
        if(!_buf["fireDmg"].IsNumber) { throw new SerializationException(); }  FireDmg = (float)_buf["fireDmg"]; 
        if(!_buf["iceDmg"].IsNumber) { throw new SerializationException(); }  IceDmg = (float)_buf["iceDmg"]; 
        if(!_buf["thunderDmg"].IsNumber) { throw new SerializationException(); }  ThunderDmg = (float)_buf["thunderDmg"]; 
        if(!_buf["lightDmg"].IsNumber) { throw new SerializationException(); }  LightDmg = (float)_buf["lightDmg"]; 
        if(!_buf["darkDmg"].IsNumber) { throw new SerializationException(); }  DarkDmg = (float)_buf["darkDmg"]; 
        if(!_buf["poisonDmg"].IsNumber) { throw new SerializationException(); }  PoisonDmg = (float)_buf["poisonDmg"]; 
        // healBonus is read here, between the damage and penetration blocks, while healedBonus is
        // read last; they are separate keys.
        if(!_buf["healBonus"].IsNumber) { throw new SerializationException(); }  HealBonus = (float)_buf["healBonus"]; 
        // Penetration block, in the same element order as the damage block.
        if(!_buf["phyPnt"].IsNumber) { throw new SerializationException(); }  PhyPnt = (float)_buf["phyPnt"]; 
        if(!_buf["firePnt"].IsNumber) { throw new SerializationException(); }  FirePnt = (float)_buf["firePnt"]; 
        if(!_buf["icePnt"].IsNumber) { throw new SerializationException(); }  IcePnt = (float)_buf["icePnt"]; 
        if(!_buf["thunderPnt"].IsNumber) { throw new SerializationException(); }  ThunderPnt = (float)_buf["thunderPnt"]; 
        if(!_buf["lightPnt"].IsNumber) { throw new SerializationException(); }  LightPnt = (float)_buf["lightPnt"]; 
        if(!_buf["darkPnt"].IsNumber) { throw new SerializationException(); }  DarkPnt = (float)_buf["darkPnt"]; 
        if(!_buf["poisonPnt"].IsNumber) { throw new SerializationException(); }  PoisonPnt = (float)_buf["poisonPnt"]; 
        // Resistance block, in the same element order again.
        if(!_buf["phyResis"].IsNumber) { throw new SerializationException(); }  PhyResis = (float)_buf["phyResis"]; 
        if(!_buf["fireResis"].IsNumber) { throw new SerializationException(); }  FireResis = (float)_buf["fireResis"]; 
        if(!_buf["iceResis"].IsNumber) { throw new SerializationException(); }  IceResis = (float)_buf["iceResis"]; 
        if(!_buf["thunderResis"].IsNumber) { throw new SerializationException(); }  ThunderResis = (float)_buf["thunderResis"]; 
        if(!_buf["lightResis"].IsNumber) { throw new SerializationException(); }  LightResis = (float)_buf["lightResis"]; 
        if(!_buf["darkResis"].IsNumber) { throw new SerializationException(); }  DarkResis = (float)_buf["darkResis"]; 
        if(!_buf["poisonResis"].IsNumber) { throw new SerializationException(); }  PoisonResis = (float)_buf["poisonResis"]; 
        // This is the last of the 44 required keys. Reaching the end means every stat was present
        // and numeric.
        if(!_buf["healedBonus"].IsNumber) { throw new SerializationException(); }  HealedBonus = (float)_buf["healedBonus"]; 
    }

    /// <summary>
    /// Static entry point equivalent to the constructor, with the same exceptions.
    /// </summary>
    public static EquipmentUpDetail DeserializeEquipmentUpDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Item.EquipmentUpDetail(_buf);
    }

    /// <summary>
    /// 装备ID
    /// </summary>
    public readonly int IdEq;
    /// <summary>
    /// 部位类型
    /// </summary>
    public readonly int EqType;
    /// <summary>
    /// 等级范围
    /// </summary>
    public readonly int LevelRange;
    /// <summary>
    /// 生命
    /// </summary>
    public readonly float Hp;
    /// <summary>
    /// 生命（%）
    /// </summary>
    public readonly float HpPer;
    /// <summary>
    /// 物攻
    /// </summary>
    public readonly float PhyAtt;
    /// <summary>
    /// 物攻（%）
    /// </summary>
    public readonly float PhyAttPer;
    /// <summary>
    /// 魔攻
    /// </summary>
    public readonly float ApAtt;
    /// <summary>
    /// 魔攻（%）
    /// </summary>
    public readonly float ApAttPer;
    /// <summary>
    /// 物防
    /// </summary>
    public readonly float PhyDef;
    /// <summary>
    /// 物防（%）
    /// </summary>
    public readonly float PhyDefPer;
    /// <summary>
    /// 魔防
    /// </summary>
    public readonly float ApDef;
    /// <summary>
    /// 魔防（%）
    /// </summary>
    public readonly float ApDefPer;
    /// <summary>
    /// 吟唱速度
    /// </summary>
    public readonly float MpGet;
    /// <summary>
    /// 暴击
    /// </summary>
    public readonly float Critical;
    /// <summary>
    /// 暴击伤害
    /// </summary>
    public readonly float CriticalDmg;
    /// <summary>
    /// 攻速（%）
    /// </summary>
    public readonly float AttspdPer;
    /// <summary>
    /// 移速（%）
    /// </summary>
    public readonly float SpeedPer;
    /// <summary>
    /// 回避
    /// </summary>
    public readonly float Evasion;
    /// <summary>
    /// 韧性
    /// </summary>
    public readonly float Resistance;
    /// <summary>
    /// 吸血
    /// </summary>
    public readonly float BloodSteal;
    /// <summary>
    /// 物理伤害
    /// </summary>
    public readonly float PhyDmg;
    /// <summary>
    /// 火属性伤害
    /// </summary>
    public readonly float FireDmg;
    /// <summary>
    /// 冰属性伤害
    /// </summary>
    public readonly float IceDmg;
    /// <summary>
    /// 雷属性伤害
    /// </summary>
    public readonly float ThunderDmg;
    /// <summary>
    /// 光属性伤害
    /// </summary>
    public readonly float LightDmg;
    /// <summary>
    /// 暗属性伤害
    /// </summary>
    public readonly float DarkDmg;
    /// <summary>
    /// 毒性伤害
    /// </summary>
    public readonly float PoisonDmg;
    /// <summary>
    /// 回复量加成
    /// </summary>
    public readonly float HealBonus;
    /// <summary>
    /// 物理穿透
    /// </summary>
    public readonly float PhyPnt;
    /// <summary>
    /// 火属性穿透
    /// </summary>
    public readonly float FirePnt;
    /// <summary>
    /// 冰属性穿透
    /// </summary>
    public readonly float IcePnt;
    /// <summary>
    /// 雷属性穿透
    /// </summary>
    public readonly float ThunderPnt;
    /// <summary>
    /// 光属性穿透
    /// </summary>
    public readonly float LightPnt;
    /// <summary>
    /// 暗属性穿透
    /// </summary>
    public readonly float DarkPnt;
    /// <summary>
    /// 毒性穿透
    /// </summary>
    public readonly float PoisonPnt;
    /// <summary>
    /// 物理抵抗
    /// </summary>
    public readonly float PhyResis;
    /// <summary>
    /// 火属性抵抗
    /// </summary>
    public readonly float FireResis;
    /// <summary>
    /// 冰属性抵抗
    /// </summary>
    public readonly float IceResis;
    /// <summary>
    /// 雷属性抵抗
    /// </summary>
    public readonly float ThunderResis;
    /// <summary>
    /// 光属性抵抗
    /// </summary>
    public readonly float LightResis;
    /// <summary>
    /// 暗属性抵抗
    /// </summary>
    public readonly float DarkResis;
    /// <summary>
    /// 毒性抵抗
    /// </summary>
    public readonly float PoisonResis;
    /// <summary>
    /// 被治疗强化
    /// </summary>
    public readonly float HealedBonus;

    /// <summary>
    /// Type identifier constant returned by GetTypeId; it does not depend on any field.
    /// </summary>
    public const int __ID__ = -41494433;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Does nothing: all fields are plain numbers with no references into other tables.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Returns every field as key:value in constructor order, each followed by a comma.
    /// </summary>
    public override string ToString()
    {
        // Floats are formatted with the current culture, so hp 12.5 may appear as 12,5. Under a
        // culture using a dot, a row with idEq 4, eqType 1, levelRange 2 and hp 12.5 begins {
        // idEq:4,eqType:1,levelRange:2,hp:12.5,
        return "{ "
        + "idEq:" + IdEq + ","
        + "eqType:" + EqType + ","
        + "levelRange:" + LevelRange + ","
        + "hp:" + Hp + ","
        + "hpPer:" + HpPer + ","
        + "phyAtt:" + PhyAtt + ","
        + "phyAttPer:" + PhyAttPer + ","
        + "apAtt:" + ApAtt + ","
        + "apAttPer:" + ApAttPer + ","
        + "phyDef:" + PhyDef + ","
        + "phyDefPer:" + PhyDefPer + ","
        + "apDef:" + ApDef + ","
        + "apDefPer:" + ApDefPer + ","
        + "mpGet:" + MpGet + ","
        + "critical:" + Critical + ","
        + "criticalDmg:" + CriticalDmg + ","
        + "attspdPer:" + AttspdPer + ","
        + "speedPer:" + SpeedPer + ","
        + "evasion:" + Evasion + ","
        + "resistance:" + Resistance + ","
        + "bloodSteal:" + BloodSteal + ","
        + "phyDmg:" + PhyDmg + ","
        + "fireDmg:" + FireDmg + ","
        + "iceDmg:" + IceDmg + ","
        + "thunderDmg:" + ThunderDmg + ","
        + "lightDmg:" + LightDmg + ","
        + "darkDmg:" + DarkDmg + ","
        + "poisonDmg:" + PoisonDmg + ","
        + "healBonus:" + HealBonus + ","
        + "phyPnt:" + PhyPnt + ","
        + "firePnt:" + FirePnt + ","
        + "icePnt:" + IcePnt + ","
        + "thunderPnt:" + ThunderPnt + ","
        + "lightPnt:" + LightPnt + ","
        + "darkPnt:" + DarkPnt + ","
        + "poisonPnt:" + PoisonPnt + ","
        + "phyResis:" + PhyResis + ","
        + "fireResis:" + FireResis + ","
        + "iceResis:" + IceResis + ","
        + "thunderResis:" + ThunderResis + ","
        + "lightResis:" + LightResis + ","
        + "darkResis:" + DarkResis + ","
        + "poisonResis:" + PoisonResis + ","
        + "healedBonus:" + HealedBonus + ","
        + "}";
    }
}

}
