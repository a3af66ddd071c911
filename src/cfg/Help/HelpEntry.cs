/*
 * Reads one help entry from a JSON object and requires both TitleKey and DescKey to be JSON
 * strings; either mismatch throws SerializationException. Its JSON field names start with a
 * capital letter, unlike the fields of the other records.
 */
namespace cfg.Help
{
public sealed partial class HelpEntry :  Luban.BeanBase 
{
    public HelpEntry(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["TitleKey"].IsString) { throw new Luban.SerializationException(); }  TitleKey = (string)_buf["TitleKey"]; }
        { if(!_buf["DescKey"].IsString) { throw new Luban.SerializationException(); }  DescKey = (string)_buf["DescKey"]; }
        PostInit();
    }

    public static HelpEntry DeserializeHelpEntry(SimpleJSON.JSONNode _buf)
    {
        return new Help.HelpEntry(_buf);
    }

    public readonly string TitleKey;
    public readonly string DescKey;
   
    public const int __ID__ = -1415947452;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Holds only strings, so there is nothing to resolve, although HelpInfoDetail still calls this
    /// for each entry.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
        
        
        
    }

    public override string ToString()
    {
        return "{ "
        + "TitleKey:" + TitleKey + ","
        + "DescKey:" + DescKey + ","
        + "}";
    }

    partial void PostInit();
}
}
