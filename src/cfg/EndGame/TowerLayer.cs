/*
 * Loads the tower table, a JSON array of TowerDetail rows, kept in a list in source order and
 * indexed by IdLayer in a dictionary.
 */
namespace cfg.EndGame
{
public class TowerLayer
{
    private readonly System.Collections.Generic.Dictionary<int, EndGame.TowerDetail> _dataMap;
    private readonly System.Collections.Generic.List<EndGame.TowerDetail> _dataList;
    
    public TowerLayer(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, EndGame.TowerDetail>();
        _dataList = new System.Collections.Generic.List<EndGame.TowerDetail>();
        
        // A child that is not an object throws SerializationException, and a duplicate IdLayer
        // makes Dictionary.Add throw ArgumentException, so the table is never completed.
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            EndGame.TowerDetail _v;
            _v = EndGame.TowerDetail.DeserializeTowerDetail(_ele);
            _dataList.Add(_v);
            _dataMap.Add(_v.IdLayer, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, EndGame.TowerDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<EndGame.TowerDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing layer, whereas Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public EndGame.TowerDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public EndGame.TowerDetail Get(int key) => _dataMap[key];
    public EndGame.TowerDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Forwards the Tables instance to each row, which passes it on to its enemy teams and reward
    /// entries.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
