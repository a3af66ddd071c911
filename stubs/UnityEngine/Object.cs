// Stand-in for UnityEngine: Object (fake null, Destroy, Instantiate, Find*), HideFlags, FindObjectsSortMode,
// MissingReferenceException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public enum FindObjectsSortMode
    {
        None = 0,
        InstanceID = 1
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Object
    {
        static int s_NextId;
        [NonSerialized] internal int m_InstanceID;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal string m_Name;
        [NonSerialized] HideFlags m_HideFlags;

        public Object()
        {
            m_InstanceID = Interlocked.Increment(ref s_NextId);
        }

        // A destroyed object still answers plain member calls (as in Unity); only == null and bool say it is gone.
        internal bool IsAlive => !m_Destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        /// <summary>
        /// The base name still answers after Destroy here, while Unity's name getter throws
        /// MissingReferenceException on a destroyed object.
        /// </summary>
        internal virtual string GetName() => m_Name ?? "";
        internal virtual void SetName(string value) => m_Name = value;

        public HideFlags hideFlags
        {
            get => m_HideFlags;
            set => m_HideFlags = value;
        }

        public int GetInstanceID() => m_InstanceID;

        public override int GetHashCode() => m_InstanceID;

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, other as Object);
        }

        public override string ToString() => $"{name} ({GetType().FullName})";

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null), bNull = ReferenceEquals(b, null);
            if (aNull && bNull) return true;
            if (bNull) return !a.IsAlive;
            if (aNull) return !b.IsAlive;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => !CompareBaseObjects(exists, null);

        internal void ThrowIfDestroyed()
        {
            if (m_Destroyed)
                throw new MissingReferenceException(
                    $"The object of type '{GetType().Name}' has been destroyed but you are still trying to access it.");
        }

        // ---------- destroy ----------

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (IsAsset(obj))
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (IsAsset(obj) && !allowDestroyingAssets)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            Lifecycle.DestroyNow(obj);
        }

        static bool IsAsset(Object obj) =>
            obj is GameObject go ? go.m_IsTemplate : obj is Component c && c.m_GameObject != null && c.m_GameObject.m_IsTemplate;

        // One scene only: nothing is ever unloaded, so this just checks its argument as Unity does.
        public static void DontDestroyOnLoad(Object target)
        {
            if (ReferenceEquals(target, null)) return;
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go != null && go.m_Transform.m_Parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        // ---------- instantiate ----------

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Instantiate(original, null, false, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Instantiate(original, parent, false, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        // A copy of a non-scene object (material, controller...): same fields, new identity.
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = Interlocked.Increment(ref s_NextId);
            copy.m_Destroyed = false;
            return copy;
        }

        // ---------- find ----------

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static T FindFirstObjectByType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindAnyObjectByType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Find(typeof(T), includeInactive).Cast<T>().ToArray();

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var found = Find(typeof(T), false).Cast<T>();
            if (sortMode == FindObjectsSortMode.InstanceID) found = found.OrderBy(o => o.m_InstanceID);
            return found.ToArray();
        }

        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

        public static Object FindObjectOfType(Type type, bool includeInactive) => Find(type, includeInactive).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type) => Find(type, false).ToArray();

        // Scene objects only (prefab templates are not in the scene); inactive ones only when asked.
        static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (var go in ObjectRegistry.SnapshotObjects())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                // A request for Object itself matches here only the GameObjects and skips their
                // components, while Unity's FindObjectsOfType(typeof(Object)) also returns the
                // components.
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    yield return go;
                    continue;
                }
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
    }

    // Every live scene GameObject, in creation order (what FindObjectOfType and the loop walk).
    internal static class ObjectRegistry
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static GameObject[] s_Snapshot;

        internal static void Add(GameObject go)
        {
            s_Objects.Add(go);
            s_Snapshot = null;
        }

        internal static void Remove(GameObject go)
        {
            if (s_Objects.Remove(go)) s_Snapshot = null;
        }

        internal static GameObject[] SnapshotObjects() => s_Snapshot ??= s_Objects.ToArray();
    }
}
