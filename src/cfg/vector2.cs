/*
 * Holds a 2D point with read-only fields, read from a JSON object whose x and y fields must both
 * be numbers; otherwise SerializationException is thrown.
 */
using Luban;
using SimpleJSON;

namespace cfg
{
public struct vector2 
{
    public readonly float X;
    public readonly float Y;
    
    public vector2(JSONNode _json)
    {
        { if(!_json["x"].IsNumber) { throw new SerializationException(); }  X = (float)_json["x"]; }
        { if(!_json["y"].IsNumber) { throw new SerializationException(); }  Y = (float)_json["y"]; }
    }

    public static vector2 Deserializevector2(JSONNode _json)
    {
        return new vector2(_json);
    }

    public void ResolveRef(Tables tables)
    {
    }

    public override string ToString()
    {
        // X = 1 and Y = 2 print as { x:1,y:2,}.
        return "{ "
        + "x:" + X + ","
        + "y:" + Y + ","
        + "}";
    }
}
}
