/*
 * Reads one help category from a JSON object: a numeric key, a string categoryKey and a helpItems
 * array of objects, each read as a HelpEntry. ResolveRef forwards the Tables object to each entry,
 * and the entries have nothing of their own to resolve.
 */
namespace cfg.Help
{
public sealed partial class HelpInfoDetail :  Luban.BeanBase 
{
    /// <summary>
    /// Fields are checked in the order key, categoryKey, helpItems. A helpItems element that is not
    /// an object, such as a bare string, throws SerializationException, and an empty array gives an
    /// empty list.
    /// </summary>
    public HelpInfoDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (int)_buf["key"]; }
        { if(!_buf["categoryKey"].IsString) { throw new Luban.SerializationException(); }  CategoryKey = (string)_buf["categoryKey"]; }
        { var __json0 = _buf["helpItems"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } HelpItems = new System.Collections.Generic.List<Help.HelpEntry>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { Help.HelpEntry __v0;  { if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = Help.HelpEntry.DeserializeHelpEntry(__e0); }  HelpItems.Add(__v0); }   }
        PostInit();
    }

    public static HelpInfoDetail DeserializeHelpInfoDetail(SimpleJSON.JSONNode _buf)
    {
        return new Help.HelpInfoDetail(_buf);
    }

    public readonly int Key;
    public readonly string CategoryKey;
    public readonly System.Collections.Generic.List<Help.HelpEntry> HelpItems;
   
    public const int __ID__ = 1898401549;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
        
        
        
        foreach(var _e in HelpItems) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// The help items are printed through Luban.StringUtil.CollectionToString, and the output ends
    /// with a comma before the closing brace.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "categoryKey:" + CategoryKey + ","
        + "helpItems:" + Luban.StringUtil.CollectionToString(HelpItems) + ","
        + "}";
    }

    partial void PostInit();
}
}
