/*
 * Reads shop rows from JSON into ShopDetail records of five read-only integers and indexes them by
 * Key. ShopItem iterates the top-level array and requires each row to be an object. It builds the
 * record and keeps it both in a list in source order and in a dictionary keyed by Key. A field
 * that is not a number throws SerializationException and stops the load.
 */
using Luban;
using SimpleJSON;

namespace cfg.Shop
{
public sealed class ShopDetail : Luban.BeanBase
{
    public ShopDetail(JSONNode _json) 
    {
        { if(!_json["key"].IsNumber) { throw new SerializationException(); }  Key = (int)_json["key"];  }
        { if(!_json["unlockLevel"].IsNumber) { throw new SerializationException(); }  UnlockLevel = (int)_json["unlockLevel"];  }
        { if(!_json["tableId"].IsNumber) { throw new SerializationException(); }  TableId = (int)_json["tableId"];  }
        { if(!_json["cost"].IsNumber) { throw new SerializationException(); }  Cost = (int)_json["cost"];  }
        { if(!_json["num"].IsNumber) { throw new SerializationException(); }  Num = (int)_json["num"];  }
    }

    public static ShopDetail DeserializeShopDetail(JSONNode _json)
    {
        return new Shop.ShopDetail(_json);
    }

    public readonly int Key;
    public readonly int UnlockLevel;
    public readonly int TableId;
    public readonly int Cost;
    public readonly int Num;
    
    /// <summary>
    /// Constant id that GetTypeId reports for every ShopDetail.
    /// </summary>
    public const int __ID__ = -2035953441;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }
    
    public override string ToString()
    {
        // Unlike auction rows, num here is one integer, so it prints directly, for example num:3,
        // with the same trailing comma as every other field.
        return "{ "
        + "key:" + Key + ","
        + "unlockLevel:" + UnlockLevel + ","
        + "tableId:" + TableId + ","
        + "cost:" + Cost + ","
        + "num:" + Num + ","
        + "}";
    }
}

}

namespace cfg.Shop
{

public class ShopItem
{
    private readonly System.Collections.Generic.Dictionary<int, ShopDetail> _dataMap;
    private readonly System.Collections.Generic.List<ShopDetail> _dataList;
    
    public ShopItem(JSONNode _json)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, ShopDetail>();
        _dataList = new System.Collections.Generic.List<ShopDetail>();
        
        foreach(JSONNode _row in _json.Children)
        {
            if(!_row.IsObject) { throw new SerializationException(); }
            ShopDetail _v;
            { if(!_row.IsObject) { throw new SerializationException(); }  _v = ShopDetail.DeserializeShopDetail(_row);  }
            _dataList.Add(_v);
            // Repeated Key values make Dictionary.Add throw, aborting the load of all tables.
            _dataMap.Add(_v.Key, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, ShopDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<ShopDetail> DataList => _dataList;

    /// <summary>
    /// Returns null for an unknown key; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public ShopDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public ShopDetail Get(int key) => _dataMap[key];
    public ShopDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        // Runs only after all tables exist; ShopDetail.ResolveRef has no work to do.
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
