/*
 * Reads one guide entry: an integer key, a single numeric prereq, and an ordered list of
 * GuideInput steps built from child objects. Any field of the wrong JSON kind throws
 * SerializationException. ResolveRef forwards the tables object to each step before its own hook.
 */
namespace cfg.Quest
{
public sealed partial class GuideDetail :  Luban.BeanBase 
{
    public GuideDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["key"].IsNumber) throw new Luban.SerializationException(); Key = _buf["key"]; 
        // Prereq here is one number. An array in this slot fails the check, unlike QuestDetail's
        // prereq, which is a list.
        if(!_buf["prereq"].IsNumber) throw new Luban.SerializationException(); Prereq = _buf["prereq"]; 
        {var _json0 = _buf["guideParam"]; if(!_json0.IsArray) { throw new Luban.SerializationException(); } GuideParam = new System.Collections.Generic.List<cfg.Quest.GuideInput>(_json0.Count);  foreach(SimpleJSON.JSONNode __e0 in _json0.Children) { cfg.Quest.GuideInput __v0;  if(!__e0.IsObject) throw new Luban.SerializationException(); {__v0 = cfg.Quest.GuideInput.DeserializeGuideInput(__e0);}  GuideParam.Add(__v0); }  }
        // Reached only after every GuideInput in guideParam has been built, so the hook sees a
        // complete step list in source order.
        PostInit();
    }

    public static GuideDetail DeserializeGuideDetail(SimpleJSON.JSONNode _buf)
    {
        return new Quest.GuideDetail(_buf);
    }

    /// <summary>
    /// key值，目前使用blockID
    /// </summary>
    public readonly int Key;
    /// <summary>
    /// 前置条件, 0 = no prereq(version 1)
    /// </summary>
    public readonly int Prereq;
    /// <summary>
    /// 引导所需的要素明細
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Quest.GuideInput> GuideParam;

    public const int __ID__ = -1433368799;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Null steps are skipped. A GuideInput's ResolveRef only runs its hook.
        foreach(var _e in GuideParam) { _e?.ResolveRef(tables); }
        PostResolveRef();
    }

    public override string ToString()
    {
        // The step list is printed through Luban.StringUtil.CollectionToString, then a trailing
        // comma and "}".
        return "{ "
        + "key:" + Key + ","
        + "prereq:" + Prereq + ","
        + "guideParam:" + Luban.StringUtil.CollectionToString(GuideParam) + ","
        + "}";
    }

    partial void PostInit();
    partial void PostResolveRef();
}
}
