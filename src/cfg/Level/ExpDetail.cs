/*
 * Parses one JSON object into a row holding a level number, its required experience as a long, and
 * a string. Each field must have the right JSON type, or SerializationException is thrown.
 */
namespace cfg.Level
{
public sealed class ExpDetail : Luban.BeanBase
{
    public ExpDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["level"].IsNumber) { throw new Luban.SerializationException(); } Level = (int)_buf["level"];
        // Read as long, so the field can hold values above int.MaxValue (2147483647).
        if(!_buf["expRequired"].IsNumber) { throw new Luban.SerializationException(); } ExpRequired = (long)_buf["expRequired"];
        if(!_buf["extraInfo"].IsString) { throw new Luban.SerializationException(); } ExtraInfo = (string)_buf["extraInfo"];
    }

    public static ExpDetail DeserializeExpDetail(SimpleJSON.JSONNode _buf)
    {
        return new ExpDetail(_buf);
    }

    public readonly int Level;
    public readonly long ExpRequired;
    public readonly string ExtraInfo;
   
    public const int __ID__ = -1084950876;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Has no body because none of the fields are beans; it lets Exp.ResolveRef call every row
    /// uniformly.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        
    }

    public override string ToString()
    {
        return "{ "
        + "level:" + Level + ","
        + "expRequired:" + ExpRequired + ","
        + "extraInfo:" + ExtraInfo + ","
        + "}";
    }
}
}
