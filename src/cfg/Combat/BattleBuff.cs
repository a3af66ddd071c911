/*
 * Loads a JSON array of buff rows into BattleBuffDetail objects. It keeps them in a list in source
 * order and in a dictionary keyed by RegionID for lookup, and ResolveRef is passed on to every
 * row.
 */
namespace cfg.Combat
{
public class BattleBuff
{
    private readonly System.Collections.Generic.Dictionary<int, Combat.BattleBuffDetail> _dataMap;
    private readonly System.Collections.Generic.List<Combat.BattleBuffDetail> _dataList;
    
    public BattleBuff(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, Combat.BattleBuffDetail>();
        _dataList = new System.Collections.Generic.List<Combat.BattleBuffDetail>();
        
        // Each child must be a JSON object or a SerializationException is thrown; a repeated
        // RegionID makes Dictionary.Add throw, so region ids must be unique.
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            Combat.BattleBuffDetail _v;
            _v = Combat.BattleBuffDetail.DeserializeBattleBuffDetail(_ele);
            _dataList.Add(_v);
            _dataMap.Add(_v.RegionID, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, Combat.BattleBuffDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<Combat.BattleBuffDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing key, whereas Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public Combat.BattleBuffDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public Combat.BattleBuffDetail Get(int key) => _dataMap[key];
    public Combat.BattleBuffDetail this[int key] => _dataMap[key];

    public  void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
