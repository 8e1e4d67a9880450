// The host's part: builds objects as a Unity scene or prefab would hold them. Serialized references that a
// scene would fill (texts, images, buttons, child objects) are filled with child objects of the same name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    public static class Wiring
    {
        /// <summary>
        /// DeclaredOnly makes each lookup see one type's own fields. That is why Fill, Set and Get
        /// walk BaseType by hand to reach inherited fields.
        /// </summary>
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A new object with component T, its serialized references filled.</summary>
        public static T Make<T>(string name = null, Transform parent = null) where T : Component
        {
            return (T)Make(typeof(T), name, parent);
        }

        public static Component Make(Type type, string name = null, Transform parent = null)
        {
            var go = new GameObject(name ?? type.Name);
            if (parent != null) go.transform.SetParent(parent, false);
            // GetComponent comes first because a new GameObject already carries a Transform, which
            // AddComponent cannot add again.
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            Fill(component);
            return component;
        }

        /// <summary>A child object with component T (none: a root object).</summary>
        public static T Child<T>(Transform parent, string name) where T : Component => (T)Child(typeof(T), parent, name);

        public static Component Child(Type type, Transform parent, string name)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            // Unlike Make, Child does not fill the new component's references.
            return go.GetComponent(type) ?? go.AddComponent(type);
        }

        /// <summary>Makes the object a button whose click calls the action, as a scene's OnClick entry does.</summary>
        public static GameObject Click(GameObject target, UnityAction action)
        {
            (target.GetComponent<Button>() ?? target.AddComponent<Button>()).onClick.AddListener(action);
            return target;
        }

        public static GameObject Button(Transform parent, string name, UnityAction action) => Click(Child<Button>(parent, name).gameObject, action);

        /// <summary>Fills each empty serialized reference of a component with a child object.</summary>
        public static void Fill(Component component, int depth = 0)
        {
            // The walk stops at the first base type that is not a game script, such as
            // MonoBehaviour, so engine fields are never filled.
            for (var type = component.GetType(); type != null && IsGameScript(type); type = type.BaseType)
                foreach (var field in type.GetFields(Fields))
                {
                    // Only serialized fields that are still empty get a child; values set earlier
                    // by Set are kept.
                    if (!IsSerialized(field) || !IsEmpty(field.GetValue(component))) continue;
                    var value = ChildFor(field.FieldType, field.Name, component.transform, depth);
                    if (value != null) field.SetValue(component, value);
                }
        }

        static bool IsSerialized(FieldInfo field)
        {
            // Static, readonly and NonSerialized fields are excluded. Any other field must be
            // public or carry [SerializeField].
            if (field.IsStatic || field.IsInitOnly || field.IsNotSerialized) return false;
            return field.IsPublic || field.GetCustomAttribute<SerializeField>() != null;
        }

        static bool IsEmpty(object value)
        {
            // Unity's overloaded == also treats a destroyed object as null, and so as empty.
            if (value is UnityEngine.Object o) return o == null;
            // An array counts as empty when it has no elements or every element is null.
            if (value is Array a) return a.Length == 0 || a.Cast<object>().All(x => x is UnityEngine.Object u ? u == null : x == null);
            if (value is IList l) return l.Count == 0;
            return value == null;
        }

        static object ChildFor(Type type, string name, Transform parent, int depth)
        {
            // Names containing "prefab" in any case, such as moveTextPrefab, stay null, so Fill
            // never builds a prefab reference.
            if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0) return null;
            if (type.IsArray && IsPart(type.GetElementType()))
            {
                // An array of parts gets exactly three entries. A field icons gets children
                // icons0, icons1 and icons2, built at the same depth. List fields are not parts,
                // so they stay empty.
                var array = Array.CreateInstance(type.GetElementType(), 3);
                for (int i = 0; i < array.Length; i++) array.SetValue(ChildFor(type.GetElementType(), name + i, parent, depth), i);
                return array;
            }
            // The root's Fill runs at depth 0 and each nested game script is filled one level
            // deeper. Objects at depth 4 are still created, but their own fields are left empty
            // because ChildFor refuses beyond 3.
            if (!IsPart(type) || depth > 3) return null;
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // GameObject and Transform fields get the bare child and need no component.
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform)) return go.transform;
            if (type.IsAbstract) return null;
            var component = go.GetComponent(type) ?? go.AddComponent(type);
            if (IsGameScript(type)) Fill(component, depth + 1);
            return component;
        }

        /// <summary>The game's own scripts, not the engine stand-in compiled beside them.</summary>
        static bool IsGameScript(Type type)
        {
            return type.Assembly == typeof(GameManager).Assembly && !(type.Namespace ?? "").StartsWith("UnityEngine") && type.Namespace != "TMPro";
        }

        static bool IsPart(Type type)
        {
            return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
        }

        public static void Set(object target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Fields);
                if (info == null) continue;
                // A sequence whose type differs from the field's type is copied into a new array
                // or List of the field's element type. Five Select results become a
                // StoryChapter[5]. Strings are excluded because a string is also an IEnumerable of
                // char.
                if (value is IEnumerable items && !(value is string) && info.FieldType != value.GetType())
                {
                    var element = info.FieldType.IsArray ? info.FieldType.GetElementType() : info.FieldType.GetGenericArguments()[0];
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (var item in items) list.Add(item);
                    if (info.FieldType.IsArray) { var array = Array.CreateInstance(element, list.Count); list.CopyTo(array, 0); value = array; }
                    else value = list;
                }
                info.SetValue(target, value);
                return;
            }
            // The field was found on no type in the chain.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static T Get<T>(object target, string field) => (T)Get(target, field);

        public static object Get(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, Fields);
                if (info != null) return info.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Every concrete game type deriving from T.</summary>
        public static IEnumerable<Type> TypesOf<T>()
        {
            // Scans GameManager's assembly and excludes T itself, abstract types and generic
            // types.
            return typeof(GameManager).Assembly.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && t != typeof(T) && !t.IsAbstract && !t.IsGenericType);
        }
    }
}
