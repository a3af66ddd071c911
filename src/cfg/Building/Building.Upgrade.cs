/*
 * Loads the building-upgrade table from a JSON array, building each row with
 * BuildingUpgradeDetail's factory and indexing it by list position and by its Level in a
 * dictionary. ResolveRef then visits every row so each can resolve its extra-cost materials.
 */
using System.Collections.Generic;
namespace cfg.Building
{
public class Upgrade
{
    public Upgrade(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Building.BuildingUpgradeDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Building.BuildingUpgradeDetail>();
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Building.BuildingUpgradeDetail _v;
            _v = cfg.Building.BuildingUpgradeDetail.DeserializeBuildingUpgradeDetail(_ele);
            _dataList.Add(_v);
            // Rows are keyed by Level, so two rows with the same level make Dictionary.Add throw
            // ArgumentException and the table fails to load.
            _dataMap.Add(_v.Level, _v);
        }
    }

    private readonly System.Collections.Generic.Dictionary<int, BuildingUpgradeDetail> _dataMap;
    private readonly System.Collections.Generic.List<BuildingUpgradeDetail> _dataList;
    
    public System.Collections.Generic.Dictionary<int, BuildingUpgradeDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<BuildingUpgradeDetail> DataList => _dataList;

    /// <summary>
    /// GetOrDefault returns null when no row has that level, while Get and the indexer throw
    /// instead.
    /// </summary>
    public BuildingUpgradeDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public BuildingUpgradeDetail Get(int key) => _dataMap[key];
    public BuildingUpgradeDetail this[int key] => _dataMap[key];

    public  void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}
}
