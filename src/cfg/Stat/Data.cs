/*
 * Holds one combat stat as a key and a value, read from a JSON object with numeric id and value
 * fields.
 */
using Luban;
using SimpleJSON;

namespace cfg.Stat
{
/// <summary>
/// 战斗属性的键值对，需要主动解析
/// </summary>
public sealed class Data : Luban.BeanBase
{
    /// <summary>
    /// The id number becomes a cfg.Fighter.StatisticType by enum cast, which accepts even an
    /// integer with no named member; a non-numeric field throws SerializationException.
    /// </summary>
    public Data(JSONNode _json) 
    {
        { if(!_json["id"].IsNumber) { throw new SerializationException(); }  Id = (cfg.Fighter.StatisticType)_json["id"].AsInt; }
        { if(!_json["value"].IsNumber) { throw new SerializationException(); }  Value = (float)_json["value"]; }
    }

    public static Data DeserializeData(JSONNode _json)
    {
        return new Stat.Data(_json);
    }

    /// <summary>
    /// 属性的Key
    /// </summary>
    public readonly cfg.Fighter.StatisticType Id;
    /// <summary>
    /// 属性的值
    /// </summary>
    public readonly float Value;
    
    public const int __ID__ = -133199100;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }
    
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "value:" + Value + ","
        + "}";
    }
}

}
