// Stand-in for the Unity engine, not the engine: objects, components and transforms, only the
// members src/ calls (see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Objects, game objects, components and transforms held in Host's object list; destroyed
    /// objects compare equal to null, and activation, waking and destruction are handed to Host.
    /// </summary>
    public enum FindObjectsSortMode { None }

    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// A destroyed object compares equal to null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Copies the object, its components' field values and its children under parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Unity names the copy after the original with (Clone) appended; here the name is kept
            // unchanged.
            var copy = new GameObject(original.name, false);
            if (original.transform is RectTransform rt)
            {
                var copyRt = copy.UseRectTransform();
                copyRt.anchoredPosition = rt.anchoredPosition;
                copyRt.sizeDelta = rt.sizeDelta;
            }
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            foreach (var c in original.components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, and references to objects inside the copied
                // hierarchy still point at the originals, whereas Unity remaps them to the copies.
                var clone = c.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (var child in original.transform.children.ToArray())
                Instantiate(child.gameObject, copy.transform);
            copy.transform.SetParent(parent, false);
            copy.SetActive(original.activeSelf);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here; Unity's Destroy waits until the end of the current
            // frame.
            if (obj is GameObject go)
                Host.DestroyObject(go);
            else if (obj is Component c && !c.destroyed)
            {
                c.gameObject.components.Remove(c);
                Host.DestroyComponent(c);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            // Unity honours this only for root objects and warns on a child; here a child marks
            // its root, so the whole hierarchy is kept.
            go.transform.Root().gameObject.keepOnLoad = true;
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            var found = new List<T>();
            foreach (var go in Host.objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (c is T t) found.Add(t);
                }
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool active;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;

        public bool activeInHierarchy =>
            active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (destroyed || active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Host.Activate(this);
            else if (was && !activeInHierarchy) Host.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        Component AddComponent(Type type)
        {
            // Required components come first, as RequireComponent asks.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var needed in req.types)
                {
                    if (needed == typeof(RectTransform)) UseRectTransform();
                    else if (GetComponent(needed) == null) AddComponent(needed);
                }
            }
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Host.Wake(mb);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        /// <summary>
        /// Swaps the plain Transform for a RectTransform, keeping its place in the hierarchy.
        /// </summary>
        internal RectTransform UseRectTransform()
        {
            if (transform is RectTransform existing) return existing;
            var old = transform;
            var rt = new RectTransform { gameObject = this, position = old.position, rotation = old.rotation };
            components[0] = rt;
            rt.children.AddRange(old.children);
            foreach (var child in rt.children) child.parent = rt;
            if (old.parent != null)
            {
                old.parent.children[old.parent.children.IndexOf(old)] = rt;
                rt.parent = old.parent;
            }
            return rt;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Looks at this object first, then down through its children.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // Unity skips inactive objects here by default; this search includes them, as does
            // GetComponentInParent.
            var own = gameObject.GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// Looks at this object first, then up through its parents.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal virtual Component Clone()
        {
            var c = (Component)MemberwiseClone();
            c.destroyed = false;
            return c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// A world position with no local space: moving a parent leaves its children where they
        /// are, unlike Unity.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }

        /// <summary>
        /// Positions are kept as given, so worldPositionStays changes nothing here.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        internal Transform Root()
        {
            return parent == null ? this : parent.Root();
        }
    }

    /// <summary>
    /// A UI transform whose pivot is centred: rect spans sizeDelta around the local origin.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// With no projection here, the local point is the screen point less the rect's screen
        /// position.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam,
            out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
