// Stand-in for the Unity engine: animator controller assets (named states with a trigger, a length
// and StateMachineBehaviour type names; clip names), AnimatorOverrideController and AnimationClip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class AnimatorStateDefinition
    {
        public string name;
        public string trigger;
        public float length;
        public List<string> behaviours = new List<string>();
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] List<AnimatorStateDefinition> states = new List<AnimatorStateDefinition>();
        [SerializeField] List<string> clips = new List<string>();
        AnimationClip[] clipInstances;

        protected RuntimeAnimatorController() { }

        internal virtual List<AnimatorStateDefinition> States { get { return states; } }

        public virtual AnimationClip[] animationClips
        {
            get
            {
                if (clipInstances == null)
                    clipInstances = clips.ConvertAll(clipName => new AnimationClip { name = clipName }).ToArray();
                return clipInstances;
            }
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        RuntimeAnimatorController controller;
        Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { this.controller = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; } }

        internal override List<AnimatorStateDefinition> States { get { return controller != null ? controller.States : new List<AnimatorStateDefinition>(); } }

        public override AnimationClip[] animationClips { get { return controller != null ? controller.animationClips : new AnimationClip[0]; } }

        public int overridesCount { get { return animationClips.Length; } }

        public AnimationClip this[AnimationClip originalClip]
        {
            get { return overrides.TryGetValue(originalClip, out var clip) ? clip : null; }
            set { overrides[originalClip] = value; }
        }

        public AnimationClip this[string name]
        {
            get { var original = Array.Find(animationClips, clip => clip.name == name); return original == null ? null : this[original]; }
            set { var original = Array.Find(animationClips, clip => clip.name == name); if (original != null) this[original] = value; }
        }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (var clip in animationClips)
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(clip, this[clip]));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var pair in overrides)
                if (pair.Key != null)
                    this[pair.Key] = pair.Value;
        }
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// length is a writable field in this stub, whereas Unity's AnimationClip.length is a
        /// read-only property.
        /// </summary>
        public float length;
    }
}
