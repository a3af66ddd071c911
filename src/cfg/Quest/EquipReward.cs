/*
 * Reads an equipment reward entry holding an id and a Rarity from a JSON object. Both must be JSON
 * numbers, or SerializationException is thrown. The keys are matched exactly, so the source must
 * spell them "id" and "Rarity" with that casing.
 */
namespace cfg.Quest
{
public sealed partial class EquipReward :  Luban.BeanBase 
{
    public EquipReward(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["id"].IsNumber) throw new Luban.SerializationException(); Id = _buf["id"]; 
        if(!_buf["Rarity"].IsNumber) throw new Luban.SerializationException(); Rarity = _buf["Rarity"]; 
        PostInit();
    }

    public static EquipReward DeserializeEquipReward(SimpleJSON.JSONNode _buf)
    {
        return new Quest.EquipReward(_buf);
    }

    public readonly int Id;
    public readonly int Rarity;

    /// <summary>
    /// GetTypeId returns this constant in place of the BeanBase value.
    /// </summary>
    public const int __ID__ = 134624307;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // An entry with id 7 and Rarity 2 prints "{ id:7,Rarity:2,}", trailing comma included.
        return "{ "
        + "id:" + Id + ","
        + "Rarity:" + Rarity + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
