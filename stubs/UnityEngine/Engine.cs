// Stand-in for Unity's engine (not Unity itself): the frame loop and the object bookkeeping
// that Unity's player does, driven by a host program (RunFrame, Reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static int frame;
        internal static bool building, inFrame;
        internal static string pendingScene;

        public static float frameStep = 1f / 30;

        // Forgets every object, handler and clock, as a new run of the player would.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            SceneManager.Clear();
            Gizmos.drawn.Clear();
            Input.Release();
            frame = 0;
            pendingScene = null;
        }

        public static void RunFrame()
        {
            inFrame = true;
            frame++;
            // No FixedUpdate is sent here, unlike Unity's player loop, which calls it at the fixed
            // timestep before Update.
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.awoken && !mb.started && mb.wokeFrame < frame && IsLive(mb))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && IsLive(mb)) Send(mb, "Update");
            foreach (Component c in components.ToArray())
                if (c is NavMeshAgent agent && agent.enabled && !c.destroyed && c.gameObject.activeInHierarchy) agent.Step(Time.deltaTime);
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && frame >= co.resumeFrame && Time.time >= co.resumeTime - 1e-4f) Step(co);
            coroutines.RemoveAll(co => co.done);
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && IsLive(mb)) Send(mb, "LateUpdate");
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c && !c.destroyed) DestroyComponent(c);
            }
            Input.Release();
            inFrame = false;
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                SceneManager.Load(scene);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in components)
                if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        static bool IsLive(MonoBehaviour mb) { return mb.live && !mb.destroyed; }

        // Brings the behaviours of go and its children to their state: Awake when first active,
        // OnEnable and OnDisable as activeInHierarchy changes.
        internal static void Refresh(GameObject go)
        {
            if (building) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (go.activeInHierarchy)
                {
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        mb.wokeFrame = frame;
                        Send(mb, "Awake");
                    }
                    if (go.activeInHierarchy && mb.enabled && !mb.live)
                    {
                        mb.live = true;
                        Send(mb, "OnEnable");
                    }
                }
                else if (mb.live)
                {
                    mb.live = false;
                    Send(mb, "OnDisable");
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void WakeScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) Refresh(go);
        }

        static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == mb) co.done = true;
        }

        // Calls the message on the most derived class that declares it; an exception is logged, as Unity does.
        internal static void Send(Component c, string message)
        {
            Type type = c.GetType();
            MethodInfo method;
            if (!messages.TryGetValue((type, message), out method))
            {
                for (Type t = type; method == null && t != typeof(Component); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    co.done = true;
                    return;
                }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                // Any value yielded other than a nested enumerator or WaitForSeconds waits one
                // frame, so a WaitForEndOfFrame resumes next frame here instead of at the end of
                // this one as in Unity.
                WaitForSeconds wait = top.Current as WaitForSeconds;
                co.resumeFrame = frame + 1;
                co.resumeTime = wait == null ? 0 : Time.time + wait.seconds;
                return;
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            go.destroyed = true;
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.live)
                {
                    mb.live = false;
                    Send(mb, "OnDisable");
                    StopCoroutines(mb);
                }
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
            components.Remove(c);
        }

        // Copies the hierarchy and each component's fields; fields that point into it point at the copy.
        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                {
                    if (t == typeof(MonoBehaviour)) continue;
                    // Every instance field is copied, private ones included, and lists or arrays
                    // end up shared with the original; Unity's Instantiate copies only serialized
                    // fields and gives the clone its own lists.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(from);
                        Object target;
                        if (value is Object o && map.TryGetValue(o, out target)) value = target;
                        f.SetValue(pair.Value, value);
                    }
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Refresh(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map, Transform parent = null)
        {
            GameObject copy = new GameObject(original.name);
            copy.SetActiveRaw(original.activeSelf);
            if (parent != null) copy.transform.AttachRaw(parent);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
                if (!(c is Transform)) map[c] = copy.AddRaw(c.GetType());
            foreach (Transform child in original.transform.children) CopyTree(child.gameObject, map, copy.transform);
            return copy;
        }
    }
}
