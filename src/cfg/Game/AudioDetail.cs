/*
 * Reads one audio record from a JSON object: a numeric key and a path array of strings, each
 * type-checked before it is cast.
 */
namespace cfg.Game
{
public sealed partial class AudioDetail :  Luban.BeanBase 
{
    /// <summary>
    /// An empty path array is accepted and yields an empty list sized from the node's Count. Any
    /// element that is not a string throws SerializationException.
    /// </summary>
    public AudioDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (int)_buf["key"]; }
        { var __json0 = _buf["path"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Path = new System.Collections.Generic.List<string>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0;  { if(!__e0.IsString) { throw new Luban.SerializationException(); }  __v0 = (string)__e0; }  Path.Add(__v0); }   }
        PostInit();
    }

    public static AudioDetail DeserializeAudioDetail(SimpleJSON.JSONNode _buf)
    {
        return new Game.AudioDetail(_buf);
    }

    public readonly int Key;
    public readonly System.Collections.Generic.List<string> Path;
   
    public const int __ID__ = -1509983285;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Has no reference fields, so resolving does nothing; the table still calls it for every
    /// record.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
        
        
        
    }

    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "path:" + Luban.StringUtil.CollectionToString(Path) + ","
        + "}";
    }

    partial void PostInit();
}
}
