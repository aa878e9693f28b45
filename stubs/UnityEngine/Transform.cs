// Stand-in of the Unity engine: the Transform hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable {
        internal Vector3 localPositionOf, localScaleOf = Vector3.one;
        internal Quaternion localRotationOf = Quaternion.identity;
        internal Transform parentOf;
        internal readonly List<Transform> children = new List<Transform>();
        public bool hasChanged { get; set; }

        void Changed() { hasChanged = true; }
        public Vector3 localPosition { get { return localPositionOf; } set { localPositionOf = value; Changed(); } }
        public Quaternion localRotation { get { return localRotationOf; } set { localRotationOf = value.normalized; Changed(); } }
        public Vector3 localScale { get { return localScaleOf; } set { localScaleOf = value; Changed(); } }
        public Vector3 localEulerAngles { get { return localRotationOf.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Matrix4x4 localToWorldMatrix {
            get {
                Matrix4x4 m = Matrix4x4.TRS(localPositionOf, localRotationOf, localScaleOf);
                return parentOf == null ? m : parentOf.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position {
            get { return parentOf == null ? localPositionOf : parentOf.TransformPoint(localPositionOf); }
            set { localPosition = parentOf == null ? value : parentOf.InverseTransformPoint(value); }
        }
        public Quaternion rotation {
            get { return parentOf == null ? localRotationOf : parentOf.rotation * localRotationOf; }
            set { localRotation = parentOf == null ? value : Quaternion.Inverse(parentOf.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale {
            get {
                Vector3 s = localScaleOf;
                // This multiplies local scales axis by axis and ignores rotation, whereas Unity
                // derives lossyScale from the full world matrix, so the two differ under a rotated
                // parent with uneven scale.
                return parentOf == null ? s : Vector3.Scale(parentOf.lossyScale, s);
            }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
        public Vector3 InverseTransformDirection(float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }
        public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }
        public Vector3 InverseTransformVector(Vector3 v) { return worldToLocalMatrix.MultiplyVector(v); }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo) {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Translate(Vector3 translation, Transform relativeTo) {
            position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
        }
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotationOf * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) {
            if (relativeTo == Space.Self) axis = TransformDirection(axis);
            rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle) {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
            Vector3 d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }

        public Transform parent { get { return parentOf; } set { SetParent(value, true); } }
        public Transform root { get { return parentOf == null ? this : parentOf.root; } }
        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, whereas Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays) {
            if (p == parentOf) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentOf?.children.Remove(this);
            parentOf = p;
            p?.children.Add(this);
            if (worldPositionStays) {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (p != null && gameObject.sceneOf != p.gameObject.sceneOf) gameObject.sceneOf = p.gameObject.sceneOf;
            Changed();
        }
        static float Div(float a, float b) { return b == 0f ? a : a / b; }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentOf) if (t == p) return true; return false; }

        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }
    }
}
