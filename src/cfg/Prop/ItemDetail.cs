/*
 * Reads one item row of eleven scalar fields from a JSON object. Each field's JSON kind is checked
 * in declaration order, and the first mismatch throws SerializationException. The row holds no
 * nested beans, so ResolveRef only runs its hook.
 */
namespace cfg.Prop
{
public sealed partial class ItemDetail :  Luban.BeanBase 
{
    public ItemDetail(SimpleJSON.JSONNode _buf) 
    {
        // The checks run top to bottom, so the first bad field stops the read and the fields after
        // it are never examined.
        if(!_buf["id"].IsNumber) throw new Luban.SerializationException(); Id = _buf["id"]; 
        if(!_buf["nameKey"].IsString) throw new Luban.SerializationException(); NameKey = _buf["nameKey"]; 
        if(!_buf["name"].IsString) throw new Luban.SerializationException(); Name = _buf["name"]; 
        if(!_buf["iconLocation"].IsString) throw new Luban.SerializationException(); IconLocation = _buf["iconLocation"]; 
        // Accoicate is required like every other field and must be a JSON number.
        if(!_buf["accoicate"].IsNumber) throw new Luban.SerializationException(); Accoicate = _buf["accoicate"]; 
        if(!_buf["type"].IsNumber) throw new Luban.SerializationException(); Type = _buf["type"]; 
        if(!_buf["rare"].IsNumber) throw new Luban.SerializationException(); Rare = _buf["rare"]; 
        if(!_buf["descKey"].IsString) throw new Luban.SerializationException(); DescKey = _buf["descKey"]; 
        // canStack must be a JSON true or false. A 0 or 1 is a number and fails this check.
        if(!_buf["canStack"].IsBoolean) throw new Luban.SerializationException(); CanStack = _buf["canStack"]; 
        if(!_buf["sellCost"].IsNumber) throw new Luban.SerializationException(); SellCost = _buf["sellCost"]; 
        // ExtraInfo must be a JSON string. An empty string "" passes, but a JSON null does not.
        if(!_buf["extraInfo"].IsString) throw new Luban.SerializationException(); ExtraInfo = _buf["extraInfo"]; 
        PostInit();
    }

    public static ItemDetail DeserializeItemDetail(SimpleJSON.JSONNode _buf)
    {
        return new Prop.ItemDetail(_buf);
    }

    public readonly int Id;
    public readonly string NameKey;
    public readonly string Name;
    public readonly string IconLocation;
    public readonly int Accoicate;
    public readonly int Type;
    public readonly int Rare;
    public readonly string DescKey;
    public readonly bool CanStack;
    public readonly int SellCost;
    public readonly string ExtraInfo;

    public const int __ID__ = 110479535;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// No field here refers to other tables, so only the hook runs.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // Booleans print through bool.ToString, so a stackable item shows "canStack:True,". Like
        // every other field, the last one is followed by a comma before "}".
        return "{ "
        + "id:" + Id + ","
        + "nameKey:" + NameKey + ","
        + "name:" + Name + ","
        + "iconLocation:" + IconLocation + ","
        + "accoicate:" + Accoicate + ","
        + "type:" + Type + ","
        + "rare:" + Rare + ","
        + "descKey:" + DescKey + ","
        + "canStack:" + CanStack + ","
        + "sellCost:" + SellCost + ","
        + "extraInfo:" + ExtraInfo + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
