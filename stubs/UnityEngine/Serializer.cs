// Stand-in for Unity's serializer (not a Unity type): which fields Unity would save, their
// empty-list defaults, and the field-by-field copy that Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        private static readonly Dictionary<Type, FieldInfo[]> Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (Fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return Fields[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return IsCustom(t);
        }

        private static bool IsElement(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);

        /// <summary>A [Serializable] class or struct of the game's own, not a system collection.</summary>
        private static bool IsCustom(Type t) =>
            t.GetCustomAttribute<SerializableAttribute>() != null && !t.IsAbstract && !t.IsGenericTypeDefinition &&
            t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

        /// <summary>Serialized lists and arrays start empty, as Unity creates them.</summary>
        internal static void InitializeFields(object obj)
        {
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(obj, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(obj, Activator.CreateInstance(f.FieldType));
            }
        }

        /// <summary>Copies serialized fields, pointing references into the copied hierarchy at their copies.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map));
        }

        private static object Copy(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType) return value;
            if (type.IsArray)
            {
                var src = (Array)value;
                var et = type.GetElementType();
                var arr = Array.CreateInstance(et, src.Length);
                for (int i = 0; i < src.Length; i++) arr.SetValue(Copy(src.GetValue(i), et, map), i);
                return arr;
            }
            if (value is IList list && type.IsGenericType)
            {
                var et = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Copy(item, et, map));
                return copy;
            }
            // The copy takes the value's runtime type and recurses with no depth limit; Unity,
            // without SerializeReference, stores a plain class by its declared field type, so a
            // derived instance comes back as the base type there, and nesting is cut off after a
            // fixed depth.
            var obj = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, obj, map);
            return obj;
        }

        /// <summary>Copies a GameObject and its children with their components, as Instantiate does, without lifecycle calls.</summary>
        internal static GameObject CloneHierarchy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneObject(original, null, map, pairs);
            foreach (var pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).enabled_ = b.enabled_;
            }
            return root;
        }

        private static GameObject CloneObject(GameObject original, Transform parent, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(original.name)
            {
                layer = original.layer,
                tag = original.tag,
                activeSelf_ = original.activeSelf_,
                hideFlags = original.hideFlags,
            };
            map[original] = go;
            if (original.transform.GetType() != typeof(Transform))
                go.ReplaceTransform((Transform)Activator.CreateInstance(original.transform.GetType()));
            var t = go.transform;
            t.localPosition = original.transform.localPosition;
            t.localRotation = original.transform.localRotation;
            t.localScale = original.transform.localScale;
            if (parent != null)
            {
                t._parent = parent;
                parent.children.Add(t);
            }
            map[original.transform] = t;
            pairs.Add(new KeyValuePair<Component, Component>(original.transform, t));
            foreach (var c in original.components)
            {
                if (!c || c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in original.transform.children)
                CloneObject(child.gameObject, t, map, pairs);
            return go;
        }
    }
}
