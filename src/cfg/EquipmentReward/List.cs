/*
 * Builds a reward entry with readonly fields from one JSON object, reading id, num and probability
 * in that order and throwing Luban.SerializationException at the first one that is not a JSON
 * number. ToString gives a debug form such as "{ id:1,num:2,probability:0.5,}", with a comma after
 * every field.
 */
namespace cfg.EquipmentReward {

public sealed class List : Luban.BeanBase
{
    public List(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = _buf["id"]; }
        { if(!_buf["num"].IsNumber) { throw new Luban.SerializationException(); }  Num = _buf["num"]; }
        { if(!_buf["probability"].IsNumber) { throw new Luban.SerializationException(); }  Probability = _buf["probability"]; }
    }

    public static List DeserializeList(SimpleJSON.JSONNode _buf)
    {
        return new EquipmentReward.List(_buf);
    }

    public readonly int Id;
    public readonly int Num;
    public readonly float Probability;
   
    public const int __ID__ = -1058421297;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "num:" + Num + ","
        + "probability:" + Probability + ","
        + "}";
    }
}
}
