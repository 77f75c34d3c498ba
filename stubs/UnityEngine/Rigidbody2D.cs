// Stand-in for Unity's Rigidbody2D: moves by its velocity and accumulated forces; no gravity, no drag.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        internal Vector2 force;

        public bool isKinematic;
        public float mass = 1f;

        public Vector2 velocity { get; set; }

        /// <summary>Accumulates a force, applied at the next physics step as force / mass * dt.</summary>
        public void AddForce(Vector2 force) => this.force += force;
    }
}
