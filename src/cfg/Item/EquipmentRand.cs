/*
 * Builds a lookup table of EquipmentRandDetail rows from a JSON array, keyed by EqType, so each
 * EqType value can appear in at most one row. The constructor parses children in order into a list
 * and a dictionary. ResolveRef then passes the Tables object to every row.
 */
namespace cfg.Item
{
public class EquipmentRand
{
    private readonly System.Collections.Generic.Dictionary<int, EquipmentRandDetail> _dataMap;
    private readonly System.Collections.Generic.List<EquipmentRandDetail> _dataList;
    
    public EquipmentRand(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, EquipmentRandDetail>();
        _dataList = new System.Collections.Generic.List<EquipmentRandDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A non-object child throws SerializationException, and a repeated EqType makes
            // Dictionary.Add throw.
            if(_ele.IsObject)
            {
                EquipmentRandDetail _v;
                _v = EquipmentRandDetail.DeserializeEquipmentRandDetail(_ele);
                _dataList.Add(_v);
                _dataMap.Add(_v.EqType, _v);
            }
            else
            {
                throw new Luban.SerializationException();
            }
        }
    }

    public System.Collections.Generic.Dictionary<int, EquipmentRandDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<EquipmentRandDetail> DataList => _dataList;

    /// <summary>
    /// Returns null when no row has that EqType; Get and the indexer throw instead.
    /// </summary>
    public EquipmentRandDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public EquipmentRandDetail Get(int key) => _dataMap[key];
    public EquipmentRandDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}
}
