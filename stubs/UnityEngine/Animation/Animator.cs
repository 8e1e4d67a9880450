// Stand-in for the Unity engine: Animator, keeping parameters and playing named states of its
// controller for their length, with their StateMachineBehaviours (no poses are computed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        List<string> triggers = new List<string>();
        Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        Dictionary<string, List<StateMachineBehaviour>> stateBehaviours = new Dictionary<string, List<StateMachineBehaviour>>();
        AnimatorStateDefinition currentState;
        float stateTime;
        public float speed = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; }
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        /// <summary>
        /// Unknown names quietly give 0 or false here, while Unity returns the same but also logs
        /// that the parameter does not exist.
        /// </summary>
        public float GetFloat(string name) { return floats.TryGetValue(name, out var value) ? value : 0f; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var value) && value; }
        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }
        /// <summary>
        /// Layer weights are kept but never used, and every behaviour callback gets layer 0.
        /// </summary>
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        AnimatorStateInfo StateInfo()
        {
            return new AnimatorStateInfo(currentState.name, currentState.length, currentState.length > 0f ? stateTime / currentState.length : 0f);
        }

        AnimatorStateDefinition FindState(Predicate<AnimatorStateDefinition> match)
        {
            return controller == null ? null : controller.States.Find(match);
        }

        void EnterState(AnimatorStateDefinition state)
        {
            if (state == null)
                return;
            ExitState();
            currentState = state;
            stateTime = 0f;
            foreach (var behaviour in Behaviours(state))
                behaviour.OnStateEnter(this, StateInfo(), 0);
        }

        void ExitState()
        {
            if (currentState == null)
                return;
            var info = StateInfo();
            var state = currentState;
            currentState = null;
            foreach (var behaviour in Behaviours(state))
                behaviour.OnStateExit(this, info, 0);
        }

        // Each animator gets its own instances of a state's behaviours, made when first entered.
        List<StateMachineBehaviour> Behaviours(AnimatorStateDefinition state)
        {
            if (!stateBehaviours.TryGetValue(state.name, out var list))
            {
                list = new List<StateMachineBehaviour>();
                foreach (var typeName in state.behaviours)
                {
                    var type = typeof(Animator).Assembly.GetType(typeName);
                    foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                        type = type ?? assembly.GetType(typeName);
                    if (type != null)
                        list.Add((StateMachineBehaviour)ScriptableObject.CreateInstance(type));
                    else
                        Debug.LogWarning("Animator: unknown StateMachineBehaviour " + typeName);
                }
                stateBehaviours[state.name] = list;
            }
            return list;
        }

        void Step(float deltaTime)
        {
            foreach (var trigger in new List<string>(triggers))
            {
                // A state is entered only by the trigger it names, and bools and floats never
                // cause a transition, unlike Unity's conditions.
                var state = FindState(candidate => candidate.trigger == trigger);
                if (state == null)
                    continue;
                triggers.Remove(trigger);
                EnterState(state);
            }
            if (currentState == null)
                return;
            stateTime += deltaTime * speed;
            foreach (var behaviour in Behaviours(currentState))
            {
                behaviour.OnStateUpdate(this, StateInfo(), 0);
                if (currentState == null)
                    return;
            }
            // When it reaches its length a state is left with nothing after it, so the animator
            // idles until a trigger, while Unity would loop, hold or transition.
            if (stateTime >= currentState.length)
                ExitState();
        }

        // Called by the engine loop once per frame, after Update.
        internal static void StepAll(float deltaTime)
        {
            foreach (var animator in Object.FindObjectsOfType<Animator>())
                if (animator != null && animator.enabled && animator.gameObject.activeInHierarchy)
                    animator.Step(deltaTime);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            this.name = name;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }
        public float normalizedTime { get; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
