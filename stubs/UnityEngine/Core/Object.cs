// Stand-in for UnityEngine.Object: Unity's "destroyed equals null", deferred Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal volatile bool m_destroyed;
        internal bool m_destroyPending;
        string m_name = "";

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_name; }
        internal virtual void SetNameInternal(string value) { m_name = value ?? ""; }

        static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null), bNull = ReferenceEquals(b, null);
            if (aNull && bNull) return true;
            if (bNull) return !IsAlive(a);
            if (aNull) return !IsAlive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
        public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }
        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString()
        {
            if (m_destroyed) return "null";
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Destroy ----
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj) || obj.m_destroyPending) return;
            obj.m_destroyPending = true;
            PlayerLoop.QueueDestroy(obj);
        }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (ReferenceEquals(go, null))
            {
                Component c = target as Component;
                if (!ReferenceEquals(c, null)) go = c.gameObject;
            }
            if (!IsAlive(go)) return;
            Transform root = go.transform;
            while (!ReferenceEquals(root.m_parent, null)) root = root.m_parent;
            root.gameObject.m_dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T), false);
        }

        // Live scene objects, inactive ones included (used by the wiring).
        internal static Object FindObjectOfType(Type t)
        {
            return FindObjectOfType(t, true);
        }

        internal static Object FindObjectOfType(Type t, bool includeInactive)
        {
            foreach (GameObject go in PlayerLoop.AllObjects())
            {
                if (go.m_destroyed || go.isAsset) continue;
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (t.IsInstanceOfType(go)) return go;
                foreach (Component c in go.m_components)
                    if (t.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }

        // ---- Instantiate ----
        static Object DoInstantiate(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original.m_destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            PlayerLoop.BeginDeferred();
            try
            {
                Object copy = Cloner.Clone(original, parent, worldPositionStays);
                if (setPose)
                {
                    Transform t = null;
                    GameObject g = copy as GameObject;
                    if (!ReferenceEquals(g, null)) t = g.transform;
                    else
                    {
                        Component c = copy as Component;
                        if (!ReferenceEquals(c, null)) t = c.transform;
                    }
                    if (!ReferenceEquals(t, null))
                    {
                        t.position = position;
                        t.rotation = rotation;
                    }
                }
                return copy;
            }
            finally
            {
                PlayerLoop.EndDeferred();
            }
        }

        public static Object Instantiate(Object original)
        {
            return DoInstantiate(original, null, true, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)DoInstantiate(original, null, true, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)DoInstantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)DoInstantiate(original, parent, worldPositionStays, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)DoInstantiate(original, null, true, true, position, rotation);
        }
    }
}
