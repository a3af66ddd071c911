/*
 * Loads EquipEnchantDetail rows from a JSON array into a list in source order, and indexes them by
 * the pair (EqType, LevelRange) read from each row. Get looks up that pair and returns null when
 * it is absent. ResolveRef forwards the Tables to every row in list order.
 */
namespace cfg.Item
{

using System;
using Luban;

/// <summary>
/// 附魔属性数值
/// </summary>
public class EuqipmentEnchant
{
    private readonly System.Collections.Generic.List<cfg.Item.EquipEnchantDetail> _dataList;
    private System.Collections.Generic.Dictionary<System.ValueTuple<int,int>, cfg.Item.EquipEnchantDetail> _dataMapUnion;
    
    public EuqipmentEnchant(SimpleJSON.JSONNode _buf)
    {
        _dataList = new System.Collections.Generic.List<cfg.Item.EquipEnchantDetail>();
        
        foreach(var _ele in _buf.Children)
        {
            // Each element of the array must be a JSON object; any other element type aborts the
            // load with SerializationException.
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.Item.EquipEnchantDetail _v;
            { if(!_ele.IsObject) { throw new SerializationException(); }  _v = cfg.Item.EquipEnchantDetail.DeserializeEquipEnchantDetail(_ele); }
            _dataList.Add(_v);
        }
        _dataMapUnion = new System.Collections.Generic.Dictionary<System.ValueTuple<int, int>, Item.EquipEnchantDetail>();
        foreach(var _v in _dataList)
        {
            // A repeated (EqType, LevelRange) pair makes Dictionary.Add throw ArgumentException,
            // which fails the whole constructor.
            _dataMapUnion.Add((_v.EqType, _v.LevelRange), _v);
        }
    }

    public System.Collections.Generic.List<cfg.Item.EquipEnchantDetail> DataList => _dataList;


    public cfg.Item.EquipEnchantDetail Get(int eqType, int levelRange) { return _dataMapUnion.TryGetValue((eqType, levelRange), out var v) ? v : null; }

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
