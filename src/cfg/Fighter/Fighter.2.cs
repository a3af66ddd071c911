/*
 * Turns JSON config data into fighter config objects with readonly fields. Each table class
 * (RecruitUnlock, Skill, Spell, Turret) walks the children of its root node and builds one detail
 * bean per JSON object. It stores each bean in a list kept in input order and in a dictionary
 * keyed by that bean's id field. Bean constructors check each field's JSON type before converting
 * it and throw Luban.SerializationException on the first mismatch. A separate ResolveRef call then
 * passes the Tables object down to each row and its nested beans, and leaf beans do nothing there.
 */
namespace cfg.Fighter {

/// <summary>
/// One row of localized text: two numeric fields, Key and MainClass, followed by one string per
/// locale column. Every locale column must hold a JSON string or construction throws.
/// </summary>
public sealed class RandNameDetail : Luban.BeanBase
{
    /// <summary>
    /// Fields are read in declaration order, and the first mismatch aborts with
    /// Luban.SerializationException, so a row with a numeric "en" value fails before any later
    /// column is examined. SimpleJSON's implicit conversions turn each checked node into an int or
    /// a string.
    /// </summary>
    public RandNameDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = _buf["key"]; }
        { if(!_buf["mainClass"].IsNumber) { throw new Luban.SerializationException(); }  MainClass = _buf["mainClass"]; }
        { if(!_buf["zh_cn"].IsString) { throw new Luban.SerializationException(); }  ZhCn = _buf["zh_cn"]; }
        { if(!_buf["en"].IsString) { throw new Luban.SerializationException(); }  En = _buf["en"]; }
        { if(!_buf["zh_t"].IsString) { throw new Luban.SerializationException(); }  ZhT = _buf["zh_t"]; }
        { if(!_buf["ja"].IsString) { throw new Luban.SerializationException(); }  Ja = _buf["ja"]; }
        { if(!_buf["ko"].IsString) { throw new Luban.SerializationException(); }  Ko = _buf["ko"]; }
        { if(!_buf["es_es"].IsString) { throw new Luban.SerializationException(); }  EsEs = _buf["es_es"]; }
        { if(!_buf["es_la"].IsString) { throw new Luban.SerializationException(); }  EsLa = _buf["es_la"]; }
        { if(!_buf["fr"].IsString) { throw new Luban.SerializationException(); }  Fr = _buf["fr"]; }
        { if(!_buf["ru"].IsString) { throw new Luban.SerializationException(); }  Ru = _buf["ru"]; }
        { if(!_buf["pt_pt"].IsString) { throw new Luban.SerializationException(); }  PtPt = _buf["pt_pt"]; }
        { if(!_buf["pt_br"].IsString) { throw new Luban.SerializationException(); }  PtBr = _buf["pt_br"]; }
        { if(!_buf["de"].IsString) { throw new Luban.SerializationException(); }  De = _buf["de"]; }
        { if(!_buf["vi"].IsString) { throw new Luban.SerializationException(); }  Vi = _buf["vi"]; }
        { if(!_buf["it"].IsString) { throw new Luban.SerializationException(); }  It = _buf["it"]; }
        { if(!_buf["th"].IsString) { throw new Luban.SerializationException(); }  Th = _buf["th"]; }
        { if(!_buf["pl"].IsString) { throw new Luban.SerializationException(); }  Pl = _buf["pl"]; }
        { if(!_buf["tr"].IsString) { throw new Luban.SerializationException(); }  Tr = _buf["tr"]; }
        { if(!_buf["nl"].IsString) { throw new Luban.SerializationException(); }  Nl = _buf["nl"]; }
        { if(!_buf["ar"].IsString) { throw new Luban.SerializationException(); }  Ar = _buf["ar"]; }
        { if(!_buf["id"].IsString) { throw new Luban.SerializationException(); }  Id = _buf["id"]; }
        { if(!_buf["cs"].IsString) { throw new Luban.SerializationException(); }  Cs = _buf["cs"]; }
        { if(!_buf["hu"].IsString) { throw new Luban.SerializationException(); }  Hu = _buf["hu"]; }
        { if(!_buf["ro"].IsString) { throw new Luban.SerializationException(); }  Ro = _buf["ro"]; }
        { if(!_buf["sv"].IsString) { throw new Luban.SerializationException(); }  Sv = _buf["sv"]; }
        { if(!_buf["fi"].IsString) { throw new Luban.SerializationException(); }  Fi = _buf["fi"]; }
        { if(!_buf["da"].IsString) { throw new Luban.SerializationException(); }  Da = _buf["da"]; }
        { if(!_buf["no"].IsString) { throw new Luban.SerializationException(); }  No = _buf["no"]; }
        { if(!_buf["uk"].IsString) { throw new Luban.SerializationException(); }  Uk = _buf["uk"]; }
        { if(!_buf["bg"].IsString) { throw new Luban.SerializationException(); }  Bg = _buf["bg"]; }
        { if(!_buf["el"].IsString) { throw new Luban.SerializationException(); }  El = _buf["el"]; }
    }

    /// <summary>
    /// Forwards to the constructor, so all validation and every exception come from there.
    /// </summary>
    public static RandNameDetail DeserializeRandNameDetail(SimpleJSON.JSONNode _buf)
    {
        return new RandNameDetail(_buf);
    }

    public readonly int Key;
    public readonly int MainClass;
    public readonly string ZhCn;
    public readonly string En;
    public readonly string ZhT;
    public readonly string Ja;
    public readonly string Ko;
    public readonly string EsEs;
    public readonly string EsLa;
    public readonly string Fr;
    public readonly string Ru;
    public readonly string PtPt;
    public readonly string PtBr;
    public readonly string De;
    public readonly string Vi;
    public readonly string It;
    public readonly string Th;
    public readonly string Pl;
    public readonly string Tr;
    public readonly string Nl;
    public readonly string Ar;
    /// <summary>
    /// Read from the "id" key as a string, unlike the numeric Key.
    /// </summary>
    public readonly string Id;
    public readonly string Cs;
    public readonly string Hu;
    public readonly string Ro;
    public readonly string Sv;
    public readonly string Fi;
    public readonly string Da;
    public readonly string No;
    public readonly string Uk;
    public readonly string Bg;
    public readonly string El;
   
    /// <summary>
    /// Constant returned by GetTypeId; every bean class in this file has its own distinct value.
    /// </summary>
    public const int __ID__ = -1873701294;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Nothing to resolve: the row holds only ints and strings, no nested beans.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Concatenates every field as name:value followed by a comma, the last field included, so Key
    /// 5 and MainClass 2 start the text as "{ key:5,mainClass:2,zhCn:". A null string prints as
    /// empty.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "mainClass:" + MainClass + ","
        + "zhCn:" + ZhCn + ","
        + "en:" + En + ","
        + "zhT:" + ZhT + ","
        + "ja:" + Ja + ","
        + "ko:" + Ko + ","
        + "esEs:" + EsEs + ","
        + "esLa:" + EsLa + ","
        + "fr:" + Fr + ","
        + "ru:" + Ru + ","
        + "ptPt:" + PtPt + ","
        + "ptBr:" + PtBr + ","
        + "de:" + De + ","
        + "vi:" + Vi + ","
        + "it:" + It + ","
        + "th:" + Th + ","
        + "pl:" + Pl + ","
        + "tr:" + Tr + ","
        + "nl:" + Nl + ","
        + "ar:" + Ar + ","
        + "id:" + Id + ","
        + "cs:" + Cs + ","
        + "hu:" + Hu + ","
        + "ro:" + Ro + ","
        + "sv:" + Sv + ","
        + "fi:" + Fi + ","
        + "da:" + Da + ","
        + "no:" + No + ","
        + "uk:" + Uk + ","
        + "bg:" + Bg + ","
        + "el:" + El + ","
        + "}";
    }
}
}

namespace cfg.Fighter {
/// <summary>
/// Table of RecruitUnlockDetail rows keyed by IdChar, built from a JSON node whose children are row
/// objects.
/// </summary>
public class RecruitUnlock
{
    /// <summary>
    /// Lookup by IdChar, filled in step with _dataList so both hold the same rows.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<int, RecruitUnlockDetail> _dataMap;
    /// <summary>
    /// Rows in JSON order; ResolveRef walks this list.
    /// </summary>
    private readonly System.Collections.Generic.List<RecruitUnlockDetail> _dataList;
    
    /// <summary>
    /// A child that is not a JSON object throws Luban.SerializationException. A second row with an
    /// IdChar already seen makes Dictionary.Add throw ArgumentException. An empty array yields an
    /// empty table.
    /// </summary>
    public RecruitUnlock(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, RecruitUnlockDetail>();
        _dataList = new System.Collections.Generic.List<RecruitUnlockDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // Rejects arrays, strings and numbers at the row level before any field is read.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            RecruitUnlockDetail _v = RecruitUnlockDetail.DeserializeRecruitUnlockDetail(_ele);
            _dataList.Add(_v);
            // The row goes into the list first, so the two collections differ only when this Add
            // throws, and then the constructor fails anyway.
            _dataMap.Add(_v.IdChar, _v);
        }
    }

    /// <summary>
    /// Returns the backing collections themselves, so changes made through them are seen by Get,
    /// GetOrDefault and the indexer.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, RecruitUnlockDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<RecruitUnlockDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an absent key, whereas Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public RecruitUnlockDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public RecruitUnlockDetail Get(int key) { return _dataMap[key]; }
    public RecruitUnlockDetail this[int key]{ get{ return _dataMap[key]; } }

    /// <summary>
    /// Forwards the Tables object to every row in list order.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var v in _dataList)
        {
            v.ResolveRef(tables);
        }
    }
}
}

namespace cfg.Fighter {

/// <summary>
/// Row holding IdChar, Rank, Level and a list of cfg.Quest.DataParam entries read from the
/// "condtion" key.
/// </summary>
public sealed class RecruitUnlockDetail : Luban.BeanBase
{
    /// <summary>
    /// The "condtion" value must be a JSON array whose elements are all objects. The list is
    /// presized to the array's Count, and each element is built by DataParam.DeserializeDataParam,
    /// so an empty array gives an empty list that is not null.
    /// </summary>
    public RecruitUnlockDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["idChar"].IsNumber) { throw new Luban.SerializationException(); }  IdChar = _buf["idChar"]; }
        { if(!_buf["rank"].IsNumber) { throw new Luban.SerializationException(); }  Rank = _buf["rank"]; }
        { if(!_buf["level"].IsNumber) { throw new Luban.SerializationException(); }  Level = _buf["level"]; }
        { var __json0 = _buf["condtion"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Condtion = new System.Collections.Generic.List<cfg.Quest.DataParam>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Quest.DataParam __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Quest.DataParam.DeserializeDataParam(__e0);  Condtion.Add(__v0); }}
    }

    public static RecruitUnlockDetail DeserializeRecruitUnlockDetail(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.RecruitUnlockDetail(_buf);
    }

    public readonly int IdChar;
    public readonly int Rank;
    public readonly int Level;
    /// <summary>
    /// Named after the JSON key "condtion"; the constructor reads that exact string, so the key and
    /// the field are matched by hand.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Quest.DataParam> Condtion;
   
    public const int __ID__ = 1765323810;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Passes tables to each condition; the null-conditional call skips null elements.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach (var _e in Condtion) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Prints the conditions through Luban.StringUtil.CollectionToString after the three numbers,
    /// as in "{ idChar:1,rank:2,level:3,condtion:...,}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idChar:" + IdChar + ","
        + "rank:" + Rank + ","
        + "level:" + Level + ","
        + "condtion:" + Luban.StringUtil.CollectionToString(Condtion) + ","
        + "}";
    }
}
}

namespace cfg.Fighter {
/// <summary>
/// Table of SkillDetail rows keyed by IdSkill, built the same way as RecruitUnlock: non-object
/// children throw Luban.SerializationException, and a repeated IdSkill makes Dictionary.Add throw.
/// </summary>
public class Skill
{
    private readonly System.Collections.Generic.Dictionary<int, SkillDetail> _dataMap;
    private readonly System.Collections.Generic.List<SkillDetail> _dataList;
    
    public Skill(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, SkillDetail>();
        _dataList = new System.Collections.Generic.List<SkillDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            // DeserializeSkillDetail does the per-field checks; this loop only checks that the
            // child is an object.
            SkillDetail _v = SkillDetail.DeserializeSkillDetail(_ele);
            _dataList.Add(_v);
            _dataMap.Add(_v.IdSkill, _v);
        }
    }

    /// <summary>
    /// Same backing instances the table uses, not copies.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, SkillDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<SkillDetail> DataList => _dataList;

    /// <summary>
    /// Null when the key is absent; Get and the indexer throw KeyNotFoundException instead.
    /// </summary>
    public SkillDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public SkillDetail Get(int key) { return _dataMap[key]; }
    public SkillDetail this[int key]{ get{ return _dataMap[key]; } }

    /// <summary>
    /// Forwards to each row so its effect and damage lists get resolved.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var v in _dataList)
        {
            v.ResolveRef(tables);
        }
    }
}
}

namespace cfg.Fighter {

/// <summary>
/// One skill row: scalar settings plus a list of ints and four bean lists, three of SkillEffect and
/// one of DamageList.
/// </summary>
public sealed class SkillDetail : Luban.BeanBase
{
    /// <summary>
    /// Scalars are type-checked one by one: isPhysical must be a JSON boolean, and the range and
    /// hit values accept any JSON number, converted to float. Each list key must then hold an
    /// array. targetSequence elements must be numbers, the three effect arrays must hold objects
    /// read by SkillEffect.DeserializeSkillEffect, and skillDamage objects go through
    /// DamageList.DeserializeDamageList. The first mismatch throws Luban.SerializationException.
    /// </summary>
    public SkillDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["idSkill"].IsNumber) { throw new Luban.SerializationException(); }  IdSkill = _buf["idSkill"]; }
        { if(!_buf["type"].IsNumber) { throw new Luban.SerializationException(); }  Type = _buf["type"]; }
        { if(!_buf["iconPath"].IsString) { throw new Luban.SerializationException(); }  IconPath = _buf["iconPath"]; }
        { if(!_buf["skillRange"].IsNumber) { throw new Luban.SerializationException(); }  SkillRange = _buf["skillRange"]; }
        { if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); }  Desc = _buf["desc"]; }
        { if(!_buf["skillTarget"].IsNumber) { throw new Luban.SerializationException(); }  SkillTarget = _buf["skillTarget"]; }
        { if(!_buf["isPhysical"].IsBoolean) { throw new Luban.SerializationException(); }  IsPhysical = _buf["isPhysical"]; }
        { if(!_buf["targetType"].IsNumber) { throw new Luban.SerializationException(); }  TargetType = _buf["targetType"]; }
        { if(!_buf["hitTypeValue"].IsNumber) { throw new Luban.SerializationException(); }  HitTypeValue = _buf["hitTypeValue"]; }
        { if(!_buf["hitTypeRange"].IsNumber) { throw new Luban.SerializationException(); }  HitTypeRange = _buf["hitTypeRange"]; }
        { var __json0 = _buf["targetSequence"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } TargetSequence = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = __e0; TargetSequence.Add(__v0); }}
        { var __json0 = _buf["skillStartParam"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } SkillStartParam = new System.Collections.Generic.List<SkillEffect>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { SkillEffect __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = SkillEffect.DeserializeSkillEffect(__e0);  SkillStartParam.Add(__v0); }}
        { var __json0 = _buf["skillParam"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } SkillParam = new System.Collections.Generic.List<SkillEffect>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { SkillEffect __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = SkillEffect.DeserializeSkillEffect(__e0);  SkillParam.Add(__v0); }}
        { var __json0 = _buf["skillEndParam"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } SkillEndParam = new System.Collections.Generic.List<SkillEffect>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { SkillEffect __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = SkillEffect.DeserializeSkillEffect(__e0);  SkillEndParam.Add(__v0); }}
        { var __json0 = _buf["skillDamage"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } SkillDamage = new System.Collections.Generic.List<DamageList>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { DamageList __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = DamageList.DeserializeDamageList(__e0);  SkillDamage.Add(__v0); }}
    }

    public static SkillDetail DeserializeSkillDetail(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.SkillDetail(_buf);
    }

    public readonly int IdSkill;
    public readonly int Type;
    public readonly string IconPath;
    /// <summary>
    /// The check is only IsNumber, so a JSON integer such as 3 is accepted and stored as 3f.
    /// </summary>
    public readonly float SkillRange;
    public readonly string Desc;
    public readonly int SkillTarget;
    public readonly bool IsPhysical;
    public readonly int TargetType;
    public readonly float HitTypeValue;
    public readonly float HitTypeRange;
    /// <summary>
    /// Ints in the order of the targetSequence array.
    /// </summary>
    public readonly System.Collections.Generic.List<int> TargetSequence;
    /// <summary>
    /// The three SkillEffect lists come from the separate keys skillStartParam, skillParam and
    /// skillEndParam. Each may be empty, but after construction none is null, since the constructor
    /// either assigns a new list or throws.
    /// </summary>
    public readonly System.Collections.Generic.List<SkillEffect> SkillStartParam;
    public readonly System.Collections.Generic.List<SkillEffect> SkillParam;
    public readonly System.Collections.Generic.List<SkillEffect> SkillEndParam;
    public readonly System.Collections.Generic.List<DamageList> SkillDamage;
   
    public const int __ID__ = 789639697;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Resolves the four bean lists in the order start, main, end, damage; TargetSequence holds
    /// plain ints and needs nothing.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach (var _e in SkillStartParam) { _e?.ResolveRef(tables); }
        foreach (var _e in SkillParam) { _e?.ResolveRef(tables); }
        foreach (var _e in SkillEndParam) { _e?.ResolveRef(tables); }
        foreach (var _e in SkillDamage) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Prints each list through Luban.StringUtil.CollectionToString and IsPhysical as the bool
    /// text, for example "isPhysical:True".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idSkill:" + IdSkill + ","
        + "type:" + Type + ","
        + "iconPath:" + IconPath + ","
        + "skillRange:" + SkillRange + ","
        + "desc:" + Desc + ","
        + "skillTarget:" + SkillTarget + ","
        + "isPhysical:" + IsPhysical + ","
        + "targetType:" + TargetType + ","
        + "hitTypeValue:" + HitTypeValue + ","
        + "hitTypeRange:" + HitTypeRange + ","
        + "targetSequence:" + Luban.StringUtil.CollectionToString(TargetSequence) + ","
        + "skillStartParam:" + Luban.StringUtil.CollectionToString(SkillStartParam) + ","
        + "skillParam:" + Luban.StringUtil.CollectionToString(SkillParam) + ","
        + "skillEndParam:" + Luban.StringUtil.CollectionToString(SkillEndParam) + ","
        + "skillDamage:" + Luban.StringUtil.CollectionToString(SkillDamage) + ","
        + "}";
    }
}
}

namespace cfg.Fighter {

/// <summary>
/// Effect entry: a numeric EffectType plus a map from string keys to int values.
/// </summary>
public sealed class SkillEffect : Luban.BeanBase
{
    /// <summary>
    /// Param arrives as a JSON array of two-element pairs, with element 0 a string key and element
    /// 1 a number; for example [["dmg",10],["cd",2]] becomes {dmg:10, cd:2}. A pair with the wrong
    /// types throws Luban.SerializationException, and a repeated key makes Dictionary.Add throw
    /// ArgumentException. The dictionary is presized to the number of pairs.
    /// </summary>
    public SkillEffect(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["EffectType"].IsNumber) { throw new Luban.SerializationException(); }  EffectType = _buf["EffectType"]; }
        { var __json0 = _buf["Param"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } Param = new System.Collections.Generic.Dictionary<string, int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0; int __v1; if(!__e0[0].IsString) { throw new Luban.SerializationException(); }  __v0 = __e0[0];  if(!__e0[1].IsNumber) { throw new Luban.SerializationException(); }  __v1 = __e0[1];  Param.Add(__v0, __v1); } }
    }

    public static SkillEffect DeserializeSkillEffect(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.SkillEffect(_buf);
    }

    public readonly int EffectType;
    public readonly System.Collections.Generic.Dictionary<string, int> Param;
   
    public const int __ID__ = 818778961;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty because EffectType and Param hold no beans.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "EffectType:" + EffectType + ","
        + "Param:" + Luban.StringUtil.CollectionToString(Param) + ","
        + "}";
    }
}
}

namespace cfg.Fighter {

/// <summary>
/// A string Key with a numeric Value stored as float; unlike SkillEffect.Param, whose values are
/// ints, this keeps fractional values.
/// </summary>
public sealed class SkillEfffectParam : Luban.BeanBase
{
    /// <summary>
    /// key must be a JSON string and value any JSON number; either mismatch throws
    /// Luban.SerializationException.
    /// </summary>
    public SkillEfffectParam(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsString) { throw new Luban.SerializationException(); }  Key = _buf["key"]; }
        { if(!_buf["value"].IsNumber) { throw new Luban.SerializationException(); }  Value = _buf["value"]; }
    }

    public static SkillEfffectParam DeserializeSkillEfffectParam(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.SkillEfffectParam(_buf);
    }

    public readonly string Key;
    public readonly float Value;
   
    public const int __ID__ = 1060125816;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// For Key "dmg" and Value 1.5 yields "{ key:dmg,value:1.5,}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "value:" + Value + ","
        + "}";
    }
}
}

namespace cfg.Fighter {
/// <summary>
/// Table of SpellDetail rows keyed by Key, with the same construction rules as the other tables
/// here: non-object children and repeated keys throw.
/// </summary>
public class Spell
{
    private readonly System.Collections.Generic.Dictionary<int, SpellDetail> _dataMap;
    private readonly System.Collections.Generic.List<SpellDetail> _dataList;
    
    public Spell(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, SpellDetail>();
        _dataList = new System.Collections.Generic.List<SpellDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            SpellDetail _v = SpellDetail.DeserializeSpellDetail(_ele);
            _dataList.Add(_v);
            _dataMap.Add(_v.Key, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, SpellDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<SpellDetail> DataList => _dataList;

    /// <summary>
    /// Returns null on a miss; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public SpellDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public SpellDetail Get(int key) { return _dataMap[key]; }
    public SpellDetail this[int key]{ get{ return _dataMap[key]; } }

    /// <summary>
    /// SpellDetail.ResolveRef is empty, so this pass leaves the rows unchanged.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var v in _dataList)
        {
            v.ResolveRef(tables);
        }
    }
}
}

namespace cfg.Fighter {

/// <summary>
/// Spell row with numeric Key and Type and string Desc and Path, checked in that key order.
/// </summary>
public sealed class SpellDetail : Luban.BeanBase
{
    public SpellDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = _buf["key"]; }
        { if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); }  Desc = _buf["desc"]; }
        { if(!_buf["path"].IsString) { throw new Luban.SerializationException(); }  Path = _buf["path"]; }
        { if(!_buf["type"].IsNumber) { throw new Luban.SerializationException(); }  Type = _buf["type"]; }
    }

    public static SpellDetail DeserializeSpellDetail(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.SpellDetail(_buf);
    }

    public readonly int Key;
    public readonly string Desc;
    public readonly string Path;
    public readonly int Type;
   
    public const int __ID__ = -1553044568;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// For Key 4 and Type 1 yields "{ key:4,desc:...,path:...,type:1,}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "desc:" + Desc + ","
        + "path:" + Path + ","
        + "type:" + Type + ","
        + "}";
    }
}
}

namespace cfg.Fighter {

/// <summary>
/// Numeric Id and Level read from one JSON object; both must be JSON numbers.
/// </summary>
public sealed class Team : Luban.BeanBase
{
    public Team(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["id"].IsNumber) { throw new Luban.SerializationException(); }  Id = _buf["id"]; }
        { if(!_buf["level"].IsNumber) { throw new Luban.SerializationException(); }  Level = _buf["level"]; }
    }

    public static Team DeserializeTeam(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.Team(_buf);
    }

    public readonly int Id;
    public readonly int Level;
   
    public const int __ID__ = 1741701422;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// For Id 3 and Level 5 yields "{ id:3,level:5,}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "id:" + Id + ","
        + "level:" + Level + ","
        + "}";
    }
}
}

namespace cfg.Fighter {
/// <summary>
/// Table of TurretDetail rows keyed by IdChar. It uses the same key name as RecruitUnlock but keeps
/// its own separate map.
/// </summary>
public class Turret
{
    private readonly System.Collections.Generic.Dictionary<int, TurretDetail> _dataMap;
    private readonly System.Collections.Generic.List<TurretDetail> _dataList;
    
    public Turret(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, TurretDetail>();
        _dataList = new System.Collections.Generic.List<TurretDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            TurretDetail _v = TurretDetail.DeserializeTurretDetail(_ele);
            _dataList.Add(_v);
            // A repeated IdChar makes Dictionary.Add throw ArgumentException, which aborts the
            // whole table.
            _dataMap.Add(_v.IdChar, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, TurretDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<TurretDetail> DataList => _dataList;

    /// <summary>
    /// Returns null on a miss; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public TurretDetail GetOrDefault(int key) { return _dataMap.TryGetValue(key, out var v) ? v : null; }
    public TurretDetail Get(int key) { return _dataMap[key]; }
    public TurretDetail this[int key]{ get{ return _dataMap[key]; } }

    /// <summary>
    /// TurretDetail.ResolveRef is empty, so this pass leaves the rows unchanged.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var v in _dataList)
        {
            v.ResolveRef(tables);
        }
    }
}
}

namespace cfg.Fighter {

/// <summary>
/// Turret row mixing ints (IdChar, AttSkill, PosType), strings (ChiName, Path) and floats
/// (AttackRange, LifeTime, Offset).
/// </summary>
public sealed class TurretDetail : Luban.BeanBase
{
    /// <summary>
    /// Each key is checked and read in turn; the float fields accept any JSON number, and the first
    /// mismatch throws Luban.SerializationException.
    /// </summary>
    public TurretDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["idChar"].IsNumber) { throw new Luban.SerializationException(); }  IdChar = _buf["idChar"]; }
        { if(!_buf["chiName"].IsString) { throw new Luban.SerializationException(); }  ChiName = _buf["chiName"]; }
        { if(!_buf["path"].IsString) { throw new Luban.SerializationException(); }  Path = _buf["path"]; }
        { if(!_buf["attSkill"].IsNumber) { throw new Luban.SerializationException(); }  AttSkill = _buf["attSkill"]; }
        { if(!_buf["attackRange"].IsNumber) { throw new Luban.SerializationException(); }  AttackRange = _buf["attackRange"]; }
        { if(!_buf["lifeTime"].IsNumber) { throw new Luban.SerializationException(); }  LifeTime = _buf["lifeTime"]; }
        { if(!_buf["posType"].IsNumber) { throw new Luban.SerializationException(); }  PosType = _buf["posType"]; }
        { if(!_buf["offset"].IsNumber) { throw new Luban.SerializationException(); }  Offset = _buf["offset"]; }
    }

    public static TurretDetail DeserializeTurretDetail(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.TurretDetail(_buf);
    }

    public readonly int IdChar;
    public readonly string ChiName;
    public readonly string Path;
    public readonly int AttSkill;
    public readonly float AttackRange;
    /// <summary>
    /// 炮台存在时间
    /// </summary>
    public readonly float LifeTime;
    public readonly int PosType;
    public readonly float Offset;
   
    public const int __ID__ = 1992662834;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Prints the eight fields in declaration order, each followed by a comma, as in "{
    /// idChar:1,chiName:...,offset:0.5,}".
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idChar:" + IdChar + ","
        + "chiName:" + ChiName + ","
        + "path:" + Path + ","
        + "attSkill:" + AttSkill + ","
        + "attackRange:" + AttackRange + ","
        + "lifeTime:" + LifeTime + ","
        + "posType:" + PosType + ","
        + "offset:" + Offset + ","
        + "}";
    }
}
}

namespace cfg.Fighter {

/// <summary>
/// Row with FighterId, RoleName, ClassRank, PreClassID and a list of cfg.Craft.List materials.
/// </summary>
public sealed class UpgradeInfo : Luban.BeanBase
{
    /// <summary>
    /// requireMaterial must be a JSON array of objects, each read by
    /// cfg.Craft.List.DeserializeList. preClassID is checked only after that list is built, so a
    /// bad material fails first.
    /// </summary>
    public UpgradeInfo(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["fighterId"].IsNumber) { throw new Luban.SerializationException(); }  FighterId = _buf["fighterId"]; }
        { if(!_buf["roleName"].IsString) { throw new Luban.SerializationException(); }  RoleName = _buf["roleName"]; }
        { if(!_buf["classRank"].IsNumber) { throw new Luban.SerializationException(); }  ClassRank = _buf["classRank"]; }
        { var __json0 = _buf["requireMaterial"]; if(!__json0.IsArray) { throw new Luban.SerializationException(); } RequireMaterial = new System.Collections.Generic.List<cfg.Craft.List>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Craft.List __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Craft.List.DeserializeList(__e0);  RequireMaterial.Add(__v0); }}
        { if(!_buf["preClassID"].IsNumber) { throw new Luban.SerializationException(); }  PreClassID = _buf["preClassID"]; }
    }

    public static UpgradeInfo DeserializeUpgradeInfo(SimpleJSON.JSONNode _buf)
    {
        return new Fighter.UpgradeInfo(_buf);
    }

    public readonly int FighterId;
    public readonly string RoleName;
    public readonly int ClassRank;
    public readonly System.Collections.Generic.List<cfg.Craft.List> RequireMaterial;
    public readonly int PreClassID;
   
    public const int __ID__ = 1437264121;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// The material list is the only member that holds beans, so it alone receives tables; null
    /// elements are skipped.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach (var _e in RequireMaterial) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Prints RequireMaterial through Luban.StringUtil.CollectionToString between classRank and
    /// preClassID.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "fighterId:" + FighterId + ","
        + "roleName:" + RoleName + ","
        + "classRank:" + ClassRank + ","
        + "requireMaterial:" + Luban.StringUtil.CollectionToString(RequireMaterial) + ","
        + "preClassID:" + PreClassID + ","
        + "}";
    }
}
}
