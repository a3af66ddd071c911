/*
 * Reads a craft entry with two required numeric JSON fields, Id and Num, into readonly ints,
 * throwing SerializationException if either is not a number.
 */
namespace cfg.Craft
{

public sealed class List :  Luban.BeanBase 
{
    public List(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"]; 
        if(!_buf["num"].IsNumber) { throw new Luban.SerializationException(); }  Num = (int)_buf["num"]; 
    }

    public static List DeserializeList(SimpleJSON.JSONNode _buf)
    {
        return new Craft.List(_buf);
    }

    public readonly int Id;
    public readonly int Num;
   
    public const int __ID__ = 777923564;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// With Id 3 and Num 5 this returns "{ id:3,num:5,}", trailing comma kept.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "num:" + Num + ","
        + "}";
    }
}

}
