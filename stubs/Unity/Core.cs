// Stand-in for the Unity engine (UnityEngine): object model (Object, GameObject, components, Transform); not a renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal string m_name = "";

        public string name
        {
            get => this is Component c ? c.gameObject.m_name : m_name;
            set { if (this is Component c) c.gameObject.m_name = value; else m_name = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        /// <summary>
        /// Equals compares references only, so a destroyed object's Equals(null) is false in this
        /// stub, while in Unity Equals treats a destroyed object as equal to null, as the ==
        /// operator above does.
        /// </summary>
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static void Destroy(Object obj) { if (!IsNull(obj)) Host.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // an asset (Resources object, registered prefab, placeholder) stays unless allowed, as in the engine
            if (!allowDestroyingAssets && Host.IsAsset(obj)) Debug.LogError("Destroying assets is not permitted to avoid data loss.");
            else Host.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object the call does nothing and logs nothing, whereas Unity logs a
            // warning that DontDestroyOnLoad works only for root GameObjects.
            if (go != null && go.transform.parent == null) go.keep = true;   // root objects only, as in Unity
        }

        public static Object Instantiate(Object original) => Host.Clone(original, null, Quaternion.identity);
        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Host.Clone(original, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => Host.Active<Component>().OfType<T>().FirstOrDefault();
    }

    public class ScriptableObject : Object { }

    public class Component : Object
    {
        internal GameObject m_gameObject = GameObject.adding;
        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; if (this is MonoBehaviour mb) Host.Sync(mb); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.live)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = this, root = routine };
            co.stack.Push(routine);
            Host.coroutines.Add(co);
            Host.Step(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Host.coroutines) if (ReferenceEquals(co.owner, this) && co.root == routine) co.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Host.coroutines) if (ReferenceEquals(co.owner, this)) co.done = true;
        }

        public void Invoke(string methodName, float time) =>
            Host.timers.Add(new Host.Timer { owner = this, method = methodName, due = Host.now + time, frame = Host.YieldFrame });

        public static void print(object message) => Debug.Log(message);
    }

    public enum SendMessageOptions { DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [ThreadStatic] internal static GameObject adding;
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, assetRoot, keep, dying;
        public Transform transform { get; }

        public GameObject(string name)
        {
            m_name = name;
            transform = (Transform)Attach(typeof(RectTransform));
            Host.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        // Gets messages: active in hierarchy, not under an asset root, not being destroyed.
        internal bool live
        {
            get
            {
                for (var t = transform; ; t = t.parent)
                {
                    if (!t.gameObject.active || t.gameObject.dying || t.gameObject.destroyed) return false;
                    if (t.parent == null) return !t.gameObject.assetRoot;
                }
            }
        }

        internal bool isAsset => transform.root.gameObject.assetRoot;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Host.Sync(this);
        }

        internal Component Attach(Type type)
        {
            var prev = adding;
            adding = this;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            finally { adding = prev; }
            c.m_gameObject = this;
            components.Add(c);
            Host.components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(rc.m_Type0.IsInstanceOfType)) AddComponent(rc.m_Type0);
            var c = Attach(type);
            if (c is MonoBehaviour mb) Host.Sync(mb);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() =>
            (activeInHierarchy ? Walk(false) : Enumerable.Empty<GameObject>()).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// The walk up the parents also checks inactive objects, so a component on an inactive
        /// parent can be returned; Unity's GetComponentInParent skips inactive GameObjects unless
        /// includeInactive is true.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // This object and its descendants, depth first; skips inactive subtrees unless asked.
        internal IEnumerable<GameObject> Walk(bool includeInactive = true)
        {
            yield return this;
            foreach (var child in transform.children.ToArray())
                if (includeInactive || child.gameObject.active)
                    foreach (var g in child.gameObject.Walk(includeInactive)) yield return g;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Host.Send(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            bool Visible(GameObject g) => !g.destroyed && g.activeInHierarchy && !g.isAsset;
            if (!name.Contains('/')) return Host.objects.FirstOrDefault(g => g.m_name == name && Visible(g));
            var parts = name.TrimStart('/').Split('/', 2);
            foreach (var root in Host.objects.Where(g => g.transform.parent == null && g.m_name == parts[0] && Visible(g)))
            {
                var t = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_parent == null ? lp : m_parent.TransformPoint(lp);
            set => lp = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? lr : m_parent.rotation * lr;
            set => lr = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 lossyScale => m_parent == null ? ls : Vector3.Scale(m_parent.lossyScale, ls);

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent) return;
            for (var p = parent; p != null; p = p.m_parent) if (p == this) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            m_parent?.children.Remove(this);
            m_parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = parent == null ? ws : Div(ws, parent.lossyScale);
            }
            Host.Sync(gameObject);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.m_name == part);
                if (t == null) return null;
            }
            return t;
        }

        /// <summary>
        /// A root transform keeps its place in this stub, whereas Unity also reorders root objects,
        /// moving this one last among the scene's roots.
        /// </summary>
        public void SetAsLastSibling()
        {
            if (m_parent == null) return;
            m_parent.children.Remove(this);
            m_parent.children.Add(this);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = lp + lr * Vector3.Scale(ls, p);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }

        public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);

        public void LookAt(Transform target, Vector3 worldUp) => rotation = Quaternion.LookRotation(target.position - position, worldUp);

        static Vector3 Div(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    // Every GameObject's transform is a RectTransform; pivot is the centre, anchors meet at one point.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get => lp; set { lp.x = value.x; lp.y = value.y; } }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * 0.5f;
            set { var max = offsetMax; sizeDelta = max - value; anchoredPosition = (value + max) * 0.5f; }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + sizeDelta * 0.5f;
            set { var min = offsetMin; sizeDelta = value - min; anchoredPosition = (min + value) * 0.5f; }
        }
    }
}
