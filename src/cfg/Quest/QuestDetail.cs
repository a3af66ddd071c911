/*
 * Reads one quest row from a JSON object. In order, it reads an id, a list of prerequisite ids, a
 * title level, a quest type, a text key and a time limit. It then reads completion conditions and
 * rewards as DataParam lists, and finally an extra info string. Each field is type-checked before
 * conversion, and the first mismatch throws SerializationException, so a partly valid row never
 * yields an object. ResolveRef passes the tables object to every condition first, then to every
 * reward, and then runs the hook.
 */
namespace cfg.Quest
{
public sealed partial class QuestDetail :  Luban.BeanBase 
{
    public QuestDetail(SimpleJSON.JSONNode _buf) 
    {
        // id is checked first. prereq follows and must be an array of numbers; an empty array []
        // loads as an empty list.
        if(!_buf["id"].IsNumber) throw new Luban.SerializationException(); Id = _buf["id"]; 
        {var _json0 = _buf["prereq"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } Prereq = new System.Collections.Generic.List<int>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { int __v0;  if(!__e0.IsNumber) throw new Luban.SerializationException(); {__v0 = __e0;}  Prereq.Add(__v0); }  }
        // TitleLv is only checked to be a number. ResolveRef does not look it up in any table.
        if(!_buf["titleLv"].IsNumber) throw new Luban.SerializationException(); TitleLv = _buf["titleLv"]; 
        if(!_buf["questType"].IsNumber) throw new Luban.SerializationException(); QuestType = _buf["questType"]; 
        if(!_buf["titleKey"].IsString) throw new Luban.SerializationException(); TitleKey = _buf["titleKey"]; 
        // limitTime is stored as given. A 0 or a negative number passes the check unchanged.
        if(!_buf["limitTime"].IsNumber) throw new Luban.SerializationException(); LimitTime = _buf["limitTime"]; 
        {var _json0 = _buf["condtion"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } Condtion = new System.Collections.Generic.List<cfg.Quest.DataParam>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { cfg.Quest.DataParam __v0;  if(!__e0.IsObject) throw new Luban.SerializationException(); {__v0 = cfg.Quest.DataParam.DeserializeDataParam(__e0);}  Condtion.Add(__v0); }  }
        {var _json0 = _buf["reward"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } Reward = new System.Collections.Generic.List<cfg.Quest.DataParam>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { cfg.Quest.DataParam __v0;  if(!__e0.IsObject) throw new Luban.SerializationException(); {__v0 = cfg.Quest.DataParam.DeserializeDataParam(__e0);}  Reward.Add(__v0); }  }
        // The conditions are read from the key spelled "condtion", matched exactly. Both DataParam
        // lists come before extraInfo, so a bad condition or reward entry throws before extraInfo
        // is read.
        if(!_buf["extraInfo"].IsString) throw new Luban.SerializationException(); ExtraInfo = _buf["extraInfo"]; 
        PostInit();
    }

    public static QuestDetail DeserializeQuestDetail(SimpleJSON.JSONNode _buf)
    {
        return new Quest.QuestDetail(_buf);
    }

    /// <summary>
    /// 任务编号
    /// </summary>
    public readonly int Id;
    /// <summary>
    /// 前置任务，List
    /// </summary>
    public readonly System.Collections.Generic.List<int> Prereq;
    /// <summary>
    /// 通称等级（1级开始）
    /// </summary>
    public readonly int TitleLv;
    /// <summary>
    /// 任务类型
    /// </summary>
    public readonly int QuestType;
    /// <summary>
    /// 文本,引导对话是一个key列表
    /// </summary>
    public readonly string TitleKey;
    /// <summary>
    /// 任务完成限制时间（单位：秒，0为无限）
    /// </summary>
    public readonly int LimitTime;
    /// <summary>
    /// 完成条件, List of [[completion1, Value1], [completion2, Value2]]
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Quest.DataParam> Condtion;
    /// <summary>
    /// 奖励物, List（如果数据为负数代表消耗）
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Quest.DataParam> Reward;
    /// <summary>
    /// 用于传递任务的额外信息，如获得怪物编号/生成npc的npc参数等
    /// </summary>
    public readonly string ExtraInfo;

    public const int __ID__ = 1511841927;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Conditions are resolved before rewards. A null entry in either list is skipped, and each
        // DataParam only runs its hook.
        foreach(var _e in Condtion) { _e?.ResolveRef(tables); }
        foreach(var _e in Reward) { _e?.ResolveRef(tables); }
        PostResolveRef();
    }

    public override string ToString()
    {
        // Scalars print directly and lists go through Luban.StringUtil.CollectionToString. Each
        // field, the last included, ends with a comma before "}".
        return "{ "
        + "id:" + Id + ","
        + "prereq:" + Luban.StringUtil.CollectionToString(Prereq) + ","
        + "titleLv:" + TitleLv + ","
        + "questType:" + QuestType + ","
        + "titleKey:" + TitleKey + ","
        + "limitTime:" + LimitTime + ","
        + "condtion:" + Luban.StringUtil.CollectionToString(Condtion) + ","
        + "reward:" + Luban.StringUtil.CollectionToString(Reward) + ","
        + "extraInfo:" + ExtraInfo + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
