/*
 * A plain stand-in for the Unity engine: Transform, the plain physics and the parts that would
 * render, which keep what is set on them and draw nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        // Setting the parent keeps the world position.
        public Transform parent
        {
            get => parentTransform;
            set { var p = position; var r = rotation; SetParent(value); position = p; rotation = r; }
        }

        internal void SetParent(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Transform root => parent == null ? this : parent.root;

        public Vector3 position
        {
            // World position ignores the localScale of every parent, unlike Unity, which scales
            // local offsets by the parents' scale.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        /// <summary>
        /// Only a direct child with exactly this name is found, unlike Unity's Find, which also
        /// follows paths such as a/b.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
        public Transform FindChild(string name) => Find(name);

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.Self ? rotation * translation : translation;

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }
    }

    // Each frame, enabled colliders of two bodies whose spheres overlap, one a trigger, on layers
    // not ignored, send OnTriggerEnter, OnTriggerStay and, when they part, OnTriggerExit.
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static bool[,] ignored = new bool[32, 32];
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }

        internal static void Touch()
        {
            var layers = Engine.Live<Collider>().Select(c => (c, c.transform.position, c.transform.root)).ToLookup(c => c.c.gameObject.layer);
            var now = new HashSet<(Collider, Collider)>();
            foreach (var la in layers)
                foreach (var lb in layers)
                    if (la.Key <= lb.Key && !ignored[la.Key, lb.Key])
                        foreach (var (a, pa, ra) in la)
                            foreach (var (b, pb, rb) in lb)
                                if ((a.isTrigger || b.isTrigger) && ra != rb && (la.Key < lb.Key || a.GetHashCode() < b.GetHashCode())
                                    && Vector3.Distance(pa, pb) < a.Radius + b.Radius)
                                    now.Add((a, b));
            foreach (var (a, b) in now)
            {
                if (!contacts.Contains((a, b))) Both(a, b, "OnTriggerEnter");
                Both(a, b, "OnTriggerStay");
            }
            foreach (var (a, b) in contacts)
                if (!now.Contains((a, b))) Both(a, b, "OnTriggerExit");
            contacts = now;
        }

        static void Both(Collider a, Collider b, string message)
        {
            Engine.Send(a.gameObject, message, b);
            Engine.Send(b.gameObject, message, a);
        }
    }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal virtual float Radius => 0;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius;
    }

    public class CharacterController : Collider
    {
        public float radius = 0.5f;
        public Vector3 velocity { get; private set; }
        internal override float Radius => radius;

        /// <summary>
        /// Moves by the whole motion through any collider and returns nothing, unlike Unity's Move,
        /// which stops at colliders and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = motion / Time.deltaTime;
        }
    }

    public class Sprite : Object { }
    public class Material : Object { }
    public class RuntimeAnimatorController : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class LineRenderer : Behaviour
    {
        Vector3[] positions = new Vector3[0];

        public int numPositions { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    // Keeps the values set; a bool or trigger reads back through GetFloat as 1 or 0.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        Dictionary<string, float> values = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => values[name] = value;
        public float GetFloat(string name) => values.TryGetValue(name, out var value) ? value : 0;
        public void SetBool(string name, bool value) => values[name] = value ? 1 : 0;
        public void SetTrigger(string name) => values[name] = 1;
    }

    // Plays from Play(), or from Awake while playOnAwake, until Stop or, unless it loops, until
    // its duration has passed.
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true, loop = true;
        public float duration = 5;
        bool playing;
        float startTime;

        void Awake() { if (playOnAwake) Play(false); }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren
            ? Engine.Tree(gameObject).SelectMany(g => g.components.OfType<ParticleSystem>()) : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var p in Systems(withChildren)) { p.playing = true; p.startTime = Time.time; }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var p in Systems(withChildren)) p.playing = false;
        }

        public bool IsAlive(bool withChildren = true) =>
            Systems(withChildren).Any(p => p.playing && (p.loop || Time.time < p.startTime + p.duration));
    }
}

namespace UnityEngine.AI
{
    // Walks its object in a straight line to the destination; the whole ground is walkable.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public Vector3 velocity { get; private set; }
        Vector3? destination;

        public bool SetDestination(Vector3 target) { destination = target; return true; }

        public float remainingDistance => destination == null ? 0 : Vector3.Distance(transform.position, destination.Value);

        public NavMeshPath path => new NavMeshPath { corners = new[] { transform.position, destination ?? transform.position } };

        internal void Step()
        {
            var way = (destination ?? transform.position) - transform.position;
            // Moves at full speed from the first frame, unlike Unity's agent, which accelerates
            // and turns.
            var motion = way.magnitude <= speed * Time.deltaTime ? way : way.normalized * speed * Time.deltaTime;
            transform.position += motion;
            velocity = motion / Time.deltaTime;
        }
    }

    public class NavMeshPath
    {
        public Vector3[] corners;
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        /// <summary>
        /// Always succeeds with the source position and ignores maxDistance and areaMask. Unity
        /// returns the nearest NavMesh point, or false.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
        public Color color = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        // Replaces the scene's objects at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}
