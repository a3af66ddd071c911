/*
 * Parses one JSON object into a row of integer fields, two strings, a list of cfg.Craft.List
 * material entries and a cost time, type-checking each field before reading it. The EquipmentCraft
 * table builds rows through DeserializeEquipmentCraftDetail and keys them by Id. ResolveRef later
 * forwards the Tables object to each material entry.
 */
namespace cfg.Item
{
public sealed class EquipmentCraftDetail : Luban.BeanBase
{
    public EquipmentCraftDetail(SimpleJSON.JSONNode _buf) 
    {
        // Id is the table key; IdEq is read separately and is not required to be unique by this
        // code.
        if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); } Id = (int)_buf["id"];
        if(!_buf["idEq"].IsNumber) { throw new Luban.SerializationException(); } IdEq = (int)_buf["idEq"];
        if(!_buf["unlockLevel"].IsNumber) { throw new Luban.SerializationException(); } UnlockLevel = (int)_buf["unlockLevel"];
        // ChiName and, further down, Extrainfo must be JSON strings; a numeric value fails
        // IsString and throws SerializationException.
        if(!_buf["chiName"].IsString) { throw new Luban.SerializationException(); } ChiName = (string)_buf["chiName"];
        if(!_buf["eqType"].IsNumber) { throw new Luban.SerializationException(); } EqType = (int)_buf["eqType"];
        if(!_buf["levelRange"].IsNumber) { throw new Luban.SerializationException(); } LevelRange = (int)_buf["levelRange"];
        if(!_buf["lockRare"].IsNumber) { throw new Luban.SerializationException(); } LockRare = (int)_buf["lockRare"];
        {
            // materialCraft must be an array of JSON objects, each built by
            // cfg.Craft.List.DeserializeList in array order. An empty array gives an empty list.
            if(!_buf["materialCraft"].IsArray) { throw new Luban.SerializationException(); }
            MaterialCraft = new System.Collections.Generic.List<cfg.Craft.List>(_buf["materialCraft"].Count);
            foreach(SimpleJSON.JSONNode __e0 in _buf["materialCraft"].Children)
            {
                cfg.Craft.List __v0;                if(!__e0.IsObject) { throw new Luban.SerializationException(); } __v0 = cfg.Craft.List.DeserializeList(__e0); 
                MaterialCraft.Add(__v0);
            }
        }
        if(!_buf["costTime"].IsNumber) { throw new Luban.SerializationException(); } CostTime = (int)_buf["costTime"];
        if(!_buf["extrainfo"].IsString) { throw new Luban.SerializationException(); } Extrainfo = (string)_buf["extrainfo"];
    }

    public static EquipmentCraftDetail DeserializeEquipmentCraftDetail(SimpleJSON.JSONNode _buf)
    {
        return new EquipmentCraftDetail(_buf);
    }

    public readonly int Id;
    public readonly int IdEq;
    public readonly int UnlockLevel;
    public readonly string ChiName;
    public readonly int EqType;
    public readonly int LevelRange;
    public readonly int LockRare;
    public readonly System.Collections.Generic.List<cfg.Craft.List> MaterialCraft;
    public readonly int CostTime;
    public readonly string Extrainfo;
   
    public const int __ID__ = -1585079266;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // The ?. skips null entries, and every other entry receives the same tables object.
        foreach(var _e in MaterialCraft) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        // Fields print in declaration order, and the material list is rendered by
        // Luban.StringUtil.CollectionToString.
        return "{ "
        + "id:" + Id + ","
        + "idEq:" + IdEq + ","
        + "unlockLevel:" + UnlockLevel + ","
        + "chiName:" + ChiName + ","
        + "eqType:" + EqType + ","
        + "levelRange:" + LevelRange + ","
        + "lockRare:" + LockRare + ","
        + "materialCraft:" + Luban.StringUtil.CollectionToString(MaterialCraft) + ","
        + "costTime:" + CostTime + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}
}
