// Stand-in for the Unity engine, not Unity itself: only the members that the scripts in src/, the
// example and the tests call, written from those callers. Objects live in one scene; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return alive(a) && alive(b) ? ReferenceEquals(a, b) : !alive(a) && !alive(b);
        }
        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }
        public override bool Equals(object other)
        {
            return this == other as Object;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        static GameObject owner(Object o)
        {
            return o as GameObject ?? ((Component)o).gameObject;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            Transform source = owner(original).transform;
            return Instantiate(original, source.position, source.rotation);
        }

        // Copies the whole hierarchy with each component's field values, then wakes its scripts.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = owner(original);
            GameObject copy = clone(source);
            copy.transform.position = position;
            copy.transform.localRotation = rotation;
            foreach (GameObject g in copy.tree())
            {
                foreach (Component c in g.components.ToArray())
                {
                    (c as MonoBehaviour)?.call("Awake");
                }
            }
            if (original is GameObject)
            {
                return copy as T;
            }
            return (T)(Object)copy.components[source.components.IndexOf((Component)(Object)original)];
        }

        static GameObject clone(GameObject source)
        {
            GameObject copy = new GameObject(source.name);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    copy.components.Add(c.copyTo(copy));
                }
            }
            foreach (Transform child in source.transform)
            {
                clone(child.gameObject).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>
        /// Unity defers destruction to the end of the frame and calls OnDestroy. This stub marks
        /// the object destroyed at once, so it compares equal to null right away, and it calls no
        /// OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Unity refuses to destroy a Transform on its own.
            if (!alive(obj) || obj is Transform)
            {
                return;
            }
            if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.SetParent(null, true);
            foreach (GameObject g in gameObject.tree())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                Host.objects.Remove(g);
            }
        }

        /// <summary>
        /// Unity returns objects in no promised order and can also find GameObjects. This stub
        /// looks only at components and returns them in the order their objects were created, so
        /// FindObjectOfType gives the oldest.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject g in Host.objects)
            {
                if (g.inScene)
                {
                    foreach (Component c in g.components)
                    {
                        if (c is T t)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found.ToArray();
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool asset;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Host.objects.Add(this);
        }

        public Transform transform { get; }

        // Prefabs are assets: their scripts never run and no scene holds them.
        internal bool inScene
        {
            get
            {
                Transform root = transform;
                while (root.parent != null)
                {
                    root = root.parent;
                }
                return !destroyed && !root.gameObject.asset;
            }
        }

        internal List<GameObject> tree()
        {
            List<GameObject> all = new List<GameObject> { this };
            foreach (Transform child in transform)
            {
                all.AddRange(child.gameObject.tree());
            }
            return all;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (inScene)
            {
                (component as MonoBehaviour)?.call("Awake");
            }
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
        public T GetComponentInChildren<T>()
        {
            foreach (GameObject g in gameObject.tree())
            {
                T found = g.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal virtual Component copyTo(GameObject copy)
        {
            // MemberwiseClone copies every field, including private and unserialized ones, and
            // leaves references to objects inside the hierarchy pointing at the original's. Unity
            // copies only serialized fields and remaps such references to the clones.
            Component component = (Component)MemberwiseClone();
            component.gameObject = copy;
            return component;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it calls no OnEnable or OnDisable, which Unity calls when a
        /// script's enabled flag changes.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        internal bool running
        {
            get { return enabled && !destroyed; }
        }

        // Awake, Start and Update may be private, as in the scripts.
        internal void call(string method)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            GetType().GetMethod(method, flags, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    public class Canvas : Behaviour
    {
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 position
        {
            // Scale is left out of the world position here, while Unity scales local positions by
            // the parents' scale.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }
        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                localRotation = newParent == null ? worldRotation : Quaternion.Inverse(newParent.rotation) * worldRotation;
            }
        }

        // Turns about the transform's own axes.
        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0, 0, 0, 1); }
        }

        // Turns about z, then x, then y, as Unity does.
        public static Quaternion Euler(float x, float y, float z)
        {
            return about(0, 1, 0, y) * about(1, 0, 0, x) * about(0, 0, 1, z);
        }
        static Quaternion about(float ax, float ay, float az, float degrees)
        {
            double half = degrees * Math.PI / 360;
            float s = (float)Math.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2 * (q.y * v.z - q.z * v.y);
            float ty = 2 * (q.z * v.x - q.x * v.z);
            float tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + q.y * tz - q.z * ty,
                v.y + q.w * ty + q.z * tx - q.x * tz,
                v.z + q.w * tz + q.x * ty - q.y * tx);
        }
    }

    public static class Mathf
    {
        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }
        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }

    public enum KeyCode
    {
        Backspace, UpArrow, DownArrow, RightArrow, LeftArrow, F2, M, P, R
    }

    public static class Input
    {
        internal static KeyCode[] keys = new KeyCode[0];

        public static bool GetKeyDown(KeyCode key)
        {
            return Array.IndexOf(keys, key) >= 0;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    // Kept only: nothing is drawn.
    public static class Screen
    {
        public static bool fullScreen { get; set; }

        /// <summary>
        /// Width and height are ignored; only the flag is kept.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullScreen)
        {
            Screen.fullScreen = fullScreen;
        }
    }
}
