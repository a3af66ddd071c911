/*
 * Builds a table of QuestDetail rows from a JSON collection. Each child object is kept in source
 * order in a list and indexed by Id in a dictionary, and both collections hold the same instances.
 * ResolveRef then runs every quest's ResolveRef, which reaches its condition and reward entries.
 */
namespace cfg.Quest
{
public partial class Task
{
    private readonly System.Collections.Generic.Dictionary<int, Quest.QuestDetail> _dataMap;
    private readonly System.Collections.Generic.List<Quest.QuestDetail> _dataList;
    
    public Task(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, Quest.QuestDetail>();
        _dataList = new System.Collections.Generic.List<Quest.QuestDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A non-object child throws SerializationException, and no table is returned.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            Quest.QuestDetail _v;
            _v = Quest.QuestDetail.DeserializeQuestDetail(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws on a repeated Id, so quest ids must be unique.
            _dataMap.Add(_v.Id, _v);
        }
        PostInit();
    }

    public System.Collections.Generic.Dictionary<int, Quest.QuestDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<Quest.QuestDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an unknown id. Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public Quest.QuestDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public Quest.QuestDetail Get(int key) { return _dataMap[key]; }
    public Quest.QuestDetail this[int key] => _dataMap[key];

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
