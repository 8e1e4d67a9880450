namespace Extensions.UnityEngine
{
    using global::System.Collections.Generic;

    using global::UnityEngine;

    public static class TransformExtensions
    {
        /// <summary>
        /// Destroys every child object; as with Object.Destroy they go at the end of the frame.
        /// </summary>
        public static void DestroyChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// The component T of each direct child in child order; children without one are skipped.
        /// </summary>
        public static T[] ChildrenAsComponents<T>(this Transform transform) where T : Component
        {
            var components = new List<T>(transform.childCount);
            for (int i = 0; i < transform.childCount; i++)
            {
                var component = transform.GetChild(i).GetComponent<T>();
                if (component != null)
                {
                    components.Add(component);
                }
            }
            return components.ToArray();
        }

        /// <summary>
        /// Moves along one axis, of the object itself (Space.Self) or of the world.
        /// </summary>
        public static void TranslateByAxis(this Transform transform, TransformAxis axis, float distance, Space relativeTo)
        {
            var direction = axis == TransformAxis.X ? Vector3.right : axis == TransformAxis.Y ? Vector3.up : Vector3.forward;
            if (relativeTo == Space.Self)
            {
                direction = transform.TransformDirection(direction);
            }
            transform.position += direction * distance;
        }

        /// <summary>
        /// Sets both horizontal anchors, so the element sits at that fraction of its parent's width.
        /// </summary>
        public static void SetAnchorX(this RectTransform rectTransform, float x)
        {
            rectTransform.anchorMin = new Vector2(x, rectTransform.anchorMin.y);
            rectTransform.anchorMax = new Vector2(x, rectTransform.anchorMax.y);
        }
    }
}
