// Stand-in for the Unity engine: Collider and SphereCollider (trigger spheres only).
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        /// <summary>
        /// Non-sphere colliders report no sphere, so they never trigger here; Unity tests them by
        /// their own shapes.
        /// </summary>
        internal virtual bool TryGetSphere(out Vector3 worldCenter, out float worldRadius)
        {
            worldCenter = Vector3.zero;
            worldRadius = 0f;
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override bool TryGetSphere(out Vector3 worldCenter, out float worldRadius)
        {
            Vector3 scale = transform.lossyScale;
            worldCenter = transform.TransformPoint(center);
            worldRadius = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            return true;
        }
    }
}
