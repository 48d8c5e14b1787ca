// Stand-in for the inspector's references of scenes and prefabs: fills the serialized reference fields still null.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Wiring
    {
        const int MaxDepth = 6;

        // Applied by SceneManager after a scene builder and by the prefab reader after a file is read.
        internal static void Wire(IEnumerable<GameObject> roots)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject r in roots)
            {
                if (!ReferenceEquals(r, null)) list.Add(r);
            }
            PlayerLoop.BeginDeferred();
            try
            {
                foreach (GameObject root in list.ToArray())
                {
                    WireTree(root, list, 0);
                }
            }
            finally
            {
                PlayerLoop.EndDeferred();
            }
        }

        static void WireTree(GameObject root, List<GameObject> roots, int depth)
        {
            List<GameObject> objects = new List<GameObject>();
            Collect(root.transform, objects);
            foreach (GameObject go in objects)
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (!Serializer.IsEngineType(c.GetType())) WireComponent(c, roots, depth);
                }
            }
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), into);
            }
        }

        static void WireComponent(Component owner, List<GameObject> roots, int depth)
        {
            foreach (FieldInfo f in Serializer.Fields(owner.GetType()))
            {
                if (Serializer.IsEngineType(f.DeclaringType)) continue;
                object value = f.GetValue(owner);
                if (value != null)
                {
                    if (Serializer.IsSerializableObject(f.FieldType))
                    {
                        Serializer.NormalizeFields(value, 1);
                        if (f.FieldType.IsValueType) f.SetValue(owner, value);
                    }
                    continue;
                }
                // Unity leaves an unassigned Object reference null. Here, below depth six, one is
                // found or made for it, and an asset type gets a placeholder.
                if (!typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    value = Serializer.Normalized(null, f.FieldType, 0);
                }
                else if (depth < MaxDepth)
                {
                    value = Fill(owner, f.Name, f.FieldType, roots, depth);
                }
                if (value != null) f.SetValue(owner, value);
            }
        }

        static Object Fill(Component owner, string field, Type type, List<GameObject> roots, int depth)
        {
            if (Serializer.IsAssetType(type)) return Serializer.Placeholder(type, field);
            if (type == typeof(Object)) return null;
            bool rect = owner.transform is RectTransform || type == typeof(RectTransform) || type.Namespace == "UnityEngine.UI";

            if (field.EndsWith("Prefab") || field.EndsWith("prefab"))
            {
                GameObject template = GameObject.CreateAsset(field, rect);
                Object made = Put(template, type);
                WireTree(template, new List<GameObject> { template }, depth + 1);
                return made;
            }
            if (type != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(type) && !Serializer.IsEngineType(type))
            {
                Component existing = FindExisting(owner, type, roots);
                if (existing != null) return existing;
            }
            GameObject child = owner.gameObject.isAsset ? GameObject.CreateAsset(field, rect) : new GameObject(field);
            if (rect && !(child.transform is RectTransform)) child.UseRectTransform();
            child.transform.SetParent(owner.transform, false);
            Object result = Put(child, type);
            if (!Serializer.IsEngineType(type)) WireTree(child, roots, depth + 1);
            return result;
        }

        // What a field of this type takes from an object made for it.
        static Object Put(GameObject go, Type type)
        {
            if (type == typeof(GameObject)) return go;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform)) go.UseRectTransform();
                return go.transform;
            }
            Type concrete = Serializer.Concrete(type);
            if (concrete == null) return null;
            return go.AddComponent(concrete);
        }

        // A project component the scene or prefab already has: on the owner's object or its parents, in the
        // wired trees, then (scenes only) anywhere in the scene.
        static Component FindExisting(Component owner, Type type, List<GameObject> roots)
        {
            for (Transform t = owner.transform; t != null; t = t.parent)
            {
                Component c = Of(t.gameObject, type, owner);
                if (c != null) return c;
            }
            foreach (GameObject root in roots)
            {
                List<GameObject> objects = new List<GameObject>();
                Collect(root.transform, objects);
                foreach (GameObject go in objects)
                {
                    Component c = Of(go, type, owner);
                    if (c != null) return c;
                }
            }
            if (owner.gameObject.isAsset) return null;
            Component found = Object.FindObjectOfType(type) as Component;
            return ReferenceEquals(found, owner) ? null : found;
        }

        static Component Of(GameObject go, Type type, Component except)
        {
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!ReferenceEquals(c, except) && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
    }
}
