// Stand-in of the Unity engine: plain physics over world boxes (queries, the fixed step, trigger and collision messages) and its value types.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags]
    public enum RigidbodyConstraints {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>
    /// Unlike Unity's PhysicMaterial, this one has no friction or bounciness, and the simulation in
    /// this stub never reads a material.
    /// </summary>
    public class PhysicMaterial : Object {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    /// <summary>
    /// Only the raw mask and its int conversions exist here; Unity's LayerMask also offers GetMask,
    /// NameToLayer and LayerToName.
    /// </summary>
    public struct LayerMask {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
    }

    public struct RaycastHit {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    /// One side of a touch: collider is the other one.
    public class Collision {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : collider.transform; } }
        public GameObject gameObject { get { return transform.gameObject; } }
    }

    public static class Physics {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float contactOffset = 0.01f, touch = 1e-4f;
        // The pairs that touched after the last step: true for a trigger pair, false for a collision.
        static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return First(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return First(Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction);
        }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, queryTriggerInteraction).Length > 0;
        }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            return Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction);
        }

        static bool First(RaycastHit[] hits, out RaycastHit hitInfo) {
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        /// The colliders that take part now: enabled, on an active object.
        internal static List<Collider> Live() {
            Collider.all.RemoveAll(c => c.destroyed);
            return Collider.all.Where(c => c.live).ToList();
        }
        /// <summary>
        /// UseGlobal acts as Collide here, since only Ignore drops triggers; Unity resolves
        /// UseGlobal through Physics.queriesHitTriggers, a setting this stub does not have.
        /// </summary>
        static bool Admits(Collider c, int layerMask, QueryTriggerInteraction q) {
            return (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);
        }

        /// A ray (radius 0) or a sphere (the ray against each box grown by the radius); nearest first.
        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction q) {
            // Every collider counts as its world bounds box, so a sphere or capsule is hit on its
            // box's face and the normal always lies along one axis, unlike Unity, which uses the
            // real shape and its surface normal.
            var hits = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            foreach (Collider c in Live()) {
                if (!Admits(c, layerMask, q)) continue;
                Bounds b = c.bounds, grown = b;
                grown.Expand(radius * 2f);
                if (Enter(origin, d, grown, out float t, out int axis) && t <= maxDistance)
                    hits.Add(Hit(c, radius > 0f ? b.ClosestPoint(origin + d * t) : origin + d * t, d, axis, t));
            }
            // Unity makes no promise about the order of the All results, so sorting by distance is
            // this stub's own behaviour.
            return hits.OrderBy(h => h.distance).ToArray();
        }

        /// A box moved along the direction against every box but the body's own; the point is the middle of where they meet.
        internal static IEnumerable<RaycastHit> Sweep(Bounds box, Vector3 direction, float maxDistance, QueryTriggerInteraction q, Rigidbody self) {
            Vector3 d = direction.normalized;
            foreach (Collider c in Live()) {
                if (self.Owns(c) || !Admits(c, AllLayers, q)) continue;
                Bounds b = c.bounds;
                if (!Enter(box.center, d, new Bounds(b.center, b.size + box.size), out float t, out int axis) || t > maxDistance) continue;
                Vector3 lo = box.min + d * t, hi = box.max + d * t, p = Vector3.zero;
                for (int i = 0; i < 3; i++) p[i] = (Math.Max(lo[i], b.min[i]) + Math.Min(hi[i], b.max[i])) * 0.5f;
                p[axis] = d[axis] > 0f ? b.min[axis] : b.max[axis];
                yield return Hit(c, p, d, axis, t);
            }
        }

        /// Slab test: where the ray enters the box, and across which axis. A ray starting inside hits nothing, as in Unity.
        static bool Enter(Vector3 o, Vector3 d, Bounds b, out float t, out int axis) {
            Vector3 lo = b.min, hi = b.max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            t = 0f; axis = 0;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-9f) {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float a = (lo[i] - o[i]) / d[i], c = (hi[i] - o[i]) / d[i];
                if (a > c) { float s = a; a = c; c = s; }
                if (a > near) { near = a; axis = i; }
                if (c < far) far = c;
            }
            if (near > far || near < 0f) return false;
            t = near;
            return true;
        }
        static RaycastHit Hit(Collider c, Vector3 point, Vector3 d, int axis, float t) {
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            return new RaycastHit { collider = c, point = point, normal = n, distance = t };
        }

        /// One fixed step: bodies fall and move, stopping at solid boxes; then the touch messages.
        public static void Simulate(float step) {
            // Unlike Unity's step, bodies only move in straight lines here: rotation, angular
            // velocity, mass, friction and bounce play no part, and boxes that already overlap are
            // never pushed apart.
            List<Collider> live = Live();
            var boxes = live.ToDictionary(c => c, c => c.bounds);
            var bodyOf = live.ToDictionary(c => c, c => c.attachedRigidbody);
            var before = new Dictionary<Rigidbody, Vector3>();
            Rigidbody.all.RemoveAll(r => r.destroyed);
            foreach (Rigidbody body in Rigidbody.all.ToArray()) {
                if (body.isKinematic || body.gameObjectOf.isAsset || !body.gameObjectOf.activeInHierarchy) continue;
                before[body] = body.velocity;
                Move(body, step, live, boxes);
            }

            var now = new Dictionary<(Collider, Collider), bool>();
            foreach (Collider a in live) {
                Rigidbody ra = bodyOf[a];
                if (ra == null) continue;
                foreach (Collider b in live) {
                    if (b == a || bodyOf[b] == ra) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && (ra.isKinematic || ra.Owns(b))) continue;
                    if (!Overlap(boxes[a], boxes[b], trigger ? 0f : contactOffset)) continue;
                    now[a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a)] = trigger;
                }
            }
            Dictionary<(Collider, Collider), bool> was = touching;
            touching = now;
            foreach (var p in was) if (!now.TryGetValue(p.Key, out bool kind) || kind != p.Value) Notify(p.Key, p.Value, "Exit", boxes, before);
            foreach (var p in now) Notify(p.Key, p.Value, was.TryGetValue(p.Key, out bool kind) && kind == p.Value ? "Stay" : "Enter", boxes, before);
        }

        /// Velocity moves the body axis by axis; a solid box in the way stops it there and zeroes that axis.
        static void Move(Rigidbody body, float step, List<Collider> live, Dictionary<Collider, Bounds> boxes) {
            Vector3 v = body.velocity + body.acceleration * step + body.impulse;
            body.acceleration = body.impulse = Vector3.zero;
            if (body.useGravity) v += gravity * step;
            if (body.drag > 0f) v *= 1f / (1f + body.drag * step);
            List<Collider> own = body.Solids().Where(boxes.ContainsKey).ToList();
            for (int i = 0; i < 3; i++) {
                if ((body.constraints & (RigidbodyConstraints)(2 << i)) != 0) v[i] = 0f;
                float delta = v[i] * step, allowed = delta;
                if (delta == 0f) continue;
                if (own.Count > 0) {
                    Bounds box = boxes[own[0]];
                    foreach (Collider c in own) box.Encapsulate(boxes[c]);
                    int j = (i + 1) % 3, k = (i + 2) % 3;
                    foreach (Collider c in live) {
                        if (c.isTrigger || body.Owns(c)) continue;
                        Bounds b = boxes[c];
                        if (box.max[j] <= b.min[j] + touch || box.min[j] >= b.max[j] - touch || box.max[k] <= b.min[k] + touch || box.min[k] >= b.max[k] - touch) continue;
                        if (delta > 0f && b.min[i] >= box.max[i] - touch) allowed = Math.Min(allowed, Math.Max(b.min[i] - box.max[i], 0f));
                        else if (delta < 0f && b.max[i] <= box.min[i] + touch) allowed = Math.Max(allowed, Math.Min(b.max[i] - box.min[i], 0f));
                    }
                }
                if (allowed != delta) v[i] = 0f;
                Vector3 shift = Vector3.zero;
                shift[i] = allowed;
                body.transform.position += shift;
                foreach (Collider c in own) { Bounds b = boxes[c]; b.center += shift; boxes[c] = b; }
            }
            body.velocity = v;
        }

        static bool Overlap(Bounds a, Bounds b, float margin) {
            for (int i = 0; i < 3; i++) if (a.min[i] >= b.max[i] + margin || b.min[i] >= a.max[i] + margin) return false;
            return true;
        }

        /// The message to both sides: to the collider's object and, when its body is above it, to the body's object too.
        static void Notify((Collider, Collider) pair, bool trigger, string phase, Dictionary<Collider, Bounds> boxes, Dictionary<Rigidbody, Vector3> before) {
            Deliver(pair.Item1, pair.Item2, trigger, phase, boxes, before);
            Deliver(pair.Item2, pair.Item1, trigger, phase, boxes, before);
        }
        static void Deliver(Collider self, Collider other, bool trigger, string phase, Dictionary<Collider, Bounds> boxes, Dictionary<Rigidbody, Vector3> before) {
            if (self.destroyed || !self.gameObjectOf.activeInHierarchy) return;
            object arg = other;
            if (!trigger) {
                Bounds a = boxes.TryGetValue(self, out Bounds x) ? x : self.bounds, b = boxes.TryGetValue(other, out Bounds y) ? y : other.bounds;
                Vector3 lo = Vector3.zero, hi = Vector3.zero, normal = Vector3.zero;
                float least = float.PositiveInfinity;
                for (int i = 0; i < 3; i++) {
                    lo[i] = Math.Max(a.min[i], b.min[i]); hi[i] = Math.Min(a.max[i], b.max[i]);
                    if (hi[i] - lo[i] < least) { least = hi[i] - lo[i]; normal = Vector3.zero; normal[i] = a.center[i] >= b.center[i] ? 1f : -1f; }
                }
                // Unity may report several contact points for a touch; this stub always gives one,
                // the middle of the boxes' overlap.
                var contact = new ContactPoint { point = (lo + hi) * 0.5f, normal = normal, thisCollider = self, otherCollider = other };
                arg = new Collision { collider = other, relativeVelocity = VelocityOf(other, before) - VelocityOf(self, before), contacts = new[] { contact } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody r = self.attachedRigidbody;
            if (r != null && r.gameObject != self.gameObject && r.gameObject.activeInHierarchy) r.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
        static Vector3 VelocityOf(Collider c, Dictionary<Rigidbody, Vector3> before) {
            Rigidbody r = c.attachedRigidbody;
            return r != null && before.TryGetValue(r, out Vector3 v) ? v : Vector3.zero;
        }
    }
}
