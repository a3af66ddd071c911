/*
 * Builds a lookup table of EquipmentDetail rows from a JSON array, keyed by IdEq, and holds them
 * both in input order in a list and in a dictionary. ResolveRef passes the Tables object on to
 * every row, and each row forwards it to its salvage material entries.
 */
namespace cfg.Item
{
public class Equipment
{
    private readonly System.Collections.Generic.Dictionary<int, EquipmentDetail> _dataMap;
    private readonly System.Collections.Generic.List<EquipmentDetail> _dataList;
    
    public Equipment(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, EquipmentDetail>();
        _dataList = new System.Collections.Generic.List<EquipmentDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object aborts the load with SerializationException.
            if(_ele.IsObject)
            {
                EquipmentDetail _v;
                _v = EquipmentDetail.DeserializeEquipmentDetail(_ele);
                _dataList.Add(_v);
                // IdEq must be unique across rows; a duplicate makes Dictionary.Add throw.
                _dataMap.Add(_v.IdEq, _v);
            }
            else
            {
                throw new Luban.SerializationException();
            }
        }
    }

    public System.Collections.Generic.Dictionary<int, EquipmentDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<EquipmentDetail> DataList => _dataList;

    /// <summary>
    /// Returns null when no row has the key; Get and the indexer throw instead.
    /// </summary>
    public EquipmentDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public EquipmentDetail Get(int key) => _dataMap[key];
    public EquipmentDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}
}
