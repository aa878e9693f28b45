// Stand-in of the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class Component : Object {
        internal GameObject gameObjectOf;
        public GameObject gameObject { get { return Alive().gameObjectOf; } }
        public Transform transform { get { return Alive().gameObjectOf.transform; } }
        Component Alive() {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
            return this;
        }
        /// <summary>
        /// Unlike gameObject and transform, name, tag and the lookups and messages below go
        /// straight to the game object without the destroyed check, so on a destroyed component
        /// they still work where Unity throws MissingReferenceException.
        /// </summary>
        public override string name { get { return gameObjectOf.name; } set { gameObjectOf.name = value; } }
        public string tag { get { return gameObjectOf.tag; } set { gameObjectOf.tag = value; } }
        /// <summary>
        /// An undefined tag just gives false here, where Unity reports it as an error.
        /// </summary>
        public bool CompareTag(string t) { return gameObjectOf.CompareTag(t); }
        internal virtual void OnAdded() { }
        internal virtual void CopyTo(Component to, Dictionary<object, object> map) { GameObject.CopyFields(this, to, GetType(), map); }

        public Component GetComponent(Type type) { return gameObjectOf.GetComponent(type); }
        public T GetComponent<T>() { return gameObjectOf.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObjectOf.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return gameObjectOf.GetComponents(type); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObjectOf.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObjectOf.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectOf.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return gameObjectOf.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { gameObjectOf.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObjectOf.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObjectOf.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { gameObjectOf.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObjectOf.SendMessageUpwards(methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObjectOf.SendMessageUpwards(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObjectOf.BroadcastMessage(methodName, parameter, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObjectOf.BroadcastMessage(methodName, options); }

        internal override void DestroyNow() {
            if (destroyed) return;
            // Destroying the Transform destroys its whole game object here; Unity refuses to
            // destroy a Transform and logs an error instead.
            if (this is Transform) { gameObjectOf.DestroyNow(); return; }
            if (this is Behaviour b) {
                if (b.isActiveAndEnabled) PlayerLoop.Call(b, "OnDisable");
                PlayerLoop.StopCoroutinesOf(b);
                if (b.awoken) PlayerLoop.Call(b, "OnDestroy");
            }
            gameObjectOf.components.Remove(this);
            destroyed = true;
        }
    }

    public class UnityException : Exception {
        public UnityException(string message) : base(message) { }
    }

    public class MissingReferenceException : Exception {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Behaviour : Component {
        internal bool enabledOf = true, awoken, started;
        public bool enabled {
            get { return enabledOf; }
            set {
                if (enabledOf == value) return;
                enabledOf = value;
                if (!gameObjectOf.activeInHierarchy || gameObjectOf.isAsset) return;
                if (value) PlayerLoop.Awaken(this);
                else if (awoken) PlayerLoop.Call(this, "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return enabledOf && awoken && !destroyed && gameObjectOf.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObjectOf.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine, null);
        }
        /// <summary>
        /// This overload starts the coroutine even on an inactive game object, unlike the
        /// IEnumerator overload above and Unity, which logs the inactive error for both.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value = null) {
            var m = PlayerLoop.Find(GetType(), methodName, value == null ? 0 : 1);
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return PlayerLoop.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutine(this, routine); }
        public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutine(this, methodName); }
        public void StopAllCoroutines() { PlayerLoop.StopCoroutinesOf(this); }

        public void Invoke(string methodName, float time) { PlayerLoop.Invoke(this, methodName, time, -1f); }
        public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }
        public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction {
        internal IEnumerator routine;
        internal string methodName;
        internal MonoBehaviour owner;
        internal bool done;
        internal object waiting;
        internal float waitUntil;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
    }
    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction {
        float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public class WaitUntil : CustomYieldInstruction {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
}
