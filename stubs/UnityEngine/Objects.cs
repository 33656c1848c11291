// Stand-in for the Unity engine: scene objects, components and behaviours, with only the
// members the game's scripts call. Engine.cs runs them frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
                return;
            // Destruction takes effect at once and leaves the object's children in place, unlike
            // Unity, which destroys the object and its children after the current update loop.
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                go.transform.SetParent(null, false);
                Engine.objects.Remove(go);
            }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
                return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Only active objects are found, as in Unity.</summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Engine.Awaken(c);
            return c;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
                foreach (GameObject go in Engine.objects.ToArray())
                    if (go.activeInHierarchy)
                        foreach (Component c in go.components.ToArray())
                            Engine.Awaken(c);
        }
    }

    public class Component : Object
    {
        GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
            internal set { _gameObject = value; name = value.name; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Transform root
        {
            get { return parent == null ? this : parent.root; }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parent != null)
                parent.children.Remove(this);
            parent = p;
            if (p != null)
                p.children.Add(this);
        }

        public Transform FindChild(string n)
        {
            foreach (Transform t in children)
                if (t.gameObject.name == n)
                    return t;
            return null;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the named IEnumerator method of this behaviour as a coroutine, up to its first yield.</summary>
        public void StartCoroutine(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Engine.StartCoroutine(this, methodName, (IEnumerator)m.Invoke(this, null));
        }

        public void StopCoroutine(string methodName)
        {
            Engine.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
