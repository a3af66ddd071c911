/*
 * Reads per-chapter exploration rewards from JSON and indexes them by IdChapter. ExploreDetail
 * checks each field's JSON kind and reads the experience, gold and book rewards as 64-bit
 * integers. It builds three lists: material reward entries and equipment reward entries, each
 * parsed by its own List type, plus rarity values as floats. Explore gathers the rows in source
 * order and by chapter id. After all tables load, Tables calls ResolveRef here, which forwards the
 * Tables instance to every nested reward entry.
 */
using System;
using Luban;
using SimpleJSON;

namespace cfg.Stage
{

public sealed class ExploreDetail : Luban.BeanBase
{
    public ExploreDetail(JSONNode _json) 
    {
        { if(!_json["idChapter"].IsNumber) { throw new SerializationException(); }  IdChapter = (int)_json["idChapter"];  }
        { if(!_json["expReward"].IsNumber) { throw new SerializationException(); }  ExpReward = (long)_json["expReward"];  }
        { if(!_json["goldReward"].IsNumber) { throw new SerializationException(); }  GoldReward = (long)_json["goldReward"];  }
        { if(!_json["expBookReward"].IsNumber) { throw new SerializationException(); }  ExpBookReward = (long)_json["expBookReward"];  }
        {
            // Each element must be a JSON object and is parsed by cfg.Reward.List; an empty array
            // gives an empty list, and a non-object element throws SerializationException.
            var __json0 = _json["rewardListMaterial"];
            if(!__json0.IsArray) { throw new SerializationException(); }
            RewardListMaterial = new System.Collections.Generic.List<cfg.Reward.List>(__json0.Count);
            foreach(JSONNode __e0 in __json0.Children)
            {
                cfg.Reward.List __v0;
                { if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.Reward.List.DeserializeList(__e0);  }
                RewardListMaterial.Add(__v0);
            }
        }
        {
            // Same shape as the material list but parsed by cfg.EquipmentReward.List, a different
            // type with the same short name.
            var __json0 = _json["rewardListEquipment"];
            if(!__json0.IsArray) { throw new SerializationException(); }
            RewardListEquipment = new System.Collections.Generic.List<cfg.EquipmentReward.List>(__json0.Count);
            foreach(JSONNode __e0 in __json0.Children)
            {
                cfg.EquipmentReward.List __v0;
                { if(!__e0.IsObject) { throw new SerializationException(); }  __v0 = cfg.EquipmentReward.List.DeserializeList(__e0);  }
                RewardListEquipment.Add(__v0);
            }
        }
        {
            // Rarity values are read as floats, one per array element, with no check on their
            // range or on how many there are.
            var __json0 = _json["rewardEqRarity"];
            if(!__json0.IsArray) { throw new SerializationException(); }
            RewardEqRarity = new System.Collections.Generic.List<float>(__json0.Count);
            foreach(JSONNode __e0 in __json0.Children)
            {
                float __v0;                { if(!__e0.IsNumber) { throw new SerializationException(); }  __v0 = (float)__e0;  }
                RewardEqRarity.Add(__v0);
            }
        }
        { if(!_json["extrainfo"].IsString) { throw new SerializationException(); }  Extrainfo = (string)_json["extrainfo"];  }
    }

    public static ExploreDetail DeserializeExploreDetail(JSONNode _json)
    {
        return new Stage.ExploreDetail(_json);
    }

    public readonly int IdChapter;
    /// <summary>
    /// Rewards are stored as long while IdChapter is int, allowing amounts above the int range.
    /// </summary>
    public readonly long ExpReward;
    public readonly long GoldReward;
    public readonly long ExpBookReward;
    public readonly System.Collections.Generic.List<cfg.Reward.List> RewardListMaterial;
    public readonly System.Collections.Generic.List<cfg.EquipmentReward.List> RewardListEquipment;
    public readonly System.Collections.Generic.List<float> RewardEqRarity;
    public readonly string Extrainfo;
    
    public const int __ID__ = 403137940;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // The null-conditional call skips any null entry; all material entries are resolved before
        // any equipment entry.
        foreach(var _e in RewardListMaterial) { _e?.ResolveRef(tables); }
        foreach(var _e in RewardListEquipment) { _e?.ResolveRef(tables); }
    }
    
    public override string ToString()
    {
        // Lists print through Luban.StringUtil.CollectionToString, and every field, the last
        // included, is followed by a comma.
        return "{ "
        + "idChapter:" + IdChapter + ","
        + "expReward:" + ExpReward + ","
        + "goldReward:" + GoldReward + ","
        + "expBookReward:" + ExpBookReward + ","
        + "rewardListMaterial:" + Luban.StringUtil.CollectionToString(RewardListMaterial) + ","
        + "rewardListEquipment:" + Luban.StringUtil.CollectionToString(RewardListEquipment) + ","
        + "rewardEqRarity:" + Luban.StringUtil.CollectionToString(RewardEqRarity) + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}

}

namespace cfg.Stage
{
public class Explore
{
    private readonly System.Collections.Generic.Dictionary<int, ExploreDetail> _dataMap;
    private readonly System.Collections.Generic.List<ExploreDetail> _dataList;
    
    public Explore(JSONNode _json)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, ExploreDetail>();
        _dataList = new System.Collections.Generic.List<ExploreDetail>();
        
        foreach(JSONNode _row in _json.Children)
        {
            if(!_row.IsObject) { throw new SerializationException(); }
            ExploreDetail _v;
            { if(!_row.IsObject) { throw new SerializationException(); }  _v = ExploreDetail.DeserializeExploreDetail(_row);  }
            _dataList.Add(_v);
            // Chapter ids must be unique: Dictionary.Add throws on a repeat and aborts loading.
            _dataMap.Add(_v.IdChapter, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, ExploreDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<ExploreDetail> DataList => _dataList;

    /// <summary>
    /// Null for a chapter with no row; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public ExploreDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public ExploreDetail Get(int key) => _dataMap[key];
    public ExploreDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        // Each row resolves its own nested reward lists, in list order.
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
