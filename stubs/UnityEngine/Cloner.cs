// Part of the stand-in for Unity's engine: Instantiate, a deep copy of a game object hierarchy and its serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.go;
            if (source == null)
            {
                var copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // Old object -> clone, for every object of the hierarchy; references into it are remapped.
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(source, null, map);
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            root.name = source.name + "(Clone)";
            root.transform.position = position ?? source.transform.position;
            root.transform.rotation = rotation ?? source.transform.rotation;
            if (!root.isAsset && root.activeInHierarchy) Lifecycle.ActiveChanged(root, true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            g.active = source.active;
            map[source] = g;
            map[source.transform] = g.transform;
            var t = g.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CloneTree(child.go, t, map);
            return g;
        }

        /// <summary>Engine parts copy all their state; scripts copy what Unity serializes (public or [SerializeField]).</summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Object)) continue;
                bool all = t.Assembly == engine;
                foreach (var f in t.GetFields(Fields))
                    if (all || Serialized(f)) f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType && t.Assembly == engine) return true;
            return !t.IsAbstract && !t.IsGenericType && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(object);
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            // A null serialized field stays null in the clone. Unity's serializer instead gives a
            // null array or List<> field an empty one, and a null field of a [Serializable] class
            // a new instance.
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            // The copy takes the value's runtime type. Unity serializes a script's [Serializable]
            // class field by its declared type, so a derived instance would come back as the base
            // class.
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && t.Assembly == engine)) return value;
            // An instance reached twice, through two fields or through a cycle, maps to one copy
            // here, so the clone keeps the sharing. Unity serializes plain class instances by
            // value, so each such field in the clone gets its own copy.
            if (!t.IsValueType && map.TryGetValue(value, out var done)) return done;
            if (value is Array a)
            {
                var b = (Array)a.Clone();
                map[value] = b;
                if (!t.GetElementType().IsPrimitive)
                    for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (var item in (IList)value) list.Add(Copy(item, map));
                return list;
            }
            if (t.Assembly != engine && !t.IsDefined(typeof(SerializableAttribute), false)) return value;  // shared, not serialized
            object copy = t.IsValueType || t.GetConstructor(Fields | BindingFlags.Instance, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            if (!t.IsValueType) map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
