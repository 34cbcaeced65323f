// Stand-in for the engine's Instantiate: copies a hierarchy with its components and their
// serialized fields, pointing references into the original hierarchy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // the engine's serialization rules read [Serializable] / [NonSerialized]

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original is null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                var copy = (T)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = Build(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            var t = root.transform;
            if (parent is null)
            {
                t.localPosition = placed ? position : source.transform.position;
                t.localRotation = placed ? rotation : source.transform.rotation;
            }
            else
            {
                t.SetParent(parent, false);
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
            }
            // The copy stays inert (like an asset) until it is whole; then Awake and OnEnable run.
            root.asset = false;
            Loop.Refresh(root);
            return (T)map[original];
        }

        static GameObject Build(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            if (parent is null)
            {
                go.asset = true;
            }
            else
            {
                go.transform.SetParent(parent, false);
            }
            go.active = source.activeSelf;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
            {
                if (c is Transform)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).on = b.on;
                }
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                Build(child.gameObject, go.transform, map);
            }
            return go;
        }

        static bool Stop(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object)
                || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        /// <summary>
        /// Serialized fields, as the engine: public or [SerializeField], not readonly or
        /// [NonSerialized], of a serializable type. The stand-in's own types keep all their state.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); !Stop(t); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !Serializable(f.FieldType))
                    {
                        continue;
                    }
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
                    }
                }
            }
        }

        /// <summary>
        /// As the engine's serializer does for a new component or asset: serialized strings, arrays,
        /// lists and plain serializable classes left null start empty.
        /// </summary>
        internal static void Defaults(object o, int depth = 0)
        {
            for (var t = o.GetType(); !Stop(t) && t.Assembly != typeof(Object).Assembly && depth < 7; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var ft = f.FieldType;
                    if (f.IsInitOnly || f.IsNotSerialized || !Serializable(ft) || typeof(Object).IsAssignableFrom(ft) || ft.IsValueType
                        || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(o) != null)
                    {
                        continue;
                    }
                    var value = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft, true);
                    if (!ft.IsArray && !(value is IList) && !(value is string))
                    {
                        Defaults(value, depth + 1);
                    }
                    f.SetValue(o, value);
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsArray)
            {
                // A jagged array such as int[][] passes here because only the outer rank is
                // checked, and the list case below accepts a list of lists the same way; the
                // engine's serializer skips both kinds of nested container.
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serializable(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == typeof(object).Assembly || t.IsInterface || t.IsAbstract || t.IsPointer)
            {
                return false;
            }
            // Any struct passes here, with or without [Serializable]; the engine serializes a
            // custom struct field only when the struct carries that attribute.
            return t.IsValueType || t.Assembly == typeof(Object).Assembly || (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        /// <summary>
        /// Plain serializable objects are copied here to whatever depth they nest, with no limit;
        /// the engine's serializer stops at a fixed nesting depth and warns.
        /// </summary>
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            var t = value.GetType();
            if (t.IsValueType || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            var clone = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
