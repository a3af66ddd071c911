/*
 * Holds one row of randomized equipment attributes: an equipment id, a slot type and a fixed set
 * of integer stats covering health, attack, defence, speed, critical, elemental damage,
 * penetration, resistance and healing. The constructor reads every field from a JSON object in
 * declaration order and throws SerializationException at the first one that is absent or not
 * numeric, so an instance exists only when all fields parsed. DeserializeEquipmentRandDetail is a
 * thin factory over the constructor, ResolveRef has nothing to link, and ToString lists every
 * field under its JSON key.
 */
namespace cfg.Item
{
using Luban;

/// <summary>
/// 装备随机属性明细表
/// </summary>
public sealed class EquipmentRandDetail :  Luban.BeanBase 
{
    /// <summary>
    /// The JSON keys are the field names with a lowercase first letter; for example, key idEq fills
    /// IdEq. Renaming a key in the data means changing the matching string here.
    /// </summary>
    public EquipmentRandDetail(SimpleJSON.JSONNode _buf) 
    {
        // idEq and eqType identify the row, but nothing in this class checks them for uniqueness
        // or range.
        if(!_buf["idEq"].IsNumber) { throw new SerializationException(); }  IdEq = (int)_buf["idEq"]; 
        if(!_buf["eqType"].IsNumber) { throw new SerializationException(); }  EqType = (int)_buf["eqType"]; 
        // Stats here are stored as int, whereas EquipmentUpDetail reads the same JSON keys as
        // float, so code that shares logic between the two must convert types.
        if(!_buf["hp"].IsNumber) { throw new SerializationException(); }  Hp = (int)_buf["hp"]; 
        // Flat and percentage variants are separate keys (hp and hpPer), and each is required on
        // its own. A row that uses only one must still supply the other, for example as 0.
        if(!_buf["hpPer"].IsNumber) { throw new SerializationException(); }  HpPer = (int)_buf["hpPer"]; 
        if(!_buf["phyAtt"].IsNumber) { throw new SerializationException(); }  PhyAtt = (int)_buf["phyAtt"]; 
        if(!_buf["phyAttPer"].IsNumber) { throw new SerializationException(); }  PhyAttPer = (int)_buf["phyAttPer"]; 
        // apAtt and apAttPer repeat the flat-then-percent pattern of phyAtt and phyAttPer, and the
        // defence pairs below follow it too.
        if(!_buf["apAtt"].IsNumber) { throw new SerializationException(); }  ApAtt = (int)_buf["apAtt"]; 
        if(!_buf["apAttPer"].IsNumber) { throw new SerializationException(); }  ApAttPer = (int)_buf["apAttPer"]; 
        if(!_buf["phyDef"].IsNumber) { throw new SerializationException(); }  PhyDef = (int)_buf["phyDef"]; 
        if(!_buf["phyDefPer"].IsNumber) { throw new SerializationException(); }  PhyDefPer = (int)_buf["phyDefPer"]; 
        if(!_buf["apDef"].IsNumber) { throw new SerializationException(); }  ApDef = (int)_buf["apDef"]; 
        if(!_buf["apDefPer"].IsNumber) { throw new SerializationException(); }  ApDefPer = (int)_buf["apDefPer"]; 
        // mpGet, critical and criticalDmg are single keys with no percentage partner.
        if(!_buf["mpGet"].IsNumber) { throw new SerializationException(); }  MpGet = (int)_buf["mpGet"]; 
        if(!_buf["critical"].IsNumber) { throw new SerializationException(); }  Critical = (int)_buf["critical"]; 
        if(!_buf["criticalDmg"].IsNumber) { throw new SerializationException(); }  CriticalDmg = (int)_buf["criticalDmg"]; 
        // attspdPer and speedPer exist only as percentage keys; there is no flat attack-speed or
        // move-speed field.
        if(!_buf["attspdPer"].IsNumber) { throw new SerializationException(); }  AttspdPer = (int)_buf["attspdPer"]; 
        if(!_buf["speedPer"].IsNumber) { throw new SerializationException(); }  SpeedPer = (int)_buf["speedPer"]; 
        // evasion, resistance and bloodSteal are single flat values without a percent variant.
        if(!_buf["evasion"].IsNumber) { throw new SerializationException(); }  Evasion = (int)_buf["evasion"]; 
        if(!_buf["resistance"].IsNumber) { throw new SerializationException(); }  Resistance = (int)_buf["resistance"]; 
        if(!_buf["bloodSteal"].IsNumber) { throw new SerializationException(); }  BloodSteal = (int)_buf["bloodSteal"]; 
        // The seven damage keys (phyDmg through poisonDmg) use a fixed element order that the
        // penetration block (phyPnt..poisonPnt) and the resistance block (phyResis..poisonResis)
        // repeat. Adding an element means adding a line in each group, a field and a ToString
        // entry.
        if(!_buf["phyDmg"].IsNumber) { throw new SerializationException(); }  PhyDmg = (int)_buf["phyDmg"]; 
        if(!_buf["fireDmg"].IsNumber) { throw new SerializationException(); }  FireDmg = (int)_buf["fireDmg"]; 
        if(!_buf["iceDmg"].IsNumber) { throw new SerializationException(); }  IceDmg = (int)_buf["iceDmg"]; 
        if(!_buf["thunderDmg"].IsNumber) { throw new SerializationException(); }  ThunderDmg = (int)_buf["thunderDmg"]; 
        if(!_buf["lightDmg"].IsNumber) { throw new SerializationException(); }  LightDmg = (int)_buf["lightDmg"]; 
        if(!_buf["darkDmg"].IsNumber) { throw new SerializationException(); }  DarkDmg = (int)_buf["darkDmg"]; 
        if(!_buf["poisonDmg"].IsNumber) { throw new SerializationException(); }  PoisonDmg = (int)_buf["poisonDmg"]; 
        // healBonus is read here, between the damage and penetration blocks, while healedBonus is
        // read last. They are distinct keys filling distinct fields.
        if(!_buf["healBonus"].IsNumber) { throw new SerializationException(); }  HealBonus = (int)_buf["healBonus"]; 
        // Penetration block, in the same element order as the damage block above.
        if(!_buf["phyPnt"].IsNumber) { throw new SerializationException(); }  PhyPnt = (int)_buf["phyPnt"]; 
        if(!_buf["firePnt"].IsNumber) { throw new SerializationException(); }  FirePnt = (int)_buf["firePnt"]; 
        if(!_buf["icePnt"].IsNumber) { throw new SerializationException(); }  IcePnt = (int)_buf["icePnt"]; 
        if(!_buf["thunderPnt"].IsNumber) { throw new SerializationException(); }  ThunderPnt = (int)_buf["thunderPnt"]; 
        if(!_buf["lightPnt"].IsNumber) { throw new SerializationException(); }  LightPnt = (int)_buf["lightPnt"]; 
        if(!_buf["darkPnt"].IsNumber) { throw new SerializationException(); }  DarkPnt = (int)_buf["darkPnt"]; 
        if(!_buf["poisonPnt"].IsNumber) { throw new SerializationException(); }  PoisonPnt = (int)_buf["poisonPnt"]; 
        // Resistance block, in the same element order again, ending with poisonResis.
        if(!_buf["phyResis"].IsNumber) { throw new SerializationException(); }  PhyResis = (int)_buf["phyResis"]; 
        if(!_buf["fireResis"].IsNumber) { throw new SerializationException(); }  FireResis = (int)_buf["fireResis"]; 
        if(!_buf["iceResis"].IsNumber) { throw new SerializationException(); }  IceResis = (int)_buf["iceResis"]; 
        if(!_buf["thunderResis"].IsNumber) { throw new SerializationException(); }  ThunderResis = (int)_buf["thunderResis"]; 
        if(!_buf["lightResis"].IsNumber) { throw new SerializationException(); }  LightResis = (int)_buf["lightResis"]; 
        if(!_buf["darkResis"].IsNumber) { throw new SerializationException(); }  DarkResis = (int)_buf["darkResis"]; 
        if(!_buf["poisonResis"].IsNumber) { throw new SerializationException(); }  PoisonResis = (int)_buf["poisonResis"]; 
        // This is the last required field. Reaching the end of the constructor means all 43 keys
        // were present and numeric.
        if(!_buf["healedBonus"].IsNumber) { throw new SerializationException(); }  HealedBonus = (int)_buf["healedBonus"]; 
    }

    /// <summary>
    /// Behaves the same as the constructor, including its exceptions; it is offered as a named
    /// static entry point.
    /// </summary>
    public static EquipmentRandDetail DeserializeEquipmentRandDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Item.EquipmentRandDetail(_buf);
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
    /// 生命
    /// </summary>
    public readonly int Hp;
    /// <summary>
    /// 生命（%）
    /// </summary>
    public readonly int HpPer;
    /// <summary>
    /// 物攻
    /// </summary>
    public readonly int PhyAtt;
    /// <summary>
    /// 物攻（%）
    /// </summary>
    public readonly int PhyAttPer;
    /// <summary>
    /// 魔攻
    /// </summary>
    public readonly int ApAtt;
    /// <summary>
    /// 魔攻（%）
    /// </summary>
    public readonly int ApAttPer;
    /// <summary>
    /// 物防
    /// </summary>
    public readonly int PhyDef;
    /// <summary>
    /// 物防（%）
    /// </summary>
    public readonly int PhyDefPer;
    /// <summary>
    /// 魔防
    /// </summary>
    public readonly int ApDef;
    /// <summary>
    /// 魔防（%）
    /// </summary>
    public readonly int ApDefPer;
    /// <summary>
    /// 吟唱速度
    /// </summary>
    public readonly int MpGet;
    /// <summary>
    /// 暴击
    /// </summary>
    public readonly int Critical;
    /// <summary>
    /// 暴击伤害
    /// </summary>
    public readonly int CriticalDmg;
    /// <summary>
    /// 攻速（%）
    /// </summary>
    public readonly int AttspdPer;
    /// <summary>
    /// 移速（%）
    /// </summary>
    public readonly int SpeedPer;
    /// <summary>
    /// 回避
    /// </summary>
    public readonly int Evasion;
    /// <summary>
    /// 韧性
    /// </summary>
    public readonly int Resistance;
    /// <summary>
    /// 吸血
    /// </summary>
    public readonly int BloodSteal;
    /// <summary>
    /// 物理伤害
    /// </summary>
    public readonly int PhyDmg;
    /// <summary>
    /// 火属性伤害
    /// </summary>
    public readonly int FireDmg;
    /// <summary>
    /// 冰属性伤害
    /// </summary>
    public readonly int IceDmg;
    /// <summary>
    /// 雷属性伤害
    /// </summary>
    public readonly int ThunderDmg;
    /// <summary>
    /// 光属性伤害
    /// </summary>
    public readonly int LightDmg;
    /// <summary>
    /// 暗属性伤害
    /// </summary>
    public readonly int DarkDmg;
    /// <summary>
    /// 毒性伤害
    /// </summary>
    public readonly int PoisonDmg;
    /// <summary>
    /// 回复量加成
    /// </summary>
    public readonly int HealBonus;
    /// <summary>
    /// 物理穿透
    /// </summary>
    public readonly int PhyPnt;
    /// <summary>
    /// 火属性穿透
    /// </summary>
    public readonly int FirePnt;
    /// <summary>
    /// 冰属性穿透
    /// </summary>
    public readonly int IcePnt;
    /// <summary>
    /// 雷属性穿透
    /// </summary>
    public readonly int ThunderPnt;
    /// <summary>
    /// 光属性穿透
    /// </summary>
    public readonly int LightPnt;
    /// <summary>
    /// 暗属性穿透
    /// </summary>
    public readonly int DarkPnt;
    /// <summary>
    /// 毒性穿透
    /// </summary>
    public readonly int PoisonPnt;
    /// <summary>
    /// 物理抵抗
    /// </summary>
    public readonly int PhyResis;
    /// <summary>
    /// 火属性抵抗
    /// </summary>
    public readonly int FireResis;
    /// <summary>
    /// 冰属性抵抗
    /// </summary>
    public readonly int IceResis;
    /// <summary>
    /// 雷属性抵抗
    /// </summary>
    public readonly int ThunderResis;
    /// <summary>
    /// 光属性抵抗
    /// </summary>
    public readonly int LightResis;
    /// <summary>
    /// 暗属性抵抗
    /// </summary>
    public readonly int DarkResis;
    /// <summary>
    /// 毒性抵抗
    /// </summary>
    public readonly int PoisonResis;
    /// <summary>
    /// 被治疗强化
    /// </summary>
    public readonly int HealedBonus;

    /// <summary>
    /// Type identifier constant returned by GetTypeId; it does not depend on any field value.
    /// </summary>
    public const int __ID__ = -1363989079;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Does nothing: every field is a plain int, so there is no reference to another table to
    /// resolve.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Builds one string with every field as key:value in constructor order. Each pair is followed
    /// by a comma, including the last one before the closing brace.
    /// </summary>
    public override string ToString()
    {
        // With idEq 7, eqType 2 and all stats 0, the result is { idEq:7,eqType:2,hp:0,hpPer:0, ...
        // healedBonus:0,}. The keys match the JSON keys read by the constructor, so the output can
        // be compared directly against the source row.
        return "{ "
        + "idEq:" + IdEq + ","
        + "eqType:" + EqType + ","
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
