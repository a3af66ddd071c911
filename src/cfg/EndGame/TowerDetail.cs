/*
 * Builds one tower layer row from a JSON object. Scalar fields are type-checked and converted, and
 * three arrays become lists of Team, Reward and EquipReward objects, each built by its own
 * Deserialize method. Any value of the wrong JSON kind, including an array element that is not an
 * object, aborts with SerializationException. ResolveRef later passes the Tables instance down to
 * every nested element so those objects can resolve their own references.
 */
namespace cfg.EndGame
{

public sealed class TowerDetail :  Luban.BeanBase 
{
    public TowerDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["idLayer"].IsNumber) { throw new Luban.SerializationException(); }  IdLayer = (int)_buf["idLayer"]; 
        if(!_buf["stageType"].IsNumber) { throw new Luban.SerializationException(); }  StageType = (int)_buf["stageType"]; 
        if(!_buf["chapLevel"].IsNumber) { throw new Luban.SerializationException(); }  ChapLevel = (int)_buf["chapLevel"]; 
        {var __json0 = _buf["enemyIDAndLevel"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } EnemyIDAndLevel = new System.Collections.Generic.List<cfg.Fighter.Team>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Fighter.Team __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Fighter.Team.DeserializeTeam(__e0);  EnemyIDAndLevel.Add(__v0);} }
        // EnemyBuffID and HpBuff are kept as plain values; this row stores no buff object for the
        // id, and its ResolveRef does not look one up.
        if(!_buf["enemyBuffID"].IsNumber) { throw new Luban.SerializationException(); }  EnemyBuffID = (int)_buf["enemyBuffID"]; 
        if(!_buf["hpBuff"].IsNumber) { throw new Luban.SerializationException(); }  HpBuff = (float)_buf["hpBuff"]; 
        // Both reward amounts are stored as long rather than int.
        if(!_buf["expBookReward"].IsNumber) { throw new Luban.SerializationException(); }  ExpBookReward = (long)_buf["expBookReward"]; 
        if(!_buf["goldReward"].IsNumber) { throw new Luban.SerializationException(); }  GoldReward = (long)_buf["goldReward"]; 
        {var __json0 = _buf["rewardListMaterial"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } RewardListMaterial = new System.Collections.Generic.List<cfg.Quest.Reward>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Quest.Reward __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Quest.Reward.DeserializeReward(__e0);  RewardListMaterial.Add(__v0);} }
        {var __json0 = _buf["rewardListEquipment"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } RewardListEquipment = new System.Collections.Generic.List<cfg.Quest.EquipReward>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Quest.EquipReward __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Quest.EquipReward.DeserializeEquipReward(__e0);  RewardListEquipment.Add(__v0);} }
        if(!_buf["extrainfo"].IsString) { throw new Luban.SerializationException(); }  Extrainfo = (string)_buf["extrainfo"]; 
    }

    public static TowerDetail DeserializeTowerDetail(SimpleJSON.JSONNode _buf)
    {
        return new EndGame.TowerDetail(_buf);
    }

    public readonly int IdLayer;
    public readonly int StageType;
    public readonly int ChapLevel;
    /// <summary>
    /// The three list fields are never null once the constructor returns, because a non-array value
    /// throws; an empty JSON array gives an empty list.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Fighter.Team> EnemyIDAndLevel;
    public readonly int EnemyBuffID;
    public readonly float HpBuff;
    public readonly long ExpBookReward;
    public readonly long GoldReward;
    public readonly System.Collections.Generic.List<cfg.Quest.Reward> RewardListMaterial;
    public readonly System.Collections.Generic.List<cfg.Quest.EquipReward> RewardListEquipment;
    public readonly string Extrainfo;
   
    /// <summary>
    /// Fixed type id returned by GetTypeId for this bean type.
    /// </summary>
    public const int __ID__ = 1635291001;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
        // Each nested element resolves its own references; the ?. skips any null element instead
        // of throwing.
        foreach(var _e in EnemyIDAndLevel) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardListMaterial) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardListEquipment) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Each field is followed by a comma, the last included, and the three nested lists are
    /// formatted by Luban.StringUtil.CollectionToString.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idLayer:" + IdLayer + ","
        + "stageType:" + StageType + ","
        + "chapLevel:" + ChapLevel + ","
        + "enemyIDAndLevel:" + Luban.StringUtil.CollectionToString(EnemyIDAndLevel) + ","
        + "enemyBuffID:" + EnemyBuffID + ","
        + "hpBuff:" + HpBuff + ","
        + "expBookReward:" + ExpBookReward + ","
        + "goldReward:" + GoldReward + ","
        + "rewardListMaterial:" + Luban.StringUtil.CollectionToString(RewardListMaterial) + ","
        + "rewardListEquipment:" + Luban.StringUtil.CollectionToString(RewardListEquipment) + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}

}
