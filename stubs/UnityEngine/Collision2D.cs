// Stand-in for Unity's Collision2D and ContactPoint2D: what OnCollision*2D messages carry.
namespace UnityEngine
{
    public class Collision2D
    {
        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; internal set; }

        /// <summary>This object's collider.</summary>
        public Collider2D otherCollider { get; internal set; }

        /// <summary>The other object's body, or null.</summary>
        public Rigidbody2D rigidbody { get; internal set; }

        public GameObject gameObject => collider?.gameObject;

        public Transform transform => collider?.transform;

        public ContactPoint2D[] contacts { get; internal set; } = new ContactPoint2D[0];

        public int contactCount => contacts.Length;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }

        /// <summary>Points away from the other collider, towards this one.</summary>
        public Vector2 normal { get; internal set; }

        public Collider2D collider { get; internal set; }

        public Collider2D otherCollider { get; internal set; }
    }
}
