/*
 * Holds an integer Index and a map from string to float, read from a JSON object whose Param field
 * is an array of pairs. For example, "Param": [["hp", 2.5], ["atk", 1]] gives Param["hp"] = 2.5
 * and Param["atk"] = 1. A repeated name makes Dictionary.Add throw. A pair whose first element is
 * not a string, or whose second is not a number, throws SerializationException. Elements past the
 * second are ignored.
 */
namespace cfg.Quest
{
public sealed partial class DataParam :  Luban.BeanBase 
{
    public DataParam(SimpleJSON.JSONNode _buf) 
    {
        // The key is "Index" with a capital I, and JSON keys are matched exactly as spelled.
        if(!_buf["Index"].IsNumber) throw new Luban.SerializationException(); Index = _buf["Index"]; 
        {var _json0 = _buf["Param"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } Param = new System.Collections.Generic.Dictionary<string, float>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { if(!__e0[0].IsString) throw new Luban.SerializationException(); string __k0 = __e0[0]; if(!__e0[1].IsNumber) throw new Luban.SerializationException(); float __v0 = __e0[1]; Param.Add(__k0, __v0); }  }
        PostInit();
    }

    public static DataParam DeserializeDataParam(SimpleJSON.JSONNode _buf)
    {
        return new Quest.DataParam(_buf);
    }

    /// <summary>
    /// 参数索引
    /// </summary>
    public readonly int Index;
    /// <summary>
    /// 参数明细
    /// </summary>
    public readonly System.Collections.Generic.Dictionary<string, float> Param;

    public const int __ID__ = -183925577;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// DataParam has no references to other tables; TitleDetail and QuestDetail call this only to
    /// reach the hook.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // The map is printed through Luban.StringUtil.CollectionToString, and a trailing comma
        // follows it before "}".
        return "{ "
        + "Index:" + Index + ","
        + "Param:" + Luban.StringUtil.CollectionToString(Param) + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
