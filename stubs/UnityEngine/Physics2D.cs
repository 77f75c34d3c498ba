// Stand-in for Unity's 2D physics: the step (movement, push-out, contacts and their messages),
// raycasts, ignored pairs and layers, RaycastHit2D and ContactFilter2D. Shapes are tested by their bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        private enum Kind { None, Trigger, Collision }

        private sealed class Pair
        {
            public Collider2D a, b;
            public Rigidbody2D ra, rb;
            public Kind kind;
            public List<GameObject> aTargets, bTargets;
        }

        private static List<Pair> _pairs = new List<Pair>();
        private static Dictionary<(int, int), Pair> _index = new Dictionary<(int, int), Pair>();
        private static readonly HashSet<(int, int)> IgnoredPairs = new HashSet<(int, int)>();
        private static readonly int[] IgnoredLayers = new int[32];

        static Physics2D()
        {
            Engine.ResetHook += ResetState;
            ResetState();
        }

        private static void ResetState()
        {
            _pairs = new List<Pair>();
            _index = new Dictionary<(int, int), Pair>();
            IgnoredPairs.Clear();
            Array.Clear(IgnoredLayers, 0, IgnoredLayers.Length);
            IgnoreLayerCollision(LayerMask.NameToLayer("NoCollideWithWorld"), LayerMask.NameToLayer("World"));
        }

        /// <summary>
        /// The default mask here is every layer; Unity's default is DefaultRaycastLayers, which
        /// leaves out the Ignore Raycast layer.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            var dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (var c in LiveColliders())
            {
                if (!InMask(layerMask, c.gameObject.layer)) continue;
                if (!RayBox(origin, dir, c.bounds, out float t, out Vector2 normal)) continue;
                if (t > distance || t >= bestT) continue;
                bestT = t;
                best = new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t };
            }
            return best;
        }

        /// <summary>Every collider the ray meets within distance, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
        {
            var dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in LiveColliders())
            {
                if (!InMask(layerMask, c.gameObject.layer)) continue;
                if (!RayBox(origin, dir, c.bounds, out float t, out Vector2 normal) || t > distance) continue;
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        /// <summary>Makes the pair pass through each other (and stop touching) until called again with false.</summary>
        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return;
            if (ignore) IgnoredPairs.Add(Key(a, b));
            else IgnoredPairs.Remove(Key(a, b));
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            // Layers outside 0 to 31 are silently skipped in this stub; Unity throws for them.
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return;
            if (ignore)
            {
                IgnoredLayers[layer1] |= 1 << layer2;
                IgnoredLayers[layer2] |= 1 << layer1;
            }
            else
            {
                IgnoredLayers[layer1] &= ~(1 << layer2);
                IgnoredLayers[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) =>
            layer1 >= 0 && layer1 <= 31 && layer2 >= 0 && layer2 <= 31 && (IgnoredLayers[layer1] & (1 << layer2)) != 0;

        /// <summary>One fixed step: move bodies, push dynamic bodies out of solids, then update contacts and send messages.</summary>
        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in LiveBodies())
            {
                // No gravity or drag is applied in this stub; Unity adds gravity times
                // gravityScale to dynamic bodies each step.
                if (!body.isKinematic) body.velocity += body.force / Math.Max(body.mass, 1e-4f) * dt;
                body.force = Vector2.zero;
                var v = body.velocity;
                if (v.x == 0 && v.y == 0) continue;
                var p = body.transform.position;
                body.transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
            }

            var colliders = LiveColliders();
            var bodies = new Rigidbody2D[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) bodies[i] = colliders[i].attachedRigidbody;
            Resolve(colliders, bodies);
            UpdateContacts(colliders, bodies);
        }

        /// <summary>
        /// Only positions are pushed apart in this stub and the velocity into the solid is kept;
        /// Unity's solver also removes that velocity.
        /// </summary>
        private static void Resolve(List<Collider2D> colliders, Rigidbody2D[] bodies)
        {
            for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                Rigidbody2D ra = bodies[i], rb = bodies[j];
                if (a.isTrigger || b.isTrigger) continue;
                bool da = IsDynamic(ra), db = IsDynamic(rb);
                if (!da && !db) continue;
                if (SameBody(a, ra, b, rb) || Ignored(a, b)) continue;
                Bounds ba = a.bounds, bb = b.bounds;
                float ox = Math.Min(ba.max.x, bb.max.x) - Math.Max(ba.min.x, bb.min.x);
                float oy = Math.Min(ba.max.y, bb.max.y) - Math.Max(ba.min.y, bb.min.y);
                if (ox <= 0 || oy <= 0) continue;
                // The way out on each axis, past the far edge when one contains the other.
                ox = ba.center.x >= bb.center.x ? bb.max.x - ba.min.x : ba.max.x - bb.min.x;
                oy = ba.center.y >= bb.center.y ? bb.max.y - ba.min.y : ba.max.y - bb.min.y;
                var push = ox < oy
                    ? new Vector2(ba.center.x >= bb.center.x ? ox : -ox, 0)
                    : new Vector2(0, ba.center.y >= bb.center.y ? oy : -oy);
                if (da && db)
                {
                    // Shared by mass, as the solver does: the heavier body gives way less.
                    float share = rb.mass / Math.Max(ra.mass + rb.mass, 1e-4f);
                    Move(ra, push * share);
                    Move(rb, push * (share - 1));
                }
                else if (da) Move(ra, push);
                else Move(rb, -push);
            }
        }

        private static void Move(Rigidbody2D body, Vector2 delta)
        {
            var p = body.transform.position;
            body.transform.position = new Vector3(p.x + delta.x, p.y + delta.y, p.z);
        }

        private static void UpdateContacts(List<Collider2D> colliders, Rigidbody2D[] bodies)
        {
            var current = new List<Pair>();
            var index = new Dictionary<(int, int), Pair>();
            for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                Rigidbody2D ra = bodies[i], rb = bodies[j];
                if (SameBody(a, ra, b, rb) || Ignored(a, b)) continue;
                if (!Overlaps(a.bounds, b.bounds)) continue;
                Kind kind;
                if (a.isTrigger || b.isTrigger) kind = ra || rb ? Kind.Trigger : Kind.None;
                else kind = IsDynamic(ra) || IsDynamic(rb) ? Kind.Collision : Kind.None;
                var pair = new Pair
                {
                    a = a, b = b, ra = ra, rb = rb, kind = kind,
                    aTargets = Targets(a, ra), bTargets = Targets(b, rb),
                };
                current.Add(pair);
                index[Key(a, b)] = pair;
            }

            var previous = _pairs;
            var previousIndex = _index;
            _pairs = current;
            _index = index;

            foreach (var old in previous)
                if (!index.TryGetValue(Key(old.a, old.b), out var now) || now.kind != old.kind)
                    Send(old, "Exit");
            foreach (var pair in current)
            {
                bool stays = previousIndex.TryGetValue(Key(pair.a, pair.b), out var old) && old.kind == pair.kind;
                Send(pair, stays ? "Stay" : "Enter");
            }
        }

        private static List<GameObject> Targets(Collider2D c, Rigidbody2D body)
        {
            var list = new List<GameObject> { c.gameObject };
            if (body && !ReferenceEquals(body.gameObject, c.gameObject)) list.Add(body.gameObject);
            return list;
        }

        private static void Send(Pair pair, string phase)
        {
            if (pair.kind == Kind.Trigger)
            {
                string message = "OnTrigger" + phase + "2D";
                foreach (var go in pair.aTargets) Engine.SendMessage(go, message, pair.b);
                foreach (var go in pair.bTargets) Engine.SendMessage(go, message, pair.a);
            }
            else if (pair.kind == Kind.Collision)
            {
                string message = "OnCollision" + phase + "2D";
                bool exit = phase == "Exit";
                var forA = MakeCollision(pair.a, pair.b, pair.rb, exit);
                var forB = MakeCollision(pair.b, pair.a, pair.ra, exit);
                foreach (var go in pair.aTargets) Engine.SendMessage(go, message, forA);
                foreach (var go in pair.bTargets) Engine.SendMessage(go, message, forB);
            }
        }

        /// <summary>The Collision2D that `self`'s side receives: one contact at the middle of the overlap, none on exit.</summary>
        private static Collision2D MakeCollision(Collider2D self, Collider2D other, Rigidbody2D otherBody, bool exit)
        {
            var collision = new Collision2D { collider = other, otherCollider = self, rigidbody = otherBody };
            if (exit || !self || !other) return collision;
            Bounds bs = self.bounds, bo = other.bounds;
            float x0 = Math.Max(bs.min.x, bo.min.x), x1 = Math.Min(bs.max.x, bo.max.x);
            float y0 = Math.Max(bs.min.y, bo.min.y), y1 = Math.Min(bs.max.y, bo.max.y);
            var normal = x1 - x0 < y1 - y0
                ? new Vector2(bs.center.x >= bo.center.x ? 1 : -1, 0)
                : new Vector2(0, bs.center.y >= bo.center.y ? 1 : -1);
            collision.contacts = new[]
            {
                new ContactPoint2D
                {
                    point = new Vector2((x0 + x1) * 0.5f, (y0 + y1) * 0.5f), normal = normal,
                    collider = other, otherCollider = self,
                },
            };
            return collision;
        }

        internal static int Overlap(Collider2D self, ContactFilter2D filter, Collider2D[] results)
        {
            if (results == null || !self || !self.isActiveAndEnabled) return 0;
            var mine = self.bounds;
            int n = 0;
            foreach (var c in LiveColliders())
            {
                if (n >= results.Length) break;
                if (ReferenceEquals(c, self)) continue;
                if (!filter.useTriggers && c.isTrigger) continue;
                if (filter.useLayerMask && !InMask(filter.layerMask.value, c.gameObject.layer)) continue;
                if (!Overlaps(mine, c.bounds)) continue;
                results[n++] = c;
            }
            return n;
        }

        internal static int Contacts(Collider2D self, Collider2D[] results)
        {
            if (results == null) return 0;
            int n = 0;
            foreach (var pair in _pairs)
            {
                if (n >= results.Length) break;
                Collider2D other = ReferenceEquals(pair.a, self) ? pair.b : ReferenceEquals(pair.b, self) ? pair.a : null;
                // Every overlapping pair counts here, even two colliders without a body or two
                // kinematic bodies, which Unity reports no contact for.
                if (other) results[n++] = other;
            }
            return n;
        }

        private static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (var go in Engine.SceneObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Collider2D col && col.isActiveAndEnabled) list.Add(col);
            }
            return list;
        }

        private static List<Rigidbody2D> LiveBodies()
        {
            var list = new List<Rigidbody2D>();
            foreach (var go in Engine.SceneObjects.ToArray())
            {
                if (!go || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Rigidbody2D rb && rb) list.Add(rb);
            }
            return list;
        }

        private static (int, int) Key(Collider2D a, Collider2D b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);

        private static bool IsDynamic(Rigidbody2D body) => body && !body.isKinematic;

        /// <summary>Colliders on one object, or on one body, never touch each other.</summary>
        private static bool SameBody(Collider2D a, Rigidbody2D ra, Collider2D b, Rigidbody2D rb) =>
            ReferenceEquals(a.gameObject, b.gameObject) || (ra && ReferenceEquals(ra, rb));

        private static bool Ignored(Collider2D a, Collider2D b) =>
            IgnoredPairs.Contains(Key(a, b)) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);

        private static bool InMask(int mask, int layer) => layer >= 0 && layer <= 31 && (mask & (1 << layer)) != 0;

        /// <summary>2D overlap of two boxes, touching included; z is ignored.</summary>
        private static bool Overlaps(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;

        /// <summary>Where a ray first meets a box (slab test); a ray starting inside meets it at 0, facing back along the ray.</summary>
        private static bool RayBox(Vector2 origin, Vector2 dir, Bounds box, out float t, out Vector2 normal)
        {
            t = 0;
            normal = Vector2.zero;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 entry = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y;
                float d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? box.min.x : box.min.y;
                float hi = axis == 0 ? box.max.x : box.max.y;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                float side = d > 0 ? -1 : 1;
                if (t1 > tMin)
                {
                    tMin = t1;
                    entry = axis == 0 ? new Vector2(side, 0) : new Vector2(0, side);
                }
                tMax = Math.Min(tMax, t2);
            }
            if (tMax < tMin || tMax < 0) return false;
            if (tMin < 0)
            {
                normal = -dir;
                return true;
            }
            t = tMin;
            normal = entry;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public Transform transform => collider ? collider.transform : null;

        /// <summary>True when the ray hit something.</summary>
        public static implicit operator bool(RaycastHit2D hit) => hit.collider;
    }

    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        /// <summary>Turns filtering off: triggers count and the layer mask is cleared.</summary>
        public ContactFilter2D NoFilter()
        {
            useTriggers = true;
            useLayerMask = false;
            layerMask = -1;
            return this;
        }

        public void SetLayerMask(LayerMask mask)
        {
            layerMask = mask;
            useLayerMask = true;
        }
    }
}
