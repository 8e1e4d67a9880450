// Stand-in for the Unity engine: Rigidbody (mass 1, no gravity), moved by Physics.Simulate at each fixed step.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        Vector3 accumulatedAcceleration;

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                // With no mass here, Force acts as Acceleration and Impulse as VelocityChange, as
                // in Unity at its default mass of 1.
                case ForceMode.Acceleration: accumulatedAcceleration += force; break;
                case ForceMode.Impulse:
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        internal void Step(float step)
        {
            velocity = (velocity + accumulatedAcceleration * step) * (1f / (1f + drag * step));
            accumulatedAcceleration = Vector3.zero;
            transform.position += velocity * step;
        }
    }
}
