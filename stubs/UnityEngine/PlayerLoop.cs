// Stand-in of the Unity engine: the player loop that the host calls frame by frame (Awake, OnEnable, Start,
// FixedUpdate with the physics step, Update, coroutines, Invoke, LateUpdate, end of frame, Destroy).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class PlayerLoop {
        internal class Scope { public bool asset; public List<Behaviour> pending = new List<Behaviour>(); }
        internal static Scope building;
        class Invocation { public MonoBehaviour owner; public string method; public float due, repeat; }
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static float fixedAccumulator;

        /// The main thread's context, as Unity's: work that other threads post to it runs in the next frame, after Update.
        class MainThreadContext : SynchronizationContext {
            internal readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> posted = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
            public override void Post(SendOrPostCallback d, object state) { posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }
        }
        static readonly MainThreadContext mainContext = new MainThreadContext();
        /// The thread that runs the frames: the engine's main-thread calls throw on any other.
        internal static Thread mainThread;

        // As in Unity, an exception that another thread leaves uncaught is logged and ends that thread only.
        static PlayerLoop() { ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; }); }

        /// Everything goes: objects, coroutines, time, input, scenes and their registry (a test's fresh start).
        public static void Reset() {
            foreach (GameObject go in GameObject.all.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            GameObject.all.Clear();
            coroutines.Clear(); invocations.Clear(); toDestroy.Clear(); mainContext.posted.Clear();
            building = null; fixedAccumulator = 0f;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
        }

        /// Runs a build as a scene file would be read: Awake and OnEnable wait until every object and field is set.
        public static T Deferred<T>(Func<T> build) { return Deferred(build, false); }
        public static void Deferred(Action build) { Deferred<object>(() => { build(); return null; }, false); }
        internal static T Deferred<T>(Func<T> build, bool asset) {
            Scope outer = building;
            if (outer != null && !asset && !outer.asset) return build();
            building = new Scope { asset = asset };
            Scope mine = building;
            try { return build(); }
            finally {
                building = outer;
                foreach (Behaviour b in mine.pending) Awaken(b);
            }
        }

        internal static void Awaken(Component c) {
            var b = c as Behaviour;
            if (b == null || b.destroyed || b.gameObjectOf.isAsset || !b.gameObjectOf.activeInHierarchy) return;
            if (building != null) { if (!building.pending.Contains(b)) building.pending.Add(b); return; }
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabledOf && !b.destroyed && b.gameObjectOf.activeInHierarchy) Call(b, "OnEnable");
        }
        internal static void Activate(GameObject go) {
            foreach (Behaviour b in go.Behaviours(true).ToArray()) if (b.gameObjectOf.activeInHierarchy) Awaken(b);
        }

        internal static MethodInfo Find(Type type, string name, int args) {
            string key = type.FullName + ":" + name + ":" + args;
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[key] = m;
        }

        /// Calls a message on one behaviour as Unity does: any visibility, logging what it throws.
        internal static bool Call(Behaviour b, string name, object arg = null, bool message = false) {
            if (!(b is MonoBehaviour) || b.destroyed) return false;
            MethodInfo m = null;
            object[] args = null;
            if (arg != null || message) m = Find(b.GetType(), name, 1);
            if (m != null) {
                Type p = m.GetParameters()[0].ParameterType;
                if (arg != null && !p.IsInstanceOfType(arg)) m = null; else args = new[] { arg };
            }
            if (m == null) { m = Find(b.GetType(), name, 0); args = null; }
            if (m == null) return false;
            try {
                object r = m.Invoke(b, args);
                if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator) && b.gameObjectOf.activeInHierarchy)
                    StartCoroutine((MonoBehaviour)b, e, name);
            } catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
            return true;
        }

        static IEnumerable<MonoBehaviour> Live() {
            foreach (GameObject go in GameObject.all.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var b in go.components.OfType<MonoBehaviour>().ToArray()) yield return b;
        }
        static void Each(string message) {
            foreach (MonoBehaviour b in Live()) if (b.isActiveAndEnabled && b.started) Call(b, message);
        }
        static void Starts() {
            foreach (MonoBehaviour b in Live())
                if (b.isActiveAndEnabled && !b.started) { b.started = true; Call(b, "Start"); }
        }

        /// One frame of the game: dt seconds of real time pass.
        public static void Frame(float dt = 1f / 60f) {
            // Unity times its own frames; here nothing runs between calls, and each Frame moves
            // time on by the dt the caller passes, whatever real time has gone by.
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(mainContext);
            SceneManager.LoadPending();
            Time.BeginFrame(dt);
            Starts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f) {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixed = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Each("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Resume(c => c.waiting is WaitForFixedUpdate);
                Time.inFixed = false;
            }
            Starts();
            Each("Update");
            foreach (Invocation i in invocations.ToArray()) {
                if (!invocations.Contains(i) || i.due > Time.time || i.owner.destroyed) continue;
                if (i.repeat >= 0f) i.due += Mathf.Max(i.repeat, 1e-4f); else invocations.Remove(i);
                Call(i.owner, i.method);
            }
            while (mainContext.posted.TryDequeue(out var p))
                try { p.Key(p.Value); } catch (Exception ex) { Debug.LogException(ex); }
            Resume(c => c.waiting == null || (c.waiting is WaitForSeconds && Time.time >= c.waitUntil)
                || (c.waiting is WaitForSecondsRealtime w && !w.keepWaiting)
                || (c.waiting is CustomYieldInstruction y && !(c.waiting is WaitForSecondsRealtime) && !y.keepWaiting)
                || (c.waiting is Coroutine o && o.done) || (c.waiting is AsyncOperation a && a.isDone));
            foreach (MonoBehaviour b in Live()) if (b.isActiveAndEnabled && b.GetComponent<Animator>() != null) Call(b, "OnAnimatorMove");
            Each("LateUpdate");
            Resume(c => c.waiting is WaitForEndOfFrame);
            foreach (var d in toDestroy.ToArray())
                if (d.Value <= Time.time) { toDestroy.Remove(d); d.Key.DestroyNow(); }
            Input.EndFrame();
        }

        /// Frames of dt until the given seconds of real time have passed.
        public static void Run(float seconds, float dt = 1f / 60f) {
            for (float t = 0f; t < seconds - 1e-5f; t += dt) Frame(dt);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
            var c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Resume(Func<Coroutine, bool> ready) {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && coroutines.Contains(c) && ready(c)) Step(c);
        }
        static void Step(Coroutine c) {
            while (c.stack.Count > 0) {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); c.stack.Clear(); break; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator e && !(y is CustomYieldInstruction)) { c.stack.Push(e); continue; }
                c.waiting = y;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }
        internal static void StopCoroutine(MonoBehaviour owner, object which) {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == owner && (c == which || (which is string s && c.methodName == s) || (which is IEnumerator e && c.stack.Contains(e)))) {
                    c.done = true; coroutines.Remove(c);
                }
        }
        internal static void StopCoroutinesOf(Behaviour owner) {
            foreach (Coroutine c in coroutines.ToArray()) if (c.owner == owner) { c.done = true; coroutines.Remove(c); }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat) {
            invocations.Add(new Invocation { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method) {
            invocations.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method) {
            return invocations.Any(i => i.owner == owner && (method == null || i.method == method));
        }
        internal static void ScheduleDestroy(Object obj, float t) {
            toDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        internal static void DestroyScene(Scene scene) {
            foreach (GameObject go in GameObject.all.ToArray())
                if (go.transform.parent == null && !go.persistent && go.sceneOf == scene) go.DestroyNow();
            invocations.RemoveAll(i => i.owner.destroyed);
            toDestroy.RemoveAll(d => !d.Key);
        }
    }
}
