/*
 * Has the same layout as DropEquipment, an int id and a float weight, both required JSON numbers,
 * but it is a separate type with its own type id constant. ResolveRef only runs its hook.
 */
namespace cfg.Reward
{
public sealed partial class DropMaterial :  Luban.BeanBase 
{
    public DropMaterial(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) throw new Luban.SerializationException(); Id = _buf["id"]; 
        if(!_buf["weight"].IsNumber) throw new Luban.SerializationException(); Weight = _buf["weight"]; 
        PostInit();
    }

    public static DropMaterial DeserializeDropMaterial(SimpleJSON.JSONNode _buf)
    {
        return new Reward.DropMaterial(_buf);
    }

    public readonly int Id;
    /// <summary>
    /// Float, like DropEquipment.Weight, so the JSON number is narrowed to float precision.
    /// </summary>
    public readonly float Weight;

    public const int __ID__ = -1212287595;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "weight:" + Weight + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
