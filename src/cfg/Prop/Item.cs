/*
 * Builds a table of ItemDetail rows from a JSON collection. Each child object is kept in source
 * order in a list and indexed by Id in a dictionary that holds the same instances. Get and the
 * indexer throw on an unknown id, while GetOrDefault returns null. ResolveRef passes the tables
 * object to every row after loading.
 */
namespace cfg.Prop
{
public partial class Item
{
    private readonly System.Collections.Generic.Dictionary<int, Prop.ItemDetail> _dataMap;
    private readonly System.Collections.Generic.List<Prop.ItemDetail> _dataList;
    
    public Item(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, Prop.ItemDetail>();
        _dataList = new System.Collections.Generic.List<Prop.ItemDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A non-object child aborts the whole load with SerializationException.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            Prop.ItemDetail _v;
            _v = Prop.ItemDetail.DeserializeItemDetail(_ele);
            _dataList.Add(_v);
            // A repeated Id makes Dictionary.Add throw, so ids must be unique across the table.
            _dataMap.Add(_v.Id, _v);
        }
        PostInit();
    }

    public System.Collections.Generic.Dictionary<int, Prop.ItemDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<Prop.ItemDetail> DataList => _dataList;

    public Prop.ItemDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public Prop.ItemDetail Get(int key) { return _dataMap[key]; }
    /// <summary>
    /// C# forbids a member named like its enclosing type, and an indexer is named Item by default.
    /// Renaming it ItemAt avoids that clash inside class Item.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("ItemAt")]
    public Prop.ItemDetail this[int key] => _dataMap[key];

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
