// Part of the stand-in for Unity's engine: finds message methods (Awake, Update, ...) by reflection and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Messages
    {
        internal sealed class Method
        {
            internal MethodInfo info;
            internal int parameterCount;
        }

        /// <summary>The messages the frame loop calls, looked up once per script type.</summary>
        internal sealed class ForType
        {
            internal Method Awake, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnApplicationPause, OnApplicationQuit;
        }

        static readonly Dictionary<(Type, string), Method> methods = new Dictionary<(Type, string), Method>();
        static readonly Dictionary<Type, ForType> types = new Dictionary<Type, ForType>();

        /// <summary>The most derived instance method of this name with at most one parameter, any access level.</summary>
        internal static Method Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (found == null || m.GetParameters().Length == 0) found = new Method { info = m, parameterCount = m.GetParameters().Length };
                }
            return methods[(type, name)] = found;
        }

        internal static ForType Of(MonoBehaviour b)
        {
            if (b.messages != null) return b.messages;
            var type = b.GetType();
            if (!types.TryGetValue(type, out var f))
                types[type] = f = new ForType
                {
                    Awake = Find(type, "Awake"), Start = Find(type, "Start"), Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"), FixedUpdate = Find(type, "FixedUpdate"),
                    OnDestroy = Find(type, "OnDestroy"), OnApplicationPause = Find(type, "OnApplicationPause"),
                    OnApplicationQuit = Find(type, "OnApplicationQuit"),
                };
            return b.messages = f;
        }

        /// <summary>Calls the method; an exception is logged, as Unity does, and the frame goes on.</summary>
        internal static object Call(MonoBehaviour target, Method m, object arg = null)
        {
            if (m == null) return null;
            try
            {
                return m.info.Invoke(target, m.parameterCount == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>SendMessage on one object: every script with the method, enabled or not; none if the object is inactive.</summary>
        internal static bool Send(GameObject g, string name, object value)
        {
            if (g == null || !g.activeInHierarchy) return false;
            bool got = false;
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || c.destroyed) continue;
                var m = Find(b.GetType(), name);
                if (m == null) continue;
                got = true;
                Call(b, m, value);
            }
            return got;
        }
    }
}
