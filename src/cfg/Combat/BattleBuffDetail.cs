/*
 * Builds one buff row from a JSON object, checking each field's JSON kind before converting it and
 * throwing SerializationException on the first mismatch. The two array fields are read into lists
 * sized to the array's count, and every element must be a number. The row exposes its values as
 * readonly fields, reports a fixed type id and prints itself for debugging.
 */
namespace cfg.Combat
{

public sealed class BattleBuffDetail :  Luban.BeanBase 
{
    public BattleBuffDetail(SimpleJSON.JSONNode _buf) 
    {
        // Numeric fields only need IsNumber to pass, so a fractional JSON number is accepted here
        // and left to SimpleJSON's cast to int.
        if(!_buf["regionID"].IsNumber) { throw new Luban.SerializationException(); }  RegionID = (int)_buf["regionID"]; 
        if(!_buf["iconPath"].IsString) { throw new Luban.SerializationException(); }  IconPath = (string)_buf["iconPath"]; 
        if(!_buf["nameKey"].IsString) { throw new Luban.SerializationException(); }  NameKey = (string)_buf["nameKey"]; 
        if(!_buf["descKey"].IsString) { throw new Luban.SerializationException(); }  DescKey = (string)_buf["descKey"]; 
        { var __json0 = _buf["buffType"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } BuffType = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0; if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0;  BuffType.Add(__v0);} }
        { var __json0 = _buf["parameter"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Parameter = new System.Collections.Generic.List<float>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { float __v0; if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (float)__e0;  Parameter.Add(__v0);} }
        if(!_buf["cdTime"].IsNumber) { throw new Luban.SerializationException(); }  CdTime = (float)_buf["cdTime"]; 
        if(!_buf["buffTime"].IsNumber) { throw new Luban.SerializationException(); }  BuffTime = (float)_buf["buffTime"]; 
        if(!_buf["useCount"].IsNumber) { throw new Luban.SerializationException(); }  UseCount = (int)_buf["useCount"]; 
        if(!_buf["buffID"].IsNumber) { throw new Luban.SerializationException(); }  BuffID = (int)_buf["buffID"]; 
    }

    public static BattleBuffDetail DeserializeBattleBuffDetail(SimpleJSON.JSONNode _buf)
    {
        return new Combat.BattleBuffDetail(_buf);
    }

    public readonly int RegionID;
    public readonly string IconPath;
    public readonly string NameKey;
    public readonly string DescKey;
    /// <summary>
    /// BuffType and Parameter are readonly references only; the lists they point to can still be
    /// changed by any caller.
    /// </summary>
    public readonly System.Collections.Generic.List<int> BuffType;
    public readonly System.Collections.Generic.List<float> Parameter;
    public readonly float CdTime;
    public readonly float BuffTime;
    public readonly int UseCount;
    public readonly int BuffID;
   
    /// <summary>
    /// Fixed type id returned by GetTypeId for this bean type.
    /// </summary>
    public const int __ID__ = -1837336298;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Holds no references to resolve, so the table-wide ResolveRef pass leaves this row unchanged.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Every field, the last included, is followed by a comma, so the text ends with ",}", for
    /// example "{ regionID:3,...,buffID:7,}"; the two lists are formatted by
    /// Luban.StringUtil.CollectionToString.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "regionID:" + RegionID + ","
        + "iconPath:" + IconPath + ","
        + "nameKey:" + NameKey + ","
        + "descKey:" + DescKey + ","
        + "buffType:" + Luban.StringUtil.CollectionToString(BuffType) + ","
        + "parameter:" + Luban.StringUtil.CollectionToString(Parameter) + ","
        + "cdTime:" + CdTime + ","
        + "buffTime:" + BuffTime + ","
        + "useCount:" + UseCount + ","
        + "buffID:" + BuffID + ","
        + "}";
    }
}

}
