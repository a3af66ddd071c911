/*
 * Collects EquipmentStatDetail rows from a JSON array into a list that keeps source order and a
 * dictionary keyed by IdEqType, filling both in one pass. Get and the indexer throw
 * KeyNotFoundException for an unknown key, while GetOrDefault returns null, and ResolveRef
 * forwards to every row in list order.
 */
namespace cfg.Item
{
using Luban;

public class EquipmentStat
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Item.EquipmentStatDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Item.EquipmentStatDetail> _dataList;
    
    public EquipmentStat(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Item.EquipmentStatDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Item.EquipmentStatDetail>();
        
        foreach(var _ele in _buf.Children)
        {
            // Every array element must be a JSON object; a number or string element aborts the
            // load with SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.Item.EquipmentStatDetail _v;
            { if(!_ele.IsObject) { throw new SerializationException(); }  _v = cfg.Item.EquipmentStatDetail.DeserializeEquipmentStatDetail(_ele); }
            _dataList.Add(_v);
            // Dictionary.Add throws ArgumentException on a repeated IdEqType, so duplicate ids
            // make the whole constructor fail.
            _dataMap.Add(_v.IdEqType, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, cfg.Item.EquipmentStatDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Item.EquipmentStatDetail> DataList => _dataList;

    public cfg.Item.EquipmentStatDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public cfg.Item.EquipmentStatDetail Get(int key) { return _dataMap[key]; }
    public cfg.Item.EquipmentStatDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
