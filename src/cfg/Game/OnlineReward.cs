/*
 * Builds a lookup table of online reward records from a JSON array. Each OnlineRewardDetail is
 * appended to a list in input order and registered under its Id in a dictionary. ResolveRef then
 * walks the list so that each record can resolve its nested DataParam rewards.
 */
namespace cfg.Game
{
public partial class OnlineReward
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Game.OnlineRewardDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Game.OnlineRewardDetail> _dataList;
    
    public OnlineReward(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Game.OnlineRewardDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Game.OnlineRewardDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // Only JSON objects are accepted as rows; anything else throws SerializationException
            // before a record is created.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Game.OnlineRewardDetail _v;
            { if(!_ele.IsObject) { throw new Luban.SerializationException(); }  _v = cfg.Game.OnlineRewardDetail.DeserializeOnlineRewardDetail(_ele); }
            _dataList.Add(_v);
            // A second row with an Id already seen makes Dictionary.Add throw, so the load fails.
            _dataMap.Add(_v.Id, _v);
        }
        PostInit();
    }
    
    

    public System.Collections.Generic.Dictionary<int, cfg.Game.OnlineRewardDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Game.OnlineRewardDetail> DataList => _dataList;

    /// <summary>
    /// GetOrDefault yields null for an unknown Id, while Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.Game.OnlineRewardDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Game.OnlineRewardDetail Get(int key) => _dataMap[key];
    public cfg.Game.OnlineRewardDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }

    partial void PostInit();
    partial void PostResolve();

}
}
