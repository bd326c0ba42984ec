// Stand-in for the Unity engine (not Unity): Object.Instantiate. The clone of a GameObject and its children
// gets new components whose public and [SerializeField] fields are copied from the original; references to
// objects inside the cloned hierarchy point at their clones, and lists and arrays are copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly object skip = new object();

        internal static T instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = cloneTree(source, map, true);
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform)) copyFields(pair.Key, pair.Value, map);
            clone.name = source.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            // The clone is always left active here, even when the original was inactive, while
            // Unity's Instantiate gives the clone the original's active state.
            clone.SetActive(true);
            return (T)map[original];
        }

        static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map, bool root)
        {
            // The root stays inactive until its fields are copied, so that no Awake runs early.
            var clone = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            if (root || !source.activeSelf) clone.SetActive(false);
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = clone.attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (Transform child in source.transform)
            {
                var childClone = cloneTree(child.gameObject, map, false);
                childClone.transform.parent = clone.transform;
                childClone.transform.localPosition = child.localPosition;
                childClone.transform.localRotation = child.localRotation;
            }
            return clone;
        }

        static void copyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly;
                    if (!serialized || f.IsNotSerialized || f.IsInitOnly) continue;
                    var value = copyValue(f.GetValue(from), map);
                    if (value != skip) f.SetValue(to, value);
                }
        }

        static object copyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null in the clone, while Unity fills a null field of a
            // [Serializable] class with a new instance.
            if (value == null) return null;
            Object o = value as Object;
            if (o != null) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            // Any struct field is copied here, while Unity copies a custom struct only when it is
            // marked [Serializable].
            if (type.IsValueType || value is string) return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(copyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(copyValue(item, map));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                copyFields(value, copy, map);
                return copy;
            }
            return skip;
        }
    }
}
