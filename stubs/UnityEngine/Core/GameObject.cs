// Stand-in for UnityEngine.GameObject: components, active state, Find, SendMessage-like calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Copy-on-write lists so that other threads may read them while the main thread changes them.
        internal volatile List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        bool m_isAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, false) { }

        GameObject(string name, bool rect, bool asset)
        {
            this.name = name;
            m_isAsset = asset;
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_gameObject = this;
            m_transform = t;
            m_components = new List<Component> { t };
            PlayerLoop.RegisterObject(this);
        }

        internal static GameObject CreateAsset(string name, bool rect)
        {
            return new GameObject(name, rect, true);
        }

        // An asset (prefab, template) is in no scene; children of an asset are assets too.
        internal bool isAsset
        {
            get
            {
                Transform t = m_transform;
                while (!ReferenceEquals(t, null))
                {
                    GameObject g = t.m_gameObject;
                    if (g.m_isAsset) return true;
                    t = t.m_parent;
                }
                return false;
            }
            set { m_isAsset = value; }
        }

        internal static IEnumerable<GameObject> SceneRoots()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.AllObjects())
                if (!go.m_destroyed && ReferenceEquals(go.m_transform.m_parent, null) && !go.m_isAsset)
                    result.Add(go);
            return result;
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform t = m_transform;
                while (!ReferenceEquals(t, null))
                {
                    if (!t.m_gameObject.m_activeSelf) return false;
                    t = t.m_parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) PlayerLoop.ActiveChanged(this, now);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type t)
        {
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
            {
                Debug.LogError("AddComponent: " + (t == null ? "null" : t.FullName) + " is not a component type");
                return null;
            }
            if (t == typeof(Transform)) return m_transform;
            if (t == typeof(RectTransform))
            {
                UseRectTransform();
                return m_transform;
            }
            foreach (object a in t.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                foreach (Type req in new Type[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponentOfType(req) == null) AddComponent(req);
            }
            Component c = (Component)Activator.CreateInstance(t, true);
            c.m_gameObject = this;
            lock (PlayerLoop.Sync)
            {
                List<Component> list = new List<Component>(m_components);
                list.Add(c);
                m_components = list;
            }
            PlayerLoop.ComponentAdded(this, c);
            return c;
        }

        internal void RemoveComponentInternal(Component c)
        {
            lock (PlayerLoop.Sync)
            {
                List<Component> list = new List<Component>(m_components);
                list.Remove(c);
                m_components = list;
            }
        }

        // Swaps the Transform for a RectTransform (UI objects).
        internal void UseRectTransform()
        {
            if (m_transform is RectTransform) return;
            Transform old = m_transform;
            RectTransform rt = new RectTransform();
            rt.m_gameObject = this;
            rt.m_parent = old.m_parent;
            rt.m_children = old.m_children;
            foreach (Transform ch in rt.m_children) ch.m_parent = rt;
            if (!ReferenceEquals(old.m_parent, null))
            {
                lock (PlayerLoop.Sync)
                {
                    List<Transform> siblings = new List<Transform>(old.m_parent.m_children);
                    int i = siblings.IndexOf(old);
                    if (i >= 0) siblings[i] = rt;
                    old.m_parent.m_children = siblings;
                }
            }
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.localPosition = old.localPosition;
            lock (PlayerLoop.Sync)
            {
                List<Component> list = new List<Component>(m_components);
                int i = list.IndexOf(old);
                if (i >= 0) list[i] = rt; else list.Insert(0, rt);
                m_components = list;
            }
            m_transform = rt;
            old.m_parent = null;
            old.m_children = new List<Transform>();
            old.m_destroyed = true;
        }

        internal Component GetComponentOfType(Type t)
        {
            foreach (Component c in m_components)
                if (t.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        // Not called by the game; the ASSETS part uses it.
        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_components)
                if (c is T) result.Add((T)(object)c);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return FindInChildren<T>(m_transform);
        }

        static T FindInChildren<T>(Transform t)
        {
            GameObject g = t.m_gameObject;
            if (!g.activeInHierarchy) return default(T);
            foreach (Component c in g.m_components)
                if (c is T) return (T)(object)c;
            foreach (Transform ch in t.m_children)
            {
                T r = FindInChildren<T>(ch);
                if (r != null) return r;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            CollectInChildren(m_transform, result);
            return result.ToArray();
        }

        static void CollectInChildren<T>(Transform t, List<T> result)
        {
            GameObject g = t.m_gameObject;
            if (!g.activeInHierarchy) return;
            foreach (Component c in g.m_components)
                if (c is T) result.Add((T)(object)c);
            foreach (Transform ch in t.m_children) CollectInChildren(ch, result);
        }

        internal T GetComponentInParent<T>()
        {
            Transform t = m_transform;
            while (!ReferenceEquals(t, null))
            {
                GameObject g = t.m_gameObject;
                if (g.activeInHierarchy)
                    foreach (Component c in g.m_components)
                        if (c is T) return (T)(object)c;
                t = t.m_parent;
            }
            return default(T);
        }

        // ---- Find ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool path = name.IndexOf('/') >= 0;
            string trimmed = name.TrimStart('/');
            foreach (GameObject root in SceneRoots())
            {
                GameObject r = FindIn(root.m_transform, name, trimmed, path, name.StartsWith("/"));
                if (!ReferenceEquals(r, null)) return r;
            }
            return null;
        }

        static GameObject FindIn(Transform t, string name, string trimmed, bool path, bool rootOnly)
        {
            GameObject g = t.m_gameObject;
            if (!g.m_activeSelf || g.m_destroyed) return null;
            if (path)
            {
                Transform found = t.FindPath(trimmed, true);
                if (!ReferenceEquals(found, null) && found.m_gameObject.activeInHierarchy) return found.m_gameObject;
                if (rootOnly) return null;
            }
            else if (g.name == name) return g;
            foreach (Transform ch in t.m_children)
            {
                GameObject r = FindIn(ch, name, trimmed, path, false);
                if (!ReferenceEquals(r, null)) return r;
            }
            return null;
        }

        // Calls methodName (any accessibility, runtime type or a base class) on every MonoBehaviour of this object,
        // without an argument or with arg when the method takes one parameter that accepts it.
        internal void SendMessageToComponents(string methodName, object arg)
        {
            foreach (Component c in m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.m_destroyed) continue;
                MethodInfo m = Messages.FindForArgument(mb.GetType(), methodName, arg);
                if (m == null) continue;
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
                Messages.Invoke(mb, m, args);
            }
        }
    }
}
