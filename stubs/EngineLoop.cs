// Stand-in for the Unity engine (UnityEngine): the player loop (life cycle, Update, coroutines, contacts, destroys) driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>Runs the frames of the engine; the host calls Frame and Clear.</summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> all = new List<Component>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static HashSet<(Rigidbody, BoxCollider)> inside = new HashSet<(Rigidbody, BoxCollider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Runs one frame: time, Start, Update, coroutines, contacts, end-of-frame destroys.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (var b in all.OfType<MonoBehaviour>().ToArray())
                if (!b.started && b.isOn && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            // This loop calls only Start and Update, whereas Unity also calls FixedUpdate and
            // LateUpdate every frame; those methods never run here.
            foreach (var b in all.OfType<MonoBehaviour>().ToArray())
                if (b.started && b.isOn && !b.destroyed) Call(b, "Update");
            foreach (var c in routines.ToArray())
                if (c.Ready) c.Step();
            routines.RemoveAll(c => c.done);
            // Unity's physics tests collider shapes in a fixed step and sends Enter, Stay and Exit
            // messages. Here, once per frame, the code checks only whether a rigidbody's position
            // lies inside a box collider's bounds. It sends only the Enter message: OnTriggerEnter
            // to the rigidbody's object for a trigger, or OnCollisionEnter to the box's object
            // otherwise.
            Contacts();
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in queue) DestroyNow(o);
            }
            objects.RemoveAll(g => g.destroyed);
            all.RemoveAll(c => c.destroyed);
        }

        /// <summary>Destroys every object now and empties every registry; time starts again.</summary>
        public static void Clear()
        {
            GameObject[] roots;
            while ((roots = objects.Where(g => !g.destroyed && g.transform.parent == null).ToArray()).Length > 0)
                foreach (var g in roots) DestroyNow(g);
            objects.Clear();
            all.Clear();
            routines.Clear();
            destroyQueue.Clear();
            inside.Clear();
            Time.Reset();
        }

        static void Contacts()
        {
            var now = new HashSet<(Rigidbody, BoxCollider)>();
            var boxes = all.OfType<BoxCollider>().Where(b => b.enabled && !b.destroyed && b.gameObject.activeInHierarchy).Select(b => (b, b.bounds)).ToArray();
            foreach (var rb in all.OfType<Rigidbody>().Where(r => !r.destroyed && r.gameObject.activeInHierarchy).ToArray())
                foreach (var (box, bounds) in boxes)
                    if (box.gameObject != rb.gameObject && bounds.Contains(rb.transform.position)) now.Add((rb, box));
            var before = inside;
            inside = now;
            foreach (var (rb, box) in now.Where(p => !before.Contains(p)).ToArray())
            {
                if (box.isTrigger) rb.gameObject.SendMessage("OnTriggerEnter", box);
                else box.gameObject.SendMessage("OnCollisionEnter", new Collision(rb));
            }
        }

        static void Subtree(GameObject go, List<Component> list)
        {
            list.AddRange(go.components);
            foreach (var child in go.transform.children) Subtree(child.gameObject, list);
        }

        internal static void Sync(GameObject go)
        {
            var list = new List<Component>();
            Subtree(go, list);
            Sync(list);
        }

        /// <summary>Brings components in line with their active/enabled state: Awake for all first, then OnEnable/OnDisable.</summary>
        internal static void Sync(List<Component> list)
        {
            foreach (var c in list)
                if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
            foreach (var c in list)
            {
                if (!(c is Behaviour b) || b.destroyed) continue;
                if (b is MonoBehaviour m && !b.gameObject.activeInHierarchy) m.StopAllCoroutines();
                bool on = b.isActiveAndEnabled && b.awoken;
                if (on == b.isOn) continue;
                b.isOn = on;
                Call(b, on ? "OnEnable" : "OnDisable");
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var list = new List<Component>();
            if (o is GameObject go) Subtree(go, list);
            else if (o is Component comp) list.Add(comp);
            foreach (var b in list.OfType<Behaviour>())
                if (b.isOn)
                {
                    b.isOn = false;
                    Call(b, "OnDisable");
                }
            foreach (var c in list)
                if (c.awoken) Call(c, "OnDestroy");
            foreach (var c in list)
            {
                (c as MonoBehaviour)?.StopAllCoroutines();
                c.destroyed = true;
                if (o is GameObject) c.gameObject.destroyed = true;
                else c.gameObject.components.Remove(c);
            }
            if (o is GameObject g) g.transform.parent?.children.Remove(g.transform);
            o.destroyed = true;
        }

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Invokes the named method (any visibility) if the component has it; returns its result.</summary>
        internal static object Invoke(Component c, string name, object arg = null)
        {
            var m = Find(c.GetType(), name);
            try
            {
                return m?.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Invokes a message; an IEnumerator result runs as a coroutine (as Unity does for Start).</summary>
        internal static void Call(Component c, string name, object arg = null)
        {
            if (Invoke(c, name, arg) is IEnumerator e && c is MonoBehaviour m) m.StartCoroutine(e);
        }
    }

    /// <summary>What a coroutine may yield besides null.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given scaled seconds.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly string name;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        double resumeAt;
        int steppedFrame;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, string name, IEnumerator routine)
        {
            this.owner = owner;
            this.name = name;
            stack.Push(routine);
        }

        internal bool Ready => !done && steppedFrame != Time.frameCount && Time.now >= resumeAt && (waitFor == null || waitFor.done);

        /// <summary>Runs to the next yield; false once finished.</summary>
        internal bool Step()
        {
            steppedFrame = Time.frameCount;
            waitFor = null;
            while (!done && stack.Count > 0)
            {
                var e = stack.Peek();
                if (!e.MoveNext())
                {
                    stack.Pop();
                    continue;
                }
                if (e.Current is IEnumerator sub)
                {
                    stack.Push(sub);
                    continue;
                }
                if (e.Current is WaitForSeconds w) resumeAt = Time.now + w.seconds - 1e-6;
                waitFor = e.Current as Coroutine;
                return true;
            }
            done = true;
            return false;
        }
    }

    /// <summary>Frame time; deltaTime is scaled by timeScale.</summary>
    public static class Time
    {
        internal static double now;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)now;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            now += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            now = deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
        }
    }
}
