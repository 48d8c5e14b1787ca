// Stand-in for Unity's serialization rules: which fields a prefab, a scene and Instantiate carry, type lookup by name, blank assets.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal const int MaxDepth = 7;

        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        static readonly string[] namespaces = { "", "UnityEngine.", "UnityEngine.UI.", "UnityEngine.EventSystems." };

        internal static bool IsEngineType(Type t)
        {
            return t.Assembly == engine;
        }

        // The object model keeps its own state (hierarchy, messages); the Cloner copies that part itself.
        static bool IsModelType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t);
        }

        static bool IsFrameworkType(Type t)
        {
            string name = t.Assembly.GetName().Name;
            return name == "mscorlib" || name == "netstandard" || name.StartsWith("System") || name.StartsWith("Newtonsoft");
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        internal static Type ElementType(Type t)
        {
            return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        }

        internal static bool IsCollection(Type t)
        {
            return (t.IsArray && t.GetArrayRank() == 1) || IsList(t);
        }

        // [Serializable] class or struct of the project (or of the stand-in) carried field by field.
        internal static bool IsSerializableObject(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !t.IsEnum
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && !IsFrameworkType(t);
        }

        // Carried as a value: primitives, enums, strings, the engine's plain structs (Vector3, Color, Rect...).
        internal static bool IsPlainValue(Type t)
        {
            if (t == typeof(string) || t.IsEnum) return true;
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            return t.IsValueType && IsEngineType(t) && !IsSerializableObject(t);
        }

        internal static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (IsPlainValue(t) || typeof(Object).IsAssignableFrom(t) || IsSerializableObject(t)) return true;
            if (allowCollection && IsCollection(t)) return IsSerializableType(ElementType(t), false);
            return false;
        }

        // Fields Unity's serializer carries for an object of type t: public or [SerializeField], not static, const,
        // readonly or [NonSerialized], of a serializable type. The engine stand-ins keep their serialized state in
        // plain private fields, so all their fields count (but the object model's own).
        internal static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                FieldInfo[] result;
                if (fieldCache.TryGetValue(t, out result)) return result;
                List<FieldInfo> list = new List<FieldInfo>();
                for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
                {
                    if (IsModelType(c)) continue;
                    bool engineDeclared = IsEngineType(c);
                    foreach (FieldInfo f in c.GetFields(Declared))
                    {
                        if (f.IsLiteral || f.IsNotSerialized) continue;
                        if (!engineDeclared && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))) continue;
                        if (!IsSerializableType(f.FieldType, true)) continue;
                        list.Add(f);
                    }
                }
                result = list.ToArray();
                fieldCache[t] = result;
                return result;
            }
        }

        // Any instance field by name, most derived first.
        internal static FieldInfo FindField(Type t, string name)
        {
            for (Type c = t; c != null && c != typeof(object); c = c.BaseType)
            {
                FieldInfo f = c.GetField(name, Declared);
                if (f != null) return f;
            }
            return null;
        }

        internal static bool IsSerializedField(FieldInfo f, Type owner)
        {
            return Array.IndexOf(Fields(owner), f) >= 0;
        }

        // New instance of a [Serializable] class/struct as Unity makes it: default constructor when there is one.
        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(t);
        }

        // Unity never leaves a serialized string, list, array or [Serializable] object null: it reads them as
        // "", empty, or a new instance.
        internal static object Normalized(object value, Type t, int depth)
        {
            if (value != null) return value;
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t)) return Activator.CreateInstance(t);
            if (IsSerializableObject(t) && !t.IsValueType && depth < MaxDepth)
            {
                object o = NewInstance(t);
                NormalizeFields(o, depth + 1);
                return o;
            }
            return null;
        }

        internal static void NormalizeFields(object o, int depth)
        {
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t)) continue;
                object v = f.GetValue(o);
                if (v == null)
                {
                    v = Normalized(null, t, depth);
                    if (v != null) f.SetValue(o, v);
                }
                else if (IsSerializableObject(t) && depth < MaxDepth)
                {
                    NormalizeFields(v, depth + 1);
                    if (t.IsValueType) f.SetValue(o, v);
                }
            }
        }

        // Component type by a full name, or a short name looked up in the global namespace, then UnityEngine,
        // UnityEngine.UI and UnityEngine.EventSystems, in all loaded assemblies.
        internal static Type FindType(string name)
        {
            lock (typeCache)
            {
                Type found;
                if (typeCache.TryGetValue(name, out found)) return found;
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (string ns in namespaces)
                {
                    foreach (Assembly a in assemblies)
                    {
                        found = a.GetType(ns + name, false);
                        if (found != null) break;
                    }
                    if (found != null) break;
                }
                if (found != null) typeCache[name] = found;
                return found;
            }
        }

        // A concrete type for a field of an abstract type (Graphic -> Image, Renderer -> SpriteRenderer...).
        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            string[] preferred = { "Image", "SpriteRenderer", "PolygonCollider2D", "HorizontalLayoutGroup", "Texture2D" };
            Type best = null;
            foreach (Type c in t.Assembly.GetTypes())
            {
                if (c.IsAbstract || !t.IsAssignableFrom(c) || c.ContainsGenericParameters) continue;
                if (Array.IndexOf(preferred, c.Name) >= 0) return c;
                if (best == null || string.CompareOrdinal(c.FullName, best.FullName) < 0) best = c;
            }
            return best;
        }

        // A blank named asset (sprite, clip, material...), the same one for the same type and name.
        internal static Object Placeholder(Type t, string name)
        {
            Type concrete = Concrete(t);
            if (concrete == null) return null;
            string key = concrete.FullName + "\n" + name;
            lock (placeholders)
            {
                Object o;
                if (placeholders.TryGetValue(key, out o) && o != null) return o;
                o = (Object)NewAsset(concrete);
                o.name = name;
                placeholders[key] = o;
                return o;
            }
        }

        static object NewAsset(Type t)
        {
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(int), typeof(int) }, null);
            if (ctor != null) return ctor.Invoke(new object[] { 1, 1 });
            throw new NotSupportedException("Cannot make a blank " + t.FullName);
        }

        internal static bool IsAssetType(Type t)
        {
            return typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && t != typeof(Object);
        }
    }

    // Dictionary key by identity (Object overrides Equals/==).
    internal sealed class ByReference : IEqualityComparer<object>
    {
        internal static readonly ByReference Instance = new ByReference();
        public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
        public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
    }
}
