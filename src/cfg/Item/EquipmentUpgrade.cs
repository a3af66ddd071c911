/*
 * Loads EquipmentUpDetail rows from a JSON array into a list in source order, then builds a
 * dictionary keyed by the pair (EqType, LevelRange). The list is filled completely before the
 * dictionary, so every row is parsed before any key is checked. Get returns null for a missing
 * pair instead of throwing.
 */
namespace cfg.Item
{

using System;
using Luban;

/// <summary>
/// 装备基础属性表
/// </summary>
public class EquipmentUpgrade
{
    private readonly System.Collections.Generic.List<cfg.Item.EquipmentUpDetail> _dataList;
    private System.Collections.Generic.Dictionary<System.ValueTuple<int,int>, cfg.Item.EquipmentUpDetail> _dataMapUnion;
    
    public EquipmentUpgrade(SimpleJSON.JSONNode _buf)
    {
        _dataList = new System.Collections.Generic.List<cfg.Item.EquipmentUpDetail>();
        
        foreach(var _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new SerializationException(); }
            cfg.Item.EquipmentUpDetail _v;
            { if(!_ele.IsObject) { throw new SerializationException(); }  _v = cfg.Item.EquipmentUpDetail.DeserializeEquipmentUpDetail(_ele); }
            _dataList.Add(_v);
        }
        _dataMapUnion = new System.Collections.Generic.Dictionary<System.ValueTuple<int, int>, Item.EquipmentUpDetail>();
        foreach(var _v in _dataList)
        {
            // Dictionary.Add throws ArgumentException if two rows share the same eqType and
            // levelRange, so such data makes the constructor fail.
            _dataMapUnion.Add((_v.EqType, _v.LevelRange), _v);
        }
    }

    public System.Collections.Generic.List<cfg.Item.EquipmentUpDetail> DataList => _dataList;


    public cfg.Item.EquipmentUpDetail Get(int eqType, int levelRange) { return _dataMapUnion.TryGetValue((eqType, levelRange), out var v) ? v : null; }

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
