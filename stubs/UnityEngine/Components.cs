// Stand-in for Unity's engine (not Unity itself): renderers, assets and the other value holders.
// Nothing is drawn or played: they keep what the scripts set, for the host to show.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        int[] triangleArray = new int[0];
        Vector2[] uvArray = new Vector2[0];

        public Vector3[] vertices { get { return (Vector3[])vertexArray.Clone(); } set { vertexArray = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])triangleArray.Clone(); } set { triangleArray = (int[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])uvArray.Clone(); } set { uvArray = (Vector2[])value.Clone(); } }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Returns the shared mesh itself, unlike Unity, which gives the filter its own copy on
        /// first access.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { pixels[x + y * width] = color; }
        public Color GetPixel(int x, int y) { return pixels[x + y * width]; }
        /// <summary>
        /// Does nothing here; Unity uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader) { this.shader = shader; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // pivot is given as a fraction of the rect and read back in pixels
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
        {
            return new Sprite { texture = texture, textureRect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Renderer : Behaviour
    {
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = Vector2.one;
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        Dictionary<string, object> parameters;

        Dictionary<string, object> values { get { return parameters ?? (parameters = new Dictionary<string, object>()); } }

        public void SetBool(string name, bool value) { values[name] = value; }
        public void SetInteger(string name, int value) { values[name] = value; }
        public bool GetBool(string name) { object v; return values.TryGetValue(name, out v) && (bool)v; }
        public int GetInteger(string name) { object v; return values.TryGetValue(name, out v) ? (int)v : 0; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        float sourceVolume = 1;

        public AudioClip clip;
        public float volume { get { return sourceVolume; } set { sourceVolume = Mathf.Clamp(value, 0, 1); } }

        /// <summary>
        /// Plays nothing in this stub.
        /// </summary>
        public void Play() { }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal bool Holds(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.position + Vector3.Scale(offset, scale);
            return Mathf.Abs(point.x - center.x) <= Mathf.Abs(size.x * scale.x) / 2 && Mathf.Abs(point.y - center.y) <= Mathf.Abs(size.y * scale.y) / 2;
        }
    }

    // Orthographic, looking along +z; the screen's centre is the camera's x and y.
    public class Camera : Behaviour
    {
        /// <summary>
        /// Fixed in this stub, where Unity lets it be set.
        /// </summary>
        const float orthographicSize = 5;

        /// <summary>
        /// Takes the first enabled, active camera here, where Unity takes the one tagged
        /// MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.components)
                    if (c is Camera cam && cam.enabled && c.gameObject.activeInHierarchy) return cam;
                return null;
            }
        }

        float unitsPerPixel { get { return orthographicSize * 2 / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 screen)
        {
            Vector3 p = transform.position;
            Vector3 origin = new Vector3(p.x + (screen.x - Screen.width / 2f) * unitsPerPixel, p.y + (screen.y - Screen.height / 2f) * unitsPerPixel, p.z);
            return new Ray(origin, new Vector3(0, 0, 1));
        }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 p = transform.position;
            return new Vector3((world.x - p.x) / unitsPerPixel + Screen.width / 2f, (world.y - p.y) / unitsPerPixel + Screen.height / 2f, world.z - p.z);
        }
    }
}
