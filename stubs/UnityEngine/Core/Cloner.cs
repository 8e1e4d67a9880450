// Stand-in for the Unity engine: Instantiate's deep copy (serialized fields of scripts, all fields of stand-in types, references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool hasPose, Vector3 position, Quaternion rotation)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original is ScriptableObject ? ScriptableObject.CreateRaw(original.GetType()) : (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { Engine.Send(copy, "Awake"); Engine.Send(copy, "OnEnable"); }
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            GameObject root;
            Engine.BeginDefer();
            try
            {
                root = CreateTree(source, null, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component component && !(component is Transform)) CopyFields(component, (Component)pair.Value, map);
                var rootTransform = root.transformValue;
                if (parent == null || worldSpace)
                {
                    rootTransform.localPosition = source.transformValue.position;
                    rootTransform.localRotation = source.transformValue.rotation;
                }
                if (parent != null) rootTransform.SetParent(parent, worldSpace);
                if (hasPose) { rootTransform.position = position; rootTransform.rotation = rotation; }
            }
            finally { Engine.EndDefer(); }
            return (Object)map[original];
        }

        static GameObject CreateTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false);
            go.activeSelfValue = source.activeSelfValue;
            map[source] = go;
            foreach (var component in source.components)
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                map[component] = copy;
                if (copy is Transform transform)
                {
                    transform.CopyLocalValues((Transform)component);
                    transform.parentValue = parent;
                    parent?.children.Add(transform);
                }
                Engine.Attach(go, copy);
            }
            foreach (var child in source.transformValue.children) CreateTree(child.gameObject, go.transformValue, map);
            return go;
        }

        static bool IsStandIn(Type type)
        {
            var space = type.Namespace ?? "";
            return space == "UnityEngine" || space.StartsWith("UnityEngine.") || space == "TMPro" || space.StartsWith("TMPro.");
        }

        static bool IsEngineBase(Type type)
        {
            return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
                || type == typeof(ScriptableObject) || type == typeof(Transform) || type == typeof(RectTransform);
        }

        /// <summary>Copies the fields Unity would serialize (all fields for stand-in types) from one object into another.</summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(object) && !IsEngineBase(type); type = type.BaseType)
            {
                bool standIn = IsStandIn(type);
                foreach (var field in type.GetFields(Fields))
                    if (standIn) field.SetValue(target, Copy(field.GetValue(source), map));
                    else if (IsSerialized(field)) field.SetValue(target, Copy(field.GetValue(source), map) ?? EmptyValue(field.FieldType));
            }
            if (source is Behaviour behaviour) ((Behaviour)target).enabledValue = behaviour.enabledValue;
        }

        /// <summary>Unity's serializer leaves no null string, array, list or serializable class in a script's serialized fields.</summary>
        internal static void FillNulls(object target, int depth = 0)
        {
            if (depth > 7) return;
            for (var type = target.GetType(); type != null && type != typeof(object) && !IsEngineBase(type); type = type.BaseType)
                if (!IsStandIn(type))
                    foreach (var field in type.GetFields(Fields))
                    {
                        if (!IsSerialized(field)) continue;
                        var value = field.GetValue(target);
                        if (value == null) field.SetValue(target, value = EmptyValue(field.FieldType));
                        if (value is IList items) foreach (var item in items) FillNullsOfPlainObject(item, depth + 1);
                        else FillNullsOfPlainObject(value, depth + 1);
                    }
        }

        static void FillNullsOfPlainObject(object value, int depth)
        {
            if (value != null && !(value is Object) && !(value is string) && !value.GetType().IsValueType) FillNulls(value, depth);
        }

        static object EmptyValue(Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract) return null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        static bool IsSerialized(FieldInfo field)
        {
            return !field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializableType(field.FieldType);
        }

        static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface) return false;
            if (type.IsArray) return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializableType(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(type.GetGenericArguments()[0]);
            if (IsStandIn(type)) return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System");
        }

        static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            var type = value.GetType();
            // Structs come back as a shallow value copy. A list, array or plain object held in a
            // struct field stays shared with the original, and Object references inside the struct
            // are not remapped. Unity's serializer copies a serializable struct's fields deeply,
            // as it does for a class.
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            if (value is Delegate function) return Remap(function, map);
            // An object that has already been copied is reused. Two fields that share one plain
            // object therefore share one copy, and reference cycles stop here. Without
            // SerializeReference, Unity's serializer gives each field its own copy.
            if (map.TryGetValue(value, out var done)) return done;
            if (value is Array array)
            {
                var arrayCopy = (Array)array.Clone();
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(Copy(array.GetValue(i), map), i);
                return arrayCopy;
            }
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
            {
                var collection = Activator.CreateInstance(type);
                map[value] = collection;
                if (collection is IList list) foreach (var item in (IList)value) list.Add(Copy(item, map));
                else foreach (DictionaryEntry entry in (IDictionary)value) ((IDictionary)collection)[Copy(entry.Key, map)] = Copy(entry.Value, map);
                return collection;
            }
            if (!IsStandIn(type) && !IsSerializableType(type)) return value;
            var copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }

        /// <summary>A delegate bound to an object of the cloned hierarchy is bound to that object's clone.</summary>
        static Delegate Remap(Delegate function, Dictionary<object, object> map)
        {
            var calls = function.GetInvocationList();
            bool changed = false;
            for (int i = 0; i < calls.Length; i++)
                if (calls[i].Target is Object target && map.TryGetValue(target, out var clone))
                {
                    calls[i] = Delegate.CreateDelegate(calls[i].GetType(), clone, calls[i].Method);
                    changed = true;
                }
            return changed ? Delegate.Combine(calls) : function;
        }
    }
}
