/*
 * Wraps a single string read from the JSON key "List". That value must be a JSON string, or
 * SerializationException is thrown. ResolveRef only runs its hook.
 */
namespace cfg.RandName
{
public sealed partial class NameList :  Luban.BeanBase 
{
    public NameList(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["List"].IsString) throw new Luban.SerializationException(); List = _buf["List"]; 
        PostInit();
    }

    public static NameList DeserializeNameList(SimpleJSON.JSONNode _buf)
    {
        return new RandName.NameList(_buf);
    }

    public readonly string List;

    public const int __ID__ = -1744457305;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // A value of abc prints "{ List:abc,}".
        return "{ "
        + "List:" + List + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
