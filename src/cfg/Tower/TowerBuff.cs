/*
 * Reads tower buff rows from JSON and indexes them by IdChar. TowerBuffDetail takes an integer id,
 * two strings and a two-level list of float parameters, checking each JSON kind before converting.
 * TowerBuff collects the rows in source order and in a dictionary keyed by IdChar. It forwards
 * ResolveRef to every row, where it does nothing.
 */
using System;
using Luban;
using SimpleJSON;

namespace cfg.Tower
{

public sealed class TowerBuffDetail : Luban.BeanBase
{
    public TowerBuffDetail(JSONNode _json) 
    {
        { if(!_json["idChar"].IsNumber) { throw new SerializationException(); }  IdChar = (int)_json["idChar"];  }
        { if(!_json["descKey"].IsString) { throw new SerializationException(); }  DescKey = (string)_json["descKey"];  }
        { if(!_json["iconPath"].IsString) { throw new SerializationException(); }  IconPath = (string)_json["iconPath"];  }
        {
            // param is an array of arrays: for example [[0.5,2],[1]] becomes two inner lists of
            // two floats and one float. Inner lists may differ in length or be empty. Any element
            // that is not an array, or any inner value that is not a number, throws
            // SerializationException.
            var __json0 = _json["param"];
            if(!__json0.IsArray) { throw new SerializationException(); }
            Param = new System.Collections.Generic.List<System.Collections.Generic.List<float>>(__json0.Count);
            foreach(JSONNode __e0 in __json0.Children)
            {
                System.Collections.Generic.List<float> __v0;
                { if(!__e0.IsArray) { throw new SerializationException(); }
                    __v0 = new System.Collections.Generic.List<float>(__e0.Count);
                    foreach(JSONNode __e1 in __e0.Children)
                    {
                        float __v1;                        { if(!__e1.IsNumber) { throw new SerializationException(); }  __v1 = (float)__e1;  }
                        __v0.Add(__v1);
                    }
                }
                // Inner lists are added in JSON order, so Param[i][j] matches the j-th number of
                // the i-th array.
                Param.Add(__v0);
            }
        }
    }

    public static TowerBuffDetail DeserializeTowerBuffDetail(JSONNode _json)
    {
        return new Tower.TowerBuffDetail(_json);
    }

    /// <summary>
    /// buff标识
    /// </summary>
    public readonly int IdChar;
    /// <summary>
    /// 描述
    /// </summary>
    public readonly string DescKey;
    /// <summary>
    /// buff图标
    /// </summary>
    public readonly string IconPath;
    /// <summary>
    /// buff参数
    /// </summary>
    public readonly System.Collections.Generic.List<System.Collections.Generic.List<float>> Param;
    
    /// <summary>
    /// Constant id that GetTypeId reports for every TowerBuffDetail.
    /// </summary>
    public const int __ID__ = 2104521032;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }
    
    /// <summary>
    /// Param prints through Luban.StringUtil.CollectionToString; strings print as they are, without
    /// quotes, and every field ends in a comma.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "idChar:" + IdChar + ","
        + "descKey:" + DescKey + ","
        + "iconPath:" + IconPath + ","
        + "param:" + Luban.StringUtil.CollectionToString(Param) + ","
        + "}";
    }
}

}

namespace cfg.Tower
{
public class TowerBuff
{
    private readonly System.Collections.Generic.Dictionary<int, TowerBuffDetail> _dataMap;
    private readonly System.Collections.Generic.List<TowerBuffDetail> _dataList;
    
    public TowerBuff(JSONNode _json)
    {
        _dataMap = new System.Collections.Generic.Dictionary<int, TowerBuffDetail>();
        _dataList = new System.Collections.Generic.List<TowerBuffDetail>();
        
        foreach(JSONNode _row in _json.Children)
        {
            if(!_row.IsObject) { throw new SerializationException(); }
            TowerBuffDetail _v;
            { if(!_row.IsObject) { throw new SerializationException(); }  _v = TowerBuffDetail.DeserializeTowerBuffDetail(_row);  }
            _dataList.Add(_v);
            // A second row with the same IdChar makes Dictionary.Add throw and aborts loading.
            _dataMap.Add(_v.IdChar, _v);
        }
    }

    public System.Collections.Generic.Dictionary<int, TowerBuffDetail> DataMap => _dataMap;
    public System.Collections.Generic.List<TowerBuffDetail> DataList => _dataList;

    /// <summary>
    /// Null for an unknown IdChar; Get and the indexer throw KeyNotFoundException.
    /// </summary>
    public TowerBuffDetail GetOrDefault(int key) => _dataMap.TryGetValue(key, out var v) ? v : null;
    public TowerBuffDetail Get(int key) => _dataMap[key];
    public TowerBuffDetail this[int key] => _dataMap[key];

    public void ResolveRef(Tables tables)
    {
        foreach(var _v in _dataList)
        {
            _v.ResolveRef(tables);
        }
    }
}

}
