// Stand-in for the Unity engine (UnityEngine): the player loop (messages, coroutines, Invoke, Destroy, Instantiate) driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        public static readonly List<string> Sounds = new List<string>();
        public static readonly List<string> Logs = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<(AsyncOperation op, int frame, Action done)> operations = new List<(AsyncOperation, int, Action)>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static double now;
        internal static int frame;
        static bool inFrame, inEndOfFrame;

        internal class Timer { public MonoBehaviour owner; public string method; public double due; public int frame; }

        // The frame a wait starts in: a wait begun outside Frame() counts as begun in the last frame.
        internal static int YieldFrame => inFrame ? frame : frame - 1;

        public static void Reset(string sceneName = "Test")
        {
            foreach (var go in objects.Where(g => g.transform.parent == null).ToArray()) Kill(go);
            objects.Clear(); components.Clear(); coroutines.Clear(); timers.Clear(); pendingDestroy.Clear();
            operations.Clear(); assets.Clear(); placeholders.Clear(); startQueue.Clear(); Sounds.Clear(); Logs.Clear();
            now = 0; frame = 0; inFrame = inEndOfFrame = false; Time.timeScale = 1;
            // Random restarts from the same seed at every reset, so its sequence repeats from run
            // to run, unlike Unity, which seeds Random differently at each start.
            Random.rng = new System.Random(1);
            SceneManager.active = sceneName;
            SceneManager.ClearHandlers();
            Input.ResetState();
        }

        public static GameObject NewPrefab(string path)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { assetRoot = true };
            assets[path] = go;
            return go;
        }

        internal static List<T> Active<T>() where T : Component =>
            components.OfType<T>().Where(c => !c.destroyed && c.gameObject.live).ToList();

        public static void Run(float seconds) => Frame((int)Math.Round(seconds * 60));

        public static bool RunUntil(Func<bool> done, float maxSeconds = 30)
        {
            for (int i = (int)Math.Round(maxSeconds * 60); !done(); i--)
            {
                if (i <= 0) return false;
                Frame();
            }
            return true;
        }

        public static void Frame(int count = 1)
        {
            for (; count > 0; count--)
            {
                inFrame = true;
                foreach (var o in operations.Where(o => o.frame < frame).ToArray())
                {
                    operations.Remove(o);
                    o.done?.Invoke();
                    o.op.isDone = true;
                }
                foreach (var mb in startQueue.ToArray())
                {
                    startQueue.Remove(mb);
                    if (mb.destroyed || mb.started || !mb.onEnabled) continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
                Broadcast("Update");
                foreach (var co in coroutines.ToArray())
                    if (!co.done && !(co.wait is WaitForEndOfFrame) && Ready(co)) Step(co);
                foreach (var t in timers.Where(t => t.frame < frame && now >= t.due - 1e-6).ToArray())
                {
                    timers.Remove(t);
                    if (!t.owner.destroyed) Call(t.owner, t.method);
                }
                Broadcast("LateUpdate");
                inEndOfFrame = true;
                foreach (var co in coroutines.ToArray())
                    if (!co.done && co.wait is WaitForEndOfFrame && Ready(co)) Step(co);
                inEndOfFrame = false;
                coroutines.RemoveAll(c => c.done);
                while (pendingDestroy.Count > 0)
                {
                    var o = pendingDestroy[0];
                    pendingDestroy.RemoveAt(0);
                    DestroyNow(o);
                }
                Input.EndFrame();
                inFrame = false;
                now += Time.deltaTime;
                frame++;
            }
        }

        static void Broadcast(string message)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.started && mb.m_enabled && !mb.destroyed && Find(mb.GetType(), message) != null && mb.gameObject.live)
                    Call(mb, message);
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The methods declared on a MonoBehaviour's type and its bases below MonoBehaviour (private too), most derived first.
        static IEnumerable<MethodInfo> Methods(Type type)
        {
            for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return m;
        }

        // The method of that name without parameters, on the most derived type that has one.
        static MethodInfo Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
                methods[(type, name)] = m = Methods(type).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0 && !x.IsGenericMethodDefinition);
            return m;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
        }

        internal static void LogException(Exception e)
        {
            Logs.Add("Exception: " + e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name);
            return m == null ? null : Invoke(m, mb, null);
        }

        // SendMessage: a method with one parameter taking the value, else one with none.
        internal static void Send(MonoBehaviour mb, string name, object value)
        {
            var m = Methods(mb.GetType()).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1 &&
                (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (m != null) Invoke(m, mb, new[] { value });
            else Call(mb, name);
        }

        // Brings every MonoBehaviour under `go` in line with its object's state: Awake, OnEnable, OnDisable, coroutines.
        internal static void Sync(GameObject go)
        {
            foreach (var g in go.Walk().ToArray())
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) Sync(mb);
        }

        internal static void Sync(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken && mb.gameObject.live) { mb.awoken = true; Call(mb, "Awake"); }
            bool live = !mb.destroyed && mb.gameObject.live;
            if (live && mb.m_enabled && !mb.onEnabled)
            {
                mb.onEnabled = true;
                if (!mb.started && !startQueue.Contains(mb)) startQueue.Add(mb);
                Call(mb, "OnEnable");
            }
            else if ((!live || !mb.m_enabled) && mb.onEnabled)
            {
                mb.onEnabled = false;
                Call(mb, "OnDisable");
            }
            if (!live) mb.StopAllCoroutines();
        }

        // ---- coroutines ----

        static bool Ready(Coroutine co) => co.wait switch
        {
            WaitForEndOfFrame _ => inEndOfFrame && frame >= co.waitFrame,
            WaitForSeconds w => co.waitFrame < frame && now >= co.due - 1e-6,
            Coroutine c => c.done,
            AsyncOperation op => op.isDone,
            _ => co.waitFrame < frame,
        };

        // Runs the coroutine to its next wait; nested IEnumerators (and CustomYieldInstructions) run inside it.
        internal static void Step(Coroutine co)
        {
            co.wait = null;
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.done = true; break; }
                if (co.done) break;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) co.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is Coroutine c && c.done) continue;
                co.wait = y;
                co.waitFrame = y is WaitForEndOfFrame ? (inEndOfFrame ? frame + 1 : frame) : YieldFrame;
                if (y is WaitForSeconds w) co.due = now + w.seconds;
                return;
            }
        }

        // ---- Destroy ----

        internal static bool IsAsset(Object obj) =>
            placeholders.Values.Any(a => ReferenceEquals(a, obj) || ReferenceEquals((a as Sprite)?.texture, obj))
            || (obj as GameObject ?? (obj as Component)?.gameObject)?.isAsset == true;

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // Destroying a Transform does nothing and reports nothing here, unlike Unity, which
            // refuses it and logs an error.
            if (obj is GameObject go) Kill(go);
            else if (obj is Transform) return;
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
                    mb.StopAllCoroutines();
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            go.dying = true;
            Sync(go);
            var all = go.Walk().ToArray();
            foreach (var g in all)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            go.transform.m_parent?.children.Remove(go.transform);
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);
        }

        // Scene change: every root object not kept by DontDestroyOnLoad, and not an asset, goes now.
        internal static void DestroyScene()
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.keep && !g.assetRoot).ToArray()) Kill(go);
        }

        // ---- Instantiate: deep copy of the hierarchy, references inside it remapped ----

        internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(src, map);
            root.m_name = src.m_name + "(Clone)";
            root.transform.lp = position ?? src.transform.position;
            root.transform.lr = position.HasValue ? rotation : src.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
            Sync(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.m_name) { active = src.active };
            RectTransform s = (RectTransform)src.transform, t = (RectTransform)g.transform;
            t.lp = s.lp; t.lr = s.lr; t.ls = s.ls; t.sizeDelta = s.sizeDelta;
            map[src] = g;
            map[s] = t;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = g.Attach(c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                map[c] = copy;
            }
            foreach (var child in s.children)
            {
                var cg = CopyTree(child.gameObject, map);
                cg.transform.m_parent = t;
                t.children.Add(cg.transform);
            }
            return g;
        }

        // Unity serializes public and [SerializeField] fields; the stand-ins' own components keep all their fields.
        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && t.Assembly != typeof(Host).Assembly) continue;
                    if (CopyValue(f.GetValue(from), f.FieldType, map, out var value)) f.SetValue(to, value);
                }
        }

        static bool CopyValue(object v, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = v;
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            // A UnityEvent field gets a new, empty event, so the clone keeps none of the
            // original's listeners, unlike Unity's Instantiate, which copies the persistent ones
            // set in the Inspector.
            if (typeof(UnityEvent).IsAssignableFrom(type)) { copy = Activator.CreateInstance(type); return true; }
            if (v == null) return true;
            var rt = v.GetType();
            if (v is Object o) { if (map.TryGetValue(o, out var m)) copy = m; return true; }
            if (rt.IsPrimitive || rt.IsEnum || v is string) return true;
            if (v is Array a)
            {
                var na = Array.CreateInstance(rt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) if (CopyValue(a.GetValue(i), rt.GetElementType(), map, out var e)) na.SetValue(e, i);
                copy = na;
                return true;
            }
            if (rt.IsGenericType && rt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(rt);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, rt.GetGenericArguments()[0], map, out var ec) ? ec : null);
                copy = nl;
                return true;
            }
            if (!rt.IsDefined(typeof(SerializableAttribute), false) || (rt.Namespace ?? "").StartsWith("System"))
                return rt.IsValueType;
            if (!rt.IsValueType)
                copy = rt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(rt, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(rt);
            CopyFields(v, copy, rt, map);
            return true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double due;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Only isDone and progress exist here, while Unity's AsyncOperation also has
    /// allowSceneActivation, priority and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress jumps from 0 to 1 when the operation finishes, unlike Unity, where it rises
        /// while loading.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
}
