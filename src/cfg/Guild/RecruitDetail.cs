/*
 * Reads one recruit record from a JSON object: a numeric level plus two arrays of numbers, chances
 * and value. Each element is type-checked and cast to int.
 */
namespace cfg.Guild
{
public sealed partial class RecruitDetail :  Luban.BeanBase 
{
    /// <summary>
    /// The chances and value arrays are parsed independently, so nothing here requires them to have
    /// the same length; [10, 20] with [5] loads without error.
    /// </summary>
    public RecruitDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["level"].IsNumber) { throw new Luban.SerializationException(); }  Level = (int)_buf["level"]; }
        { var __json0 = _buf["chances"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Chances = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  { if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0; }  Chances.Add(__v0); }   }
        { var __json0 = _buf["value"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Value = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  { if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0; }  Value.Add(__v0); }   }
        PostInit();
    }

    public static RecruitDetail DeserializeRecruitDetail(SimpleJSON.JSONNode _buf)
    {
        return new Guild.RecruitDetail(_buf);
    }

    /// <summary>
    /// Serves as the dictionary key in Recruit, so it must be unique across rows.
    /// </summary>
    public readonly int Level;
    public readonly System.Collections.Generic.List<int> Chances;
    public readonly System.Collections.Generic.List<int> Value;
   
    public const int __ID__ = 1823125044;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
        
        
        
        
    }

    /// <summary>
    /// Both lists are formatted through Luban.StringUtil.CollectionToString, and the output ends
    /// with a comma before the closing brace.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "level:" + Level + ","
        + "chances:" + Luban.StringUtil.CollectionToString(Chances) + ","
        + "value:" + Luban.StringUtil.CollectionToString(Value) + ","
        + "}";
    }

    partial void PostInit();
}
}
