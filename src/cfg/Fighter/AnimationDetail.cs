/*
 * Reads one animation record from a JSON object. Each field's JSON type is checked before the
 * cast, and the first mismatch throws SerializationException. The fields are readonly and set once
 * in the constructor, and PostInit runs after them.
 */
namespace cfg.Fighter
{
public sealed partial class AnimationDetail :  Luban.BeanBase 
{
    /// <summary>
    /// Fields are read in the order key, path, posType, offsetX, offsetY, duration. The path value
    /// must be an array whose elements are all strings, so ["a", 1] throws at its second element,
    /// while an empty array yields an empty list.
    /// </summary>
    public AnimationDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (int)_buf["key"]; }
        { var __json0 = _buf["path"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Path = new System.Collections.Generic.List<string>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0;  { if(!__e0.IsString) { throw new Luban.SerializationException(); }  __v0 = (string)__e0; }  Path.Add(__v0); }   }
        { if(!_buf["posType"].IsNumber) { throw new Luban.SerializationException(); }  PosType = (int)_buf["posType"]; }
        { if(!_buf["offsetX"].IsNumber) { throw new Luban.SerializationException(); }  OffsetX = (float)_buf["offsetX"]; }
        { if(!_buf["offsetY"].IsNumber) { throw new Luban.SerializationException(); }  OffsetY = (float)_buf["offsetY"]; }
        { if(!_buf["duration"].IsNumber) { throw new Luban.SerializationException(); }  Duration = (float)_buf["duration"]; }
        // Runs only after every field is assigned. If no other part of this partial class
        // implements it, the compiler drops the call.
        PostInit();
    }

    public static AnimationDetail DeserializeAnimationDetail(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.AnimationDetail(_buf);
    }

    public readonly int Key;
    public readonly System.Collections.Generic.List<string> Path;
    public readonly int PosType;
    public readonly float OffsetX;
    public readonly float OffsetY;
    public readonly float Duration;
   
    public const int __ID__ = -132927100;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Has no reference fields, so resolving does nothing for this record.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
        
        
        
        
        
        
        
    }

    /// <summary>
    /// Prints the fields in declaration order with a comma after each one, including the last, so
    /// the text ends with ",}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "path:" + Luban.StringUtil.CollectionToString(Path) + ","
        + "posType:" + PosType + ","
        + "offsetX:" + OffsetX + ","
        + "offsetY:" + OffsetY + ","
        + "duration:" + Duration + ","
        + "}";
    }

    partial void PostInit();
}
}
