// Stand-in for the Unity engine (not Unity's code): scene objects, components, their life cycle
// (Awake, OnEnable, Start, OnDisable, OnDestroy), Invoke, coroutines and the main loop's clock.
// The class Engine is the host's side of it: the host steps the clock and loads scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {

    public class Object {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b) {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return id; }

        /// <summary>
        /// Destruction takes effect at once here, and OnDisable and OnDestroy run before the call
        /// returns. Unity instead defers destroying the object to the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj) {
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.keep = true;
        }

        /// <summary>
        /// Results come back ordered by creation here; Unity guarantees no order for
        /// FindObjectsOfType.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object {
            return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>()
                .OrderBy(c => c.id).ToArray();
        }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, parent, map);
            foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform))) Remap(c, map);
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            var copy = new GameObject(source.name);
            copy.active = false;
            copy.transform.SetParent(parent);
            if (parent != null && !parent.gameObject.activeInHierarchy) copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            // Of the transform, only sizeDelta is carried over; Unity's Instantiate copies the
            // whole transform, including position, rotation and scale.
            copy.transform.sizeDelta = source.transform.sizeDelta;
            foreach (Component c in source.components.Where(c => !(c is Transform))) {
                // MemberwiseClone copies every field, private unserialised ones too, and leaves
                // lists that are not lists of Objects shared with the source. Unity's Instantiate
                // copies only serialized data.
                var clone = (Component)c.MemberwiseClone();
                clone.id = ++nextId;
                clone.gameObject = copy;
                clone.awoken = clone.started = clone.enableCalled = false;
                clone.OnCloned();
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children.ToList()) CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        // Fields that point inside the copied hierarchy point at the copies, as in Unity.
        static void Remap(Component c, Dictionary<Object, Object> map) {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object m)) {
                        f.SetValue(c, m);
                    } else if (v is IList list && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments().FirstOrDefault())) {
                        var copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list) copy.Add(item is Object io && map.TryGetValue(io, out Object im) ? im : item);
                        f.SetValue(c, copy);
                    }
                }
            }
        }
    }

    public class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keep;

        public RectTransform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name = "GameObject") {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) {
            if (active == value || destroyed) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Propagate(activeInHierarchy);
        }

        internal void Propagate(bool on) {
            foreach (Component c in components.ToList()) {
                if (destroyed) return;
                if (on) Engine.Activate(c); else Engine.Deactivate(c);
            }
            foreach (Transform child in transform.children.ToList()) {
                if (child.gameObject.active && !child.destroyed) child.gameObject.Propagate(on);
            }
        }

        public T GetComponent<T>() {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T AddComponent<T>() where T : Component {
            T c = Activator.CreateInstance<T>();
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        /// <summary>
        /// The first path part matches root objects only. Unity's GameObject.Find with a plain name
        /// searches active objects at any depth.
        /// </summary>
        public static GameObject Find(string path) {
            string[] parts = path.Split('/');
            GameObject go = Engine.objects.FirstOrDefault(o => o.transform.parent == null && o.active && o.name == parts[0]);
            for (int i = 1; i < parts.Length && go != null; i++) {
                go = go.transform.children.Select(t => t.gameObject).FirstOrDefault(o => o.active && o.name == parts[i]);
            }
            return go;
        }

        internal void RemoveComponent(Component c) {
            if (activeInHierarchy) Engine.Deactivate(c);
            if (c.awoken) c.Call("OnDestroy");
            c.destroyed = true;
            components.Remove(c);
            Engine.timers.RemoveAll(t => ReferenceEquals(t.owner, c));
        }

        internal void DestroyTree() {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyTree();
            foreach (Component c in components.ToList()) RemoveComponent(c);
            destroyed = true;
            transform.parent = null;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object {
        internal bool awoken, started, enableCalled;

        public GameObject gameObject { get; internal set; }
        public RectTransform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        internal virtual void OnCloned() { }

        internal void Call(string method) {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType) {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try {
                    m.Invoke(this, null);
                } catch (TargetInvocationException ex) {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
                return;
            }
        }
    }

    public class Behaviour : Component {
        bool isEnabled = true;

        public bool enabled {
            get { return isEnabled; }
            set {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject.activeInHierarchy && awoken) {
                    if (value) Engine.Activate(this); else Engine.Deactivate(this);
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        public void Invoke(string methodName, float time) {
            Engine.Add(time, () => Call(methodName), this, false);
        }

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Resume(routine);
            return new Coroutine();
        }

        void Resume(IEnumerator routine) {
            if (!routine.MoveNext()) return;
            // Any yielded value other than WaitForSeconds, a nested IEnumerator or Coroutine
            // included, just resumes on the next frame. Unity would wait for a nested coroutine to
            // finish.
            float delay = routine.Current is WaitForSeconds wait ? wait.seconds : 0f;
            Engine.Add(delay, () => Resume(routine), this, true);
        }

        public void StopAllCoroutines() {
            Engine.timers.RemoveAll(t => ReferenceEquals(t.owner, this) && t.coroutine);
        }
    }

    public class Transform : Component {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        public void SetParent(Transform newParent) {
            bool was = gameObject.activeInHierarchy;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (!gameObject.destroyed && was != gameObject.activeInHierarchy) gameObject.Propagate(!was);
        }

        public Transform Find(string path) {
            Transform t = this;
            foreach (string part in path.Split('/')) {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform {
        public Vector2 sizeDelta;
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time {
        public static float time { get { return (float)Engine.now; } }
    }

    /// <summary>
    /// The host's side of the engine stand-in: the main loop's clock and scene loading.
    /// </summary>
    public static class Engine {
        internal class Timer {
            public double at;
            public int frame;
            public long order;
            public Action action;
            public Component owner;
            public bool coroutine;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Timer> timers = new List<Timer>();
        static List<Component> pendingStart = new List<Component>();
        static long order;
        internal static double now;
        static int frameCount;

        /// <summary>Runs the action on a later step, once the delay has passed.</summary>
        public static void Schedule(float delay, Action action) { Add(delay, action, null, false); }

        internal static void Add(float delay, Action action, Component owner, bool coroutine) {
            timers.Add(new Timer { at = now + delay, frame = frameCount, order = ++order, action = action, owner = owner, coroutine = coroutine });
        }

        internal static void Activate(Component c) {
            if (!c.awoken) {
                c.awoken = true;
                c.Call("Awake");
            }
            if (c.destroyed || !(c is Behaviour b) || !b.enabled || c.enableCalled || !c.gameObject.activeInHierarchy) return;
            c.enableCalled = true;
            c.Call("OnEnable");
            if (!c.started && !pendingStart.Contains(c)) pendingStart.Add(c);
        }

        internal static void Deactivate(Component c) {
            if (c.enableCalled) {
                c.enableCalled = false;
                c.Call("OnDisable");
            }
            if (!c.gameObject.activeInHierarchy || c.gameObject.destroyed) timers.RemoveAll(t => ReferenceEquals(t.owner, c) && t.coroutine);
        }

        /// <summary>One frame: pending Starts, then the Invokes and coroutines that are due.</summary>
        public static void Step(float deltaTime) {
            // Only Start, Invoke and coroutine callbacks run here; no Update or LateUpdate is ever
            // called, unlike in a Unity frame.
            frameCount++;
            now += deltaTime;
            List<Component> starting = pendingStart.ToList();
            pendingStart.Clear();
            foreach (Component c in starting) {
                if (c.destroyed || c.started || !((Behaviour)c).isActiveAndEnabled) continue;
                c.started = true;
                c.Call("Start");
            }
            while (true) {
                Timer next = timers.Where(t => t.at <= now + 1e-9 && t.frame < frameCount).OrderBy(t => t.at).ThenBy(t => t.order).FirstOrDefault();
                if (next == null) break;
                timers.Remove(next);
                next.action();
            }
        }

        /// <summary>Moves the clock on by the given seconds, frame by frame up to each due event.</summary>
        public static void Advance(float seconds) {
            double end = now + seconds;
            do {
                double next = timers.Count > 0 ? Math.Min(timers.Min(t => t.at), end) : end;
                Step((float)Math.Max(next - now, Math.Min(0.02, end - now)));
            } while (now < end - 1e-6);
        }

        /// <summary>Destroys every object not marked DontDestroyOnLoad, then builds the new scene.</summary>
        public static void LoadScene(Action build) {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keep).ToList()) go.DestroyTree();
            build();
        }

        /// <summary>Destroys everything and sets the clock back to 0.</summary>
        public static void Reset() {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) go.DestroyTree();
            timers.Clear();
            pendingStart.Clear();
            now = 0;
            frameCount = 0;
        }
    }
}
