// Stand-in for Unity: what Unity's serializer does to a component's fields, written from the rules in
// shared/stand-in.md. A new component's null serialized fields get values, and Instantiate copies
// serialized values, remapping references into the copied hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialized
    {
        /// <summary>
        /// Past this depth, FillDefaults leaves nested fields null and CopyValue passes on the same
        /// reference instead of a new copy; Unity's own serializer stops at a depth of 10.
        /// </summary>
        const int MaxDepth = 7;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engine = typeof(Serialized).Assembly;

        /// <summary>
        /// Public fields and [SerializeField] ones, of the type and its bases outside the stand-in.
        /// </summary>
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
                return cached;
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)))
                        fields.Add(f);
            return fieldCache[type] = fields.ToArray();
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(string);
        }

        static object New(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void FillDefaults(object target, int depth = 0)
        {
            if (depth > MaxDepth)
                return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null)
                    continue;
                Type t = f.FieldType;
                if (t == typeof(string))
                    f.SetValue(target, "");
                else if (t.IsArray)
                    f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsSerializableClass(t))
                {
                    object value = New(t);
                    FillDefaults(value, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Copies one component into its new copy. The stand-in's own components keep all their state.
        /// </summary>
        internal static void Copy(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                if (t.Assembly == engine && t != typeof(MonoBehaviour) && t != typeof(Unity.MLAgents.Agent))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)))
                            f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
                return null;
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = value.GetType();
            if (t.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(t.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                    copy.SetValue(CopyValue(source.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (depth <= MaxDepth && IsSerializableClass(t))
            {
                object copy = New(t);
                foreach (FieldInfo f in Fields(t))
                    f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                return copy;
            }
            // This stub passes on the same reference for a field that holds a class without
            // [Serializable] or holds a delegate, so the original and the copy share that object,
            // while Unity's Instantiate does not carry such a field over.
            return value;
        }
    }
}
