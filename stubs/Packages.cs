// Stand-in for the Unity engine's packages, not the packages: events, uGUI, TextMeshPro, AI
// navigation and scene management, only the members src/ calls (see README).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// What a scene wires to a button or an Interactable; the host wires it with AddListener.
    /// </summary>
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    /// <summary>
    /// A click is onClick.Invoke(), as the host's pointer would raise it.
    /// </summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}

namespace TMPro
{
    [RequireComponent(typeof(RectTransform))]
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    /// <summary>
    /// With no baked mesh, every point lies on the navmesh: the sample is the point itself.
    /// </summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    /// <summary>
    /// Walks straight to its destination at its speed, stopping stoppingDistance short of it.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updateRotation = true;
        public bool updatePosition = true;
        Vector3 simulated;
        bool placed;
        bool hasPath;
        Vector3 target;

        public bool pathPending => false;
        public Vector3 velocity { get; private set; }
        public float remainingDistance => hasPath ? Vector3.Distance(nextPosition, target) : 0f;

        public Vector3 nextPosition
        {
            get
            {
                if (!placed || updatePosition) simulated = transform.position;
                placed = true;
                return simulated;
            }
        }

        public Vector3 destination
        {
            get => target;
            set
            {
                target = value;
                hasPath = true;
            }
        }

        public bool Warp(Vector3 newPosition)
        {
            simulated = newPosition;
            placed = true;
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        internal void Step(float deltaTime)
        {
            Vector3 from = nextPosition;
            float left = hasPath ? Vector3.Distance(from, target) - stoppingDistance : 0f;
            if (left <= 0f || deltaTime <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 to = from + (target - from).normalized * System.Math.Min(speed * deltaTime, left);
            velocity = (to - from) * (1f / deltaTime);
            simulated = to;
            if (updatePosition) transform.position = to;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        /// <summary>
        /// Loads at once: the old scene goes, this one becomes active, its registered builder lays
        /// it out, then sceneLoaded is raised.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            active = new Scene { name = sceneName };
            Host.LayOut(sceneName);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            active = new Scene();
            sceneLoaded = null;
        }
    }
}
