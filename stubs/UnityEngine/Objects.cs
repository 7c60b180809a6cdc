// Stands in for the Unity engine: objects, components, transforms and the lifecycle that
// Engine.Step drives for the host. Only what the game's scripts call is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        // A destroyed Object compares equal to null and is false, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            return (a is null || a.destroyed) ? (b is null || b.destroyed) : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !(o == null); }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { Engine.toDestroy.Add((GameObject)obj); }

        /// <summary>
        /// A Component argument fails the cast here, whereas Unity applies DontDestroyOnLoad to
        /// that component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { ((GameObject)target).sceneName = "DontDestroyOnLoad"; }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Clone(original, c => { c.transform.position = position; c.transform.rotation = rotation; });
        }
        public static T Instantiate<T>(T original) where T : Object { return Engine.Clone(original, c => { }); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal string sceneName;
        public readonly Transform transform;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            sceneName = SceneManagement.SceneManager.building ?? SceneManagement.SceneManager.active;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        internal GameObject root { get { return transform.parent == null ? this : transform.parent.gameObject.root; } }

        public void SetActive(bool value)
        {
            active = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            foreach (RequireComponent r in typeof(T).GetCustomAttributes<RequireComponent>(true))
            {
                if (components.All(c => !r.type.IsInstanceOfType(c)))
                {
                    Add((Component)Activator.CreateInstance(r.type));
                }
            }
            return (T)Add(new T());
        }
        Component Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            Engine.Sync(this);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        /// <summary>
        /// This stub also returns components on inactive children. Unity's GetComponentInChildren
        /// and GetComponentsInChildren skip inactive GameObjects unless includeInactive is true.
        /// </summary>
        public T[] GetComponentsInChildren<T>() { return Engine.Tree(this).SelectMany(g => g.components.OfType<T>()).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;
        internal readonly List<(IEnumerator routine, float resumeAt)> coroutines = new List<(IEnumerator, float)>();

        // Runs to the first yield at once; Engine.Step resumes it when its wait is over.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Every yield must be a WaitForSeconds, so yielding null throws here. In Unity,
                // yielding null waits one frame. This stub also returns nothing, where Unity
                // returns a Coroutine.
                coroutines.Add((routine, Time.time + ((WaitForSeconds)routine.Current).seconds));
            }
        }
        public void StopAllCoroutines() { coroutines.Clear(); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Keeps position and rotation relative to its parent; no scale.
    /// </summary>
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                // An object that becomes a root stays in its old root's scene.
                gameObject.sceneName = gameObject.root.sceneName;
                if (_parent is not null)
                {
                    _parent.children.Remove(this);
                }
                _parent = value;
                if (value is not null)
                {
                    value.children.Add(this);
                }
                position = p;
                rotation = r;
                Engine.Sync(gameObject);
            }
        }

        public Vector3 position
        {
            get { return _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent is null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
    }

    /// <summary>
    /// The host's side of the stand-in: the objects in play, the frame step and a reset.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        internal static KeyCode[] keys = new KeyCode[0];
        static int frame;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// One frame of Time.deltaTime with the given keys pressed: pending scene loads, Start,
        /// Update, coroutines, then the frame's destroys.
        /// </summary>
        public static void Step(params KeyCode[] pressed)
        {
            keys = pressed;
            Time.time = ++frame * Time.deltaTime;
            SceneManagement.SceneManager.ApplyRequests();
            foreach (MonoBehaviour b in Behaviours().Where(b => b.live && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.live && b.started)
                {
                    Call(b, "Update");
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                foreach (var c in b.coroutines.ToArray())
                {
                    if (b.coroutines.Contains(c) && Time.time >= c.resumeAt - 1e-4f)
                    {
                        b.coroutines.Remove(c);
                        if (c.routine.MoveNext())
                        {
                            b.coroutines.Add((c.routine, Time.time + ((WaitForSeconds)c.routine.Current).seconds));
                        }
                    }
                }
            }
            foreach (GameObject g in toDestroy.ToArray())
            {
                DestroyNow(g);
            }
            toDestroy.Clear();
            keys = new KeyCode[0];
        }

        /// <summary>
        /// Destroys everything and starts the clock and the random draws again.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray())
            {
                DestroyNow(g);
            }
            SceneManagement.SceneManager.Reset();
            frame = 0;
            Time.time = 0;
            Random.random = new System.Random(1);
        }

        static MonoBehaviour[] Behaviours() { return objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray(); }

        static void Call(MonoBehaviour b, string name)
        {
            if (!methods.TryGetValue((b.GetType(), name), out MethodInfo m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                methods[(b.GetType(), name)] = m;
            }
            m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            return new[] { g }.Concat(g.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));
        }

        /// <summary>
        /// Awake and OnEnable for what has become live, OnDisable for what no longer is.
        /// </summary>
        internal static void Sync(GameObject g)
        {
            if (SceneManagement.SceneManager.building != null)
            {
                return;
            }
            foreach (GameObject o in Tree(g))
            {
                bool live = o.activeInHierarchy;
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.live == live)
                    {
                        continue;
                    }
                    b.live = live;
                    if (live)
                    {
                        if (!b.awoken)
                        {
                            b.awoken = true;
                            Call(b, "Awake");
                        }
                        Call(b, "OnEnable");
                    }
                    else
                    {
                        b.coroutines.Clear();
                        Call(b, "OnDisable");
                    }
                }
            }
        }

        internal static void DestroyNow(GameObject g)
        {
            if (g.destroyed)
            {
                return;
            }
            g.destroyed = true;
            Sync(g);
            foreach (GameObject o in Tree(g))
            {
                o.destroyed = true;
                o.components.ForEach(c => c.destroyed = true);
                objects.Remove(o);
            }
            if (g.transform.parent is not null)
            {
                g.transform.parent.children.Remove(g.transform);
            }
        }

        /// <summary>
        /// Copies an object with its children. Public and [SerializeField] fields are copied, with
        /// references into the original pointing at the copy's parts; the copy comes out active.
        /// </summary>
        internal static T Clone<T>(T original, Action<GameObject> place) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        {
                            object value = f.GetValue(pair.Key);
                            // Arrays, lists and other reference values that are not Objects end up
                            // shared between original and copy. Unity's Instantiate gives the copy
                            // its own serialized copies.
                            f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value);
                        }
                    }
                }
            }
            place(copy);
            // Unity's Instantiate keeps the original's active state, so an inactive original gives
            // an inactive copy there.
            copy.active = true;
            Sync(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The root copy keeps the source's name, where Unity appends "(Clone)" to it.
            GameObject copy = new GameObject(source.name) { layer = source.layer, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent is not null)
            {
                copy.transform.parent = parent;
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }
    }
}
