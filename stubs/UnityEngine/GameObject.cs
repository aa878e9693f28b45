// Stand-in of the Unity engine: GameObject, its components, activation and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent, isAsset;
        bool active = true;
        internal Scene sceneOf;
        /// <summary>
        /// Any value is kept; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string is accepted; setting a tag that is not defined throws a UnityException in
        /// Unity.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] types) {
            this.name = name;
            sceneOf = SceneManager.GetActiveScene();
            if (PlayerLoop.building == null || !PlayerLoop.building.asset) all.Add(this); else isAsset = true;
            components.Add(new Transform { gameObjectOf = this });
            foreach (Type t in types) AddComponent(t);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return sceneOf; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value) {
            if (active == value) return;
            var before = Behaviours(true).Where(b => b.gameObjectOf.activeInHierarchy).ToList();
            active = value;
            if (value) PlayerLoop.Activate(this);
            else foreach (var b in before) { PlayerLoop.StopCoroutinesOf(b); if (b.enabledOf && b.awoken) PlayerLoop.Call(b, "OnDisable"); }
        }

        internal IEnumerable<Behaviour> Behaviours(bool children) {
            var list = new List<Behaviour>();
            Collect(this, children, list);
            return list;
        }
        static void Collect(GameObject go, bool children, List<Behaviour> list) {
            list.AddRange(go.components.OfType<Behaviour>());
            if (children) foreach (Transform c in go.transform.children.ToArray()) Collect(c.gameObject, true, list);
        }

        public Component AddComponent(Type type) {
            var c = (Component)Activator.CreateInstance(type, true);
            if (type.Assembly != typeof(Object).Assembly) InitSerialized(c, 0);
            c.gameObjectOf = this;
            components.Add(c);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            c.OnAdded();
            if (!isAsset && activeInHierarchy) PlayerLoop.Awaken(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault(); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var list = new List<T>();
            Down(this, includeInactive, list);
            return list.ToArray();
        }
        static void Down<T>(GameObject go, bool inactive, List<T> list) {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform c in go.transform.children) Down(c.gameObject, inactive, list);
        }
        public T GetComponentInParent<T>() { return GetComponentsInParent<T>().FirstOrDefault(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool received = false;
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                received |= PlayerLoop.Call(b, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// Every step is sent with DontRequireReceiver, so options is ignored and no error is
        /// logged when nothing receives, unlike Unity under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            for (Transform t = transform; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        /// <summary>
        /// options is only passed down; each level sends with DontRequireReceiver, so no
        /// missing-receiver error is ever logged, unlike Unity.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
            if (!activeInHierarchy) return;
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform c in transform.children.ToArray()) c.gameObject.BroadcastMessage(methodName, parameter, options);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public static GameObject Find(string name) {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in all.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool ok = true;
                for (int i = path.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == path[i]; }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
        /// <summary>
        /// An undefined tag gives an empty array here; Unity throws a UnityException for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) {
            return all.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
        }

        internal override void DestroyNow() {
            if (destroyed) return;
            foreach (Transform c in transform.children.ToArray()) c.gameObject.DestroyNow();
            foreach (var b in components.OfType<Behaviour>().ToArray()) {
                if (b.isActiveAndEnabled) PlayerLoop.Call(b, "OnDisable");
                PlayerLoop.StopCoroutinesOf(b);
            }
            foreach (var b in components.OfType<Behaviour>().ToArray()) if (b.awoken) PlayerLoop.Call(b, "OnDestroy");
            transform.parentOf?.children.Remove(transform);
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            all.Remove(this);
        }

        // Instantiate: the hierarchy first, then every serialized field with references inside it re-pointed.
        internal GameObject CloneHierarchy(Dictionary<object, object> map) {
            var copy = new GameObject(name) { layer = layer, tag = tag, active = active };
            map[this] = copy;
            map[transform] = copy.transform;
            Transform ct = copy.transform;
            ct.localPositionOf = transform.localPositionOf; ct.localRotationOf = transform.localRotationOf; ct.localScaleOf = transform.localScaleOf;
            foreach (Component c in components.Skip(1)) {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObjectOf = copy;
                copy.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in transform.children) {
                GameObject cc = child.gameObject.CloneHierarchy(map);
                cc.transform.parentOf = ct;
                ct.children.Add(cc.transform);
            }
            return copy;
        }
        internal void CopyFieldsFrom(GameObject source, Dictionary<object, object> map) {
            for (int i = 1; i < source.components.Count; i++) {
                Component from = source.components[i], to = components[i];
                if (from is Behaviour fb) ((Behaviour)to).enabledOf = fb.enabledOf;
                from.CopyTo(to, map);
            }
            for (int i = 0; i < source.transform.children.Count; i++)
                transform.children[i].gameObject.CopyFieldsFrom(source.transform.children[i].gameObject, map);
        }

        // As Unity's serializer does for a new component or asset: serialized strings, arrays, lists and
        // [Serializable] classes are never null.
        internal static void InitSerialized(object o, int depth) {
            for (Type t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(o) != null) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (depth < 7 && ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null) {
                        object v = Activator.CreateInstance(ft);
                        InitSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
        }

        internal static object CopyValue(object v, Dictionary<object, object> map) {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            if (v is Object) return v;
            if (v is Array a) {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, map));
                return n;
            }
            if (t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false)) {
                object n = t.IsValueType ? RuntimeCopy(v) : Activator.CreateInstance(t, true);
                CopyFields(v, n, t, map);
                return n;
            }
            // Anything else, such as a Dictionary or a class without [Serializable], is returned
            // as is, so the clone shares the very object; Unity does not serialize such fields,
            // and the new instance keeps its own initial value.
            return v;
        }
        static object RuntimeCopy(object boxed) { return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(boxed, null); }

        internal static void CopyFields(object from, object to, Type type, Dictionary<object, object> map) {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) && t.Assembly != typeof(Object).Assembly) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }
    }
}
