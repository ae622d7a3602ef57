// Stand-in for Unity: the UI graphics that the scripts colour and fill.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => (RectTransform) transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
