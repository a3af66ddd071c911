/*
 * Reads an id, a num and a probability from a JSON object, in that order. A field that is not a
 * JSON number throws SerializationException before the later fields are read. ResolveRef only runs
 * its hook.
 */
namespace cfg.Reward
{
public sealed partial class List :  Luban.BeanBase 
{
    public List(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) throw new Luban.SerializationException(); Id = _buf["id"]; 
        if(!_buf["num"].IsNumber) throw new Luban.SerializationException(); Num = _buf["num"]; 
        if(!_buf["probability"].IsNumber) throw new Luban.SerializationException(); Probability = _buf["probability"]; 
        PostInit();
    }

    public static List DeserializeList(SimpleJSON.JSONNode _buf)
    {
        return new Reward.List(_buf);
    }

    public readonly int Id;
    /// <summary>
    /// Num is a double while Probability is a float, so the two keep different precision from the
    /// same kind of JSON number.
    /// </summary>
    public readonly double Num;
    public readonly float Probability;

    public const int __ID__ = -1774986243;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // The fields print in read order, each followed by a comma, the last included, before "}".
        return "{ "
        + "id:" + Id + ","
        + "num:" + Num + ","
        + "probability:" + Probability + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
