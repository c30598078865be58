// Stand-in for Unity's UI (UnityEngine.UI): what the elements hold, nothing drawn and no layout engine.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class RawImage : Behaviour
    {
        public Texture texture { get; set; }
    }

    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// Stored as given here, while Unity clamps it to the slider's minValue to maxValue range.
        /// </summary>
        public float value { get; set; }
        public RectTransform fillRect { get; set; }
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
    }

    public class Button : Behaviour
    {
        public ColorBlock colors { get; set; }
        public bool interactable { get; set; } = true;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
