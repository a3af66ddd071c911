/*
 * Reads an id and a num from a JSON object; both must be JSON numbers, or SerializationException
 * is thrown. There are no nested beans, so ResolveRef only runs its hook.
 */
namespace cfg.Reward
{
public sealed partial class BossList :  Luban.BeanBase 
{
    public BossList(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) throw new Luban.SerializationException(); Id = _buf["id"]; 
        if(!_buf["num"].IsNumber) throw new Luban.SerializationException(); Num = _buf["num"]; 
        PostInit();
    }

    public static BossList DeserializeBossList(SimpleJSON.JSONNode _buf)
    {
        return new Reward.BossList(_buf);
    }

    public readonly int Id;
    public readonly int Num;

    public const int __ID__ = -1888795254;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // An entry with id 5 and num 3 prints "{ id:5,num:3,}", with a trailing comma after the
        // last field.
        return "{ "
        + "id:" + Id + ","
        + "num:" + Num + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
