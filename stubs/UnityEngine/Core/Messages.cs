// Stand-in for Unity's message dispatch: finds Awake/Start/Update/... by name on the runtime type, by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Parameterless method by name, declared on the type or a base class below MonoBehaviour (null if none).
        internal static MethodInfo Find(Type type, string name)
        {
            lock (s_cache)
            {
                Dictionary<string, MethodInfo> byName;
                if (!s_cache.TryGetValue(type, out byName))
                {
                    byName = new Dictionary<string, MethodInfo>();
                    s_cache[type] = byName;
                }
                MethodInfo m;
                if (byName.TryGetValue(name, out m)) return m;
                m = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                    if (m != null) break;
                }
                byName[name] = m;
                return m;
            }
        }

        // A method by name taking no argument or one argument that accepts arg (SendMessage rules).
        internal static MethodInfo FindForArgument(Type type, string name, object arg)
        {
            MethodInfo noArg = null, withArg = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) { if (noArg == null) noArg = m; }
                    else if (ps.Length == 1 && withArg == null)
                    {
                        Type pt = ps[0].ParameterType;
                        if (arg == null ? !pt.IsValueType : pt.IsInstanceOfType(arg)) withArg = m;
                    }
                }
            }
            if (arg != null && withArg != null) return withArg;
            return noArg ?? withArg;
        }

        // Sends a parameterless message; returns what the method returned (IEnumerator for a coroutine Start).
        internal static object Send(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return null;
            return Invoke(target, m, null);
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                PlayerLoop.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                PlayerLoop.LogException(e);
            }
            return null;
        }
    }
}
