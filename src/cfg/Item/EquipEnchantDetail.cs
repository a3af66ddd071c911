/*
 * Parses one JSON object into a row of three integer fields, a list of cfg.Craft.List entries and
 * a GoldNeed integer, checking each field's JSON type before reading it.
 * DeserializeEquipEnchantDetail wraps the constructor. ResolveRef forwards the Tables object to
 * every nested entry.
 */
namespace cfg.Item
{
public sealed class EquipEnchantDetail : Luban.BeanBase
{
    public EquipEnchantDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["idEq"].IsNumber) { throw new Luban.SerializationException(); } IdEq = (int)_buf["idEq"];
        if(!_buf["eqType"].IsNumber) { throw new Luban.SerializationException(); } EqType = (int)_buf["eqType"];
        if(!_buf["levelRange"].IsNumber) { throw new Luban.SerializationException(); } LevelRange = (int)_buf["levelRange"];
        {
            // Each materialNeed element must be a JSON object and is parsed by
            // cfg.Craft.List.DeserializeList in array order. A bare number in the array throws
            // SerializationException, and an empty array gives an empty list.
            if(!_buf["materialNeed"].IsArray) { throw new Luban.SerializationException(); }
            MaterialNeed = new System.Collections.Generic.List<cfg.Craft.List>(_buf["materialNeed"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["materialNeed"].Children)
            {
                cfg.Craft.List __v0;                if(!__e0.IsObject) { throw new Luban.SerializationException(); } __v0 = cfg.Craft.List.DeserializeList(__e0); 
                MaterialNeed.Add(__v0);
            }
        }
        if(!_buf["goldNeed"].IsNumber) { throw new Luban.SerializationException(); } GoldNeed = (int)_buf["goldNeed"];
    }

    public static EquipEnchantDetail DeserializeEquipEnchantDetail(SimpleJSON.JSONNode _buf)
    {
        return new EquipEnchantDetail(_buf);
    }

    public readonly int IdEq;
    public readonly int EqType;
    public readonly int LevelRange;
    public readonly System.Collections.Generic.List<cfg.Craft.List> MaterialNeed;
    public readonly int GoldNeed;
   
    public const int __ID__ = -1336397195;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Every nested entry receives the same tables object; the ?. skips any null element.
        foreach(var _e in MaterialNeed) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        return "{ "
        + "idEq:" + IdEq + ","
        + "eqType:" + EqType + ","
        + "levelRange:" + LevelRange + ","
        + "materialNeed:" + Luban.StringUtil.CollectionToString(MaterialNeed) + ","
        + "goldNeed:" + GoldNeed + ","
        + "}";
    }
}
}
