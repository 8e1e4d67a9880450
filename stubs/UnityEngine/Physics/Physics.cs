// Stand-in for the Unity engine: Physics, a plain step that moves rigidbodies and sends trigger
// enter/exit messages for overlapping spheres (no contacts, no ground).
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        static readonly HashSet<(Collider, Collider)> overlapping = new HashSet<(Collider, Collider)>(new UnorderedPairComparer());

        // Called by the engine loop after each FixedUpdate pass.
        public static void Simulate(float step)
        {
            foreach (var body in Object.FindObjectsOfType<Rigidbody>())
                body.Step(step);

            var spheres = new List<(Collider collider, Vector3 center, float radius, Rigidbody body)>();
            foreach (var collider in Object.FindObjectsOfType<Collider>())
                if (collider.enabled && collider.gameObject.activeInHierarchy && collider.TryGetSphere(out var center, out var radius))
                    spheres.Add((collider, center, radius, collider.GetComponentInParent<Rigidbody>()));

            var current = new HashSet<(Collider, Collider)>(new UnorderedPairComparer());
            // Every overlapping pair gets messages here, unlike Unity, which needs one collider to
            // be a trigger and one to have a rigidbody.
            for (int i = 0; i < spheres.Count; i++)
                for (int j = i + 1; j < spheres.Count; j++)
                {
                    // As in Unity, colliders of one rigidbody do not touch each other.
                    if (spheres[i].body != null && spheres[i].body == spheres[j].body)
                        continue;
                    float reach = spheres[i].radius + spheres[j].radius;
                    if ((spheres[i].center - spheres[j].center).sqrMagnitude > reach * reach)
                        continue;
                    var pair = (spheres[i].collider, spheres[j].collider);
                    current.Add(pair);
                    // No OnTriggerStay is sent here; Unity sends it on each step while a pair
                    // overlaps.
                    if (overlapping.Add(pair))
                        SendBoth("OnTriggerEnter", pair);
                }

            foreach (var pair in new List<(Collider, Collider)>(overlapping))
                if (!current.Contains(pair))
                {
                    overlapping.Remove(pair);
                    SendBoth("OnTriggerExit", pair);
                }
        }

        class UnorderedPairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public bool Equals((Collider, Collider) a, (Collider, Collider) b)
            {
                return ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2) || ReferenceEquals(a.Item1, b.Item2) && ReferenceEquals(a.Item2, b.Item1);
            }

            public int GetHashCode((Collider, Collider) pair)
            {
                return RuntimeHelpers.GetHashCode(pair.Item1) ^ RuntimeHelpers.GetHashCode(pair.Item2);
            }
        }

        static void SendBoth(string message, (Collider first, Collider second) pair)
        {
            Send(message, pair.first, pair.second);
            Send(message, pair.second, pair.first);
        }

        static void Send(string message, Collider receiver, Collider other)
        {
            if (receiver == null || other == null)
                return;
            // Only scripts on the collider's own object hear the message; Unity also tells the
            // object holding the attached rigidbody.
            foreach (var behaviour in receiver.GetComponents<MonoBehaviour>())
            {
                for (var type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider) }, null);
                    if (method == null)
                        continue;
                    try { method.Invoke(behaviour, new object[] { other }); }
                    catch (TargetInvocationException exception) { Debug.LogError(exception.InnerException); }
                    break;
                }
            }
        }
    }
}
