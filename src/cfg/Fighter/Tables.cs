/*
 * Turns JSON configuration data into read-only objects for buffs and for normal, boss and hell
 * chapters. Row classes read each field from one JSON object in their constructors and throw
 * Luban.SerializationException at the first field whose JSON kind is wrong. Table classes walk the
 * children of a JSON node, require each child to be an object, and index every row both by
 * position and by its IdChapter. Loading happens entirely in constructors. Resolving
 * cross-references is a separate ResolveRef(Tables) pass: each table hands the Tables object to
 * its rows, and the rows hand it on to their nested beans. No constructor here calls ResolveRef,
 * so callers must run it after building the tables.
 */
using System;
using System.Collections.Generic;

namespace cfg.Fighter
{
/// <summary>
/// Holds one buff entry as public readonly fields, each set exactly once by the constructor. No
/// field holds a nested bean, so there is nothing for ResolveRef to walk.
/// </summary>
public sealed class BuffDetail :  Luban.BeanBase 
{
    /// <summary>
    /// Reads the fields in declaration order and stops at the first mismatch. Each scalar must have
    /// the expected JSON kind (number, string or boolean) or a SerializationException is thrown.
    /// For example, a missing key or "maxStack":"3" aborts construction, so no half-filled
    /// BuffDetail is ever returned. IsNumber accepts any JSON number, so this check alone does not
    /// reject fractional values for the int fields.
    /// </summary>
    public BuffDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["idBuff"].IsNumber) { throw new Luban.SerializationException(); }  IdBuff = (int)_buf["idBuff"];
        if(!_buf["name"].IsString) { throw new Luban.SerializationException(); }  Name = (string)_buf["name"];
        if(!_buf["type"].IsNumber) { throw new Luban.SerializationException(); }  Type = (int)_buf["type"];
        if(!_buf["iconPath"].IsString) { throw new Luban.SerializationException(); }  IconPath = (string)_buf["iconPath"];
        if(!_buf["buffType"].IsNumber) { throw new Luban.SerializationException(); }  BuffType = (int)_buf["buffType"];
        if(!_buf["ccType"].IsNumber) { throw new Luban.SerializationException(); }  CcType = (int)_buf["ccType"];
        if(!_buf["fxPath"].IsString) { throw new Luban.SerializationException(); }  FxPath = (string)_buf["fxPath"];
        // forceNoOwner must be a JSON true or false literal; a numeric 0 or 1 fails IsBoolean and
        // throws.
        if(!_buf["forceNoOwner"].IsBoolean) { throw new Luban.SerializationException(); }  ForceNoOwner = (bool)_buf["forceNoOwner"];
        if(!_buf["repeatType"].IsNumber) { throw new Luban.SerializationException(); }  RepeatType = (int)_buf["repeatType"];
        if(!_buf["maxStack"].IsNumber) { throw new Luban.SerializationException(); }  MaxStack = (int)_buf["maxStack"];
        // From the next field on, arrays are read in one pattern. The node must be a JSON array,
        // the list is pre-sized to its count, and each element is checked on its own. So [0.5, 2]
        // yields a two-item list, [] yields an empty list rather than null, and [1, "x"] throws on
        // the second element.
        if(!_buf["isCharacterRelated"].IsBoolean) { throw new Luban.SerializationException(); }  IsCharacterRelated = (bool)_buf["isCharacterRelated"];
        { if(!_buf["minNum"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["minNum"];  MinNum = new System.Collections.Generic.List<float>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { float __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (float)__e0;  MinNum.Add(__v0); }   }
        { if(!_buf["mutiplier"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["mutiplier"];  Mutiplier = new System.Collections.Generic.List<float>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { float __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (float)__e0;  Mutiplier.Add(__v0); }   }
        // Duration is a single number placed between the array fields and is stored as float. Of
        // the arrays that follow, Tag requires JSON strings; the others require numbers and store
        // ints.
        if(!_buf["duration"].IsNumber) { throw new Luban.SerializationException(); }  Duration = (float)_buf["duration"];
        { if(!_buf["propertyRelatser"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["propertyRelatser"];  PropertyRelatser = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0;  PropertyRelatser.Add(__v0); }   }
        { if(!_buf["propertyStat"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["propertyStat"];  PropertyStat = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0;  PropertyStat.Add(__v0); }   }
        { if(!_buf["propertyDefence"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["propertyDefence"];  PropertyDefence = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0;  PropertyDefence.Add(__v0); }   }
        { if(!_buf["tag"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["tag"];  Tag = new System.Collections.Generic.List<string>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { string __v0;  if(!__e0.IsString) { throw new Luban.SerializationException(); }  __v0 = (string)__e0;  Tag.Add(__v0); }   }
        { if(!_buf["param"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["param"];  Param = new System.Collections.Generic.List<int>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { int __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (int)__e0;  Param.Add(__v0); }   }
    }

    /// <summary>
    /// Forwarding factory with the same shape the tables use for their rows; Chapter, for instance,
    /// calls ChapterDetail.DeserializeChapterDetail once per array element.
    /// </summary>
    public static BuffDetail DeserializeBuffDetail(SimpleJSON.JSONNode _buf)
    {
        return new BuffDetail(_buf);
    }

    /// <summary>
    /// These readonly fields cannot be reassigned after construction. The List fields below are
    /// still ordinary List instances, so their contents are not frozen by readonly.
    /// </summary>
    public readonly int IdBuff;
    public readonly string Name;
    public readonly int Type;
    public readonly string IconPath;
    public readonly int BuffType;
    public readonly int CcType;
    public readonly string FxPath;
    public readonly bool ForceNoOwner;
    public readonly int RepeatType;
    public readonly int MaxStack;
    public readonly bool IsCharacterRelated;
    /// <summary>
    /// No length or range rule is enforced on these number lists. Any count, including zero, is
    /// accepted as long as every element is numeric.
    /// </summary>
    public readonly System.Collections.Generic.List<float> MinNum;
    public readonly System.Collections.Generic.List<float> Mutiplier;
    public readonly float Duration;
    public readonly System.Collections.Generic.List<int> PropertyRelatser;
    public readonly System.Collections.Generic.List<int> PropertyStat;
    public readonly System.Collections.Generic.List<int> PropertyDefence;
    public readonly System.Collections.Generic.List<string> Tag;
    public readonly System.Collections.Generic.List<int> Param;
   
    /// <summary>
    /// Fixed type identifier returned by GetTypeId, which overrides the BeanBase member; each bean
    /// class in this file carries its own distinct constant.
    /// </summary>
    public const int __ID__ = 1749051541;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Takes the same Tables argument as the other beans' ResolveRef so that all beans can be
    /// called uniformly, but BuffDetail has no nested beans to resolve.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Builds a one-line dump such as "{ idBuff:3,name:Fire,...,forceNoOwner:True,...,param:...,}".
    /// Scalars use C#'s default string form, so booleans print as True or False. Lists go through
    /// Luban.StringUtil.CollectionToString. Every field, including the last, is followed by a comma
    /// before the closing brace.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idBuff:" + IdBuff + ","
        + "name:" + Name + ","
        + "type:" + Type + ","
        + "iconPath:" + IconPath + ","
        + "buffType:" + BuffType + ","
        + "ccType:" + CcType + ","
        + "fxPath:" + FxPath + ","
        + "forceNoOwner:" + ForceNoOwner + ","
        + "repeatType:" + RepeatType + ","
        + "maxStack:" + MaxStack + ","
        + "isCharacterRelated:" + IsCharacterRelated + ","
        + "minNum:" + Luban.StringUtil.CollectionToString(MinNum) + ","
        + "mutiplier:" + Luban.StringUtil.CollectionToString(Mutiplier) + ","
        + "duration:" + Duration + ","
        + "propertyRelatser:" + Luban.StringUtil.CollectionToString(PropertyRelatser) + ","
        + "propertyStat:" + Luban.StringUtil.CollectionToString(PropertyStat) + ","
        + "propertyDefence:" + Luban.StringUtil.CollectionToString(PropertyDefence) + ","
        + "tag:" + Luban.StringUtil.CollectionToString(Tag) + ","
        + "param:" + Luban.StringUtil.CollectionToString(Param) + ","
        + "}";
    }
}

/// <summary>
/// Table of ChapterDetail rows held in two views of the same instances: _dataList keeps the JSON
/// order and _dataMap looks rows up by IdChapter.
/// </summary>
public class Chapter 
{
    /// <summary>
    /// Keyed by IdChapter. Dictionary.Add throws ArgumentException on a repeated key, so two rows
    /// with idChapter 101 make the whole table fail to load.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<int, ChapterDetail> _dataMap;
    /// <summary>
    /// Rows in JSON order; this is the collection ResolveRef walks.
    /// </summary>
    private readonly System.Collections.Generic.List<ChapterDetail> _dataList;
    
    /// <summary>
    /// Each child of _buf is parsed and appended to the list before it is added to the map. If the
    /// map insert throws on a duplicate id, the exception leaves the constructor and the partly
    /// filled table is never handed out. A node with no children produces an empty table.
    /// </summary>
    public Chapter(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, ChapterDetail>();
        _dataList = new System.Collections.Generic.List<ChapterDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A child that is not a JSON object, such as a bare number inside the array, throws
            // before any of its fields are read.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            ChapterDetail _v;
            _v = ChapterDetail.DeserializeChapterDetail(_ele);
            _dataList.Add(_v);
            _dataMap.Add(_v.IdChapter, _v);
        }
    }

    /// <summary>
    /// These properties return the internal collections themselves, not copies, so any change made
    /// through them is seen by Get, the indexer and ResolveRef.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, ChapterDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<ChapterDetail> DataList => _dataList;

    /// <summary>
    /// GetOrDefault(999) returns null when no row has idChapter 999. Get and the indexer throw
    /// KeyNotFoundException for the same key, so use GetOrDefault when absence is expected.
    /// </summary>
    public ChapterDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public ChapterDetail Get(int key) => _dataMap[key];
    public ChapterDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Passes the Tables object to every row in list order, and each row then resolves its nested
    /// Team and reward beans. With no rows, this does nothing.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }

}
}

namespace cfg.Fighter
{

/// <summary>
/// Follows Chapter's two-view layout for ChapterBossDetail rows, also keyed by IdChapter. Because
/// the dictionaries are separate, the same id can appear here and in Chapter without conflict.
/// </summary>
public class ChapterBoss 
{
    private readonly System.Collections.Generic.Dictionary<int, ChapterBossDetail> _dataMap;
    private readonly System.Collections.Generic.List<ChapterBossDetail> _dataList;
    
    public ChapterBoss(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, ChapterBossDetail>();
        _dataList = new System.Collections.Generic.List<ChapterBossDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A non-object child throws SerializationException before the row is created.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            ChapterBossDetail _v;
            _v = ChapterBossDetail.DeserializeChapterBossDetail(_ele);
            _dataList.Add(_v);
            // A repeated IdChapter within this table makes Dictionary.Add throw ArgumentException
            // and aborts loading.
            _dataMap.Add(_v.IdChapter, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, ChapterBossDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<ChapterBossDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an unknown id, whereas Get and this[] throw KeyNotFoundException.
    /// </summary>
    public ChapterBossDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public ChapterBossDetail Get(int key) => _dataMap[key];
    public ChapterBossDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Resolves rows in file order; call it only after construction, since the constructor does
    /// not.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }

}
}

namespace cfg.Fighter
{

/// <summary>
/// One boss-chapter row: scalar ids and amounts plus lists of nested Team and reward beans. Each
/// nested element is built by its own Deserialize method and later receives the Tables object
/// through ResolveRef.
/// </summary>
public sealed class ChapterBossDetail :  Luban.BeanBase 
{
    /// <summary>
    /// As in BuffDetail, each field's JSON kind is checked before conversion, and the first
    /// mismatch throws SerializationException. UnLockFans and ExpReward are stored as long rather
    /// than int.
    /// </summary>
    public ChapterBossDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["idChapter"].IsNumber) { throw new Luban.SerializationException(); }  IdChapter = (int)_buf["idChapter"];
        if(!_buf["idChapterNo"].IsNumber) { throw new Luban.SerializationException(); }  IdChapterNo = (int)_buf["idChapterNo"];
        if(!_buf["chapLevel"].IsNumber) { throw new Luban.SerializationException(); }  ChapLevel = (int)_buf["chapLevel"];
        if(!_buf["unLockFans"].IsNumber) { throw new Luban.SerializationException(); }  UnLockFans = (long)_buf["unLockFans"];
        { if(!_buf["enemyTeam"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["enemyTeam"];  EnemyTeam = new System.Collections.Generic.List<Team>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { Team __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = Team.DeserializeTeam(__e0);  EnemyTeam.Add(__v0); }   }
        // Each enemyTeam element above must be a JSON object and becomes a Team via
        // Team.DeserializeTeam. EnemyBuffID is a plain int, and nothing here checks it against any
        // BuffDetail id.
        if(!_buf["enemyBuffID"].IsNumber) { throw new Luban.SerializationException(); }  EnemyBuffID = (int)_buf["enemyBuffID"];
        if(!_buf["expReward"].IsNumber) { throw new Luban.SerializationException(); }  ExpReward = (long)_buf["expReward"];
        { if(!_buf["rewardListMaterial"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["rewardListMaterial"];  RewardListMaterial = new System.Collections.Generic.List<cfg.Reward.List>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Reward.List __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Reward.List.DeserializeList(__e0);  RewardListMaterial.Add(__v0); }   }
        { if(!_buf["rewardEquipment"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["rewardEquipment"];  RewardEquipment = new System.Collections.Generic.List<cfg.EquipmentReward.List>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.EquipmentReward.List __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.EquipmentReward.List.DeserializeList(__e0);  RewardEquipment.Add(__v0); }   }
        { if(!_buf["rewardEqRarity"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["rewardEqRarity"];  RewardEqRarity = new System.Collections.Generic.List<float>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { float __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (float)__e0;  RewardEqRarity.Add(__v0); }   }
        // The reward arrays above become cfg.Reward.List and cfg.EquipmentReward.List beans, and
        // rewardEqRarity becomes floats. No count relation between the equipment list and the
        // rarity list is enforced.
        if(!_buf["extrainfo"].IsString) { throw new Luban.SerializationException(); }  Extrainfo = (string)_buf["extrainfo"];
    }

    /// <summary>
    /// ChapterBoss calls this factory once for each object in its JSON array.
    /// </summary>
    public static ChapterBossDetail DeserializeChapterBossDetail(SimpleJSON.JSONNode _buf)
    {
        return new ChapterBossDetail(_buf);
    }

    public readonly int IdChapter;
    public readonly int IdChapterNo;
    public readonly int ChapLevel;
    public readonly long UnLockFans;
    public readonly System.Collections.Generic.List<Team> EnemyTeam;
    public readonly int EnemyBuffID;
    public readonly long ExpReward;
    public readonly System.Collections.Generic.List<cfg.Reward.List> RewardListMaterial;
    public readonly System.Collections.Generic.List<cfg.EquipmentReward.List> RewardEquipment;
    public readonly System.Collections.Generic.List<float> RewardEqRarity;
    public readonly string Extrainfo;
   
    /// <summary>
    /// Type identifier for ChapterBossDetail, distinct from the constants of the other beans in
    /// this file.
    /// </summary>
    public const int __ID__ = 898478874;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Hands the Tables object to each nested bean in the three bean lists, in field order.
    /// RewardEqRarity holds plain floats and needs no resolving. The ?. operator skips a null
    /// element instead of throwing.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _e in EnemyTeam) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardListMaterial) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardEquipment) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Uses the same "{ name:value,...,}" layout as BuffDetail, with the nested bean lists rendered
    /// by Luban.StringUtil.CollectionToString.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idChapter:" + IdChapter + ","
        + "idChapterNo:" + IdChapterNo + ","
        + "chapLevel:" + ChapLevel + ","
        + "unLockFans:" + UnLockFans + ","
        + "enemyTeam:" + Luban.StringUtil.CollectionToString(EnemyTeam) + ","
        + "enemyBuffID:" + EnemyBuffID + ","
        + "expReward:" + ExpReward + ","
        + "rewardListMaterial:" + Luban.StringUtil.CollectionToString(RewardListMaterial) + ","
        + "rewardEquipment:" + Luban.StringUtil.CollectionToString(RewardEquipment) + ","
        + "rewardEqRarity:" + Luban.StringUtil.CollectionToString(RewardEqRarity) + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}

/// <summary>
/// The row type stored by Chapter. Compared with ChapterBossDetail, it adds Area, Section, NameKey,
/// DescKey, four long reward amounts and two drop lists, and it names its enemy list
/// EnemyIDAndLevel.
/// </summary>
public sealed class ChapterDetail :  Luban.BeanBase 
{
    /// <summary>
    /// Reads fields in a fixed order, and the first missing or mistyped one throws. For example,
    /// "goldReward":"100" fails IsNumber, so no later field is read. The four reward amounts are
    /// stored as long.
    /// </summary>
    public ChapterDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["idChapter"].IsNumber) { throw new Luban.SerializationException(); }  IdChapter = (int)_buf["idChapter"];
        if(!_buf["idChapterNo"].IsNumber) { throw new Luban.SerializationException(); }  IdChapterNo = (int)_buf["idChapterNo"];
        if(!_buf["area"].IsNumber) { throw new Luban.SerializationException(); }  Area = (int)_buf["area"];
        if(!_buf["section"].IsNumber) { throw new Luban.SerializationException(); }  Section = (int)_buf["section"];
        if(!_buf["nameKey"].IsString) { throw new Luban.SerializationException(); }  NameKey = (string)_buf["nameKey"];
        if(!_buf["descKey"].IsString) { throw new Luban.SerializationException(); }  DescKey = (string)_buf["descKey"];
        if(!_buf["chapLevel"].IsNumber) { throw new Luban.SerializationException(); }  ChapLevel = (int)_buf["chapLevel"];
        { if(!_buf["enemyIDAndLevel"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["enemyIDAndLevel"];  EnemyIDAndLevel = new System.Collections.Generic.List<Team>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { Team __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = Team.DeserializeTeam(__e0);  EnemyIDAndLevel.Add(__v0); }   }
        if(!_buf["enemyBuffID"].IsNumber) { throw new Luban.SerializationException(); }  EnemyBuffID = (int)_buf["enemyBuffID"];
        if(!_buf["expReward"].IsNumber) { throw new Luban.SerializationException(); }  ExpReward = (long)_buf["expReward"];
        if(!_buf["fansReward"].IsNumber) { throw new Luban.SerializationException(); }  FansReward = (long)_buf["fansReward"];
        if(!_buf["expBookReward"].IsNumber) { throw new Luban.SerializationException(); }  ExpBookReward = (long)_buf["expBookReward"];
        if(!_buf["goldReward"].IsNumber) { throw new Luban.SerializationException(); }  GoldReward = (long)_buf["goldReward"];
        { if(!_buf["rewardDropMaterial"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["rewardDropMaterial"];  RewardDropMaterial = new System.Collections.Generic.List<cfg.Reward.DropMaterial>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Reward.DropMaterial __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Reward.DropMaterial.DeserializeDropMaterial(__e0);  RewardDropMaterial.Add(__v0); }   }
        { if(!_buf["rewardDropEquipment"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["rewardDropEquipment"];  RewardDropEquipment = new System.Collections.Generic.List<cfg.Reward.DropEquipment>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Reward.DropEquipment __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Reward.DropEquipment.DeserializeDropEquipment(__e0);  RewardDropEquipment.Add(__v0); }   }
        { if(!_buf["rewardListMaterial"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["rewardListMaterial"];  RewardListMaterial = new System.Collections.Generic.List<cfg.Reward.List>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.Reward.List __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.Reward.List.DeserializeList(__e0);  RewardListMaterial.Add(__v0); }   }
        { if(!_buf["rewardListEquipment"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["rewardListEquipment"];  RewardListEquipment = new System.Collections.Generic.List<cfg.EquipmentReward.List>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { cfg.EquipmentReward.List __v0;  if(!__e0.IsObject) { throw new Luban.SerializationException(); }  __v0 = cfg.EquipmentReward.List.DeserializeList(__e0);  RewardListEquipment.Add(__v0); }   }
        { if(!_buf["rewardEqRarity"].IsArray) { throw new Luban.SerializationException(); } SimpleJSON.JSONArray __json0 = (SimpleJSON.JSONArray)_buf["rewardEqRarity"];  RewardEqRarity = new System.Collections.Generic.List<float>(__json0.Count); foreach(SimpleJSON.JSONNode __e0 in __json0.Children) { float __v0;  if(!__e0.IsNumber) { throw new Luban.SerializationException(); }  __v0 = (float)__e0;  RewardEqRarity.Add(__v0); }   }
        // Each of the five arrays above must be a JSON array. Elements of the four reward bean
        // lists must be JSON objects, while rewardEqRarity elements must be numbers.
        if(!_buf["extrainfo"].IsString) { throw new Luban.SerializationException(); }  Extrainfo = (string)_buf["extrainfo"];
    }

    /// <summary>
    /// Called by the Chapter constructor for each row object.
    /// </summary>
    public static ChapterDetail DeserializeChapterDetail(SimpleJSON.JSONNode _buf)
    {
        return new ChapterDetail(_buf);
    }

    /// <summary>
    /// IdChapter is the key Chapter indexes by. IdChapterNo is a separate value that no lookup in
    /// this file uses.
    /// </summary>
    public readonly int IdChapter;
    public readonly int IdChapterNo;
    public readonly int Area;
    public readonly int Section;
    public readonly string NameKey;
    public readonly string DescKey;
    public readonly int ChapLevel;
    public readonly System.Collections.Generic.List<Team> EnemyIDAndLevel;
    public readonly int EnemyBuffID;
    public readonly long ExpReward;
    public readonly long FansReward;
    public readonly long ExpBookReward;
    public readonly long GoldReward;
    public readonly System.Collections.Generic.List<cfg.Reward.DropMaterial> RewardDropMaterial;
    public readonly System.Collections.Generic.List<cfg.Reward.DropEquipment> RewardDropEquipment;
    public readonly System.Collections.Generic.List<cfg.Reward.List> RewardListMaterial;
    public readonly System.Collections.Generic.List<cfg.EquipmentReward.List> RewardListEquipment;
    public readonly System.Collections.Generic.List<float> RewardEqRarity;
    public readonly string Extrainfo;
   
    /// <summary>
    /// Type identifier for ChapterDetail returned by GetTypeId.
    /// </summary>
    public const int __ID__ = 1032286029;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Resolves all five nested bean lists in order: enemies, drop materials, drop equipment, list
    /// materials, then list equipment. The ?. operator skips null elements, and RewardEqRarity is
    /// skipped because it holds floats.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _e in EnemyIDAndLevel) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardDropMaterial) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardDropEquipment) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardListMaterial) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardListEquipment) { _e?.ResolveRef(tables); }
    }

    /// <summary>
    /// Prints every field in declaration order with a trailing comma before the brace; numbers and
    /// strings use their default text form.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idChapter:" + IdChapter + ","
        + "idChapterNo:" + IdChapterNo + ","
        + "area:" + Area + ","
        + "section:" + Section + ","
        + "nameKey:" + NameKey + ","
        + "descKey:" + DescKey + ","
        + "chapLevel:" + ChapLevel + ","
        + "enemyIDAndLevel:" + Luban.StringUtil.CollectionToString(EnemyIDAndLevel) + ","
        + "enemyBuffID:" + EnemyBuffID + ","
        + "expReward:" + ExpReward + ","
        + "fansReward:" + FansReward + ","
        + "expBookReward:" + ExpBookReward + ","
        + "goldReward:" + GoldReward + ","
        + "rewardDropMaterial:" + Luban.StringUtil.CollectionToString(RewardDropMaterial) + ","
        + "rewardDropEquipment:" + Luban.StringUtil.CollectionToString(RewardDropEquipment) + ","
        + "rewardListMaterial:" + Luban.StringUtil.CollectionToString(RewardListMaterial) + ","
        + "rewardListEquipment:" + Luban.StringUtil.CollectionToString(RewardListEquipment) + ","
        + "rewardEqRarity:" + Luban.StringUtil.CollectionToString(RewardEqRarity) + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}

/// <summary>
/// Holds ChapterHellDetail rows in the same list-plus-dictionary layout, keyed by each row's
/// IdChapter. It is independent of Chapter and ChapterBoss, so one id may appear in all three.
/// </summary>
public class ChapterHell 
{
    private readonly System.Collections.Generic.Dictionary<int, ChapterHellDetail> _dataMap;
    private readonly System.Collections.Generic.List<ChapterHellDetail> _dataList;
    
    public ChapterHell(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, ChapterHellDetail>();
        _dataList = new System.Collections.Generic.List<ChapterHellDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // A non-object child throws SerializationException before any row parsing.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            ChapterHellDetail _v;
            _v = ChapterHellDetail.DeserializeChapterHellDetail(_ele);
            _dataList.Add(_v);
            // A duplicate IdChapter throws ArgumentException here, so the table is never handed
            // out half loaded.
            _dataMap.Add(_v.IdChapter, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, ChapterHellDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<ChapterHellDetail> DataList => _dataList;

    /// <summary>
    /// Returns null on a miss; Get and the indexer throw KeyNotFoundException instead.
    /// </summary>
    public ChapterHellDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public ChapterHellDetail Get(int key) => _dataMap[key];
    public ChapterHellDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Hands Tables to each row in file order; it must be called after construction, and on an
    /// empty table it does nothing.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }

}
}
