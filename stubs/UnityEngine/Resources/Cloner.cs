// Stand-in for Unity's Instantiate copy: the object tree copied through the serializer, references inside it pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        // Called by Object.Instantiate inside BeginDeferred/EndDeferred.
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(original, null) || original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            Component component = original as Component;
            if (source == null && component != null) source = component.gameObject;
            if (source == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);

            Dictionary<object, object> map = new Dictionary<object, object>(ByReference.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(source, null, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }

            Transform t = copy.transform;
            if (source.transform.parent != null)
            {
                // Unity keeps the original's place in the world.
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            if (parent != null) t.SetParent(parent, worldPositionStays);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name);
            if (source.transform is RectTransform) copy.UseRectTransform();
            if (parent != null) copy.transform.SetParent(parent, false);
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;

            Transform from = source.transform;
            Transform to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            RectTransform rectFrom = from as RectTransform;
            if (rectFrom != null) CopyRect(rectFrom, (RectTransform)to);

            List<Component> matched = new List<Component>();
            foreach (Component c in source.GetComponents<Component>())
            {
                if (c is Transform) continue;
                Component made = PrefabReader.AddOrReuse(copy, c.GetType(), matched);
                map[c] = made;
                pairs.Add(new KeyValuePair<Component, Component>(c, made));
            }
            for (int i = 0; i < from.childCount; i++)
            {
                CopyTree(from.GetChild(i).gameObject, to, map, pairs);
            }
            return copy;
        }

        static void CopyRect(RectTransform from, RectTransform to)
        {
            foreach (FieldInfo f in typeof(RectTransform).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.FieldType.IsValueType) f.SetValue(to, f.GetValue(from));
            }
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Serializer.Fields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0));
            }
            Behaviour behaviour = from as Behaviour;
            if (behaviour != null) ((Behaviour)to).enabled = behaviour.enabled;
            else
            {
                PropertyInfo enabled = from.GetType().GetProperty("enabled", BindingFlags.Instance | BindingFlags.Public, null, typeof(bool), Type.EmptyTypes, null);
                if (enabled != null && enabled.CanWrite) enabled.SetValue(to, enabled.GetValue(from, null), null);
            }
        }

        // A value as Unity's serializer writes and reads it back (declared types, inline objects, no nulls).
        static object CopyValue(object value, Type t, Dictionary<object, object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (value == null) return null;
                object copy;
                return map.TryGetValue(value, out copy) ? copy : value;
            }
            if (Serializer.IsPlainValue(t)) return Serializer.Normalized(value, t, depth);
            if (Serializer.IsCollection(t))
            {
                if (value == null) return Serializer.Normalized(null, t, depth);
                Type element = Serializer.ElementType(t);
                IList source = (IList)value;
                IList list = t.IsArray ? (IList)Array.CreateInstance(element, source.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < source.Count; i++)
                {
                    object item = CopyValue(source[i], element, map, depth);
                    if (t.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            // [Serializable] class or struct.
            if (depth >= Serializer.MaxDepth) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (value == null) return Serializer.Normalized(null, t, depth);
            object result = Serializer.NewInstance(t);
            foreach (FieldInfo f in Serializer.Fields(t))
            {
                f.SetValue(result, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            }
            return result;
        }
    }
}
