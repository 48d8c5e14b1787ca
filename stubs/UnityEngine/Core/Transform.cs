// Stand-in for UnityEngine.Transform: hierarchy, sibling order, local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal volatile List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        internal virtual Vector3 GetLocalPosition() { return m_localPosition; }
        internal virtual void SetLocalPosition(Vector3 v) { m_localPosition = v; }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(m_parent, null) ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = ReferenceEquals(m_parent, null) ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(m_parent, null) ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = ReferenceEquals(m_parent, null) ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        internal Vector3 lossyScaleInternal
        {
            get
            {
                Vector3 s = m_localScale;
                for (Transform p = m_parent; !ReferenceEquals(p, null); p = p.m_parent) s = Vector3.Scale(s, p.m_localScale);
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = position;
            for (Transform t = this; !ReferenceEquals(t, null); t = t.m_parent)
                p = t.m_localRotation * Vector3.Scale(t.m_localScale, p) + t.GetLocalPosition();
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = ReferenceEquals(m_parent, null) ? position : m_parent.InverseTransformPoint(position);
            return DivideScale(Quaternion.Inverse(m_localRotation) * (p - GetLocalPosition()), m_localScale);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        static Vector3 DivideScale(Vector3 p, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : p.x / s.x, s.y == 0f ? 0f : p.y / s.y, s.z == 0f ? 0f : p.z / s.z);
        }

        // ---- hierarchy ----
        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_parent)) return;
            for (Transform p = parent; !ReferenceEquals(p, null); p = p.m_parent)
                if (ReferenceEquals(p, this))
                {
                    Debug.LogError("SetParent: cannot make an object a child of itself or of its descendant");
                    return;
                }
            GameObject go = m_gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPos = Vector3.zero, worldScale = Vector3.one;
            Quaternion worldRot = Quaternion.identity;
            if (worldPositionStays)
            {
                worldPos = position;
                worldRot = rotation;
                worldScale = lossyScaleInternal;
            }
            lock (PlayerLoop.Sync)
            {
                if (!ReferenceEquals(m_parent, null))
                {
                    List<Transform> old = new List<Transform>(m_parent.m_children);
                    old.Remove(this);
                    m_parent.m_children = old;
                }
                m_parent = parent;
                if (!ReferenceEquals(parent, null))
                {
                    List<Transform> list = new List<Transform>(parent.m_children);
                    list.Add(this);
                    parent.m_children = list;
                }
                else
                {
                    PlayerLoop.MoveToRootEnd(go);
                }
            }
            if (worldPositionStays)
            {
                Vector3 ps = ReferenceEquals(parent, null) ? Vector3.one : parent.lossyScaleInternal;
                m_localScale = DivideScale(worldScale, ps);
                rotation = worldRot;
                position = worldPos;
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) PlayerLoop.ActiveChanged(go, nowActive);
            else if (nowActive) PlayerLoop.MaybeActivate(go);
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index)
        {
            List<Transform> ch = m_children;
            if (index < 0 || index >= ch.Count) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            return ch[index];
        }

        public Transform Find(string n)
        {
            if (n == null) return null;
            return FindPath(n, false);
        }

        // Path of names separated by '/'; from the children of this transform, or from this one when includeSelf.
        internal Transform FindPath(string path, bool includeSelf)
        {
            string[] parts = path.Split('/');
            int start = 0;
            Transform cur = this;
            if (includeSelf)
            {
                if (m_gameObject.name != parts[0]) return null;
                start = 1;
            }
            for (int i = start; i < parts.Length; i++)
            {
                string part = parts[i];
                if (part.Length == 0 && i == parts.Length - 1) break;
                if (part == "..") { cur = cur.m_parent; if (ReferenceEquals(cur, null)) return null; continue; }
                Transform next = null;
                foreach (Transform ch in cur.m_children)
                    if (ch.m_gameObject.name == part) { next = ch; break; }
                if (ReferenceEquals(next, null)) return null;
                cur = next;
            }
            return cur;
        }

        public int GetSiblingIndex()
        {
            if (ReferenceEquals(m_parent, null)) return PlayerLoop.RootIndex(m_gameObject);
            return m_parent.m_children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (ReferenceEquals(m_parent, null))
            {
                PlayerLoop.SetRootIndex(m_gameObject, index);
                return;
            }
            lock (PlayerLoop.Sync)
            {
                List<Transform> list = new List<Transform>(m_parent.m_children);
                list.Remove(this);
                if (index < 0) index = 0;
                if (index > list.Count) index = list.Count;
                list.Insert(index, this);
                m_parent.m_children = list;
            }
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator() { return m_children.GetEnumerator(); }
    }
}
