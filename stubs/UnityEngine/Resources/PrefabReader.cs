// Stand-in for Unity's prefab assets: reads a prefab file (JSON tree of objects, components and serialized fields) as an asset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabReader
    {
        sealed class Pending
        {
            internal Component component;
            internal JObject fields;
        }

        sealed class Context
        {
            internal string file;
            internal GameObject root;
            internal List<Pending> pending = new List<Pending>();
        }

        internal static Object Read(string file)
        {
            Context ctx = new Context { file = file };
            JObject json;
            try
            {
                json = JObject.Parse(File.ReadAllText(file));
            }
            catch (Exception e)
            {
                throw new InvalidDataException(file + ": " + e.Message, e);
            }
            ctx.root = Build(json, null, ctx, "");
            // Fields are set once the whole tree exists, so references by path resolve.
            foreach (Pending p in ctx.pending)
            {
                foreach (KeyValuePair<string, JToken> field in p.fields)
                {
                    SetMember(p.component, field.Key, field.Value, ctx);
                }
            }
            Wiring.Wire(new[] { ctx.root });
            return ctx.root;
        }

        static GameObject Build(JObject o, Transform parent, Context ctx, string path)
        {
            string name = (string)o["name"] ?? "GameObject";
            GameObject go = GameObject.CreateAsset(name, o["rect"] != null && (bool)o["rect"]);
            if (parent != null) go.transform.SetParent(parent, false);
            string here = parent == null ? "" : (path.Length == 0 ? name : path + "/" + name);
            JToken position = o["position"];
            if (position != null) go.transform.localPosition = ReadVector3(position);
            JToken scale = o["scale"];
            if (scale != null) go.transform.localScale = ReadVector3(scale);

            List<Component> matched = new List<Component>();
            JArray components = o["components"] as JArray;
            if (components != null)
            {
                foreach (JObject c in components)
                {
                    string typeName = (string)c["type"];
                    Type type = typeName == null ? null : Serializer.FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        throw new InvalidDataException(ctx.file + ": unknown component type '" + typeName + "' on '" + here + "'");
                    }
                    Component component = AddOrReuse(go, type, matched);
                    JToken enabled = c["enabled"];
                    if (enabled != null) SetEnabled(component, (bool)enabled);
                    JObject fields = c["fields"] as JObject;
                    if (fields != null) ctx.pending.Add(new Pending { component = component, fields = fields });
                }
            }

            JArray children = o["children"] as JArray;
            if (children != null)
            {
                foreach (JObject child in children)
                {
                    Build(child, go.transform, ctx, here);
                }
            }
            JToken active = o["active"];
            if (active != null && !(bool)active) go.SetActive(false);
            return go;
        }

        // AddComponent, except for a component already added by RequireComponent and not yet claimed.
        internal static Component AddOrReuse(GameObject go, Type type, List<Component> matched)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform)) go.UseRectTransform();
                return go.transform;
            }
            foreach (Component existing in go.GetComponents<Component>())
            {
                if (existing.GetType() == type && !matched.Contains(existing))
                {
                    matched.Add(existing);
                    return existing;
                }
            }
            Component added = go.AddComponent(type);
            matched.Add(added);
            return added;
        }

        internal static void SetEnabled(Component c, bool enabled)
        {
            PropertyInfo p = c.GetType().GetProperty("enabled", BindingFlags.Instance | BindingFlags.Public, null, typeof(bool), Type.EmptyTypes, null);
            if (p != null && p.CanWrite) p.SetValue(c, enabled, null);
        }

        static Vector3 ReadVector3(JToken t)
        {
            JArray a = (JArray)t;
            return new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0f);
        }

        // A serialized field by its C# name; engine components may also be given by their Unity property (text, sprite, color...).
        static void SetMember(object target, string name, JToken value, Context ctx)
        {
            Type type = target.GetType();
            FieldInfo f = Serializer.FindField(type, name);
            if (f != null)
            {
                if (!Serializer.IsSerializedField(f, type))
                {
                    throw new InvalidDataException(ctx.file + ": " + type.Name + "." + name + " is not a serialized field");
                }
                f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target), ctx, name));
                return;
            }
            PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0)
            {
                object current = p.CanRead ? p.GetValue(target, null) : null;
                p.SetValue(target, ReadValue(value, p.PropertyType, current, ctx, name), null);
                return;
            }
            throw new InvalidDataException(ctx.file + ": " + type.Name + " has no field '" + name + "'");
        }

        static object ReadValue(JToken token, Type t, object current, Context ctx, string where)
        {
            if (token == null || token.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t)) return ReadReference(token, t, ctx, where);
            if (t.IsEnum)
            {
                if (token.Type == JTokenType.String) return Enum.Parse(t, (string)token);
                return Enum.ToObject(t, (long)token);
            }
            if (t == typeof(string) || t.IsPrimitive) return token.ToObject(t);
            if (Serializer.IsCollection(t))
            {
                JArray array = token as JArray;
                if (array == null) throw new InvalidDataException(ctx.file + ": " + where + " needs a JSON array");
                Type element = Serializer.ElementType(t);
                IList list = t.IsArray ? (IList)Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < array.Count; i++)
                {
                    object item = ReadValue(array[i], element, null, ctx, where + "[" + i + "]");
                    if (t.IsArray) list[i] = item; else list.Add(item);
                }
                return list;
            }
            JObject obj = token as JObject;
            if (obj == null) throw new InvalidDataException(ctx.file + ": " + where + " needs a JSON object");
            // Nested [Serializable] object or engine struct (Vector3, Color, Rect...): given members over the current value.
            object result = current ?? (t.IsValueType ? Activator.CreateInstance(t) : Serializer.NewInstance(t));
            foreach (KeyValuePair<string, JToken> member in obj)
            {
                SetMember(result, member.Key, member.Value, ctx);
            }
            return result;
        }

        static Object ReadReference(JToken token, Type t, Context ctx, string where)
        {
            if (token.Type == JTokenType.String)
            {
                if (!Serializer.IsAssetType(t)) throw new InvalidDataException(ctx.file + ": " + where + " needs {\"ref\": path}");
                return Serializer.Placeholder(t, (string)token);
            }
            JObject obj = token as JObject;
            string prefab = obj == null ? null : (string)obj["prefab"];
            string path = obj == null ? null : prefab ?? (string)obj["ref"];
            if (path == null) throw new InvalidDataException(ctx.file + ": " + where + " needs {\"ref\": path}");
            // {"prefab": path}: another prefab file, as the inspector references a prefab asset.
            GameObject target = prefab != null ? Resources.Load<GameObject>(prefab) : Find(ctx.root, path);
            if (target == null) throw new InvalidDataException(ctx.file + ": " + where + ": no object '" + path + "'");
            if (t == typeof(GameObject) || t == typeof(Object)) return target;
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (!t.IsInstanceOfType(target.transform)) throw new InvalidDataException(ctx.file + ": " + where + ": '" + path + "' has no " + t.Name);
                return target.transform;
            }
            foreach (Component c in target.GetComponents<Component>())
            {
                if (t.IsInstanceOfType(c)) return c;
            }
            throw new InvalidDataException(ctx.file + ": " + where + ": '" + path + "' has no " + t.Name);
        }

        static GameObject Find(GameObject root, string path)
        {
            Transform current = root.transform;
            if (path.Length == 0) return root;
            foreach (string name in path.Split('/'))
            {
                Transform next = null;
                for (int i = 0; i < current.childCount; i++)
                {
                    Transform child = current.GetChild(i);
                    if (child.gameObject.name == name)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            return current.gameObject;
        }
    }
}
