/*
 * Holds one hit-behavior row read from a JSON object: a type, an id and a probability. The
 * constructor validates and copies each field in turn, and the static factory only wraps it.
 */
namespace cfg.Hit
{

using System;
using Luban;

public sealed class HitBehavior :  Luban.BeanBase 
{
    public HitBehavior(SimpleJSON.JSONNode _buf) 
    {
        // A field that is absent or not a JSON number throws SerializationException before any
        // later field is read, so no half-filled object is returned.
        if(!_buf["type"].IsNumber) { throw new SerializationException(); }  Type = (int)_buf["type"]; 
        if(!_buf["id"].IsNumber) { throw new SerializationException(); }  Id = (int)_buf["id"]; 
        if(!_buf["probability"].IsNumber) { throw new SerializationException(); }  Probability = (float)_buf["probability"]; 
    }

    public static HitBehavior DeserializeHitBehavior(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Hit.HitBehavior(_buf);
    }

    /// <summary>
    /// 类型
    /// </summary>
    public readonly int Type;
    /// <summary>
    /// 具体ID
    /// </summary>
    public readonly int Id;
    /// <summary>
    /// 概率
    /// </summary>
    public readonly float Probability;

    public const int __ID__ = -27964182;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "type:" + Type + ","
        + "id:" + Id + ","
        + "probability:" + Probability + ","
        + "}";
    }
}

}
