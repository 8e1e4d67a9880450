// Stand-in for the Unity engine: the player loop (object registry, life-cycle messages, frame phases, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();      // scene objects, creation order
        internal static readonly List<Component> components = new List<Component>();    // their components, creation order
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int deferDepth, assetDepth, frameDepth, fixedSteps;
        static float fixedAccumulator;

        // ---- registration and life cycle ----

        internal static void Attach(GameObject go, Component component)
        {
            component.owner = go;
            go.components.Add(component);
            if (component is Transform transform && go.transformValue == null) go.transformValue = transform;
            if (go.isAsset) return;
            components.Add(component);
            if (deferDepth > 0) { component.pending = true; pendingAwake.Add(component); }
            else Refresh(component);
        }

        /// <summary>Objects created until the matching EndDefer get Awake/OnEnable only then (scene build, Instantiate).</summary>
        internal static void BeginDefer() { deferDepth++; }

        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (var component in list) component.pending = false;
            foreach (var component in list) Refresh(component);
        }

        /// <summary>Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity.</summary>
        internal static void Refresh(Component component)
        {
            var go = component.owner;
            if (component.destroyed || component.pending || go == null || go.isAsset) return;
            if (!component.awoken && go.activeInHierarchy)
            {
                component.awoken = true;
                Send(component, "Awake");
                if (component.destroyed) return;
            }
            bool active = go.activeInHierarchy;
            bool shouldLive = active && component.awoken && (!(component is Behaviour behaviour) || behaviour.enabledValue);
            if (shouldLive && !component.live) { component.live = true; Send(component, "OnEnable"); }
            else if (!shouldLive && component.live) { component.live = false; Send(component, "OnDisable"); }
            if (!active && component is MonoBehaviour mono) mono.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.isAsset || go.destroyed) return;
            foreach (var component in go.components.ToArray()) Refresh(component);
            foreach (var child in go.transformValue.children.ToArray()) RefreshTree(child.gameObject);
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var component in go.components.ToArray())
                    if (!component.destroyed && type.IsInstanceOfType(component)) yield return component;
            }
        }

        // ---- messages ----

        /// <summary>A message method (any visibility, also declared by a base class) with that many parameters, or null.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length == parameterCount) { found = method; break; }
            return methodCache[key] = found;
        }

        internal static object Send(Object target, string message)
        {
            var method = FindMethod(target.GetType(), message, 0);
            return method == null ? null : Call(target, method, null);
        }

        /// <summary>Invokes a script method; an exception is logged and the game goes on, as in Unity.</summary>
        internal static object Call(object target, MethodInfo method, object[] arguments)
        {
            try { return method.Invoke(target, arguments); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // ---- destruction ----

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Collect(go, tree);
                foreach (var g in tree) foreach (var c in g.components.ToArray()) Disable(c);
                foreach (var g in tree) foreach (var c in g.components.ToArray()) if (c.awoken && !c.destroyed) Send(c, "OnDestroy");
                go.transformValue.parentValue?.children.Remove(go.transformValue);
                go.transformValue.parentValue = null;
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component component)
            {
                Disable(component);
                if (component.awoken) Send(component, "OnDestroy");
                component.destroyed = true;
                component.owner.components.Remove(component);
            }
            else
            {
                if (obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
                obj.destroyed = true;
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.transformValue.children) Collect(child.gameObject, into);
        }

        static void Disable(Component component)
        {
            if (component is MonoBehaviour mono) mono.StopAllCoroutines();
            if (!component.live) return;
            component.live = false;
            Send(component, "OnDisable");
        }

        /// <summary>Destroys what is due, then loads a scene asked for during the frame.</summary>
        internal static void EndOfFrameWork()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (var entry in destroyQueue.ToArray())
                {
                    if (entry.Value > Time.time && !entry.Key.destroyed) continue;
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                    again = true;
                }
            }
            SceneManager.LoadPending();
            objects.RemoveAll(go => go.destroyed);
            components.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.finished);
        }

        // ---- the frame ----

        internal static void Frame(float deltaTime)
        {
            frameDepth++;
            try
            {
                Time.BeginFrame(deltaTime);
                RunStarts();
                fixedAccumulator += Time.deltaTime;
                while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    Broadcast("FixedUpdate");
                    Physics.Simulate(Time.fixedDeltaTime);
                    fixedSteps++;
                    ResumeCoroutines(Coroutine.Phase.Fixed);
                    Time.inFixedStep = false;
                }
                Broadcast("Update");
                ResumeCoroutines(Coroutine.Phase.Update);
                Animator.StepAll(Time.deltaTime);
                Broadcast("LateUpdate");
                Broadcast("OnGUI");
                ResumeCoroutines(Coroutine.Phase.EndOfFrame);
                // Delayed destruction runs after LateUpdate, OnGUI and end-of-frame coroutines
                // here, while Unity destroys after the Update loop and before rendering.
                EndOfFrameWork();
                Input.EndFrame();
            }
            finally { frameDepth--; }
        }

        static void RunStarts()
        {
            for (int i = 0; i < components.Count; i++)
            {
                var component = components[i];
                if (!component.live || component.started || component.destroyed) continue;
                component.started = true;
                if (Send(component, "Start") is IEnumerator routine && component is MonoBehaviour mono) mono.StartCoroutine(routine);
            }
        }

        static void Broadcast(string message)
        {
            for (int i = 0, count = components.Count; i < count; i++)
            {
                var component = components[i];
                if (component.live && component.started && !component.destroyed) Send(component, message);
            }
        }

        static void ResumeCoroutines(Coroutine.Phase phase)
        {
            foreach (var coroutine in coroutines.ToArray())
                if (!coroutine.finished && coroutine.IsReady(phase)) coroutine.Step();
        }

        /// <summary>Destroys every object (also the kept ones) and clears the loop's state.</summary>
        internal static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transformValue.parentValue == null) DestroyNow(go);
            // What an OnDestroy made meanwhile (a singleton's Instance) goes too, without messages.
            foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingAwake.Clear();
            deferDepth = assetDepth = frameDepth = fixedSteps = 0;
            fixedAccumulator = 0f;
        }
    }
}
