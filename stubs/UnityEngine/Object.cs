// Stand-in for Unity's engine (not Unity itself): objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { Engine.destroyQueue.Add(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            // Any object in a hierarchy marks its root as kept, unlike Unity, which keeps only
            // root objects and, with a warning, ignores an object that has a parent.
            go.transform.root.gameObject.kept = true;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // A Component original reaches Engine.Clone as null here, unlike Unity, which copies
            // that component's whole GameObject and returns the copy's matching component.
            return (T)(Object)Engine.Clone(original as GameObject, position, rotation);
        }

        public static T[] FindObjectsOfType<T>()
        {
            List<T> found = new List<T>();
            // Only components are searched, so asking for GameObject finds nothing here, unlike
            // Unity, which returns the active GameObjects.
            foreach (Component c in Engine.components)
                if (c is T t && c.gameObject.activeInHierarchy) found.Add(t);
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;

        // a prefab is an asset: it never wakes, updates or shows, and only its copies do
        public bool isPrefab;

        public Transform transform { get; private set; }

        /// <summary>
        /// The default name is GameObject here, where Unity names an unnamed object New Game
        /// Object.
        /// </summary>
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = (Transform)AddRaw(typeof(Transform));
            Engine.objects.Add(this);
        }

        internal Component AddRaw(Type type)
        {
            Component c = (Component)System.Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            T c = (T)AddRaw(typeof(T));
            Engine.Refresh(this);
            return c;
        }

        public bool activeSelf { get { return active; } }

        internal void SetActiveRaw(bool value) { active = value; }

        public bool activeInHierarchy
        {
            get { return active && !isPrefab && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            if (!t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.children) Collect(child, found);
        }

        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>();
            return found.Length > 0 ? found[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are not skipped on the way up, unlike Unity, where this call by
            // default ignores components on inactive GameObjects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            foreach (Component c in components.ToArray()) Engine.Send(c, methodName);
        }

        public static GameObject Find(string name)
        {
            // A name is matched whole, unlike Unity, which reads a name holding a slash as a path
            // through the hierarchy.
            foreach (GameObject go in Engine.objects)
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it runs no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public Transform FindChild(string name)
        {
            foreach (Transform child in children)
                if (child.name == name) return child;
            return null;
        }

        internal void AttachRaw(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
        }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            // World position and rotation survive the reparenting, but localScale is left as it
            // was, unlike Unity, which also adjusts scale so that the world scale stays.
            position = worldPosition;
            rotation = worldRotation;
            Engine.Refresh(gameObject);
        }

        internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition); }
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 s = parentTransform.lossyScale;
                Vector3 p = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
                localPosition = new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;
        internal int wokeFrame;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in Engine.coroutines)
                if (co.owner == this && co.routine == routine) co.done = true;
        }
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
