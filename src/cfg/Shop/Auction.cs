/*
 * Reads auction rows from JSON into AuctionDetail records with read-only fields and indexes them
 * by Key. Auction walks the top-level array, rejects any row that is not an object, and builds
 * each record through DeserializeAuctionDetail. It stores each record both in row order and in a
 * Key-to-row dictionary. Each field is checked for the expected JSON kind before conversion, so
 * one wrong field aborts the load with SerializationException. The rows' ResolveRef does nothing.
 */
using System;
using Luban;
using SimpleJSON;

namespace cfg.Shop
{

public sealed class AuctionDetail : Luban.BeanBase
{
    public AuctionDetail(JSONNode _json) 
    {
        { if(!_json["key"].IsNumber) { throw new SerializationException(); }  Key = (int)_json["key"];  }
        { if(!_json["tableId"].IsNumber) { throw new SerializationException(); }  TableId = (int)_json["tableId"];  }
        { if(!_json["unlockLevel"].IsNumber) { throw new SerializationException(); }  UnlockLevel = (int)_json["unlockLevel"];  }
        { if(!_json["locklevel"].IsNumber) { throw new SerializationException(); }  Locklevel = (int)_json["locklevel"];  }
        { if(!_json["weight"].IsNumber) { throw new SerializationException(); }  Weight = (int)_json["weight"];  }
        {
            // The num field must be a JSON array of numbers; an empty array yields an empty list,
            // and any non-numeric element aborts the row.
            var __json0 = _json["num"];
            if(!__json0.IsArray) { throw new SerializationException(); }
            Num = new System.Collections.Generic.List<int>(__json0.Count);
            foreach(JSONNode __e0 in __json0.Children)
            {
                int __v0;                { if(!__e0.IsNumber) { throw new SerializationException(); }  __v0 = (int)__e0;  }
                Num.Add(__v0);
            }
        }
        { if(!_json["cost"].IsNumber) { throw new SerializationException(); }  Cost = (int)_json["cost"];  }
    }

    public static AuctionDetail DeserializeAuctionDetail(JSONNode _json)
    {
        return new Shop.AuctionDetail(_json);
    }

    public readonly int Key;
    public readonly int TableId;
    public readonly int UnlockLevel;
    public readonly int Locklevel;
    /// <summary>
    /// 权重
    /// </summary>
    public readonly int Weight;
    public readonly System.Collections.Generic.List<int> Num;
    public readonly int Cost;
    
    /// <summary>
    /// Fixed type id that GetTypeId reports for every AuctionDetail.
    /// </summary>
    public const int __ID__ = -1660649604;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }
    
    public override string ToString()
    {
        // Produces text like { key:1,tableId:2,...,cost:5,} with a comma after every field,
        // including the last; num is formatted through Luban.StringUtil.CollectionToString.
        return "{ "
        + "key:" + Key + ","
        + "tableId:" + TableId + ","
        + "unlockLevel:" + UnlockLevel + ","
        + "locklevel:" + Locklevel + ","
        + "weight:" + Weight + ","
        + "num:" + Luban.StringUtil.CollectionToString(Num) + ","
        + "cost:" + Cost + ","
        + "}";
    }
}

}

namespace cfg.Shop
{
public class Auction
{
    private readonly System.Collections.Generic.Dictionary<int, AuctionDetail> _dataMap;
    private readonly System.Collections.Generic.List<AuctionDetail> _dataList;
    
    public Auction(JSONNode _json)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, AuctionDetail>();
        _dataList = new System.Collections.Generic.List<AuctionDetail>();
        
        foreach(JSONNode _row in _json.Children)
        {
            if(!_row.IsObject) { throw new SerializationException(); }
            AuctionDetail _v;
            { if(!_row.IsObject) { throw new SerializationException(); }  _v = AuctionDetail.DeserializeAuctionDetail(_row);  }
            _dataList.Add(_v);
            // A duplicate Key makes Dictionary.Add throw, so keys must be unique across the
            // auction table.
            _dataMap.Add(_v.Key, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, AuctionDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<AuctionDetail> DataList => _dataList;

    /// <summary>
    /// Null when the key is missing; Get and the indexer throw KeyNotFoundException instead.
    /// </summary>
    public AuctionDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public AuctionDetail Get(int key) => _dataMap[key];
    public AuctionDetail this[int key] => _dataMap[key];

    /// <summary>
    /// Called by Tables only after every table has been built; each row's ResolveRef here is empty.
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
