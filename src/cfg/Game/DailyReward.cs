/*
 * Builds a lookup table of daily reward records from a JSON array. Each DailyRewardDetail is kept
 * in a list in input order and in a dictionary keyed by Id. ResolveRef walks that list and lets
 * each record resolve the DataParam entries in its reward list.
 */
namespace cfg.Game
{
public partial class DailyReward
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Game.DailyRewardDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Game.DailyRewardDetail> _dataList;
    
    public DailyReward(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Game.DailyRewardDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Game.DailyRewardDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Game.DailyRewardDetail _v;
            { if(!_ele.IsObject) { throw new Luban.SerializationException(); }  _v = cfg.Game.DailyRewardDetail.DeserializeDailyRewardDetail(_ele); }
            _dataList.Add(_v);
            // Id must be unique. A repeat makes Dictionary.Add throw, and the table is never
            // built.
            _dataMap.Add(_v.Id, _v);
        }
        PostInit();
    }
    
    

    public System.Collections.Generic.Dictionary<int, cfg.Game.DailyRewardDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Game.DailyRewardDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an absent Id, whereas Get and the indexer throw.
    /// </summary>
    public cfg.Game.DailyRewardDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Game.DailyRewardDetail Get(int key) => _dataMap[key];
    public cfg.Game.DailyRewardDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            // Each record passes tables on to its nested DataParam entries.
            _v.ResolveRef(tables);
        }
    }

    partial void PostInit();
    partial void PostResolve();

}
}
