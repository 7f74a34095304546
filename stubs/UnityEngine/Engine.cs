/*
 * A plain stand-in for the Unity engine: objects, components, MonoBehaviour messages, coroutines,
 * scenes and the frame that the host calls. It renders nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Copies the original's hierarchy; public fields that point into it point at the copy.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject original is handled, unlike Unity, whose Instantiate also takes a
            // component and copies its object.
            var root = original as GameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Copy(root.transform, null, map).gameObject;
            foreach (var pair in map)
                if (pair.Key is Component from)
                    foreach (var field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        field.SetValue(pair.Value, Counterpart(field.GetValue(from), map));
            copy.name = root.name + "(Clone)";
            copy.activeSelf = true;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake(copy);
            return (T)map[original];
        }

        static Transform Copy(Transform from, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(from.name) { tag = from.gameObject.tag, layer = from.gameObject.layer, activeSelf = from.gameObject.activeSelf };
            map[from.gameObject] = go;
            map[from] = go.transform;
            go.transform.SetParent(parent);
            foreach (var c in from.gameObject.components.Skip(1))
            {
                var made = (Component)Activator.CreateInstance(c.GetType());
                made.gameObject = go;
                go.components.Add(made);
                map[c] = made;
            }
            foreach (var child in from.children)
                Copy(child, go.transform, map);
            return go.transform;
        }

        static object Counterpart(object value, Dictionary<object, object> map)
        {
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Counterpart(copy.GetValue(i), map), i);
                return copy;
            }
            return value != null && map.TryGetValue(value, out var found) ? found : value;
        }

        public static void Destroy(Object obj)
        {
            // Destruction is immediate and sends no OnDisable or OnDestroy. Unity delays it until
            // after the current Update loop and sends both.
            var go = (GameObject)obj;
            go.transform.SetParent(null);
            foreach (var g in Engine.Tree(go).ToList())
            {
                Engine.Sleep(g);
                g.destroyed = true;
                Engine.objects.Remove(g);
            }
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        public bool activeSelf { get; internal set; } = true;
        internal List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!was && activeInHierarchy) Engine.Wake(this);
            // Deactivating stops coroutines but sends no OnDisable, unlike Unity.
            if (was && !activeInHierarchy) Engine.Sleep(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy) Engine.Alive(c);
            return c;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        internal bool awoken, started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Changing enabled sends neither OnEnable nor OnDisable here, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null) =>
            Engine.Run(this, (IEnumerator)Engine.Call(this, methodName, value == null ? new object[0] : new[] { value }), methodName);

        public void StopCoroutine(string methodName) => Engine.Stop(r => r.owner == this && r.name == methodName);

        public void StopAllCoroutines() => Engine.Stop(r => r.owner == this);

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal int frame;
        internal float until;
        internal bool stopped;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum Space { World, Self }

    public enum KeyCode { H, Y }

    // What the host does: registers scene builders, loads a scene and runs frames.
    public static class Engine
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<Component> toStart = new List<Component>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        internal static int frameCount;
        internal static string sceneName, nextScene;

        public static void Load(string name)
        {
            foreach (var o in objects) o.destroyed = true;
            objects.Clear(); routines.Clear(); invokes.Clear(); toStart.Clear();
            loading = true;
            scenes[name]();
            loading = false;
            sceneName = name;
            foreach (var o in objects.ToList())
                if (o.activeInHierarchy)
                    foreach (var c in o.components.ToList()) Alive(c);
        }

        public static void Frame()
        {
            foreach (var c in toStart.ToList())
                if (c.gameObject.activeInHierarchy && (c as Behaviour)?.enabled != false)
                {
                    toStart.Remove(c);
                    c.started = true;
                    Call(c, "Start");
                }
            // FixedUpdate runs exactly once each frame, unlike Unity, where it runs at its own
            // fixed rate, zero or more times per frame.
            Each("FixedUpdate");
            Physics.Touch();
            foreach (var agent in Live<AI.NavMeshAgent>()) agent.Step();
            Each("Update");
            foreach (var r in routines.ToList())
                if (!r.stopped && r.frame <= frameCount && r.until <= Time.time + 1e-4f) Step(r);
            foreach (var i in invokes.ToList())
                if (i.time <= Time.time + 1e-4f)
                {
                    invokes.Remove(i);
                    Call(i.owner, i.method);
                }
            Input.last = new HashSet<string>(Input.held.Keys);
            frameCount++;
            if (nextScene != null)
            {
                Load(nextScene);
                nextScene = null;
            }
        }

        internal static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.SelectMany(c => Tree(c.gameObject)));

        internal static IEnumerable<T> Live<T>() where T : Behaviour =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).Where(c => c.enabled).ToList();

        static void Each(string message)
        {
            foreach (var b in Live<MonoBehaviour>())
                if (b.started && b.gameObject.activeInHierarchy) Call(b, message);
        }

        internal static void Wake(GameObject go)
        {
            foreach (var g in Tree(go).Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList()) Alive(c);
        }

        internal static void Alive(Component c)
        {
            if (loading) return;
            if (!c.awoken)
            {
                c.awoken = true;
                if (c is MonoBehaviour) toStart.Add(c);
                Call(c, "Awake");
            }
            if ((c as Behaviour)?.enabled != false) Call(c, "OnEnable");
        }

        internal static void Sleep(GameObject go)
        {
            var asleep = Tree(go).SelectMany(g => g.components).ToList();
            Stop(r => asleep.Contains(r.owner));
        }

        internal static void Send(GameObject go, string message, object arg)
        {
            if (go.activeInHierarchy)
                foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Call(b, message, arg);
        }

        // Calls a message by name, private or not; an exception is printed and the frame goes on.
        internal static object Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                return method?.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
                return null;
            }
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var r = new Coroutine { owner = owner, routine = routine, name = name };
            routines.Add(r);
            Step(r);
            return r;
        }

        static void Step(Coroutine r)
        {
            bool more = false;
            try { more = r.routine.MoveNext(); }
            catch (Exception e) { Debug.Log(e); }
            if (!more) Stop(x => x == r);
            r.frame = frameCount + 1;
            r.until = r.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        internal static void Stop(Predicate<Coroutine> which)
        {
            foreach (var r in routines.Where(r => which(r))) r.stopped = true;
            routines.RemoveAll(which);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts 0.02 seconds, unlike Unity, where deltaTime varies from frame to
        /// frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Engine.frameCount * 0.02f;
    }

    // The host sets the names held and the axis values each frame.
    public static class Input
    {
        public static Dictionary<string, float> held = new Dictionary<string, float>();
        internal static HashSet<string> last = new HashSet<string>();

        public static float GetAxis(string axisName) => held.TryGetValue(axisName, out var value) ? value : 0;
        public static bool GetButtonDown(string buttonName) => held.ContainsKey(buttonName) && !last.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !held.ContainsKey(buttonName) && last.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
