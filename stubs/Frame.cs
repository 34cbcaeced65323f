// Stand-in for the engine's player loop: the host entry Engine (Reset, Frame, Run, Prefab), Time,
// the reflection-called messages, coroutines and their yield instructions, and end-of-frame destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary> The host's entry: a fresh world, frames of a given length, prefab assets. </summary>
    public static class Engine
    {
        public static bool Quitting { get; internal set; }

        /// <summary> Destroys every object at once (no messages), resets time, keys and scenes. </summary>
        public static void Reset()
        {
            foreach (var go in GameObject.All.ToArray())
            {
                go.destroyed = true;
                foreach (var c in go.components)
                {
                    c.destroyed = true;
                }
            }
            GameObject.All.Clear();
            Loop.Clear();
            Time.Reset();
            Input.ReleaseAll();
            SceneManager.scenes.Clear();
            SceneManager.active = "";
            Physics2D.ResetState();
            Quitting = false;
        }

        /// <summary>
        /// One frame of dt real seconds: Start calls, the fixed steps (FixedUpdate, physics,
        /// WaitForFixedUpdate), Update, coroutines, LateUpdate, then the destroys and a scene load.
        /// </summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Loop.inFrame = true;
            float scaled = dt * Time.timeScale;
            Time.unscaledDeltaTime = dt;
            Time.real += dt;
            Time.now += scaled;
            Time.level += scaled;
            Time.fixedDue += scaled;
            Time.deltaTime = scaled;
            Loop.RunStarts();
            // The fixed steps catch up on any backlog with no limit, unlike Unity, where
            // Time.maximumDeltaTime caps how much time one frame's fixed steps may cover.
            while (Time.fixedDue >= Time.fixedDeltaTime - 1e-6)
            {
                Time.fixedDue -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Loop.inFixed = true;
                Loop.RunStarts();
                Loop.Broadcast("FixedUpdate");
                Physics2D.Step();
                Loop.Resume(true);
                Loop.inFixed = false;
            }
            Time.deltaTime = scaled;
            Loop.RunStarts();
            Loop.Broadcast("Update");
            Loop.Resume(false);
            Loop.Broadcast("LateUpdate");
            Loop.EndFrame();
        }

        /// <summary> Frames of dt until that much real time has passed. </summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (double t = 0; t < seconds - 1e-6; t += dt)
            {
                Frame(dt);
            }
        }

        /// <summary>
        /// A root GameObject that is an asset: it and its children are not active in the
        /// hierarchy (no messages, no physics, not found) and survive LoadScene; Instantiate
        /// gives a live copy.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.asset = true;
            return go;
        }
    }

    public static class Time
    {
        internal static double now;
        internal static double level;
        internal static double real;
        internal static double fixedDue;

        /// <summary>
        /// This gives the frame's time even inside FixedUpdate, unlike Unity, where Time.time read
        /// from FixedUpdate gives Time.fixedTime.
        /// </summary>
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// The step is fixed at 0.02 and has no setter, unlike Unity, where Time.fixedDeltaTime can
        /// be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float timeScale { get; set; } = 1;
        public static float timeSinceLevelLoad => (float)level;
        /// <summary>
        /// This grows only by each frame's dt given to Frame, unlike Unity, where
        /// realtimeSinceStartup follows the wall clock and also moves during a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)real;

        internal static void Reset()
        {
            now = level = real = fixedDue = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// This class derives from nothing here, unlike Unity, where WaitForSecondsRealtime is a
    /// CustomYieldInstruction.
    /// </summary>
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Scaled, Realtime, Fixed, Other }

        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal long frame;
        internal double until;
        internal Coroutine other;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    /// <summary> The frame's bookkeeping: behaviours, messages, coroutines, the destroy queue. </summary>
    internal static class Loop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), (MethodInfo, int)> methods = new Dictionary<(Type, string), (MethodInfo, int)>();
        static MonoBehaviour[] sorted = new MonoBehaviour[0];
        static bool dirty;
        internal static bool inFrame;
        internal static bool inFixed;
        internal static long frameCount;
        internal static string pendingScene;

        internal static void Clear()
        {
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            doomed.Clear();
            dirty = true;
            inFrame = inFixed = false;
            frameCount = 0;
            pendingScene = null;
        }

        internal static void Register(MonoBehaviour mb)
        {
            var attr = (DefaultExecutionOrder)Attribute.GetCustomAttribute(mb.GetType(), typeof(DefaultExecutionOrder), true);
            mb.order = attr == null ? 0 : attr.order;
            behaviours.Add(mb);
            pendingStart.Add(mb);
            dirty = true;
        }

        /// <summary> Calls the most derived declaration of name (private ones count), if any. </summary>
        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            var key = (mb.GetType(), name);
            if (!methods.TryGetValue(key, out var found))
            {
                for (var t = mb.GetType(); t != typeof(MonoBehaviour) && found.Item1 == null; t = t.BaseType)
                {
                    var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                    found = m == null ? found : (m, m.GetParameters().Length);
                }
                methods[key] = found;
            }
            if (found.Item1 == null)
            {
                return;
            }
            try
            {
                var result = found.Item1.Invoke(mb, found.Item2 == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary> Awake on first activation, then OnEnable / OnDisable when enabled-and-active changes. </summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed)
            {
                return;
            }
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awake)
            {
                mb.awake = true;
                Send(mb, "Awake");
                if (mb.destroyed)
                {
                    return;
                }
                active = mb.go.activeInHierarchy;
            }
            if (!active)
            {
                mb.StopAllCoroutines();
            }
            bool on = active && mb.enabled;
            if (on == mb.live)
            {
                return;
            }
            mb.live = on;
            Send(mb, on ? "OnEnable" : "OnDisable");
        }

        internal static void Refresh(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Refresh(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Broadcast(string name)
        {
            if (dirty)
            {
                sorted = behaviours.OrderBy(b => b.order).ToArray();
                dirty = false;
            }
            foreach (var mb in sorted)
            {
                if (mb.live && mb.started && !mb.destroyed)
                {
                    Send(mb, name);
                }
            }
        }

        /// <summary> Start, once, for each enabled and active behaviour that has not started. </summary>
        internal static void RunStarts()
        {
            while (true)
            {
                var ready = pendingStart.Where(b => b.live).OrderBy(b => b.order).ToList();
                if (ready.Count == 0)
                {
                    return;
                }
                foreach (var mb in ready)
                {
                    if (mb.live && !mb.destroyed)
                    {
                        pendingStart.Remove(mb);
                        mb.started = true;
                        Send(mb, "Start");
                    }
                }
            }
        }

        /// <summary> Runs the coroutine until its next yield and records what it waits for. </summary>
        internal static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.frame = inFixed ? frameCount - 1 : frameCount;
                c.other = y as Coroutine;
                switch (y)
                {
                    case WaitForSeconds w:
                        c.wait = Coroutine.Wait.Scaled;
                        c.until = Time.now + w.seconds;
                        break;
                    case WaitForSecondsRealtime w:
                        c.wait = Coroutine.Wait.Realtime;
                        c.until = Time.real + w.seconds;
                        break;
                    case WaitForFixedUpdate _:
                        c.wait = Coroutine.Wait.Fixed;
                        break;
                    default:
                        c.wait = c.other is null ? Coroutine.Wait.Frame : Coroutine.Wait.Other;
                        break;
                }
                return;
            }
        }

        /// <summary> Resumes the coroutines whose wait is over: after a fixed step, or after Update. </summary>
        internal static void Resume(bool fixedStep)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                bool ready;
                switch (c.wait)
                {
                    case Coroutine.Wait.Fixed:
                        ready = fixedStep;
                        break;
                    case Coroutine.Wait.Other:
                        ready = !fixedStep && c.other.done;
                        break;
                    case Coroutine.Wait.Scaled:
                        ready = !fixedStep && frameCount > c.frame && Time.now >= c.until - 1e-6;
                        break;
                    case Coroutine.Wait.Realtime:
                        ready = !fixedStep && frameCount > c.frame && Time.real >= c.until - 1e-6;
                        break;
                    default:
                        ready = !fixedStep && frameCount > c.frame;
                        break;
                }
                if (ready)
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void DestroyLater(Object obj, float seconds)
        {
            if (!(obj is null))
            {
                doomed.Add((obj, Time.now + seconds));
            }
        }

        internal static void EndFrame()
        {
            var due = doomed.Where(d => d.due <= Time.now + 1e-6).ToList();
            doomed.RemoveAll(d => d.due <= Time.now + 1e-6);
            foreach (var d in due)
            {
                Kill(d.obj, true);
            }
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                SceneManager.Load(scene);
            }
            Input.EndFrame();
            frameCount++;
            inFrame = false;
        }

        /// <summary>
        /// Destroys now: OnDisable and OnDestroy, coroutines stopped; a GameObject takes its
        /// components and children with it.
        /// </summary>
        internal static void Kill(Object obj, bool messages)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        KillComponent(c, messages);
                    }
                }
                foreach (var child in go.transform.children.ToArray())
                {
                    Kill(child.gameObject, messages);
                }
                go.transform.Detach();
                go.transform.destroyed = true;
                go.components.Clear();
                go.destroyed = true;
                GameObject.All.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component component)
            {
                KillComponent(component, messages);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void KillComponent(Component c, bool messages)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (messages && mb.live)
                {
                    mb.live = false;
                    Send(mb, "OnDisable");
                }
                if (messages && mb.awake)
                {
                    Send(mb, "OnDestroy");
                }
                mb.StopAllCoroutines();
                behaviours.Remove(mb);
                pendingStart.Remove(mb);
                dirty = true;
            }
            c.go.components.Remove(c);
            c.destroyed = true;
        }
    }
}
