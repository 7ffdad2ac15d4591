// Stand-in for Unity's UI package: the members the plugin sets, kept as plain values.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public enum Type { Simple, Sliced }

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Type type { get; set; }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        /// <summary>
        /// These are only stored, unlike Unity, where the scaler resizes the canvas.
        /// </summary>
        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; }
        public float matchWidthOrHeight { get; set; }
    }
}
