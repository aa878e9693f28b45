// Stand-in of the Unity engine: the base of every engine object, Unity's null, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        string objectName;
        internal bool destroyed;
        public virtual string name { get { return objectName; } set { objectName = value; } }

        /// <summary>
        /// RuntimeHelpers.GetHashCode can give two live objects the same value, so unlike Unity,
        /// whose instance IDs are unique among loaded objects, this ID and the hash built on it may
        /// collide.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override int GetHashCode() { return GetInstanceID(); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Clone(original, parent, true, position, rotation); }
        public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, true, position, rotation); }

        static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation) {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.CloneAsset();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = PlayerLoop.Deferred(() => {
                GameObject c = source.CloneHierarchy(map);
                c.name = source.name + "(Clone)";
                c.CopyFieldsFrom(source, map);
                if (parent != null) c.transform.SetParent(parent, worldStays);
                if (position.HasValue) c.transform.position = position.Value;
                if (rotation.HasValue) c.transform.rotation = rotation.Value;
                PlayerLoop.Activate(c);
                return c;
            });
            return original is GameObject ? copy : (Object)map[original];
        }

        protected virtual Object CloneAsset() {
            // MemberwiseClone leaves reference fields such as lists and arrays shared between the
            // copy and the original, whereas Unity copies an asset's serialized data, so its clone
            // gets its own.
            var c = (Object)MemberwiseClone();
            c.name = name + "(Clone)";
            return c;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            PlayerLoop.ScheduleDestroy(obj, t);
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.persistent = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type) {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.all.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { T o = new T(); GameObject.InitSerialized(o, 0); return o; }
    }
}
