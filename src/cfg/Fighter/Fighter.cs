/*
 * Turns SimpleJSON nodes into read-only configuration records and groups several record kinds into
 * tables keyed by an integer. Each record constructor checks the JSON kind of every field in a
 * fixed order, throws Luban.SerializationException at the first mismatch, and copies the value
 * into a readonly field. Its static Deserialize method only forwards to that constructor. Each
 * table class walks the children of one JSON container, requires each child to be an object,
 * builds a record, appends it to a list in source order and adds it to a dictionary under its key.
 * ResolveRef(Tables) is passed down from each table to its records, and the record bodies shown
 * are empty.
 */
namespace cfg.Fighter
{
/// <summary>
/// Record that pairs a top-level enemy id with four numbered slots, each holding an id plus two
/// integer lists. No table class in this file collects it, so it is built through
/// DeserializeEnemyDetail by whatever holds it.
/// </summary>
public sealed class EnemyDetail : Luban.BeanBase
{
    /// <summary>
    /// Fields are read in declaration order, so the first missing or wrong-typed field stops
    /// construction and no partial record escapes. Each list is created with its capacity set to
    /// the JSON array's Count and keeps the array's order. The numeric casts use SimpleJSON's
    /// conversion, so a non-integer number such as 3.9 is accepted by IsNumber and then stored as
    /// an int.
    /// </summary>
    public EnemyDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["enemyID"].IsNumber) { throw new Luban.SerializationException(); }  EnemyID = (int)_buf["enemyID"]; }
        { if(!_buf["talent"].IsNumber) { throw new Luban.SerializationException(); }  Talent = (int)_buf["talent"]; }
        { if(!_buf["equipRarity"].IsNumber) { throw new Luban.SerializationException(); }  EquipRarity = (int)_buf["equipRarity"]; }
        { if(!_buf["enemy1ID"].IsNumber) { throw new Luban.SerializationException(); }  Enemy1ID = (int)_buf["enemy1ID"]; }
        { var _json4 = _buf["equip1ID"]; if(!_json4.IsArray) { throw new Luban.SerializationException(); } Equip1ID = new System.Collections.Generic.List<int>(_json4.Count); foreach(SimpleJSON.JSONNode __e in _json4.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  Equip1ID.Add(__v);   } }
        { var _json5 = _buf["equipPasssive1ID"]; if(!_json5.IsArray) { throw new Luban.SerializationException(); } EquipPasssive1ID = new System.Collections.Generic.List<int>(_json5.Count); foreach(SimpleJSON.JSONNode __e in _json5.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  EquipPasssive1ID.Add(__v);   } }
        { if(!_buf["enemy2ID"].IsNumber) { throw new Luban.SerializationException(); }  Enemy2ID = (int)_buf["enemy2ID"]; }
        { var _json7 = _buf["equip2ID"]; if(!_json7.IsArray) { throw new Luban.SerializationException(); } Equip2ID = new System.Collections.Generic.List<int>(_json7.Count); foreach(SimpleJSON.JSONNode __e in _json7.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  Equip2ID.Add(__v);   } }
        { var _json8 = _buf["equipPasssive2ID"]; if(!_json8.IsArray) { throw new Luban.SerializationException(); } EquipPasssive2ID = new System.Collections.Generic.List<int>(_json8.Count); foreach(SimpleJSON.JSONNode __e in _json8.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  EquipPasssive2ID.Add(__v);   } }
        { if(!_buf["enemy3ID"].IsNumber) { throw new Luban.SerializationException(); }  Enemy3ID = (int)_buf["enemy3ID"]; }
        { var _json10 = _buf["equip3ID"]; if(!_json10.IsArray) { throw new Luban.SerializationException(); } Equip3ID = new System.Collections.Generic.List<int>(_json10.Count); foreach(SimpleJSON.JSONNode __e in _json10.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  Equip3ID.Add(__v);   } }
        { var _json11 = _buf["equipPasssive3ID"]; if(!_json11.IsArray) { throw new Luban.SerializationException(); } EquipPasssive3ID = new System.Collections.Generic.List<int>(_json11.Count); foreach(SimpleJSON.JSONNode __e in _json11.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  EquipPasssive3ID.Add(__v);   } }
        { if(!_buf["enemy4ID"].IsNumber) { throw new Luban.SerializationException(); }  Enemy4ID = (int)_buf["enemy4ID"]; }
        { var _json13 = _buf["equip4ID"]; if(!_json13.IsArray) { throw new Luban.SerializationException(); } Equip4ID = new System.Collections.Generic.List<int>(_json13.Count); foreach(SimpleJSON.JSONNode __e in _json13.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  Equip4ID.Add(__v);   } }
        { var _json14 = _buf["equipPasssive4ID"]; if(!_json14.IsArray) { throw new Luban.SerializationException(); } EquipPasssive4ID = new System.Collections.Generic.List<int>(_json14.Count); foreach(SimpleJSON.JSONNode __e in _json14.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  EquipPasssive4ID.Add(__v);   } }
        { if(!_buf["extrainfo"].IsString) { throw new Luban.SerializationException(); }  Extrainfo = (string)_buf["extrainfo"]; }
    }

    /// <summary>
    /// Plain factory that callers use to build an instance.
    /// </summary>
    public static EnemyDetail DeserializeEnemyDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Fighter.EnemyDetail(_buf);
    }

    /// <summary>
    /// The fields below are assigned once in the constructor. The List fields are readonly
    /// references only, so their contents can still be changed by anyone who holds the record.
    /// </summary>
    public readonly int EnemyID;
    public readonly int Talent;
    public readonly int EquipRarity;
    public readonly int Enemy1ID;
    /// <summary>
    /// Slot 1 list, read from the JSON key "equip1ID". An empty JSON array gives an empty list, not
    /// null.
    /// </summary>
    public readonly System.Collections.Generic.List<int> Equip1ID;
    /// <summary>
    /// The property name and its JSON key "equipPasssive1ID" share the same spelling. Renaming one
    /// without the other breaks the lookup, and the record then fails to load.
    /// </summary>
    public readonly System.Collections.Generic.List<int> EquipPasssive1ID;
    public readonly int Enemy2ID;
    public readonly System.Collections.Generic.List<int> Equip2ID;
    public readonly System.Collections.Generic.List<int> EquipPasssive2ID;
    public readonly int Enemy3ID;
    public readonly System.Collections.Generic.List<int> Equip3ID;
    public readonly System.Collections.Generic.List<int> EquipPasssive3ID;
    public readonly int Enemy4ID;
    public readonly System.Collections.Generic.List<int> Equip4ID;
    public readonly System.Collections.Generic.List<int> EquipPasssive4ID;
    /// <summary>
    /// Read only when the JSON value is a string. A number or null under "extrainfo" throws instead
    /// of being converted.
    /// </summary>
    public readonly string Extrainfo;
   
    /// <summary>
    /// Fixed type identifier for this record kind, returned by GetTypeId. It must stay distinct
    /// from the identifiers of the other record classes.
    /// </summary>
    public const int __ID__ = -1377046008;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Has no body because this record holds no fields that point into other tables. It is still
    /// public so callers can treat every record the same way.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Builds a debug string of the form "{ name:value," for each field and ends with "}", so a
    /// trailing comma comes before the closing brace. Lists are formatted by
    /// Luban.StringUtil.CollectionToString.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "enemyID:" + EnemyID + ","
        + "talent:" + Talent + ","
        + "equipRarity:" + EquipRarity + ","
        + "enemy1ID:" + Enemy1ID + ","
        + "equip1ID:" + Luban.StringUtil.CollectionToString(Equip1ID) + ","
        + "equipPasssive1ID:" + Luban.StringUtil.CollectionToString(EquipPasssive1ID) + ","
        + "enemy2ID:" + Enemy2ID + ","
        + "equip2ID:" + Luban.StringUtil.CollectionToString(Equip2ID) + ","
        + "equipPasssive2ID:" + Luban.StringUtil.CollectionToString(EquipPasssive2ID) + ","
        + "enemy3ID:" + Enemy3ID + ","
        + "equip3ID:" + Luban.StringUtil.CollectionToString(Equip3ID) + ","
        + "equipPasssive3ID:" + Luban.StringUtil.CollectionToString(EquipPasssive3ID) + ","
        + "enemy4ID:" + Enemy4ID + ","
        + "equip4ID:" + Luban.StringUtil.CollectionToString(Equip4ID) + ","
        + "equipPasssive4ID:" + Luban.StringUtil.CollectionToString(EquipPasssive4ID) + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}
}
namespace cfg.Fighter
{
/// <summary>
/// Table of MinionDetail records, indexed both as an insertion-ordered list and as a dictionary
/// keyed by IdChar.
/// </summary>
public class Minion
{
    /// <summary>
    /// Lookup by IdChar. It holds the same record instances as _dataList.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<int, cfg.Fighter.MinionDetail> _dataMap;
    /// <summary>
    /// Records in the order they appear in the JSON container. ResolveRef iterates over this list.
    /// </summary>
    private readonly System.Collections.Generic.List<cfg.Fighter.MinionDetail> _dataList;
    
    /// <summary>
    /// Expects a JSON container of objects. An empty container gives empty collections.
    /// </summary>
    public Minion(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Fighter.MinionDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Fighter.MinionDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            // Any child that is not an object, such as a number or array in the list, aborts
            // loading the whole table.
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Fighter.MinionDetail _v;
            _v = cfg.Fighter.MinionDetail.DeserializeMinionDetail(_ele);
            // The record goes into the list before the dictionary. If a later Add throws on a
            // duplicate IdChar, the constructor fails anyway, so no half-built table is returned.
            _dataList.Add(_v);
            // Dictionary.Add throws ArgumentException when two records share an IdChar. For
            // example, two rows with idChar 5 make the table fail to load rather than one silently
            // replacing the other.
            _dataMap.Add(_v.IdChar, _v);
        }
        
    }

    /// <summary>
    /// Exposes the live dictionary, not a copy, so any change made through it alters what Get and
    /// the indexer return afterwards.
    /// </summary>
    public System.Collections.Generic.Dictionary<int, cfg.Fighter.MinionDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Fighter.MinionDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an unknown key instead of throwing.
    /// </summary>
    public cfg.Fighter.MinionDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    /// <summary>
    /// Throws KeyNotFoundException for an unknown key. The indexer below behaves the same way.
    /// </summary>
    public cfg.Fighter.MinionDetail Get(int key) => _dataMap[key];
    public cfg.Fighter.MinionDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Meant to run after every table is built, so that records can look up others through the
    /// Tables argument. It visits records in list order.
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
/// One minion row, keyed by IdChar within the Minion table.
/// </summary>
public sealed class MinionDetail : Luban.BeanBase
{
    /// <summary>
    /// Same pattern as the other records: check each field's JSON kind, then cast. The two float
    /// fields accept any JSON number, and the int fields take SimpleJSON's integer conversion of
    /// the number.
    /// </summary>
    public MinionDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["idChar"].IsNumber) { throw new Luban.SerializationException(); }  IdChar = (int)_buf["idChar"]; }
        { if(!_buf["engName"].IsString) { throw new Luban.SerializationException(); }  EngName = (string)_buf["engName"]; }
        { if(!_buf["chiName"].IsString) { throw new Luban.SerializationException(); }  ChiName = (string)_buf["chiName"]; }
        { if(!_buf["path"].IsString) { throw new Luban.SerializationException(); }  Path = (string)_buf["path"]; }
        { if(!_buf["type"].IsNumber) { throw new Luban.SerializationException(); }  Type = (int)_buf["type"]; }
        { if(!_buf["attSkill"].IsNumber) { throw new Luban.SerializationException(); }  AttSkill = (int)_buf["attSkill"]; }
        { if(!_buf["abiSkill"].IsNumber) { throw new Luban.SerializationException(); }  AbiSkill = (int)_buf["abiSkill"]; }
        { if(!_buf["spawnOffset"].IsNumber) { throw new Luban.SerializationException(); }  SpawnOffset = (float)_buf["spawnOffset"]; }
        { if(!_buf["statPercent"].IsNumber) { throw new Luban.SerializationException(); }  StatPercent = (float)_buf["statPercent"]; }
    }

    /// <summary>
    /// Factory used by the Minion table for each JSON object.
    /// </summary>
    public static MinionDetail DeserializeMinionDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Fighter.MinionDetail(_buf);
    }

    /// <summary>
    /// Key used by the Minion table's dictionary, so it must be unique across the rows of that
    /// table.
    /// </summary>
    public readonly int IdChar;
    public readonly string EngName;
    public readonly string ChiName;
    public readonly string Path;
    public readonly int Type;
    public readonly int AttSkill;
    public readonly int AbiSkill;
    public readonly float SpawnOffset;
    public readonly float StatPercent;
   
    /// <summary>
    /// Type identifier returned by GetTypeId.
    /// </summary>
    public const int __ID__ = 269118008;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty, because none of these fields are resolved against other tables.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Same "{ name:value," layout as the other records. Float fields use the default
    /// float-to-string conversion of the current culture.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idChar:" + IdChar + ","
        + "engName:" + EngName + ","
        + "chiName:" + ChiName + ","
        + "path:" + Path + ","
        + "type:" + Type + ","
        + "attSkill:" + AttSkill + ","
        + "abiSkill:" + AbiSkill + ","
        + "spawnOffset:" + SpawnOffset + ","
        + "statPercent:" + StatPercent + ","
        + "}";
    }
}
}
namespace cfg.Fighter
{
/// <summary>
/// Passive skill row, keyed by Key in the PassiveSkill table. Its EffectIds list holds plain
/// integers that this file does not resolve.
/// </summary>
public sealed class PassiveDetail : Luban.BeanBase
{
    /// <summary>
    /// Loads the fields in declaration order and throws at the first field whose JSON kind does not
    /// match. The effectIds array must hold only numbers, so a single string element rejects the
    /// whole record.
    /// </summary>
    public PassiveDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (int)_buf["key"]; }
        { if(!_buf["nameKey"].IsString) { throw new Luban.SerializationException(); }  NameKey = (string)_buf["nameKey"]; }
        { if(!_buf["descKey"].IsString) { throw new Luban.SerializationException(); }  DescKey = (string)_buf["descKey"]; }
        { if(!_buf["iconPath"].IsString) { throw new Luban.SerializationException(); }  IconPath = (string)_buf["iconPath"]; }
        { var _json4 = _buf["effectIds"]; if(!_json4.IsArray) { throw new Luban.SerializationException(); } EffectIds = new System.Collections.Generic.List<int>(_json4.Count); foreach(SimpleJSON.JSONNode __e in _json4.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  EffectIds.Add(__v);   } }
    }

    /// <summary>
    /// Factory used by the PassiveSkill table.
    /// </summary>
    public static PassiveDetail DeserializePassiveDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Fighter.PassiveDetail(_buf);
    }

    public readonly int Key;
    public readonly string NameKey;
    public readonly string DescKey;
    public readonly string IconPath;
    /// <summary>
    /// Keeps the JSON array order, and duplicate ids are kept as they are.
    /// </summary>
    public readonly System.Collections.Generic.List<int> EffectIds;
   
    /// <summary>
    /// Type identifier returned by GetTypeId.
    /// </summary>
    public const int __ID__ = 1352029863;
    public override int GetTypeId() => __ID__;

    /// <summary>
    /// Empty, so EffectIds stay as raw integers after resolution.
    /// </summary>
    public  void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "nameKey:" + NameKey + ","
        + "descKey:" + DescKey + ","
        + "iconPath:" + IconPath + ","
        + "effectIds:" + Luban.StringUtil.CollectionToString(EffectIds) + ","
        + "}";
    }
}
}
namespace cfg.Fighter
{
/// <summary>
/// Passive effect row, keyed by Key in the PassiveSkillEffect table. Several fields are enums from
/// cfg.Passive, filled in from JSON integers.
/// </summary>
public sealed class PassiveEffectDetail : Luban.BeanBase
{
    /// <summary>
    /// The enum fields are read with AsInt and cast directly. A C# enum cast does not check the
    /// value, so an integer with no named member still loads and is stored as that number. The
    /// "value" field must be an array of two-element arrays, each with a string first and a number
    /// second. For example, [["a",5],["b",3]] becomes a dictionary {a:5, b:3}, and a repeated first
    /// string makes Dictionary.Add throw.
    /// </summary>
    public PassiveEffectDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (int)_buf["key"]; }
        { if(!_buf["trigger"].IsNumber) { throw new Luban.SerializationException(); }  Trigger = (cfg.Passive.PassiveTrigger)_buf["trigger"].AsInt; }
        { var _json4 = _buf["prereq"]; if(!_json4.IsArray) { throw new Luban.SerializationException(); } Prereq = new System.Collections.Generic.List<cfg.Passive.PassivePrereq>(_json4.Count); foreach(SimpleJSON.JSONNode __e in _json4.Children) { cfg.Passive.PassivePrereq __v;  if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (cfg.Passive.PassivePrereq)__e.AsInt;  Prereq.Add(__v);   } }
        { var _json5 = _buf["prereqValue"]; if(!_json5.IsArray) { throw new Luban.SerializationException(); } PrereqValue = new System.Collections.Generic.List<int>(_json5.Count); foreach(SimpleJSON.JSONNode __e in _json5.Children) { int __v; if(!__e.IsNumber) { throw new Luban.SerializationException(); }  __v = (int)__e;  PrereqValue.Add(__v);   } }
        { if(!_buf["preqTarget"].IsNumber) { throw new Luban.SerializationException(); }  PreqTarget = (cfg.Passive.PassiveTargetSelect)_buf["preqTarget"].AsInt; }
        { if(!_buf["targetSelect"].IsNumber) { throw new Luban.SerializationException(); }  TargetSelect = (cfg.Passive.PassiveTargetSelect)_buf["targetSelect"].AsInt; }
        { if(!_buf["targetSelectValue"].IsNumber) { throw new Luban.SerializationException(); }  TargetSelectValue = (float)_buf["targetSelectValue"]; }
        { if(!_buf["filter"].IsNumber) { throw new Luban.SerializationException(); }  Filter = (int)_buf["filter"]; }
        { if(!_buf["effect"].IsNumber) { throw new Luban.SerializationException(); }  Effect = (cfg.Passive.PassiveEffect)_buf["effect"].AsInt; }
        { if(!_buf["stackType"].IsNumber) { throw new Luban.SerializationException(); }  StackType = (cfg.Passive.StackType)_buf["stackType"].AsInt; }
        { if(!_buf["maxStack"].IsNumber) { throw new Luban.SerializationException(); }  MaxStack = (int)_buf["maxStack"]; }
        { if(!_buf["canRefresh"].IsBoolean) { throw new Luban.SerializationException(); }  CanRefresh = (bool)_buf["canRefresh"]; }
        { var _json16_ = _buf["value"]; if(!_json16_.IsArray) { throw new Luban.SerializationException(); }  Value = new System.Collections.Generic.Dictionary<string, int>(_json16_.Count); foreach(SimpleJSON.JSONNode _e in _json16_.Children) { string _key; int _value; if(!_e[0].IsString) { throw new Luban.SerializationException(); } _key = (string)_e[0];  if(!_e[1].IsNumber) { throw new Luban.SerializationException(); } _value = (int)_e[1];  Value.Add(_key, _value); } }
    }

    /// <summary>
    /// Factory used by the PassiveSkillEffect table.
    /// </summary>
    public static PassiveEffectDetail DeserializePassiveEffectDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Fighter.PassiveEffectDetail(_buf);
    }

    public readonly int Key;
    public readonly cfg.Passive.PassiveTrigger Trigger;
    /// <summary>
    /// Read from the "prereq" array, with each element cast from an integer to PassivePrereq.
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Passive.PassivePrereq> Prereq;
    /// <summary>
    /// Loaded on its own from "prereqValue". The constructor does not require its length to match
    /// Prereq.
    /// </summary>
    public readonly System.Collections.Generic.List<int> PrereqValue;
    /// <summary>
    /// Read from the JSON key "preqTarget", which has the same spelling as the field. It uses the
    /// same enum type as TargetSelect.
    /// </summary>
    public readonly cfg.Passive.PassiveTargetSelect PreqTarget;
    public readonly cfg.Passive.PassiveTargetSelect TargetSelect;
    public readonly float TargetSelectValue;
    public readonly int Filter;
    public readonly cfg.Passive.PassiveEffect Effect;
    public readonly cfg.Passive.StackType StackType;
    public readonly int MaxStack;
    /// <summary>
    /// Requires a JSON boolean. The numbers 0 and 1 or the strings "true" and "false" are rejected
    /// with a SerializationException.
    /// </summary>
    public readonly bool CanRefresh;
    /// <summary>
    /// Built from the array-of-pairs form described in the constructor. Its capacity is set to the
    /// number of pairs.
    /// </summary>
    public readonly System.Collections.Generic.Dictionary<string, int> Value;
   
    /// <summary>
    /// Type identifier returned by GetTypeId.
    /// </summary>
    public const int __ID__ = 629945112;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Enum fields print through the enum's ToString, which gives the member name, or the number if
    /// no member has that value. The Value dictionary is formatted by
    /// Luban.StringUtil.CollectionToString.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "trigger:" + Trigger + ","
        + "prereq:" + Luban.StringUtil.CollectionToString(Prereq) + ","
        + "prereqValue:" + Luban.StringUtil.CollectionToString(PrereqValue) + ","
        + "preqTarget:" + PreqTarget + ","
        + "targetSelect:" + TargetSelect + ","
        + "targetSelectValue:" + TargetSelectValue + ","
        + "filter:" + Filter + ","
        + "effect:" + Effect + ","
        + "stackType:" + StackType + ","
        + "maxStack:" + MaxStack + ","
        + "canRefresh:" + CanRefresh + ","
        + "value:" + Luban.StringUtil.CollectionToString(Value) + ","
        + "}";
    }
}
}
namespace cfg.Fighter
{
/// <summary>
/// Table of PassiveDetail records, held as an ordered list plus a dictionary keyed by Key.
/// </summary>
public class PassiveSkill
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Fighter.PassiveDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Fighter.PassiveDetail> _dataList;
    
    /// <summary>
    /// Same loading rules as Minion: every child must be an object, and Key must be unique across
    /// the children.
    /// </summary>
    public PassiveSkill(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Fighter.PassiveDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Fighter.PassiveDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Fighter.PassiveDetail _v;
            _v = cfg.Fighter.PassiveDetail.DeserializePassiveDetail(_ele);
            _dataList.Add(_v);
            // Throws ArgumentException on a repeated Key, which aborts loading of the whole table.
            _dataMap.Add(_v.Key, _v);
        }
        
    }

    public System.Collections.Generic.Dictionary<int, cfg.Fighter.PassiveDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Fighter.PassiveDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing key. Get and the indexer throw KeyNotFoundException instead.
    /// </summary>
    public cfg.Fighter.PassiveDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Fighter.PassiveDetail Get(int key) => _dataMap[key];
    public cfg.Fighter.PassiveDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Visits the records in list order. Each PassiveDetail.ResolveRef shown here does nothing.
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
/// Table of PassiveEffectDetail records, keyed by Key.
/// </summary>
public class PassiveSkillEffect
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Fighter.PassiveEffectDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Fighter.PassiveEffectDetail> _dataList;
    
    /// <summary>
    /// Fails on the first child that is not an object or whose fields are malformed, such as an
    /// element of "value" that is not a [string, number] pair.
    /// </summary>
    public PassiveSkillEffect(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Fighter.PassiveEffectDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Fighter.PassiveEffectDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Fighter.PassiveEffectDetail _v;
            _v = cfg.Fighter.PassiveEffectDetail.DeserializePassiveEffectDetail(_ele);
            _dataList.Add(_v);
            // A repeated Key throws here, after the record has already been added to the list.
            _dataMap.Add(_v.Key, _v);
        }
        
    }

    public System.Collections.Generic.Dictionary<int, cfg.Fighter.PassiveEffectDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Fighter.PassiveEffectDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an unknown effect key. Get and the indexer throw instead.
    /// </summary>
    public cfg.Fighter.PassiveEffectDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Fighter.PassiveEffectDetail Get(int key) => _dataMap[key];
    public cfg.Fighter.PassiveEffectDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Goes through the ordered list, not the dictionary, so records are visited in JSON order.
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
/// Table of ProjectileDetail records, keyed by Key.
/// </summary>
public class Projectile
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Fighter.ProjectileDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Fighter.ProjectileDetail> _dataList;
    
    /// <summary>
    /// Builds both collections in one pass over the JSON children. Loading stops at the first bad
    /// row.
    /// </summary>
    public Projectile(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Fighter.ProjectileDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Fighter.ProjectileDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Fighter.ProjectileDetail _v;
            _v = cfg.Fighter.ProjectileDetail.DeserializeProjectileDetail(_ele);
            _dataList.Add(_v);
            // Throws on a duplicate Key, the same as the other tables.
            _dataMap.Add(_v.Key, _v);
        }
        
    }

    public System.Collections.Generic.Dictionary<int, cfg.Fighter.ProjectileDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Fighter.ProjectileDetail> DataList => _dataList;

    /// <summary>
    /// Returns null when no projectile has this key. Get and the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public cfg.Fighter.ProjectileDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Fighter.ProjectileDetail Get(int key) => _dataMap[key];
    public cfg.Fighter.ProjectileDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Passes the Tables argument to each projectile. Their ResolveRef bodies are empty.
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
/// Projectile row. Path is a list of strings rather than a single string, and the remaining fields
/// are numbers and a boolean.
/// </summary>
public sealed class ProjectileDetail : Luban.BeanBase
{
    /// <summary>
    /// "path" must be a JSON array of strings, and a single string is rejected. "isPen" must be a
    /// JSON boolean. The float fields accept any JSON number.
    /// </summary>
    public ProjectileDetail(SimpleJSON.JSONNode _buf) 
    {
        { if(!_buf["key"].IsNumber) { throw new Luban.SerializationException(); }  Key = (int)_buf["key"]; }
        { if(!_buf["desc"].IsString) { throw new Luban.SerializationException(); }  Desc = (string)_buf["desc"]; }
        { var _json4 = _buf["path"]; if(!_json4.IsArray) { throw new Luban.SerializationException(); } Path = new System.Collections.Generic.List<string>(_json4.Count); foreach(SimpleJSON.JSONNode __e in _json4.Children) { string __v; if(!__e.IsString) { throw new Luban.SerializationException(); }  __v = (string)__e;  Path.Add(__v);   } }
        { if(!_buf["speed"].IsNumber) { throw new Luban.SerializationException(); }  Speed = (float)_buf["speed"]; }
        { if(!_buf["target"].IsNumber) { throw new Luban.SerializationException(); }  Target = (int)_buf["target"]; }
        { if(!_buf["radius"].IsNumber) { throw new Luban.SerializationException(); }  Radius = (float)_buf["radius"]; }
        { if(!_buf["isPen"].IsBoolean) { throw new Luban.SerializationException(); }  IsPen = (bool)_buf["isPen"]; }
        { if(!_buf["penMinus"].IsNumber) { throw new Luban.SerializationException(); }  PenMinus = (float)_buf["penMinus"]; }
    }

    /// <summary>
    /// Factory used by the Projectile table.
    /// </summary>
    public static ProjectileDetail DeserializeProjectileDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Fighter.ProjectileDetail(_buf);
    }

    public readonly int Key;
    public readonly string Desc;
    /// <summary>
    /// Keeps the array order, and an empty array gives an empty list.
    /// </summary>
    public readonly System.Collections.Generic.List<string> Path;
    public readonly float Speed;
    public readonly int Target;
    public readonly float Radius;
    public readonly bool IsPen;
    public readonly float PenMinus;
   
    /// <summary>
    /// Type identifier returned by GetTypeId.
    /// </summary>
    public const int __ID__ = 855263467;
    public override int GetTypeId() => __ID__;

    public  void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Path is formatted by Luban.StringUtil.CollectionToString, and the other fields are joined
    /// directly, following the same trailing-comma layout as the other records.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "key:" + Key + ","
        + "desc:" + Desc + ","
        + "path:" + Luban.StringUtil.CollectionToString(Path) + ","
        + "speed:" + Speed + ","
        + "target:" + Target + ","
        + "radius:" + Radius + ","
        + "isPen:" + IsPen + ","
        + "penMinus:" + PenMinus + ","
        + "}";
    }
}
}
namespace cfg.Fighter
{
/// <summary>
/// Table of RandNameDetail records, keyed by the Key each record exposes. It follows the same
/// list-plus-dictionary pattern as the other tables.
/// </summary>
public class RandName
{
    private readonly System.Collections.Generic.Dictionary<int, cfg.Fighter.RandNameDetail> _dataMap;
    private readonly System.Collections.Generic.List<cfg.Fighter.RandNameDetail> _dataList;
    
    /// <summary>
    /// Each child must be a JSON object, and each is turned into a record through
    /// DeserializeRandNameDetail.
    /// </summary>
    public RandName(SimpleJSON.JSONNode _buf)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, cfg.Fighter.RandNameDetail>();
        _dataList = new System.Collections.Generic.List<cfg.Fighter.RandNameDetail>();
        
        foreach(SimpleJSON.JSONNode _ele in _buf.Children)
        {
            if(!_ele.IsObject) { throw new Luban.SerializationException(); }
            cfg.Fighter.RandNameDetail _v;
            _v = cfg.Fighter.RandNameDetail.DeserializeRandNameDetail(_ele);
            _dataList.Add(_v);
            // A repeated Key makes Dictionary.Add throw, which aborts loading of the table.
            _dataMap.Add(_v.Key, _v);
        }
        
    }

    public System.Collections.Generic.Dictionary<int, cfg.Fighter.RandNameDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<cfg.Fighter.RandNameDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for a missing key. Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public cfg.Fighter.RandNameDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public cfg.Fighter.RandNameDetail Get(int key) => _dataMap[key];
    public cfg.Fighter.RandNameDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Passes the Tables argument to each record in list order.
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
