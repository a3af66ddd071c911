/*
 * Builds a keyed table of TitleDetail rows from a JSON collection. The constructor deserializes
 * each child object, appends it to a list in source order and indexes the same instance by Key in
 * a dictionary. Lookups go through the dictionary. ResolveRef is called after construction and
 * passes the tables object to every row in list order.
 */
namespace cfg.Player
{
public partial class Title
{
    private readonly System.Collections.Generic.Dictionary<int, Player.TitleDetail> _dataMap;
    private readonly System.Collections.Generic.List<Player.TitleDetail> _dataList;
    
    public Title(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, Player.TitleDetail>();
        _dataList = new System.Collections.Generic.List<Player.TitleDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // Any child that is not a JSON object throws SerializationException, so the
            // constructor never returns a partly filled table.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            Player.TitleDetail _v;
            _v = Player.TitleDetail.DeserializeTitleDetail(_ele);
            _dataList.Add(_v);
            // Dictionary.Add throws on a repeated Key, so two rows that both use key 3 fail the
            // load, even though the list alone would accept both.
            _dataMap.Add(_v.Key, _v);
        }
        PostInit();
    }

    /// <summary>
    /// Both properties return the live internal collections, not copies.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, Player.TitleDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<Player.TitleDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an absent key, while Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public Player.TitleDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public Player.TitleDetail Get(int key) { return _dataMap[key]; }
    public Player.TitleDetail this[int key] => _dataMap[key];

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
