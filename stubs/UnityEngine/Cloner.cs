// Stand-in for Unity's Instantiate: clones a GameObject with its children and components. Serialized field values
// (public fields of the game's classes, all state of the engine's own components) are copied, and references into
// the original hierarchy point into the clone. Private fields of the game's classes keep their initial values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 7;

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go)
            {
                return (Object)cloneHierarchy(go)[go];
            }
            if (original is Component component)
            {
                return (Object)cloneHierarchy(component._gameObject)[component];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            copyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static Dictionary<object, object> cloneHierarchy(GameObject original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var all = new List<GameObject>();
            var root = create(original, null, map, all);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    copyFields(pair.Key, pair.Value, map);
                }
            }
            root.name = original.name + "(Clone)";
            root._transform._localPosition = original._transform.position;
            root._transform._localRotation = original._transform.rotation;
            Engine.AddInstantiated(root, all);
            return map;
        }

        private static GameObject create(GameObject source, Transform parent, Dictionary<object, object> map, List<GameObject> all)
        {
            var transform = (Transform)Activator.CreateInstance(source._transform.GetType(), true);
            var go = new GameObject(source.name, transform) { tag = source.tag };
            go._activeSelf = source._activeSelf;
            map[source] = go;
            map[source._transform] = transform;
            all.Add(go);
            if (parent != null)
            {
                transform._parent = parent;
                parent._children.Add(transform);
            }
            foreach (var component in source._components)
            {
                if (component is Transform || component._destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[component] = copy;
            }
            foreach (var child in source._transform._children)
            {
                create(child._gameObject, transform, map, all);
            }
            return go;
        }

        private static bool isEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        private static void copyFields(object source, object target, Dictionary<object, object> map, int depth = 0)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                bool engineType = isEngineType(type);
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A private field of the game's classes is skipped even when it carries
                    // SerializeField, while Unity's Instantiate copies such a field.
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || (!engineType && (!field.IsPublic || field.IsInitOnly)))
                    {
                        continue;
                    }
                    if (copyValue(field.GetValue(source), field.FieldType, map, engineType, depth, out object value))
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        // False when Unity would not serialize a value of this type (the clone keeps its initial value).
        private static bool copyValue(object value, Type type, Dictionary<object, object> map, bool engineField, int depth, out object copy)
        {
            copy = value;
            // A null field stays null in the clone, while Unity's serializer gives a null field of
            // a serializable class type a new instance.
            if (value == null || type.IsValueType || type == typeof(string))
            {
                return true;
            }
            if (value is Object obj)
            {
                if (map.TryGetValue(obj, out var mapped))
                {
                    copy = mapped;
                }
                return true;
            }
            if (value is Delegate del)
            {
                copy = remap(del, map);
                return engineField;
            }
            if (value is UnityEvent unityEvent)
            {
                var events = new UnityEvent();
                foreach (var listener in unityEvent._listeners)
                {
                    events._listeners.Add((UnityAction)remap(listener, map));
                }
                copy = events;
                return true;
            }
            if (depth >= MaxDepth)
            {
                return false;
            }
            if (value is Array array)
            {
                var elementType = type.GetElementType();
                var newArray = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!copyValue(array.GetValue(i), elementType, map, engineField, depth + 1, out var element))
                    {
                        return false;
                    }
                    newArray.SetValue(element, i);
                }
                copy = newArray;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var elementType = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    if (!copyValue(item, elementType, map, engineField, depth + 1, out var element))
                    {
                        return false;
                    }
                    list.Add(element);
                }
                copy = list;
                return true;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System"))
            {
                if (engineField && value is ICollection)
                {
                    copy = Activator.CreateInstance(type, value);
                }
                return engineField;
            }
            if (type.IsAbstract || type.IsInterface || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return engineField;
            }
            // Any class with a parameterless constructor is copied field by field here with no
            // check for the Serializable attribute, which Unity requires before it copies a field
            // of such a class.
            copy = Activator.CreateInstance(value.GetType(), true);
            copyFields(value, copy, map, depth + 1);
            return true;
        }

        private static Delegate remap(Delegate del, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in del.GetInvocationList())
            {
                var target = part.Target != null && map.TryGetValue(part.Target, out var mapped) ? mapped : part.Target;
                var single = target == part.Target ? part : Delegate.CreateDelegate(part.GetType(), target, part.Method);
                result = Delegate.Combine(result, single);
            }
            return result;
        }
    }
}
