/*
 * Builds a lookup table of AutoEquipDetail rows from a JSON array, keyed by SubClassID. The
 * constructor parses each child in order into both a list and a dictionary. ResolveRef is then
 * called with the Tables object and passes it to every row.
 */
namespace cfg.Item
{
public class AutoEquip
{
    private readonly System.Collections.Generic.Dictionary<int, AutoEquipDetail> _dataMap;
    private readonly System.Collections.Generic.List<AutoEquipDetail> _dataList;
    
    public AutoEquip(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, AutoEquipDetail>();
        _dataList = new System.Collections.Generic.List<AutoEquipDetail>();
        
        // An empty array gives an empty table; any child that is not a JSON object throws
        // SerializationException and stops the load.
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(_ele.IsObject)
            {
                AutoEquipDetail _v;
                _v = AutoEquipDetail.DeserializeAutoEquipDetail(_ele);
                _dataList.Add(_v);
                // A repeated SubClassID makes Dictionary.Add throw, so every row's key must be
                // unique.
                _dataMap.Add(_v.SubClassID, _v);
            }
            else
            {
                throw new Luban.SerializationException();
            }
        }
    }

    public System.Collections.Generic.Dictionary<int, AutoEquipDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<AutoEquipDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing key, whereas Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public AutoEquipDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public AutoEquipDetail Get(int key) => _dataMap[key];
    public AutoEquipDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}
}
