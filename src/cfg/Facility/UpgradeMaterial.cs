/*
 * Builds an upgrade-material entry from one JSON object whose id and num must both be JSON
 * numbers, or Luban.SerializationException is thrown. It holds no nested beans, so ResolveRef does
 * nothing, and ToString yields text like "{ id:7,num:3,}".
 */
namespace cfg.Facility {

public sealed class UpgradeMaterial : Luban.BeanBase
{
    public UpgradeMaterial(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = _buf["id"]; }
        { if(!_buf["num"].IsNumber) { throw new Luban.SerializationException(); }  Num = _buf["num"]; }
    }

    public static UpgradeMaterial DeserializeUpgradeMaterial(SimpleJSON.JSONNode _buf)
    {
        return new Facility.UpgradeMaterial(_buf);
    }

    public readonly int Id;
    public readonly int Num;
   
    public const int __ID__ = 2049575448;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "num:" + Num + ","
        + "}";
    }
}
}
