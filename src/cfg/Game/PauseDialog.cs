/*
 * Builds a lookup table of pause dialog records from a JSON array. Each PauseDialogDetail is kept
 * in a list in input order and in a dictionary keyed by Key, sharing the same instances.
 * ResolveRef forwards the shared Tables object to every record.
 */
namespace cfg.Game
{
public partial class PauseDialog
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Game.PauseDialogDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Game.PauseDialogDetail> _dataList;
    
    public PauseDialog(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Game.PauseDialogDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Game.PauseDialogDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // Any child that is not a JSON object throws SerializationException and stops the
            // load.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Game.PauseDialogDetail _v;
            { if(!_ele.IsObject) { throw new Luban.SerializationException(); }  _v = cfg.Game.PauseDialogDetail.DeserializePauseDialogDetail(_ele); }
            _dataList.Add(_v);
            // Key must be unique. Rows keyed 2, 2 make the second Add throw.
            _dataMap.Add(_v.Key, _v);
        }
        PostInit();
    }
    
    

    public System.Collections.Generic.Dictionary<int, cfg.Game.PauseDialogDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Game.PauseDialogDetail> DataList => _dataList;

    /// <summary>
    /// Gives null for a missing key, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.Game.PauseDialogDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Game.PauseDialogDetail Get(int key) => _dataMap[key];
    public cfg.Game.PauseDialogDetail this[int key] => _dataMap[key];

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
