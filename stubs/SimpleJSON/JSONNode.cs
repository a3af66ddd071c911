// Stand-in for SimpleJSON: the JSONNode members that the Luban loaders in src/cfg and LubanManager call.
// The parsing itself is done by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            using var doc = JsonDocument.Parse(aJSON, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            return JSONNode.From(doc.RootElement.Clone());
        }
    }

    public class JSONNode
    {
        protected JsonElement _e;
        protected JSONNode(JsonElement e) { _e = e; }

        internal static JSONNode From(JsonElement e) =>
            e.ValueKind switch
            {
                JsonValueKind.Array => new JSONArray(e),
                JsonValueKind.Object => new JSONObject(e),
                _ => new JSONNode(e),
            };

        public virtual JSONNode this[int aIndex]
        {
            get => From(IsArray && aIndex >= 0 && aIndex < _e.GetArrayLength() ? _e[aIndex] : default);
            // Writes are dropped: JSONArray and JSONObject here add no setters of their own, while
            // SimpleJSON's store the value; the same holds for the string indexer and the AsInt
            // setter.
            set { }
        }

        /// <summary>
        /// A missing key gives a node that is not null and whose string is empty, where
        /// SimpleJSON's JSONObject returns a lazy creator that compares equal to null.
        /// </summary>
        public virtual JSONNode this[string aKey]
        {
            get => From(IsObject && _e.TryGetProperty(aKey, out var v) ? v : default); // a missing key reads as an empty node
            set { }
        }

        public virtual bool IsArray => _e.ValueKind == JsonValueKind.Array;
        public virtual bool IsObject => _e.ValueKind == JsonValueKind.Object;
        public virtual bool IsString => _e.ValueKind == JsonValueKind.String;
        public virtual bool IsNumber => _e.ValueKind == JsonValueKind.Number;
        public virtual bool IsBoolean => _e.ValueKind is JsonValueKind.True or JsonValueKind.False;
        public virtual bool IsNull => _e.ValueKind == JsonValueKind.Null;

        public virtual int Count =>
            IsArray ? _e.GetArrayLength() : IsObject ? _e.EnumerateObject().Count() : 0;

        public virtual IEnumerable<JSONNode> Children =>
            IsArray ? _e.EnumerateArray().Select(From)
            : IsObject ? _e.EnumerateObject().Select(p => From(p.Value))
            : Enumerable.Empty<JSONNode>();

        public virtual string Value =>
            _e.ValueKind switch
            {
                JsonValueKind.String => _e.GetString(),
                JsonValueKind.Number => _e.GetRawText(),
                JsonValueKind.True => "true",
                JsonValueKind.False => "false",
                _ => "",
            };

        public virtual double AsDouble =>
            IsNumber ? _e.GetDouble()
            : double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d
            : IsBoolean && _e.GetBoolean() ? 1 : 0;

        public virtual int AsInt { get => (int)AsDouble; set { } }
        public virtual long AsLong => IsNumber && _e.TryGetInt64(out var l) ? l : (long)AsDouble;
        public virtual float AsFloat => (float)AsDouble;
        public virtual bool AsBool => IsBoolean ? _e.GetBoolean() : AsDouble != 0;

        public override string ToString() => _e.ValueKind == JsonValueKind.Undefined ? "" : _e.GetRawText();

        public static implicit operator int(JSONNode d) => d == null ? 0 : d.AsInt;
        public static implicit operator long(JSONNode d) => d == null ? 0 : d.AsLong;
        public static implicit operator float(JSONNode d) => d == null ? 0 : d.AsFloat;
        public static implicit operator double(JSONNode d) => d == null ? 0 : d.AsDouble;
        public static implicit operator bool(JSONNode d) => d != null && d.AsBool;
        public static implicit operator string(JSONNode d) => d?.Value;
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement e) : base(e) { }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JsonElement e) : base(e) { }
    }
}
