// Stand-in for UnityEngine: GameObject, Component, Behaviour (hierarchy, components, activation, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's components in a list that starts with its Transform. Objects that are
    /// not templates are registered with ObjectRegistry, and their components with Lifecycle.
    /// Component lookups are answered by depth-first walks over Transform children or up the parent
    /// chain, and SetActive reaches Lifecycle only when the active-in-hierarchy state actually
    /// flips.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsTemplate;      // a prefab asset from Resources: not in the scene, gets no messages
        [NonSerialized] internal int m_Layer;
        [NonSerialized] internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object", false) { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool template, Type transformType = null)
        {
            m_Name = name;
            m_IsTemplate = template;
            m_Transform = (Transform)Component.Create(transformType ?? typeof(Transform), this);
            m_Components.Add(m_Transform);
            if (!template) ObjectRegistry.Add(this);
        }

        public Transform transform
        {
            get
            {
                ThrowIfDestroyed();
                return m_Transform;
            }
        }

        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_IsTemplate || m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public int layer
        {
            get => m_Layer;
            set
            {
                if (value < 0 || value > 31)
                {
                    Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
                    return;
                }
                m_Layer = value;
            }
        }

        public string tag
        {
            get => m_Tag;
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            ThrowIfDestroyed();
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Lifecycle.HierarchyActiveChanged(this, now);
        }

        // ---------- components ----------

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            ThrowIfDestroyed();
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError($"AddComponent asking for invalid type '{componentType}'");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                    return Transform.ReplaceWithRect(this);
                return m_Transform.GetType() == componentType ? m_Transform : null;
            }
            // [RequireComponent] types are added first, as Unity does.
            foreach (var attr in componentType.GetCustomAttributes(true))
            {
                if (attr.GetType().Name != "RequireComponent") continue;
                foreach (var f in attr.GetType().GetFields())
                    if (f.GetValue(attr) is Type req && GetComponent(req) == null) AddComponent(req);
            }
            return AddComponentRaw(componentType);
        }

        // Adds the component as it is (no [RequireComponent] extras): Awake/OnEnable when the object is active.
        internal Component AddComponentRaw(Type componentType)
        {
            var c = Component.Create(componentType, this);
            m_Components.Add(c);
            if (!m_IsTemplate)
            {
                Lifecycle.Register(c);
                if (activeInHierarchy) Lifecycle.Activate(c);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => Components<T>(this, false, false, false).ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(Components<T>(this, false, false, false));
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = Components<T>(this, true, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Components<T>(this, true, includeInactive, false).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy && !m_IsTemplate) continue;
                var c = go.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy || m_IsTemplate)
                    result.AddRange(Components<T>(t.m_GameObject, false, true, false));
            return result.ToArray();
        }

        // Depth first from go: its own components, then each child's subtree.
        static List<T> Components<T>(GameObject go, bool children, bool includeInactive, bool firstOnly)
        {
            var result = new List<T>();
            Collect(go, typeof(T), children, includeInactive, firstOnly, result);
            return result;
        }

        static void Collect<T>(GameObject go, Type type, bool children, bool includeInactive, bool firstOnly, List<T> result)
        {
            if (children && !includeInactive && !go.activeInHierarchy && !go.m_IsTemplate) return;
            foreach (var c in go.m_Components)
            {
                if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                result.Add((T)(object)c);
                if (firstOnly) return;
            }
            if (!children) return;
            foreach (var child in go.m_Transform.m_Children.ToArray())
            {
                Collect(child.m_GameObject, type, true, includeInactive, firstOnly, result);
                if (firstOnly && result.Count > 0) return;
            }
        }

        // ---------- messages ----------

        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            if (!Messages.SendByName(this, methodName, value))
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null);

        /// <summary>
        /// Nothing is logged when no component receives the message, unlike Unity, whose default
        /// RequireReceiver option logs an error.
        /// </summary>
        public void BroadcastMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            Messages.SendByName(this, methodName, value);
            foreach (var child in m_Transform.m_Children.ToArray())
                if (child.m_GameObject.activeInHierarchy) child.m_GameObject.BroadcastMessage(methodName, value);
        }

        // ---------- find ----------

        // Active objects only: a root name, or a path "Root/Child/Grandchild".
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.TrimStart('/').Split('/');
            foreach (var go in ObjectRegistry.SnapshotObjects())
            {
                if (go.m_Destroyed || !go.activeInHierarchy || go.m_Name != parts[0]) continue;
                if (parts.Length == 1 && (name[0] != '/' || go.m_Transform.m_Parent == null)) return go;
                if (go.m_Transform.m_Parent != null) continue;
                var t = go.m_Transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>
        /// Tags here are plain strings with no list of defined tags, so a tag that is not defined
        /// gives null in this stub, unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in ObjectRegistry.SnapshotObjects())
                if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array here, while Unity throws a
        /// UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var result = new List<GameObject>();
            foreach (var go in ObjectRegistry.SnapshotObjects())
                if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) result.Add(go);
            return result.ToArray();
        }
    }

    public class Component : Object
    {
        [ThreadStatic] static GameObject s_Constructing;
        [NonSerialized] internal GameObject m_GameObject;

        public Component()
        {
            m_GameObject = s_Constructing;
        }

        internal static Component Create(Type type, GameObject go)
        {
            var prev = s_Constructing;
            s_Constructing = go;
            try
            {
                var c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                return c;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                s_Constructing = prev;
            }
        }

        internal override string GetName() => m_GameObject != null ? m_GameObject.m_Name : base.GetName();

        internal override void SetName(string value)
        {
            if (m_GameObject != null) m_GameObject.m_Name = value;
            else base.SetName(value);
        }

        public GameObject gameObject
        {
            get
            {
                ThrowIfDestroyed();
                return m_GameObject;
            }
        }

        public Transform transform
        {
            get
            {
                ThrowIfDestroyed();
                return m_GameObject?.m_Transform;
            }
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
        public void BroadcastMessage(string methodName) => gameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object value) => gameObject.BroadcastMessage(methodName, value);

        // Engine-side hooks for stand-in components (colliders, animators...): enabled state and removal.
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        [NonSerialized] internal bool m_EnableCalled;   // OnEnable delivered and not yet undone by OnDisable

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                var go = m_GameObject;
                if (m_Destroyed || go == null || !go.activeInHierarchy) return;
                if (value) Lifecycle.Enable(this);
                else Lifecycle.Disable(this);
            }
        }

        public bool isActiveAndEnabled => m_EnableCalled && m_Enabled && !m_Destroyed;
    }
}
