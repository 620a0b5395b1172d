// Stand-in for the Unity engine, not the engine: the host's part, what a scene file and the running
// engine would do (see README).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Lays out scenes, runs frames, sets the input for the next frame and clears the world.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static long frame;
        internal static double time;

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Registers what a scene file would lay out; SceneManager.LoadScene runs it.
        /// </summary>
        public static void RegisterScene(string sceneName, Action build)
        {
            builders[sceneName] = build;
        }

        internal static void LayOut(string sceneName)
        {
            // Whatever DontDestroyOnLoad did not keep goes with the old scene.
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keepOnLoad) DestroyObject(go);
            }
            if (builders.TryGetValue(sceneName, out var build)) build();
        }

        /// <summary>
        /// Runs one frame: Start for new behaviours, Update, agents, coroutine steps, LateUpdate.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;

            var live = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
            {
                foreach (var c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb) live.Add(mb);
                }
            }

            foreach (var mb in live)
            {
                if (!mb.started && Running(mb))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            foreach (var mb in live)
            {
                if (mb.started && Running(mb)) Send(mb, "Update");
            }
            foreach (var agent in Object.FindObjectsByType<AI.NavMeshAgent>(FindObjectsSortMode.None))
            {
                if (agent.enabled) agent.Step(deltaTime);
            }
            foreach (var mb in live)
            {
                // A routine stopped, or whose object went, during this pass is done and not Ready.
                foreach (var c in mb.routines.ToArray())
                {
                    if (c.Ready()) c.Advance();
                    if (c.done) mb.routines.Remove(c);
                }
            }
            foreach (var mb in live)
            {
                if (mb.started && Running(mb)) Send(mb, "LateUpdate");
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Sets the mouse for the next frame; a change of held gives a press or release lasting one
        /// frame.
        /// </summary>
        public static void SetMouse(Vector2 position, bool held)
        {
            Input.mousePosition = position;
            Input.down |= held && !Input.held;
            Input.up |= !held && Input.held;
            Input.held = held;
        }

        /// <summary>
        /// Sets an axis such as "Mouse X" or "Mouse ScrollWheel" for the next frame.
        /// </summary>
        public static void SetAxis(string axisName, float value)
        {
            Input.axes[axisName] = value;
        }

        /// <summary>
        /// Sets the touches for the next frame.
        /// </summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.touches = touches;
        }

        /// <summary>
        /// Clears the world between runs: objects, scenes' handlers, saved values, input and time.
        /// </summary>
        public static void Clear()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear();
            SceneManager.Reset();
            PlayerPrefs.DeleteAll();
            Input.held = false;
            Input.EndFrame();
            frame = 0;
            time = 0;
        }

        static bool Running(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Runs Awake the first time, and OnEnable each time, for every behaviour that the
        /// activation of go made active.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !go.destroyed && go.activeInHierarchy) Wake(mb);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable");
        }

        /// <summary>
        /// A routine ends when its object is deactivated.
        /// </summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour mb) mb.StopAllRoutines();
            }
            foreach (var child in go.transform.children) Deactivate(child.gameObject);
        }

        internal static void DestroyObject(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var child in go.transform.children.ToArray()) DestroyObject(child.gameObject);
            go.destroyed = true;
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            go.transform.SetParent(null, false);
            objects.Remove(go);
        }

        internal static void DestroyComponent(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllRoutines();
                if (mb.awoken) Send(mb, "OnDestroy");
            }
        }

        /// <summary>
        /// Calls a message such as Update when the behaviour's class, or a base of it, declares one.
        /// </summary>
        static void Send(MonoBehaviour mb, string message)
        {
            var type = mb.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                           BindingFlags.DeclaredOnly;
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, flags, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            method?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
