// Stand-in for the Unity engine, not the engine: time, input, saved values, lights, meshes, animation
// and audio, only the members src/ calls; nothing is drawn or heard (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 × 1080 in this stub; Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// The input that Host set for this frame; a press, a release and the axes last one frame.
    /// </summary>
    public static class Input
    {
        internal static bool held;
        internal static bool down;
        internal static bool up;
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Length;

        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static Touch GetTouch(int index) => touches[index];

        internal static void EndFrame()
        {
            down = false;
            up = false;
            axes.Clear();
            touches = new Touch[0];
        }
    }

    /// <summary>
    /// Saved values, kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) =>
            values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void DeleteAll() => values.Clear();

        /// <summary>
        /// Does nothing in this stub; Unity writes the values to disk, while these in-memory ones
        /// are lost when the process ends.
        /// </summary>
        public static void Save()
        {
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode = FogMode.Exponential;
        public static Color ambientLight;
        public static Color fogColor;
        public static float fogDensity;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        internal Vector3[] normals = new Vector3[0];

        /// <summary>
        /// Each vertex gets the normalized sum of the face normals of its triangles.
        /// </summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]];
                Vector3 face = Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a);
                for (int k = 0; k < 3; k++) sums[triangles[i + k]] = sums[triangles[i + k]] + face;
            }
            normals = Array.ConvertAll(sums, s => s.normalized);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public struct AnimatorStateInfo
    {
        internal int nameHash;

        public bool IsName(string name) => nameHash != 0 && nameHash == Animator.StringToHash(name);
    }

    /// <summary>
    /// Keeps its parameters and the state last played; no controller moves it between states.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        int stateHash;

        /// <summary>
        /// Uses string.GetHashCode, which can differ between runs, unlike Unity's fixed hash; ids
        /// only match within one run here.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        /// <summary>
        /// Moves the value toward the target by deltaTime / dampTime of the way.
        /// </summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            floats.TryGetValue(id, out float current);
            float step = dampTime > 0f ? Mathf.Clamp(deltaTime / dampTime, 0f, 1f) : 1f;
            floats[id] = current + (value - current) * step;
        }

        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetBool(int id, bool value) => bools[id] = value;

        /// <summary>
        /// A bool or a trigger, as in the engine.
        /// </summary>
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;

        public void SetTrigger(int id) => bools[id] = true;
        public void ResetTrigger(int id) => bools[id] = false;
        public void Play(string stateName, int layer, float normalizedTime) => stateHash = StringToHash(stateName);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { nameHash = stateHash };
        /// <summary>
        /// Always an empty state in this stub, unlike Unity, which describes the state being
        /// entered during a transition.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Keeps only the name and a length of samples / frequency; no sample data is stored,
            // unlike a Unity clip.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Keeps whether it plays; a one-shot counts as playing for its clip's length.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake = true;
        bool playing;
        double oneShotEnd;

        public bool isPlaying => playing || Host.time < oneShotEnd;

        public void Play() => playing = clip != null;

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0;
        }

        public void PlayOneShot(AudioClip oneShot) => oneShotEnd = Math.Max(oneShotEnd, Host.time + oneShot.length);
    }

    public class Camera : Behaviour
    {
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent)
        {
            types = new[] { requiredComponent };
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            types = new[] { requiredComponent, requiredComponent2 };
        }
    }
}
