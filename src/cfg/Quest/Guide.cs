/*
 * Builds a table of GuideDetail rows from a JSON collection. Each child object goes into a list in
 * source order and into a dictionary keyed by Key, with both holding the same instances.
 * ResolveRef later hands the tables object to each row, and each row passes it down to its
 * GuideInput steps.
 */
namespace cfg.Quest
{
public partial class Guide
{
    private readonly System.Collections.Generic.Dictionary<int, Quest.GuideDetail> _dataMap;
    private readonly System.Collections.Generic.List<Quest.GuideDetail> _dataList;
    
    public Guide(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, Quest.GuideDetail>();
        _dataList = new System.Collections.Generic.List<Quest.GuideDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object ends the load with SerializationException.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            Quest.GuideDetail _v;
            _v = Quest.GuideDetail.DeserializeGuideDetail(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws on a repeated Key, so each key may appear once.
            _dataMap.Add(_v.Key, _v);
        }
        PostInit();
    }

    public System.Collections.Generic.Dictionary<int, Quest.GuideDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<Quest.GuideDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing key. Get and the indexer throw KeyNotFoundException instead.
    /// </summary>
    public Quest.GuideDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public Quest.GuideDetail Get(int key) { return _dataMap[key]; }
    public Quest.GuideDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
        PostResolveRef();
    }

    partial void PostInit();
    partial void PostResolveRef();
}

}
