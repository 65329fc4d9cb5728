// Stand-in helper for Object.Instantiate: clones a GameObject tree, copying the fields Unity would copy and remapping
// references that point inside the original tree to the matching objects of the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        internal static GameObject CloneTree(GameObject source, Transform parent, bool worldPositionStays, (Vector3 position, Quaternion rotation)? pose, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            GameObject._suspend++;
            try
            {
                clone = CloneObject(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                {
                    if (pair.Key is Component original && !(original is Transform))
                    {
                        CopyFields(original, pair.Value, map);
                    }
                }
                Transform t = clone._transform;
                if (worldPositionStays || parent == null)
                {
                    t._localPosition = source._transform.position;
                    t._localRotation = source._transform.rotation;
                    t._localScale = source._transform.lossyScale;
                }
                if (parent != null)
                {
                    t.SetParent(parent, worldPositionStays);
                }
                if (pose.HasValue)
                {
                    t.position = pose.Value.position;
                    t.rotation = pose.Value.rotation;
                }
            }
            finally
            {
                GameObject._suspend--;
            }
            clone.RefreshActivation();
            return clone;
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = source._transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            map[source] = go;
            map[source._transform] = go._transform;
            go.layer = source.layer;
            go.SetActive(source.activeSelf);
            go._transform.CopyPoseFrom(source._transform);
            foreach (Component component in source._components)
            {
                if (component is Transform || component._destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy._gameObject = go;
                if (component is Behaviour b)
                {
                    ((Behaviour)copy)._enabled = b._enabled;
                }
                go._components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in source._transform._children)
            {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy._transform._parent = go._transform;
                go._transform._children.Add(childCopy._transform);
            }
            return go;
        }

        internal static void CopyFields(object original, object copy, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in FieldSerializer.Fields(original.GetType()))
            {
                field.SetValue(copy, CopyValue(field.GetValue(original), map, 0));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case UnityEventBase e:
                    UnityEventBase eventCopy = (UnityEventBase)Activator.CreateInstance(e.GetType(), true);
                    eventCopy.m_PersistentCalls = Array.ConvertAll(e.m_PersistentCalls,
                        c => new PersistentCall { m_Target = (Object)CopyValue(c.m_Target, map, depth + 1), m_MethodName = c.m_MethodName });
                    return eventCopy;
                case Array array:
                    Array arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                    }
                    return arrayCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType || depth > 8)
            {
                return value;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            // A dictionary reached here is copied entry by entry, while Unity's serializer does
            // not serialize dictionaries, so its Instantiate does not carry their contents to the
            // clone.
            if (value is IDictionary dictionary && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[entry.Key] = CopyValue(entry.Value, map, depth + 1);
                }
                return copy;
            }
            if (FieldSerializer.IsSerializableType(type) && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                foreach (FieldInfo field in FieldSerializer.Fields(type))
                {
                    field.SetValue(copy, CopyValue(field.GetValue(value), map, depth + 1));
                }
                return copy;
            }
            return value;
        }
    }
}
