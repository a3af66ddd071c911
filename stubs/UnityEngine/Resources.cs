// Stand-in for UnityEngine: Resources, TextAsset and the prefab file loader.
// Root: <AppContext.BaseDirectory>/Resources (src/Resources is copied beside the built game). Load(path) reads
//   <path>.json|.txt|.bytes|.xml|.csv as a TextAsset, <path>.prefab as a prefab (GameObject), <path>.controller
//   as an animator controller (format in Animator.cs). The untyped Load(path) tries .controller, .prefab, text.
//   Art (Sprite, Texture2D, AudioClip, Material, Shader, AudioMixer, fonts...) is not rebuilt: Load<T> of such a
//   type gives a blank placeholder named after the file. A missing file gives null. Assets are cached per path
//   and type, as Unity hands back the same asset; a path that misses in case is looked up case-insensitively.
//
// Prefab file (.prefab, JSON): one object node, the prefab's root.
//   {
//     "name": "Knight",                 // default: the file name
//     "active": true, "tag": "Untagged", "layer": 0,          // layer: a number or a layer name
//     "position": [0,0,0], "rotation": [0,0,0], "scale": [1,1,1],   // local; rotation as euler or [x,y,z,w]
//     "components": [
//       { "type": "FighterKnight",       // type name (or full name) in any loaded assembly: the game, the stand-ins
//         "enabled": true,               // Behaviours only; default true
//         "fields": {                    // serialized fields by name (stand-in engine components: public properties too)
//           "_speed": 2.5, "_team": "Left",                   // numbers, strings, bools, enums by name or number
//           "_offset": [0, 1.2, 0], "_tint": [1, 0.5, 0.5, 1],  // vectors [x,y(,z(,w))], colours [r,g,b(,a)]
//           "_points": [[0,0],[1,2]], "_data": {"hp": 3},       // arrays/lists, [Serializable] objects
//           "_listener": {"ref": "Model/Animator", "type": "AnimatorListener"},
//                                        // an object/component of this prefab: its path from the root ("" = root);
//                                        // "type" picks the component (default: the field's type)
//           "_fx": {"asset": "Prefab/Fx/Hit"}  // an asset, loaded through Resources (a plain string also works)
//         } }
//     ],
//     "children": [ { ...same shape... } ]
//   }
// A RectTransform entry in "components" turns the object's Transform into a RectTransform (its fields apply).
// Load gives a template GameObject that is not in the scene (no Awake, no Update, not found by Find*);
// Instantiate makes the live copy: fields are set before its Awake, as Unity's deserializer does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, string> s_Files = new Dictionary<string, string>();

        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path) || systemTypeInstance == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            var type = systemTypeInstance;
            var key = (path.ToLowerInvariant(), type);
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
                Object result;
                try { result = LoadUncached(path, type); }
                catch (Exception e)
                {
                    Debug.LogError($"Resources.Load(\"{path}\"): {e.Message}");
                    result = null;
                }
                if (result != null) s_Cache[key] = result;
                return result;
            }
        }

        static Object LoadUncached(string path, Type type)
        {
            if (type == typeof(GameObject)) return LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(type)) return LoadPrefab(path)?.GetComponent(type);
            if (typeof(RuntimeAnimatorController).IsAssignableFrom(type))
            {
                var file = FindFile(path, ".controller");
                return file == null ? null : AnimatorControllerFile.Load(file, path, type);
            }
            if (type == typeof(TextAsset)) return LoadText(path);
            if (type == typeof(Object))
            {
                var file = FindFile(path, ".controller");
                if (file != null) return AnimatorControllerFile.Load(file, path, typeof(RuntimeAnimatorController));
                return (Object)LoadPrefab(path) ?? LoadText(path);
            }
            return Placeholder(type, FileName(path));
        }

        static GameObject LoadPrefab(string path)
        {
            var file = FindFile(path, ".prefab");
            return file == null ? null : PrefabFile.Load(file, FileName(path));
        }

        static TextAsset LoadText(string path)
        {
            foreach (var ext in TextExtensions)
            {
                var file = FindFile(path, ext);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = FileName(path) };
            }
            return null;
        }

        // A blank asset of an art type (or any other Object type with a usable constructor).
        internal static Object Placeholder(Type type, string name)
        {
            if (type.IsAbstract || type.IsInterface) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException)
            {
                o = (Object)RuntimeHelpers.GetUninitializedObject(type);
                o.m_InstanceID = new Object().m_InstanceID;
            }
            o.name = name;
            return o;
        }

        static string FileName(string path) => path.Substring(path.LastIndexOf('/') + 1);

        internal static string FindFile(string path, string ext)
        {
            string rel = path + ext;
            lock (s_Files)
            {
                if (s_Files.TryGetValue(rel, out var found)) return found;
                string full = Path.Combine(Root, rel);
                if (!File.Exists(full)) full = FindIgnoringCase(rel);
                s_Files[rel] = full;
                return full;
            }
        }

        static string FindIgnoringCase(string rel)
        {
            string dir = Root;
            var parts = rel.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(dir)) return null;
                bool last = i == parts.Length - 1;
                var entries = last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
                var match = entries.FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                if (match == null) return null;
                dir = match;
            }
            return dir;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (ReferenceEquals(assetToUnload, null)) return;
            lock (s_Cache)
                foreach (var key in s_Cache.Where(kv => ReferenceEquals(kv.Value, assetToUnload)).Select(kv => kv.Key).ToList())
                    s_Cache.Remove(key);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes => m_Bytes;

        public long dataSize => m_Bytes.Length;

        public override string ToString() => text;
    }

    // Builds a prefab template from its JSON file (format at the top of this file).
    internal static class PrefabFile
    {
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        internal static GameObject Load(string file, string name)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true
            });
            var pending = new List<(Component comp, JsonElement fields)>();
            var root = Build(doc.RootElement, null, name, pending, file);
            Func<JsonElement, Type, Object> resolve = (e, t) => Resolve(root, e, t, file);
            foreach (var (comp, fields) in pending)
                JsonValues.Populate(comp, fields, resolve, Path.GetFileName(file));
            return root;
        }

        static GameObject Build(JsonElement node, Transform parent, string defaultName, List<(Component, JsonElement)> pending, string file)
        {
            string name = node.TryGetProperty("name", out var n) ? n.GetString() : defaultName;
            var go = new GameObject(name, true);
            if (node.TryGetProperty("active", out var a)) go.m_ActiveSelf = a.GetBoolean();
            if (node.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (node.TryGetProperty("layer", out var layer))
                go.layer = layer.ValueKind == JsonValueKind.String ? Math.Max(0, LayerMask.NameToLayer(layer.GetString())) : layer.GetInt32();
            if (node.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateArray())
                    if (c.TryGetProperty("type", out var tn) && FindType(tn.GetString()) == typeof(RectTransform))
                        Transform.ReplaceWithRect(go);
            var t = go.m_Transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (node.TryGetProperty("position", out var p)) t.m_LocalPosition = (Vector3)JsonValues.Convert(p, typeof(Vector3), null);
            if (node.TryGetProperty("rotation", out var r)) t.m_LocalRotation = (Quaternion)JsonValues.Convert(r, typeof(Quaternion), null);
            if (node.TryGetProperty("scale", out var s)) t.m_LocalScale = (Vector3)JsonValues.Convert(s, typeof(Vector3), null);

            if (comps.ValueKind == JsonValueKind.Array)
                foreach (var c in comps.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    var type = FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError($"{Path.GetFileName(file)}: unknown component type '{typeName}' on '{name}'");
                        continue;
                    }
                    var comp = typeof(Transform).IsAssignableFrom(type) ? t : go.AddComponentRaw(type);
                    if (c.TryGetProperty("enabled", out var en) && comp is Behaviour b) b.enabled = en.GetBoolean();
                    if (c.TryGetProperty("fields", out var fields)) pending.Add((comp, fields.Clone()));
                }
            // [RequireComponent] types the file did not list.
            foreach (var comp in go.m_Components.ToArray())
                foreach (var attr in comp.GetType().GetCustomAttributes(true))
                    if (attr.GetType().Name == "RequireComponent")
                        foreach (var f in attr.GetType().GetFields())
                            if (f.GetValue(attr) is Type req && go.GetComponent(req) == null) go.AddComponentRaw(req);

            if (node.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, t, "GameObject", pending, file);
            return go;
        }

        static Object Resolve(GameObject root, JsonElement e, Type fieldType, string file)
        {
            if (e.ValueKind == JsonValueKind.String) return Resources.Load(e.GetString(), AssetType(fieldType));
            if (e.ValueKind != JsonValueKind.Object) return null;
            if (e.TryGetProperty("asset", out var asset)) return Resources.Load(asset.GetString(), AssetType(fieldType));
            if (!e.TryGetProperty("ref", out var refPath)) return null;
            string path = refPath.GetString() ?? "";
            var target = path.Length == 0 || path == "." ? root.m_Transform : root.m_Transform.Find(path);
            if (target == null)
            {
                Debug.LogError($"{Path.GetFileName(file)}: no object at '{path}'");
                return null;
            }
            var go = target.m_GameObject;
            Type want = e.TryGetProperty("type", out var tn) ? FindType(tn.GetString()) : fieldType;
            if (want == null || want == typeof(GameObject) || (want == typeof(Object) && fieldType == typeof(Object))) return go;
            return go.GetComponent(want);
        }

        static Type AssetType(Type fieldType) => fieldType == typeof(Object) ? typeof(Object) : fieldType;

        // By full name, then by simple name: the game's assembly first, then the stand-ins, then the rest.
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(name, out var t)) return t;
                var asms = AppDomain.CurrentDomain.GetAssemblies()
                    .OrderBy(x => x.GetName().Name == "Assembly-CSharp" ? 0 : x == typeof(Object).Assembly ? 1 : 2).ToList();
                foreach (var asm in asms)
                    if ((t = asm.GetType(name)) != null) break;
                if (t == null)
                    foreach (var asm in asms)
                    {
                        Type[] types;
                        try { types = asm.GetTypes(); }
                        catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                        t = types.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                        if (t != null) break;
                    }
                return s_Types[name] = t;
            }
        }
    }
}
