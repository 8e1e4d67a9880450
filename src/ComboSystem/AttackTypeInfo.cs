/*
 * Serializable bundle of one attack's animation clip, timing, stamina cost and damage, so Unity
 * can store it inside assets.
 */
using UnityEngine;

namespace ComboSystem
{
    [System.Serializable]
    public class AttackTypeInfo
    {
        [SerializeField]
        public AnimationClip clip;
        public float delay;
        public float duration;
        public float comboTime;
        public float staminaCost;
        public float damage;

        /// <summary>
        /// Leaves every number 0 and the clip null.
        /// </summary>
        public AttackTypeInfo()
        {
        }

        public AttackTypeInfo(AnimationClip clip, float delay, float duration, float comboTime, float staminaCost, float damage)
        {
            this.clip = clip;
            this.delay = delay;
            this.duration = duration;
            this.comboTime = comboTime;
            this.staminaCost = staminaCost;
            this.damage = damage;
        }
    }
}
