// Stand-in for Unity's engine (not Unity itself): the UI components, holding what the scripts set.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    /// <summary>
    /// Unlike Unity's Button, this one has no onClick event.
    /// </summary>
    public class Button : Behaviour { }
}
