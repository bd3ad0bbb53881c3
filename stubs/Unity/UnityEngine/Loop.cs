// The engine's frame loop, as a stand-in for Unity's player loop: work posted from other
// threads, Start, Update, coroutines, Invoke, LateUpdate, tweens, end of frame, destroys.
// The player drives it in real time; tests drive it with a simulated clock.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Unity's messages (Awake, OnEnable, Start, ...), found by name on the runtime type whatever their visibility.</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        internal static int suspended;

        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return cache[(type, name)] = m;
            }
        }

        /// <summary>Calls a message if the type has it; an exception is logged, as Unity does, and the loop goes on.</summary>
        internal static object Call(Component target, string name, params object[] args)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            var ps = m.GetParameters();
            var a = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) a[i] = i < args.Length ? args[i] : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
            try { return m.Invoke(target, a); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static bool IsAwake(Component c) => c.awoken;

        static void Wake(Component c)
        {
            if (c.destroyed || !c.go.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour mb) UnityLoop.behaviours.Add(mb);
                Call(c, "Awake");
            }
            if (!c.destroyed && c is Behaviour b && b.enabledValue && c.go.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void Added(Component c)
        {
            if (suspended == 0 && c.go.activeInHierarchy) Wake(c);
        }

        /// <summary>Wakes every component of an object tree that a scene, prefab or clone has just built.</summary>
        internal static void WakeTree(GameObject root)
        {
            if (suspended > 0) return;
            foreach (var go in root.transform.SelfAndDescendants(false).ToList())
                foreach (var c in go.components.ToArray()) if (!c.awoken) Wake(c);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (suspended > 0) return;
            if (active)
            {
                foreach (var g in go.transform.SelfAndDescendants(false).ToList())
                    foreach (var c in g.components.ToArray())
                        if (!c.awoken) Wake(c);
                        else if (!c.destroyed && c is Behaviour b && b.enabledValue && g.activeInHierarchy) Call(c, "OnEnable");
                return;
            }
            foreach (var g in Subtree(go))
                foreach (var c in g.components.ToArray())
                    if (c.awoken && c is Behaviour b && b.enabledValue) { Call(c, "OnDisable"); if (c is MonoBehaviour mb) UnityLoop.StopAllCoroutines(mb); }
        }

        // Objects that were active under go before it was deactivated (inactive children had already been disabled).
        static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (var c in go.transform.children.ToArray())
                if (c.go.activeSelfValue) foreach (var d in Subtree(c.go)) yield return d;
        }

        internal static void Destroying(Component c, bool wasActive)
        {
            if (c.awoken)
            {
                if (wasActive && c is Behaviour b && b.enabledValue) Call(c, "OnDisable");
                Call(c, "OnDestroy");
            }
            if (c is MonoBehaviour mb) { UnityLoop.StopAllCoroutines(mb); UnityLoop.CancelInvoke(mb, null); }
        }
    }

    /// <summary>The frame loop that the player (or a test) drives.</summary>
    public static class UnityLoop
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static bool inEndOfFrame;

        /// <summary>Per-frame work of the plug-in stand-ins (tweens, web views), run after LateUpdate.</summary>
        public static event Action<float> Updating;

        class Timer { public float at; public float repeat = -1; public Action action; public MonoBehaviour owner; public string method; }

        /// <summary>Runs an action on the loop's thread at the next frame; safe from any thread.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        internal static void Schedule(float delay, Action action) => timers.Add(new Timer { at = Time.time + delay, action = action });
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

        /// <summary>Ends the running app, as closing it does: every object is destroyed and no pending work is left.
        /// Used by tests before each start; PlayerPrefs are read again from their file.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) if (!go.destroyed && go.transform.parent == null) Object.DestroyImmediate(go);
            DG.Tweening.DOTween.KillAll(false);
            while (posted.TryDequeue(out _)) { }
            behaviours.Clear(); coroutines.Clear(); timers.Clear(); destroyQueue.Clear();
            SceneManagement.SceneManager.Reset();
            AndroidPlugin.Dialog.Reset();
            PlayerPrefs.Reload();
            Application.DropAppLogHandlers();
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Tick(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            Time.frameCount++;
            while (posted.TryDequeue(out var a))
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
            // a component switched on by another's Start starts in the same pass, before any Update or Invoke of it
            for (bool any = true; any;)
            {
                any = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
                    b.started = any = true;
                    if (Lifecycle.Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            }
            Message("Update");
            RunCoroutines(false);
            foreach (var t in timers.Where(t => t.at <= Time.time).ToList())
            {
                if (t.repeat >= 0) t.at += Mathf.Max(t.repeat, 0.0001f); else timers.Remove(t);
                if (t.owner != null) { if (!t.owner.destroyed) Lifecycle.Call(t.owner, t.method); else timers.Remove(t); }
                else t.action();
            }
            Message("LateUpdate");
            try { Updating?.Invoke(dt); } catch (Exception e) { Debug.LogException(e); }
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            foreach (var o in destroyQueue.ToArray()) Object.DestroyImmediate(o);
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void Message(string name)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && !b.destroyed && b.isActiveAndEnabled && Lifecycle.Find(b.GetType(), name) != null) Lifecycle.Call(b, name);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.stack.Count == 0 || co.owner.destroyed) { Finish(co); return; }
                var e = co.stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(co); return; }
                if (!moved) { co.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = y;
                co.yieldFrame = Time.frameCount;
                co.yieldAtEnd = inEndOfFrame;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.done = true; coroutines.Remove(co); }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && (co.yieldFrame < Time.frameCount || !co.yieldAtEnd);
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.resumeAt;
                case Coroutine c: return !endOfFrame && (c.done || c == null);
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && co.yieldFrame < Time.frameCount;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || !coroutines.Contains(co)) continue;
                if (co.owner.destroyed) { Finish(co); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        internal static void StopCoroutine(Coroutine co) { if (co != null) Finish(co); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner && c.routine == routine).ToList()) Finish(co);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(c => c.owner == (object)owner).ToList()) Finish(co);
        }

        // ---- Invoke ----
        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
            => timers.Add(new Timer { at = Time.time + time, repeat = repeat, owner = owner, method = method });
        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => timers.Any(t => t.owner == (object)owner && t.method == method);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int yieldFrame;
        internal bool yieldAtEnd, done;
        internal float resumeAt;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here, whereas Unity's progress also passes through values in between while
        /// the operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        /// <summary>
        /// A handler added after Complete has run is never called here, whereas Unity calls a
        /// handler registered on an already completed operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
