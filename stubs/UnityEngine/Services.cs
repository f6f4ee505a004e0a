// Stand-in for Unity's engine (not Unity itself): time, input, screen, physics queries, logging,
// gizmos (recorded, not drawn) and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// A fixed step each frame, unlike Unity, where deltaTime is the measured length of the
        /// last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.frameStep; } }
        public static float time { get { return Engine.frame * Engine.frameStep; } }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, unlike Unity, which reports the real window or display size.
        /// </summary>
        public const int width = 640;
        public const int height = 480;
    }

    public static class Input
    {
        static bool pressed;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && pressed; }

        // The host presses the left button at a screen pixel for the next frame.
        public static void Press(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            pressed = true;
        }

        internal static void Release() { pressed = false; }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Component c in Engine.components)
                if (c is BoxCollider2D box && box.enabled && c.gameObject.activeInHierarchy && box.Holds(point)) found.Add(box);
            return found.ToArray();
        }
    }

    public static class Debug
    {
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public static class Gizmos
    {
        // what was drawn, one line a call, for the host to print
        public static readonly List<string> drawn = new List<string>();

        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to) { drawn.Add("line " + from + " " + to + " " + color); }
        public static void DrawSphere(Vector3 center, float radius) { drawn.Add("sphere " + center + " r" + radius + " " + color); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { drawn.Add("wire cube " + center + " " + size + " " + color); }
    }

    public static class Resources
    {
        // Resources/<path>.json beside the built assembly
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) as T : null;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }
}
