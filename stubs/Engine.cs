// Stand-in for the Unity engine's player loop and its static services (Input, Application, Time,
// Debug, Random, Mathf, Physics), with the host's own API in Engine: the scene's root objects, one
// frame, and clearing everything.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();

        public static IReadOnlyList<GameObject> sceneRoots => roots;

        /// <summary>Start for what hasn't started, FixedUpdate, Update, then the destroys of the frame.</summary>
        public static void Frame()
        {
            Input.BeginFrame();
            List<MonoBehaviour> waiting;
            while ((waiting = Components<MonoBehaviour>().Where(behaviour => !behaviour.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in waiting)
                {
                    if (!behaviour.gameObject.activeInHierarchy) continue;
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            List<MonoBehaviour> running = Components<MonoBehaviour>();
            // FixedUpdate runs exactly once each frame here, before Update, whereas Unity runs it
            // on its own fixed timestep, zero or more times a frame.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour behaviour in running)
                    if (behaviour != null && behaviour.gameObject.activeInHierarchy) behaviour.Send(message);
            for (int i = 0; i < destroyQueue.Count; i++)
            {
                GameObject gameObject = destroyQueue[i];
                if (gameObject.destroyed) continue;
                foreach (MonoBehaviour behaviour in Tree(gameObject).SelectMany(o => o.components).OfType<MonoBehaviour>())
                    if (behaviour.awoken) behaviour.Send("OnDestroy");
                MarkDestroyed(gameObject);
                gameObject.transform.Detach();
            }
            destroyQueue.Clear();
            Input.EndFrame();
        }

        /// <summary>Drops the whole scene, destroyed without messages, and the input and Quit of before.</summary>
        public static void Clear()
        {
            foreach (GameObject root in roots) MarkDestroyed(root);
            roots.Clear();
            destroyQueue.Clear();
            Input.EndFrame();
            Application.quitAsked = false;
        }

        /// <summary>The components of type T on the objects active in the hierarchy.</summary>
        internal static List<T> Components<T>() =>
            roots.ToList().SelectMany(root => Tree(root, activeOnly: true)).SelectMany(o => o.components.OfType<T>()).ToList();

        internal static void Awaken(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (!gameObject.activeInHierarchy || behaviour.awoken) continue;
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            if (gameObject.activeInHierarchy)
                foreach (Transform child in gameObject.transform.children.ToList()) Awaken(child.gameObject);
        }

        static IEnumerable<GameObject> Tree(GameObject gameObject, bool activeOnly = false)
        {
            if (activeOnly && !gameObject.active) return Enumerable.Empty<GameObject>();
            return new[] { gameObject }.Concat(gameObject.transform.children.SelectMany(child => Tree(child.gameObject, activeOnly)));
        }

        static void MarkDestroyed(GameObject gameObject)
        {
            foreach (GameObject o in Tree(gameObject))
            {
                o.destroyed = true;
                o.components.ForEach(component => component.destroyed = true);
            }
        }
    }

    /// <summary>The host sets the input of the next frame with SetButtonDown and SetMouseButtonDown.</summary>
    public static class Input
    {
        static readonly HashSet<string> nextButtons = new HashSet<string>(), buttons = new HashSet<string>();
        static bool nextMouseDown, mouseDown;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Any name counts here, unlike Unity, which throws an ArgumentException for a button its
        /// Input Manager does not define.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName);
        /// <summary>
        /// Only the left button (0) can be down here, and only through SetMouseButtonDown; Unity
        /// also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        public static void SetButtonDown(string buttonName) => nextButtons.Add(buttonName);

        public static void SetMouseButtonDown(Vector3 position)
        {
            nextMouseDown = true;
            mousePosition = position;
        }

        internal static void BeginFrame()
        {
            buttons.UnionWith(nextButtons);
            mouseDown = nextMouseDown;
            nextButtons.Clear();
            nextMouseDown = false;
        }

        internal static void EndFrame()
        {
            buttons.Clear();
            mouseDown = false;
        }
    }

    public static class Application
    {
        /// <summary>The host ends when Quit was asked.</summary>
        public static bool quitAsked { get; internal set; }

        public static void Quit() => quitAsked = true;
    }

    /// <summary>
    /// deltaTime is always 0.02 here, unlike Unity, where it is the time the last frame took.
    /// </summary>
    public static class Time
    {
        /// <summary>One fixed step a frame.</summary>
        public static float deltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// A warning goes to standard output like any other log line, unlike Unity, which logs it
        /// as a warning.
        /// </summary>
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Physics
    {
        /// <summary>The nearest active collider whose box the ray crosses.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (Collider collider in Engine.Components<Collider>())
            {
                if (collider.Hit(ray, out float distance) && distance < nearest)
                {
                    nearest = distance;
                    hitInfo.collider = collider;
                }
            }
            return hitInfo.collider != null;
        }
    }
}
