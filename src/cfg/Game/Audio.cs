/*
 * Builds a lookup table of audio records from a JSON array. Each child object becomes an
 * AudioDetail, stored in a list in input order and in a dictionary keyed by Key. Both collections
 * hold the same instances, and ResolveRef forwards the shared Tables object to each record.
 */
namespace cfg.Game
{
public partial class Audio
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Game.AudioDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Game.AudioDetail> _dataList;
    
    public Audio(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Game.AudioDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Game.AudioDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A non-object child throws SerializationException, and no table is produced.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Game.AudioDetail _v;
            { if(!_ele.IsObject) { throw new Luban.SerializationException(); }  _v = cfg.Game.AudioDetail.DeserializeAudioDetail(_ele); }
            _dataList.Add(_v);
            // For input keys 1, 2, 1 the third Add throws, so duplicates are rejected rather than
            // overwritten.
            _dataMap.Add(_v.Key, _v);
        }
        PostInit();
    }
    
    

    public System.Collections.Generic.Dictionary<int, cfg.Game.AudioDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Game.AudioDetail> DataList => _dataList;

    public cfg.Game.AudioDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Game.AudioDetail Get(int key) => _dataMap[key];
    public cfg.Game.AudioDetail this[int key] => _dataMap[key];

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
