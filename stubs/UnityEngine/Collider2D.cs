// Stand-in for Unity's 2D colliders: box, circle, capsule and polygon shapes, all tested by their bounds.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        private static int _nextId;

        /// <summary>Identity for the physics pair tables (not serialized, so a clone gets its own).</summary>
        internal readonly int id = ++_nextId;

        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The shape's corners in local space (offset included).</summary>
        internal virtual Vector2[] LocalCorners() => Box(offset, Vector2.zero);

        internal static Vector2[] Box(Vector2 centre, Vector2 size)
        {
            var h = size * 0.5f;
            return new[]
            {
                new Vector2(centre.x - h.x, centre.y - h.y), new Vector2(centre.x + h.x, centre.y - h.y),
                new Vector2(centre.x + h.x, centre.y + h.y), new Vector2(centre.x - h.x, centre.y + h.y),
            };
        }

        /// <summary>World-space axis-aligned box of the shape; z size 0.</summary>
        public virtual Bounds bounds
        {
            get
            {
                var t = transform;
                var corners = LocalCorners();
                if (corners.Length == 0) return new Bounds(t.position, Vector3.zero);
                float minX = float.PositiveInfinity, minY = float.PositiveInfinity;
                float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;
                foreach (var c in corners)
                {
                    var p = t.TransformPoint(new Vector3(c.x, c.y, 0));
                    minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x);
                    minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
                }
                return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, t.position.z),
                    new Vector3(maxX - minX, maxY - minY, 0));
            }
        }

        /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = (Rigidbody2D)t.gameObject.GetComponent(typeof(Rigidbody2D));
                    if (rb) return rb;
                }
                return null;
            }
        }

        /// <summary>Live colliders whose bounds overlap this one's, filtered; returns how many were written.</summary>
        public int OverlapCollider(ContactFilter2D filter, Collider2D[] results) => Physics2D.Overlap(this, filter, results);

        /// <summary>The colliders this one touched at the last physics step, triggers included.</summary>
        public int GetContacts(Collider2D[] results) => Physics2D.Contacts(this, results);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2[] LocalCorners() => Box(offset, size);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2[] LocalCorners() => Box(offset, new Vector2(radius * 2f, radius * 2f));

        /// <summary>A circle stays round: its radius scales by the larger axis of the scale, whatever the rotation.</summary>
        public override Bounds bounds
        {
            get
            {
                var t = transform;
                var s = t.lossyScale;
                float r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                var c = t.TransformPoint(new Vector3(offset.x, offset.y, 0));
                return new Bounds(new Vector3(c.x, c.y, t.position.z), new Vector3(r * 2f, r * 2f, 0));
            }
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1f);

        internal override Vector2[] LocalCorners() => Box(offset, size);
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f),
        };

        internal override Vector2[] LocalCorners()
        {
            if (points == null) return new Vector2[0];
            var result = new Vector2[points.Length];
            for (int i = 0; i < points.Length; i++) result[i] = points[i] + offset;
            return result;
        }
    }
}
