/*
 * Holds a 3D point with read-only fields, read from a JSON object with x, y and z fields, throwing
 * SerializationException if any of them is not a number.
 */
using Luban;
using SimpleJSON;

namespace cfg
{
public struct vector3 
{
    public readonly float X;
    public readonly float Y;
    public readonly float Z;
    
    public vector3(JSONNode _json)
    {
        { if(!_json["x"].IsNumber) { throw new SerializationException(); }  X = (float)_json["x"]; }
        { if(!_json["y"].IsNumber) { throw new SerializationException(); }  Y = (float)_json["y"]; }
        { if(!_json["z"].IsNumber) { throw new SerializationException(); }  Z = (float)_json["z"]; }
    }

    public static vector3 Deserializevector3(JSONNode _json)
    {
        return new vector3(_json);
    }

    /// <summary>
    /// Has no references to resolve, so calling it has no effect.
    /// </summary>
    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        return "{ "
        + "x:" + X + ","
        + "y:" + Y + ","
        + "z:" + Z + ","
        + "}";
    }
}
}
