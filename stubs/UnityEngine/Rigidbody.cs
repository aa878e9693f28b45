// Stand-in of the Unity engine: Rigidbody, moved by the plain physics step (gravity, velocity, forces, solid boxes), and CharacterJoint.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Rigidbody : Component {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true;
        bool kinematic;
        public bool isKinematic {
            get { return kinematic; }
            set { if (destroyed) throw new MissingReferenceException("The object of type 'Rigidbody' has been destroyed but you are still trying to access it."); kinematic = value; }
        }
        public RigidbodyConstraints constraints;
        internal Vector3 acceleration, impulse;

        public Rigidbody() { all.Add(this); }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// Forces wait for the next physics step, as in Unity; a kinematic body ignores them.
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) {
            if (isKinematic) return;
            switch (mode) {
                case ForceMode.Force: acceleration += force / mass; break;
                case ForceMode.Acceleration: acceleration += force; break;
                case ForceMode.Impulse: impulse += force / mass; break;
                default: impulse += force; break;
            }
        }
        /// No spin here: only the push through the centre is kept.
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
        public void AddTorque(Vector3 torque) { if (!isKinematic) angularVelocity += torque * Time.fixedDeltaTime / mass; }
        public void WakeUp() { }

        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            RaycastHit[] hits = SweepTestAll(direction, maxDistance, queryTriggerInteraction);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        /// The body's solid boxes swept along the direction; nearest first, one hit per collider.
        public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance = Mathf.Infinity, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) {
            var nearest = new Dictionary<Collider, RaycastHit>();
            foreach (Collider own in Solids())
                foreach (RaycastHit h in Physics.Sweep(own.bounds, direction, maxDistance, queryTriggerInteraction, this))
                    if (!nearest.TryGetValue(h.collider, out RaycastHit o) || h.distance < o.distance) nearest[h.collider] = h;
            return nearest.Values.OrderBy(h => h.distance).ToArray();
        }

        /// Its own colliders and its children's, which it never meets.
        internal bool Owns(Collider c) { return c.transform.IsChildOf(transform); }
        internal IEnumerable<Collider> Solids() {
            return gameObject.GetComponentsInChildren<Collider>().Where(c => c.live && !c.isTrigger && c.attachedRigidbody == this);
        }
    }

    /// A holder of the body it links to: no joints are simulated.
    public class CharacterJoint : Component {
        public Rigidbody connectedBody;
    }
}
