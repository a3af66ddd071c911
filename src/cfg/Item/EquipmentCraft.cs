/*
 * Builds a lookup table of EquipmentCraftDetail rows from a JSON array, holding them in input
 * order in a list and, keyed by Id, in a dictionary. ResolveRef then hands the Tables object to
 * every row so that each row can pass it to its material entries.
 */
namespace cfg.Item
{
public class EquipmentCraft
{
    private readonly System.Collections.Generic.Dictionary<int, EquipmentCraftDetail> _dataMap;
    private readonly System.Collections.Generic.List<EquipmentCraftDetail> _dataList;
    
    public EquipmentCraft(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, EquipmentCraftDetail>();
        _dataList = new System.Collections.Generic.List<EquipmentCraftDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // An empty array gives an empty table; any child that is not an object throws
            // SerializationException.
            if(_ele.IsObject)
            {
                EquipmentCraftDetail _v;
                _v = EquipmentCraftDetail.DeserializeEquipmentCraftDetail(_ele);
                _dataList.Add(_v);
                // The key is Id, not IdEq, so several craft rows may share one IdEq, but a
                // repeated Id makes Dictionary.Add throw.
                _dataMap.Add(_v.Id, _v);
            }
            else
            {
                throw new Luban.SerializationException();
            }
        }
    }

    public System.Collections.Generic.Dictionary<int, EquipmentCraftDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<EquipmentCraftDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an unknown Id; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public EquipmentCraftDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public EquipmentCraftDetail Get(int key) => _dataMap[key];
    public EquipmentCraftDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}
}
