// Stand-in of the Unity engine: the colliders, each a world axis-aligned box (its bounds) for the plain physics.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider : Component {
        internal static readonly List<Collider> all = new List<Collider>();
        public bool enabled = true;
        public bool isTrigger;
        PhysicMaterial shared;

        public Collider() { all.Add(this); }

        public PhysicMaterial material { get { return shared; } set { shared = value; } }
        public PhysicMaterial sharedMaterial { get { return shared; } set { shared = value; } }

        /// The nearest Rigidbody on this object or above it, whether active or not.
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }

        public Bounds bounds { get { return World(); } }
        /// A unit box through the transform (a mesh collider here).
        internal virtual Bounds World() { return Box(transform.localToWorldMatrix, Vector3.zero, Vector3.one); }

        /// Whether this collider takes part in the physics now.
        internal bool live { get { return enabled && !destroyed && !gameObjectOf.isAsset && gameObjectOf.activeInHierarchy; } }

        internal static Bounds Box(Matrix4x4 m, Vector3 center, Vector3 size) {
            Vector3 e = size * 0.5f;
            var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
        internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// Added to an object with a mesh, the box fits the mesh as in Unity.
        internal override void OnAdded() {
            MeshFilter f = GetComponent<MeshFilter>();
            if (f != null && f.sharedMesh != null && f.sharedMesh.bounds.size != Vector3.zero) { center = f.sharedMesh.bounds.center; size = f.sharedMesh.bounds.size; }
        }
        internal override Bounds World() { return Box(transform.localToWorldMatrix, center, size); }
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Bounds World() {
            Vector3 s = Abs(transform.lossyScale);
            float r = radius * Math.Max(s.x, Math.Max(s.y, s.z));
            return new Bounds(transform.TransformPoint(center), Vector3.one * 2f * r);
        }
    }

    public class CapsuleCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        /// The box around the capsule's two end spheres, scaled as Unity scales a capsule.
        internal override Bounds World() {
            Vector3 s = Abs(transform.lossyScale), axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * Math.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Math.Max(height * s[direction] * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center), up = transform.rotation * axis * half;
            var b = new Bounds(c + up, Vector3.one * 2f * r);
            b.Encapsulate(new Bounds(c - up, Vector3.one * 2f * r));
            return b;
        }
    }

    public class MeshCollider : Collider { }
}
