/*
 * Reads one online reward record from a JSON object: numeric id and duration fields plus a
 * rewardList array of objects, each read as cfg.Quest.DataParam. ResolveRef passes the Tables
 * object down to those entries.
 */
namespace cfg.Game
{
public sealed partial class OnlineRewardDetail :  Luban.BeanBase 
{
    /// <summary>
    /// The id, duration and rewardList fields are checked in that order, and the first wrong JSON
    /// type throws SerializationException. An empty rewardList is allowed and gives an empty list.
    /// </summary>
    public OnlineRewardDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = (int)_buf["id"]; }
        { if(!_buf["duration"].IsNumber) { throw new Luban.SerializationException(); }  Duration = (int)_buf["duration"]; }
        { var __json0 = _buf["rewardList"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } RewardList = new System.Collections.Generic.List<cfg.Quest.DataParam>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Quest.DataParam __v0;  { if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Quest.DataParam.DeserializeDataParam(__e0); }  RewardList.Add(__v0); }   }
        PostInit();
    }

    public static OnlineRewardDetail DeserializeOnlineRewardDetail(SimpleJSON.JSONNode _buf)
    {
        return new Game.OnlineRewardDetail(_buf);
    }

    public readonly int Id;
    public readonly int Duration;
    public readonly System.Collections.Generic.List<cfg.Quest.DataParam> RewardList;
   
    public const int __ID__ = 365214159;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
        
        
        
        // Entries that are null are skipped by the null-conditional call, and the rest resolve in
        // order.
        foreach(var _e in RewardList) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// A comma follows each field, including the last, so the output ends with ",}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "duration:" + Duration + ","
        + "rewardList:" + Luban.StringUtil.CollectionToString(RewardList) + ","
        + "}";
    }

    partial void PostInit();
}
}
