/*
 * Reads one title row from a JSON object and checks each field's JSON kind before converting it.
 * The first mismatch throws SerializationException. The nested reward entries are built through
 * DataParam. ResolveRef forwards the tables object to each reward entry, then runs the
 * PostResolveRef hook.
 */
namespace cfg.Player
{
public sealed partial class TitleDetail :  Luban.BeanBase 
{
    public TitleDetail(SimpleJSON.JSONNode _buf) 
    {
        // A key given as the string "5" instead of the number 5 fails here, and none of the later
        // fields are read.
        if(!_buf["key"].IsNumber) throw new Luban.SerializationException(); Key = _buf["key"]; 
        if(!_buf["titleKey"].IsString) throw new Luban.SerializationException(); TitleKey = _buf["titleKey"]; 
        // MaxFollower is the only long field in this row; the other scalars are int or string.
        if(!_buf["maxFollower"].IsNumber) throw new Luban.SerializationException(); MaxFollower = _buf["maxFollower"]; 
        {var _json0 = _buf["questPrereq"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } QuestPrereq = new System.Collections.Generic.List<int>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { int __v0;  if(!__e0.IsNumber) throw new Luban.SerializationException(); {__v0 = __e0;}  QuestPrereq.Add(__v0); }  }
        {var _json0 = _buf["reward"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } Reward = new System.Collections.Generic.List<cfg.Quest.DataParam>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { cfg.Quest.DataParam __v0;  if(!__e0.IsObject) throw new Luban.SerializationException(); {__v0 = cfg.Quest.DataParam.DeserializeDataParam(__e0);}  Reward.Add(__v0); }  }
        // Runs only after every field, including both lists, has been assigned; if no other part
        // of the partial class implements PostInit, the call does nothing.
        PostInit();
    }

    public static TitleDetail DeserializeTitleDetail(SimpleJSON.JSONNode _buf)
    {
        // Each call makes a new instance; identical JSON gives separate objects.
        return new Player.TitleDetail(_buf);
    }

    /// <summary>
    /// 排序，也是称号等级
    /// </summary>
    public readonly int Key;
    /// <summary>
    /// 称号名称
    /// </summary>
    public readonly string TitleKey;
    /// <summary>
    /// 可以吸引的追随者上限
    /// </summary>
    public readonly long MaxFollower;
    /// <summary>
    /// 升级所需的前置任务
    /// </summary>
    public readonly System.Collections.Generic.List<int> QuestPrereq;
    /// <summary>
    /// 升级所需的前置奖励(开始预留, 做为红点强弱提示? V2)
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Quest.DataParam> Reward;

    public const int __ID__ = -2100334276;
    /// <summary>
    /// Returns the fixed __ID__ constant, overriding the BeanBase member.
    /// </summary>
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // The ?. operator skips null entries. Each DataParam's own ResolveRef only runs its hook.
        foreach(var _e in Reward) { _e?.ResolveRef(tables); }
        PostResolveRef();
    }

    public override string ToString()
    {
        // Every field is followed by a comma, the last one included. So a row with key 1, titleKey
        // t1 and maxFollower 10 starts "{ key:1,titleKey:t1,maxFollower:10," and ends ",}", with
        // the lists shown as Luban.StringUtil formats them.
        return "{ "
        + "key:" + Key + ","
        + "titleKey:" + TitleKey + ","
        + "maxFollower:" + MaxFollower + ","
        + "questPrereq:" + Luban.StringUtil.CollectionToString(QuestPrereq) + ","
        + "reward:" + Luban.StringUtil.CollectionToString(Reward) + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
