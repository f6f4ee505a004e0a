// Stand-in for Unity's engine (not Unity itself): scenes are built by code that the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // The host registers the code that builds a scene's objects.
        public static void Register(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() { return active; }

        // At the end of the frame; before the first frame, at once.
        public static void LoadScene(string name)
        {
            if (Engine.inFrame) Engine.pendingScene = name;
            else Load(name);
        }

        internal static void Load(string name)
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.transform.parent == null && !go.kept) Engine.DestroyNow(go);
            Engine.building = true;
            try { builders[name](); }
            finally { Engine.building = false; }
            active = new Scene { name = name };
            Engine.WakeScene();
            if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
        }

        internal static void Clear()
        {
            builders.Clear();
            sceneLoaded = null;
            active = new Scene();
        }
    }
}
