// Stand-in for Unity's serializer: which fields are serialized (Instantiate copies them, prefab files and
// JsonUtility set them), the copy of a GameObject hierarchy (Cloner), JSON values to fields (JsonValues), and
// JsonUtility.
// A game type's serialized fields are its public and [SerializeField] instance fields (base classes too) that are
// not readonly, const or [NonSerialized] and whose type Unity serializes: primitives, enums, strings, Unity objects,
// Unity value types, [Serializable] classes/structs of the game, and arrays/List<T> of these. The stand-in engine
// components serialize every such field of theirs that is not [NonSerialized].
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Assembly s_Stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Cache = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static FieldInfo[] Of(Type t)
        {
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(t, out var fields)) return fields;
                var list = new List<FieldInfo>();
                for (var k = t; k != null && k != typeof(Object) && k != typeof(object) && k != typeof(ValueType); k = k.BaseType)
                {
                    bool stub = k.Assembly == s_Stubs;
                    foreach (var f in k.GetFields(Flags))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        // Auto-property backing fields of game types are skipped even when marked
                        // [field: SerializeField]; Unity serializes those.
                        if (f.Name.Contains('<') && !stub) continue;   // auto-property backing fields
                        if (!stub && !f.IsPublic && !f.CustomAttributes.Any(a => a.AttributeType.Name == "SerializeField")) continue;
                        if (!IsSerializable(f.FieldType, true)) continue;
                        list.Add(f);
                    }
                }
                return s_Cache[t] = list.ToArray();
            }
        }

        internal static FieldInfo Find(Type t, string name) => Of(t).FirstOrDefault(f => f.Name == name);

        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray)
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            if (t.IsValueType && t.Assembly == s_Stubs) return true;
            if (t.IsAbstract || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        // A copy of a serialized value: Unity objects through remap, collections and [Serializable] data deep.
        internal static object Copy(object value, Func<Object, Object> remap, int depth = 0)
        {
            switch (value)
            {
                // A null stays null in this stub, whereas Unity's serializer gives a null
                // [Serializable] class, array or List field a new empty value when it copies the
                // object.
                case null: return null;
                case Object o: return remap(o);
                case string _: return value;
                case Array a:
                {
                    var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), remap, depth + 1), i);
                    return copy;
                }
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Copy(item, remap, depth + 1));
                    return copy;
                }
            }
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || (t.IsValueType && t.Assembly == s_Stubs)) return value;
            if (depth > 10 || !IsSerializable(t, false)) return t.IsValueType ? value : null;
            var clone = New(t);
            foreach (var f in Of(t)) f.SetValue(clone, Copy(f.GetValue(value), remap, depth + 1));
            return clone;
        }

        internal static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static void CopyFields(Object src, Object dst, Func<Object, Object> remap)
        {
            foreach (var f in Of(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), remap));
        }
    }

    // Instantiate of a GameObject or component: the hierarchy is rebuilt inactive, serialized fields are copied
    // (references into the copied hierarchy point at the copies), then it is placed and activated, so Awake and
    // OnEnable see the copied values.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcGo == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var root = Build(srcGo, null, map, pairs);
            root.m_Name = srcGo.m_Name + "(Clone)";
            Func<Object, Object> remap = o => map.TryGetValue(o, out var r) ? r : o;
            foreach (var (src, dst) in pairs) SerializedFields.CopyFields(src, dst, remap);

            var rt = root.m_Transform;
            var st = srcGo.m_Transform;
            if (parent != null) rt.SetParent(parent, false);
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation ?? Quaternion.identity;
            }
            else if ((parent != null && worldStays) || (parent == null && st.m_Parent != null))
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }
            if (srcGo.m_ActiveSelf) root.SetActive(true);
            return original is GameObject ? root : map[original];
        }

        static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_Name, false, src.m_Transform.GetType());
            go.m_ActiveSelf = parent != null && src.m_ActiveSelf;   // the root stays inactive until it is placed
            go.m_Tag = src.m_Tag;
            go.m_Layer = src.m_Layer;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            var t = go.m_Transform;
            var st = src.m_Transform;
            map[st] = t;
            pairs.Add((st, t));
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var d = go.AddComponentRaw(c.GetType());
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in st.m_Children.ToArray()) Build(child.m_GameObject, t, map, pairs);
            return go;
        }
    }

    // JSON (System.Text.Json elements) to field values. Numbers, strings, bools, enums by name or number,
    // vectors/quaternions as [x,y(,z(,w))], colours as [r,g,b(,a)], rects as [x,y,w,h], arrays and lists,
    // [Serializable] objects as {field: value}; Unity objects through the resolver (prefab references, assets).
    internal static class JsonValues
    {
        internal static object Convert(JsonElement e, Type t, Func<JsonElement, Type, Object> resolve)
        {
            if (e.ValueKind == JsonValueKind.Null || e.ValueKind == JsonValueKind.Undefined)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
            if (t.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive)
            {
                if (e.ValueKind == JsonValueKind.String)
                    return System.Convert.ChangeType(e.GetString(), t, CultureInfo.InvariantCulture);
                if (t == typeof(float) || t == typeof(double)) return System.Convert.ChangeType(e.GetDouble(), t);
                if (t == typeof(char)) return (char)e.GetInt32();
                return e.TryGetInt64(out long l) ? System.Convert.ChangeType(l, t) : System.Convert.ChangeType(Math.Round(e.GetDouble()), t);
            }
            if (typeof(Object).IsAssignableFrom(t)) return resolve?.Invoke(e, t);
            if (t == typeof(LayerMask))
            {
                if (e.ValueKind == JsonValueKind.Array)
                    return (LayerMask)LayerMask.GetMask(e.EnumerateArray().Select(x => x.GetString()).ToArray());
                if (e.ValueKind == JsonValueKind.Number) return (LayerMask)e.GetInt32();
            }
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var items = e.EnumerateArray().Select(x => Convert(x, et, resolve)).ToArray();
                var arr = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in e.EnumerateArray()) list.Add(Convert(x, et, resolve));
                return list;
            }
            if (e.ValueKind == JsonValueKind.Array)
            {
                var n = e.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.Number ? (float)x.GetDouble() : 0f).ToArray();
                float At(int i, float d = 0f) => i < n.Length ? n[i] : d;
                if (t == typeof(Vector2)) return new Vector2(At(0), At(1));
                if (t == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
                if (t == typeof(Vector4)) return new Vector4(At(0), At(1), At(2), At(3));
                if (t == typeof(Vector2Int)) return new Vector2Int((int)At(0), (int)At(1));
                if (t == typeof(Quaternion)) return n.Length == 3 ? Quaternion.Euler(At(0), At(1), At(2)) : new Quaternion(At(0), At(1), At(2), At(3, 1f));
                if (t == typeof(Color)) return new Color(At(0), At(1), At(2), At(3, 1f));
                if (t == typeof(Color32)) return new Color32((byte)At(0), (byte)At(1), (byte)At(2), (byte)At(3, 255f));
                if (t == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                var obj = SerializedFields.New(t);
                Populate(obj, e, resolve, null);
                return obj;
            }
            throw new FormatException($"cannot read {e.GetRawText()} as {t.Name}");
        }

        // Sets the named serialized fields (or, failing that, public settable properties) of obj; boxes structs.
        internal static void Populate(object obj, JsonElement e, Func<JsonElement, Type, Object> resolve, string where)
        {
            var t = obj.GetType();
            foreach (var p in e.EnumerateObject())
            {
                try
                {
                    var f = SerializedFields.Find(t, p.Name) ?? FindAnyField(t, p.Name);
                    if (f != null)
                    {
                        f.SetValue(obj, Convert(p.Value, f.FieldType, resolve));
                        continue;
                    }
                    // Unlike Unity's JsonUtility, which reads only serialized fields, this stub
                    // also sets a matching public writable property (and a value type's public
                    // field) when no serialized field has the name.
                    var prop = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0)
                    {
                        prop.SetValue(obj, Convert(p.Value, prop.PropertyType, resolve));
                        continue;
                    }
                    if (where != null) Debug.LogWarning($"{where}: {t.Name} has no serialized field '{p.Name}'");
                }
                catch (Exception ex)
                {
                    Debug.LogWarning($"{where ?? "JSON"}: {t.Name}.{p.Name}: {ex.Message}");
                }
            }
        }

        // Fields Unity would not serialize but a value type's own layout (e.g. Rect's) still allows.
        static FieldInfo FindAnyField(Type t, string name) =>
            t.IsValueType ? t.GetField(name, BindingFlags.Instance | BindingFlags.Public) : null;

        internal static void Write(Utf8JsonWriter w, object value, int depth = 0)
        {
            switch (value)
            {
                case null: w.WriteNullValue(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum en: w.WriteNumberValue(System.Convert.ToInt64(en)); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case Object o:
                    w.WriteStartObject();
                    w.WriteNumber("instanceID", o.GetInstanceID());
                    w.WriteEndObject();
                    return;
                case IList list:
                    w.WriteStartArray();
                    foreach (var item in list) Write(w, item, depth + 1);
                    w.WriteEndArray();
                    return;
            }
            var t = value.GetType();
            if (t.IsPrimitive)
            {
                if (t == typeof(ulong)) w.WriteNumberValue((ulong)value);
                else if (t == typeof(char)) w.WriteNumberValue((char)value);
                else w.WriteNumberValue(System.Convert.ToInt64(value));
                return;
            }
            w.WriteStartObject();
            if (depth <= 10)
                foreach (var f in SerializedFields.Of(t).Where(f => f.IsPublic || !(t.IsValueType && t.Assembly == typeof(Object).Assembly)))
                {
                    w.WritePropertyName(f.Name);
                    Write(w, f.GetValue(value), depth + 1);
                }
            w.WriteEndObject();
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
            {
                var t = obj.GetType();
                if (t.IsPrimitive || obj is string || obj is IList)
                    throw new ArgumentException("JSON must represent an object type.");
                JsonValues.Write(w, obj);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsPrimitive || type == typeof(string) || type.IsArray || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = SerializedFields.New(type);
            // Malformed JSON throws System.Text.Json's JsonException here, where Unity's
            // JsonUtility throws ArgumentException; the same holds in FromJsonOverwrite.
            using var doc = JsonDocument.Parse(json);
            JsonValues.Populate(obj, doc.RootElement, null, null);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            using var doc = JsonDocument.Parse(json);
            JsonValues.Populate(objectToOverwrite, doc.RootElement, null, null);
        }
    }
}
