/*
 * Builds a lookup table of recruit records from a JSON array, keyed by Level. Each RecruitDetail
 * is appended to a list in input order and stored in a dictionary under its Level. ResolveRef
 * passes the shared Tables object to every record.
 */
namespace cfg.Guild
{
public partial class Recruit
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Guild.RecruitDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Guild.RecruitDetail> _dataList;
    
    public Recruit(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Guild.RecruitDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Guild.RecruitDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Guild.RecruitDetail _v;
            { if(!_ele.IsObject) { throw new Luban.SerializationException(); }  _v = cfg.Guild.RecruitDetail.DeserializeRecruitDetail(_ele); }
            _dataList.Add(_v);
            // Two rows with the same Level make Dictionary.Add throw, so each level can appear
            // only once.
            _dataMap.Add(_v.Level, _v);
        }
        PostInit();
    }
    
    

    public System.Collections.Generic.Dictionary<int, cfg.Guild.RecruitDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Guild.RecruitDetail> DataList => _dataList;

    /// <summary>
    /// An unknown level gives null here, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.Guild.RecruitDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Guild.RecruitDetail Get(int key) => _dataMap[key];
    public cfg.Guild.RecruitDetail this[int key] => _dataMap[key];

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
