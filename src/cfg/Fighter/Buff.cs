/*
 * Builds a lookup table of buff records from a JSON array. Each BuffDetail is kept in a list in
 * input order and in a dictionary keyed by its IdBuff. ResolveRef forwards the shared Tables
 * object to every record in list order.
 */
namespace cfg.Fighter
{
public partial class Buff
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Fighter.BuffDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Fighter.BuffDetail> _dataList;
    
    public Buff(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Fighter.BuffDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Fighter.BuffDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Fighter.BuffDetail _v;
            { if(!_ele.IsObject) { throw new Luban.SerializationException(); }  _v = cfg.Fighter.BuffDetail.DeserializeBuffDetail(_ele); }
            _dataList.Add(_v);
            // A repeated IdBuff makes Dictionary.Add throw, which fails the whole load instead of
            // overwriting the earlier row.
            _dataMap.Add(_v.IdBuff, _v);
        }
        PostInit();
    }
    
    

    public System.Collections.Generic.Dictionary<int, cfg.Fighter.BuffDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Fighter.BuffDetail> DataList => _dataList;

    /// <summary>
    /// Missing keys give null here, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.Fighter.BuffDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Fighter.BuffDetail Get(int key) => _dataMap[key];
    public cfg.Fighter.BuffDetail this[int key] => _dataMap[key];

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
