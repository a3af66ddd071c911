/*
 * Parses one dialog row into an integer key and an ordered list of strings; every array element is
 * checked to be a JSON string, and any other kind throws SerializationException.
 */
namespace cfg.Building
{
public sealed class DialogDetail :  Luban.BeanBase 
{
    public DialogDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (int)_buf["key"]; 
        { if(!_buf["list"].IsArray) { throw new Luban.SerializationException(); } List = new System.Collections.Generic.List<string>(_buf["list"].Count); foreach(SimpleJSON.JSONNode __e in _buf["list"].Children) { if(!__e.IsString) { throw new Luban.SerializationException(); }  string __v;  __v = (string)(__e);  List.Add(__v); }   }
    }

    public static DialogDetail DeserializeDialogDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Building.DialogDetail(_buf);
    }

    ///<summary>
    ///key
    ///</summary>
    public readonly int Key;
    public readonly System.Collections.Generic.List<string> List;
   
    /// <summary>
    /// GetTypeId returns this fixed identifier, and every row shares it.
    /// </summary>
    public const int __ID__ = -892031821;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Does nothing, since neither field holds nested beans, but Dialog still calls it on every
    /// row.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "list:" + Luban.StringUtil.CollectionToString(List) + ","
        + "}";
    }
}
}
