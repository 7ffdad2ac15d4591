// Stand-in for TextMeshPro: a font asset and a text component with the members the toolkit sets.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center }

    public class TMP_FontAsset : Object { }

    public class TextMeshProUGUI : Behaviour
    {
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; }
        public Color color { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; }
        public bool richText { get; set; }
        public bool raycastTarget { get; set; }
        public string text { get; set; }
    }
}
