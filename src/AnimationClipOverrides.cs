/*
 * A list of original-to-override clip pairs, the shape AnimatorOverrideController.GetOverrides
 * fills, with access by original clip name.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
{
    public AnimationClipOverrides(int capacity) : base(capacity) { }

    public AnimationClip this[string name]
    {
        // An unknown name makes Find return a default pair, so the getter yields null and the
        // setter changes nothing.
        get { return this.Find(entry => entry.Key.name.Equals(name)).Value; }
        set
        {
            int index = this.FindIndex(entry => entry.Key.name.Equals(name));
            if (index != -1)
                this[index] = new KeyValuePair<AnimationClip, AnimationClip>(this[index].Key, value);
        }
    }
}
