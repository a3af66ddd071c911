/*
 * Holds a type paired with an integer range, read from a JSON object whose two fields must both be
 * numbers; otherwise the constructor throws SerializationException.
 */
namespace cfg.Hit
{

using System;
using Luban;

public sealed class TypeRange :  Luban.BeanBase 
{
    public TypeRange(SimpleJSON.JSONNode _buf) 
    {
        if(!_buf["type"].IsNumber) { throw new SerializationException(); }  Type = (int)_buf["type"]; 
        if(!_buf["range"].IsNumber) { throw new SerializationException(); }  Range = (int)_buf["range"]; 
    }

    public static TypeRange DeserializeTypeRange(SimpleJSON.JSONNode _buf)
    {
        return new cfg.Hit.TypeRange(_buf);
    }

    /// <summary>
    /// 类型
    /// </summary>
    public readonly int Type;
    /// <summary>
    /// 范围
    /// </summary>
    public readonly int Range;

    public const int __ID__ = 791759176;
    public override int GetTypeId() => __ID__;

    public void ResolveRef(Tables tables)
    {
    }

    /// <summary>
    /// Produces text such as { type:1,range:3,} with a comma after every field, including the last.
    /// </summary>
    public override string ToString()
    {
        return "{ "
        + "type:" + Type + ","
        + "range:" + Range + ","
        + "}";
    }
}

}
