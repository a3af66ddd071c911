// Stand-in for UnityEngine: Transform and RectTransform (hierarchy, local/world position, rotation, scale).
// World = parent chain: position = parent.position + parent.rotation * (parent.lossyScale ⊙ localPosition),
// rotation = parent.rotation * localRotation, lossyScale = parent.lossyScale ⊙ localScale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [NonSerialized] internal Vector3 m_LocalPosition;
        [NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        // ---------- hierarchy ----------

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            // This stub throws ArgumentOutOfRangeException, where Unity throws UnityException with
            // the same message.
            if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return m_Children[index];
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (var t = p; t != null; t = t.m_Parent)
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            var go = m_GameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p != null ? p.lossyScale : Vector3.one;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) Lifecycle.HierarchyActiveChanged(go, nowActive);
        }

        /// <summary>
        /// For a root transform this stub always gives 0, where Unity gives the index among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => m_Parent != null ? m_Parent.m_Children.IndexOf(this) : 0;

        public void SetSiblingIndex(int index)
        {
            // On a root transform this stub does nothing, where Unity reorders the scene's root
            // objects.
            if (m_Parent == null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.m_Parent)
                if (t == p) return true;
            return false;
        }

        public void DetachChildren()
        {
            foreach (var c in m_Children.ToArray()) c.SetParent(null, true);
        }

        // A path of child names joined by '/', matched among direct children at each step (inactive ones too).
        public Transform Find(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.m_Children)
                    if (c.m_GameObject.m_Name == part)
                    {
                        next = c;
                        break;
                    }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        // ---------- local values ----------

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        // ---------- world values ----------

        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                // This stub multiplies the scale components down the chain and ignores rotation,
                // whereas Unity derives lossyScale from the full parent matrix, so results differ
                // under rotated, non-uniformly scaled parents.
                if (m_Parent == null) return m_LocalScale;
                var p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public Vector3 right => rotation * new Vector3(1f, 0f, 0f);
        public Vector3 up => rotation * new Vector3(0f, 1f, 0f);
        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

        public Vector3 TransformPoint(Vector3 p)
        {
            var s = lossyScale;
            return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Translate(Vector3 translation) => position = position + rotation * translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void SetPositionAndRotation(Vector3 pos, Quaternion rot)
        {
            position = pos;
            rotation = rot;
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // AddComponent<RectTransform>() replaces the Transform, keeping place, values and children.
        internal static RectTransform ReplaceWithRect(GameObject go)
        {
            var old = go.m_Transform;
            var rt = (RectTransform)Create(typeof(RectTransform), go);
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (var c in old.m_Children)
            {
                c.m_Parent = rt;
                rt.m_Children.Add(c);
            }
            old.m_Children.Clear();
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }
    }

    // UI layout is not computed: anchoredPosition is the local x/y, the rest is kept as set.
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

        RectTransform() { }

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(m_SizeDelta.x * m_Pivot.x, m_SizeDelta.y * m_Pivot.y);
            set
            {
                var max = offsetMax;
                m_SizeDelta = new Vector2(max.x - value.x, max.y - value.y);
                anchoredPosition = new Vector2(value.x + m_SizeDelta.x * m_Pivot.x, value.y + m_SizeDelta.y * m_Pivot.y);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(m_SizeDelta.x * (1f - m_Pivot.x), m_SizeDelta.y * (1f - m_Pivot.y));
            set
            {
                var min = offsetMin;
                m_SizeDelta = new Vector2(value.x - min.x, value.y - min.y);
                anchoredPosition = new Vector2(min.x + m_SizeDelta.x * m_Pivot.x, min.y + m_SizeDelta.y * m_Pivot.y);
            }
        }

        /// <summary>
        /// This stub always uses sizeDelta alone, whereas Unity adds the span between the anchors
        /// in the parent's rect when the anchors are apart.
        /// </summary>
        public Rect rect => new Rect(-m_SizeDelta.x * m_Pivot.x, -m_SizeDelta.y * m_Pivot.y, m_SizeDelta.x, m_SizeDelta.y);
    }
}
