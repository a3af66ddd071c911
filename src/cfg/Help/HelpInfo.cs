/*
 * Builds a lookup table of help categories from a JSON array. Each HelpInfoDetail is appended to a
 * list in input order and indexed by Key in a dictionary. ResolveRef forwards the shared Tables
 * object to every category, which passes it on to its help entries.
 */
namespace cfg.Help
{
public partial class HelpInfo
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Help.HelpInfoDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Help.HelpInfoDetail> _dataList;
    
    public HelpInfo(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Help.HelpInfoDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Help.HelpInfoDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object throws SerializationException, and no table is
            // produced.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Help.HelpInfoDetail _v;
            { if(!_ele.IsObject) { throw new Luban.SerializationException(); }  _v = cfg.Help.HelpInfoDetail.DeserializeHelpInfoDetail(_ele); }
            _dataList.Add(_v);
            // A repeated Key makes Dictionary.Add throw, so duplicate categories fail the load.
            _dataMap.Add(_v.Key, _v);
        }
        PostInit();
    }
    
    

    public System.Collections.Generic.Dictionary<int, cfg.Help.HelpInfoDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Help.HelpInfoDetail> DataList => _dataList;

    /// <summary>
    /// Gives null for a missing key, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.Help.HelpInfoDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Help.HelpInfoDetail Get(int key) => _dataMap[key];
    public cfg.Help.HelpInfoDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }

    partial void PostInit();
    partial void PostResolve();

}
}
