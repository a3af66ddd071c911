/*
 * Holds one base-stat row for equipment: ids and grade numbers, a description, a list of
 * cfg.Stat.Data entries, a list of integer job ids and extra text. The constructor reads the
 * scalar fields first, then each array element by element, throwing SerializationException on the
 * first missing or wrongly typed value. ResolveRef passes the Tables on to each Stats entry.
 */
namespace cfg.Item
{

using System;
using Luban;

/// <summary>
/// 装备基础属性明细表
/// </summary>
public sealed class EquipmentStatDetail :  Luban.BeanBase 
{
    public EquipmentStatDetail(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["idEqType"].IsNumber) { throw new SerializationException(); }  IdEqType = (int)_buf["idEqType"]; 
        if(!_buf["eqType"].IsNumber) { throw new SerializationException(); }  EqType = (int)_buf["eqType"]; 
        if(!_buf["detailType"].IsNumber) { throw new SerializationException(); }  DetailType = (int)_buf["detailType"]; 
        // desc must be a JSON string; a number in that field is rejected rather than converted.
        // The two array fields that follow (Stats, jobFit) must be JSON arrays, and their lists
        // are pre-sized to the array count. Each Stats element must be an object and each jobFit
        // element a number.
        if(!_buf["desc"].IsString) { throw new SerializationException(); }  Desc = (string)_buf["desc"]; 
        {var JsonArrayList3 = _buf["Stats"]; if(!JsonArrayList3.IsArray) { throw new SerializationException(); }  Stats = new System.Collections.Generic.List<cfg.Stat.Data>(JsonArrayList3.Count); foreach(SimpleJSON.JSONNode __e in JsonArrayList3.Children) { cfg.Stat.Data __v; { if(!__e.IsObject) { throw new SerializationException(); }  __v = cfg.Stat.Data.DeserializeData(__e); }  Stats.Add(__v);}   }
        {var JsonArrayList4 = _buf["jobFit"]; if(!JsonArrayList4.IsArray) { throw new SerializationException(); }  JobFit = new System.Collections.Generic.List<int>(JsonArrayList4.Count); foreach(SimpleJSON.JSONNode __e in JsonArrayList4.Children) { int __v; { if(!__e.IsNumber) { throw new SerializationException(); }  __v = (int)__e; }  JobFit.Add(__v);}   }
        // extrainfo, like desc, must be a JSON string, and it is read only after both lists.
        if(!_buf["extrainfo"].IsString) { throw new SerializationException(); }  Extrainfo = (string)_buf["extrainfo"]; 
    }

    public static EquipmentStatDetail DeserializeEquipmentStatDetail(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Item.EquipmentStatDetail(_buf);
    }

    /// <summary>
    /// 唯一ID
    /// </summary>
    public readonly int IdEqType;
    /// <summary>
    /// 头部手部足部
    /// </summary>
    public readonly int EqType;
    /// <summary>
    /// 白1绿2蓝3紫4金5
    /// </summary>
    public readonly int DetailType;
    /// <summary>
    /// 描述：防御力
    /// </summary>
    public readonly string Desc;
    /// <summary>
    /// 属性ID数组
    /// </summary>
    public readonly System.Collections.Generic.List<cfg.Stat.Data> Stats;
    /// <summary>
    /// 查看装备兼容性
    /// </summary>
    public readonly System.Collections.Generic.List<int> JobFit;
    /// <summary>
    /// 额外信息
    /// </summary>
    public readonly string Extrainfo;

    public const int __ID__ = -1408939880;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
        // Forwards resolution to each Stats entry, with ?. skipping null entries. JobFit holds
        // plain ints and needs none.
        foreach(var _e in Stats) { _e?.ResolveRef(tables); }
    }

    public override string ToString()
    {
        // Lists are rendered with Luban.StringUtil.CollectionToString, and other fields are
        // concatenated directly. Each field, including extrainfo, ends with a comma.
        return "{ "
        + "idEqType:" + IdEqType + ","
        + "eqType:" + EqType + ","
        + "detailType:" + DetailType + ","
        + "desc:" + Desc + ","
        + "Stats:" + Luban.StringUtil.CollectionToString(Stats) + ","
        + "jobFit:" + Luban.StringUtil.CollectionToString(JobFit) + ","
        + "extrainfo:" + Extrainfo + ","
        + "}";
    }
}

}
