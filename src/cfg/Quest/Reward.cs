/*
 * Reads an Index and an Amount, both required JSON numbers, from the keys "Index" and "Amount",
 * which are matched with their capital letters. Nothing here refers to other tables, so ResolveRef
 * only runs its hook.
 */
namespace cfg.Quest
{
public sealed partial class Reward :  Luban.BeanBase 
{
    public Reward(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["Index"].IsNumber) throw new Luban.SerializationException(); Index = _buf["Index"]; 
        if(!_buf["Amount"].IsNumber) throw new Luban.SerializationException(); Amount = _buf["Amount"]; 
        PostInit();
    }

    public static Reward DeserializeReward(SimpleJSON.JSONNode _buf)
    {
        return new Quest.Reward(_buf);
    }

    public readonly int Index;
    public readonly int Amount;

    public const int __ID__ = -1668433413;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        PostResolveRef();
    }

    public override string ToString()
    {
        // An entry with Index 4 and Amount -2 prints "{ Index:4,Amount:-2,}", trailing comma
        // included.
        return "{ "
        + "Index:" + Index + ","
        + "Amount:" + Amount + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
