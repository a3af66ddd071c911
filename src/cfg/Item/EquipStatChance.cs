/*
 * Holds a value with a weight, both read as floats from required numeric JSON fields; a missing or
 * non-numeric field throws SerializationException.
 */
namespace cfg.Item
{
using Luban;

public sealed class EquipStatChance :  Luban.BeanBase 
{
    public EquipStatChance(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["value"].IsNumber) { throw new SerializationException(); }  Value = (float)_buf["value"]; 
        if(!_buf["weight"].IsNumber) { throw new SerializationException(); }  Weight = (float)_buf["weight"]; 
    }

    public static EquipStatChance DeserializeEquipStatChance(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Item.EquipStatChance(_buf);
    }

    /// <summary>
    /// 数值
    /// </summary>
    public readonly float Value;
    /// <summary>
    /// 权重
    /// </summary>
    public readonly float Weight;

    public const int __ID__ = 352026141;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Floats are concatenated using the current culture, so value 1.5 may print as 1,5 under some
    /// locales; otherwise the output looks like { value:1.5,weight:2,}.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "value:" + Value + ","
        + "weight:" + Weight + ","
        + "}";
    }
}

}
