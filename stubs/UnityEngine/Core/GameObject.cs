// Stand-in for the Unity engine: GameObject (components, activation, Find).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool keepOnLoad;
        internal Transform transformValue;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            bool rect = Array.Exists(components, type => typeof(RectTransform).IsAssignableFrom(type));
            Engine.Attach(this, rect ? new RectTransform() : new Transform());
            foreach (var type in components) AddComponent(type);
        }

        /// <summary>A GameObject without components, for the cloner.</summary>
        internal GameObject(string name, bool bare)
        {
            this.name = name;
            isAsset = Engine.assetDepth > 0;
            if (!isAsset) Engine.objects.Add(this);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                    if (required != null && GetComponent(required) == null) AddComponent(required);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transformValue is RectTransform)) transformValue.ReplaceWith(new RectTransform());
                return transformValue;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Engine.Attach(this, component);
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var component in components) if (!component.destroyed && type.IsInstanceOfType(component)) return component;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var component in components) if (!component.destroyed && component.GetType().Name == type) return component;
            return null;
        }

        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }
        public Component[] GetComponents(Type type)
        {
            var result = new List<Component>();
            foreach (var component in components) if (!component.destroyed && type.IsInstanceOfType(component)) result.Add(component);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var all = new List<Component>();
            Collect(this, type, includeInactive, all, true);
            return all.Count > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var all = new List<Component>();
            Collect(this, type, includeInactive, all, false);
            return all.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var current = transformValue; current != null; current = current.parent)
            {
                if (!includeInactive && !current.gameObject.activeInHierarchy) continue;
                var found = current.gameObject.GetComponent(type);
                if (found != null) return found;
            }
            return null;
        }

        static bool Collect(GameObject go, Type type, bool includeInactive, List<Component> into, bool firstOnly)
        {
            if (!includeInactive && !go.activeInHierarchy) return false;
            foreach (var component in go.components)
                if (!component.destroyed && type.IsInstanceOfType(component))
                {
                    into.Add(component);
                    if (firstOnly) return true;
                }
            foreach (var child in go.transformValue.children.ToArray())
                if (Collect(child.gameObject, type, includeInactive, into, firstOnly) && firstOnly) return true;
            return false;
        }

        static T[] Cast<T>(Component[] components)
        {
            var result = new T[components.Length];
            for (int i = 0; i < components.Length; i++) result[i] = (T)(object)components[i];
            return result;
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in components.ToArray())
            {
                if (component.destroyed || !(component is MonoBehaviour)) continue;
                // A non-null value makes this look only for a one-parameter method, and a null
                // value only for a parameterless one, and a missing receiver is skipped without a
                // message. Unity also calls a parameterless receiver when a value is given, and by
                // default (SendMessageOptions.RequireReceiver) logs an error when no component
                // picks up the message.
                var method = Engine.FindMethod(component.GetType(), methodName, value == null ? 0 : 1);
                if (method != null) Engine.Call(component, method, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        /// <summary>Finds an active object by name or by a path of names ("Canvas/Panel").</summary>
        public static GameObject Find(string name)
        {
            var path = name.Trim('/').Split('/');
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                var current = go.transformValue.parent;
                int i = path.Length - 2;
                for (; i >= 0 && current != null && current.name == path[i]; i--) current = current.parent;
                if (i < 0 && (!name.StartsWith("/") || current == null)) return go;
            }
            return null;
        }
    }
}
