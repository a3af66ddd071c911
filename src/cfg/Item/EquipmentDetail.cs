/*
 * Parses one JSON object into a row of integer and string fields plus a list of cfg.Craft.List
 * salvage entries. Every field is type-checked before it is read, so one wrong-typed value throws
 * SerializationException and no row is produced. The Equipment table creates rows through
 * DeserializeEquipmentDetail and keys them by IdEq. ResolveRef forwards the Tables object to each
 * salvage entry.
 */
namespace cfg.Item
{
public sealed class EquipmentDetail : Luban.BeanBase
{
    public EquipmentDetail(SimpleJSON.JSONNode _buf) 
    {
        // IdEq is the key that the Equipment table indexes rows by, so it must be unique across
        // the array.
        if(!_buf["idEq"].IsNumber) { throw new Luban.SerializationException(); } IdEq = (int)_buf["idEq"];
        if(!_buf["langKey"].IsString) { throw new Luban.SerializationException(); } LangKey = (string)_buf["langKey"];
        if(!_buf["chiName"].IsString) { throw new Luban.SerializationException(); } ChiName = (string)_buf["chiName"];
        if(!_buf["iconLocation"].IsString) { throw new Luban.SerializationException(); } IconLocation = (string)_buf["iconLocation"];
        if(!_buf["idEqType"].IsNumber) { throw new Luban.SerializationException(); } IdEqType = (int)_buf["idEqType"];
        if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); } Desc = (string)_buf["desc"];
        if(!_buf["eqLevelRange"].IsNumber) { throw new Luban.SerializationException(); } EqLevelRange = (int)_buf["eqLevelRange"];
        if(!_buf["eqRarity"].IsNumber) { throw new Luban.SerializationException(); } EqRarity = (int)_buf["eqRarity"];
        if(!_buf["passiveId"].IsNumber) { throw new Luban.SerializationException(); } PassiveId = (int)_buf["passiveId"];
        if(!_buf["legendPassiveId"].IsNumber) { throw new Luban.SerializationException(); } LegendPassiveId = (int)_buf["legendPassiveId"];
        // The JSON key is "SellCost" with a capital S, unlike the other keys. Key lookup is
        // case-sensitive, so a lowercase sellCost would fail the IsNumber check and throw.
        if(!_buf["SellCost"].IsNumber) { throw new Luban.SerializationException(); } SellCost = (int)_buf["SellCost"];
        {
            // salvageMaterial must be a JSON array whose elements are all objects. Each element is
            // built by cfg.Craft.List.DeserializeList in order, and an empty array yields an empty
            // list.
            if(!_buf["salvageMaterial"].IsArray) { throw new Luban.SerializationException(); }
            SalvageMaterial = new System.Collections.Generic.List<cfg.Craft.List>(_buf["salvageMaterial"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["salvageMaterial"].Children)
            {
                cfg.Craft.List __v0;                if(!__e0.IsObject) { throw new Luban.SerializationException(); } __v0 = cfg.Craft.List.DeserializeList(__e0); 
                SalvageMaterial.Add(__v0);
            }
        }
        if(!_buf["extrainfo"].IsString) { throw new Luban.SerializationException(); } Extrainfo = (string)_buf["extrainfo"];
    }

    public static EquipmentDetail DeserializeEquipmentDetail(SimpleJSON.JSONNode _buf)
    {
        return new EquipmentDetail(_buf);
    }

    public readonly int IdEq;
    public readonly string LangKey;
    public readonly string ChiName;
    public readonly string IconLocation;
    public readonly int IdEqType;
    public readonly string Desc;
    public readonly int EqLevelRange;
    public readonly int EqRarity;
    public readonly int PassiveId;
    public readonly int LegendPassiveId;
    public readonly int SellCost;
    public readonly System.Collections.Generic.List<cfg.Craft.List> SalvageMaterial;
    public readonly string Extrainfo;
   
    public const int __ID__ = 2087765668;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Only the salvage list holds nested beans, so only it receives the tables; the ?. skips
        // null entries.
        foreach(var _e in SalvageMaterial) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        // Uses the same key names as the JSON, including SellCost, and renders the salvage list
        // through Luban.StringUtil.CollectionToString.
        return "{ "
        + "idEq:" + IdEq + ","
        + "langKey:" + LangKey + ","
        + "chiName:" + ChiName + ","
        + "iconLocation:" + IconLocation + ","
        + "idEqType:" + IdEqType + ","
        + "desc:" + Desc + ","
        + "eqLevelRange:" + EqLevelRange + ","
        + "eqRarity:" + EqRarity + ","
        + "passiveId:" + PassiveId + ","
        + "legendPassiveId:" + LegendPassiveId + ","
        + "SellCost:" + SellCost + ","
        + "salvageMaterial:" + Luban.StringUtil.CollectionToString(SalvageMaterial) + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}
}
