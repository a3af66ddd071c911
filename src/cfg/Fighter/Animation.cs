/*
 * Builds a lookup table of animation records from a JSON array. The constructor turns each child
 * object into an AnimationDetail, appends it to a list in input order and indexes the same
 * instance by its Key. ResolveRef then hands the shared Tables object to every record in list
 * order.
 */
namespace cfg.Fighter
{
public partial class Animation
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Fighter.AnimationDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Fighter.AnimationDetail> _dataList;
    
    public Animation(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Fighter.AnimationDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Fighter.AnimationDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object aborts the whole load with a
            // SerializationException, so no partial table is returned.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Fighter.AnimationDetail _v;
            { if(!_ele.IsObject) { throw new Luban.SerializationException(); }  _v = cfg.Fighter.AnimationDetail.DeserializeAnimationDetail(_ele); }
            _dataList.Add(_v);
            // Dictionary.Add throws on a repeated Key, so rows keyed 4, 7, 4 make the constructor
            // fail at the third row.
            _dataMap.Add(_v.Key, _v);
        }
        PostInit();
    }
    
    

    public System.Collections.Generic.Dictionary<int, cfg.Fighter.AnimationDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Fighter.AnimationDetail> DataList => _dataList;

    /// <summary>
    /// A missing key gives null here, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.Fighter.AnimationDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Fighter.AnimationDetail Get(int key) => _dataMap[key];
    public cfg.Fighter.AnimationDetail this[int key] => _dataMap[key];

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
