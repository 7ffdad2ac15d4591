/*
 * Provides shared helpers that build and style uGUI elements for the feature plugins. It caches
 * lookups of the game's font and box sprite, creates canvases and attaches them to a camera, and
 * offers rect, image and text factories plus player-colour and rich-text helpers. MakeCanvas
 * creates a scene-surviving canvas on the menu layer and calls Attach. Callers such as Arrows
 * repeat Attach every frame, so the canvas follows the pause camera while it is active and
 * otherwise draws as a screen overlay. Box and Text build on Rect, which centres the anchors and
 * pivot so anchoredPosition is measured from the parent's middle.
 */
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace SFQoL
{
    // UI toolkit that reuses the game's own button art and menu font.
    internal static class Ui
    {
        public static readonly Color Panel = new Color(0.176f, 0.176f, 0.176f);
        public static readonly Color Strip = new Color(0.147f, 0.147f, 0.147f);
        public static readonly Color Item = new Color(0.265f, 0.265f, 0.265f);
        public static readonly Color Grey = new Color(0.6f, 0.6f, 0.6f);

        static TMP_FontAsset font;
        public static TMP_FontAsset Font
        {
            get
            {
                // While the font is unresolved, every get retries, first with the game manager's
                // win-text font and then with the first loaded font asset whose name starts with
                // "Anton".
                if (font == null)
                {
                    var gm = GameManager.Instance;
                    if (gm != null && gm.winText != null) font = gm.winText.font;
                    if (font == null)
                        foreach (var f in Resources.FindObjectsOfTypeAll<TMP_FontAsset>())
                            if (f.name.StartsWith("Anton")) { font = f; break; }
                }
                return font;
            }
        }

        static Sprite box;
        static bool boxSearched;
        public static Sprite BoxSprite
        {
            get
            {
                // boxSearched limits the scan to once, so a missing sprite stays null without
                // rescanning every asset.
                if (box == null && !boxSearched)
                {
                    boxSearched = true;
                    foreach (var s in Resources.FindObjectsOfTypeAll<Sprite>())
                        if (s.name == "box") { box = s; break; }
                }
                return box;
            }
        }

        // The layer the menu camera draws; canvases that must show over the
        // menus are put on it.
        public static int MenuLayer
        {
            get
            {
                int layer = LayerMask.NameToLayer("MENU");
                // NameToLayer returns −1 when no layer has that name, and layer 31 is used
                // instead.
                return layer >= 0 ? layer : 31;
            }
        }

        static Camera menuCam;
        static float menuCamSearchAt;

        // Keep a canvas attached to whichever camera is currently drawing the
        // menu background, falling back to a screen overlay in fights and rooms.
        public static void Attach(Canvas c)
        {
            if (c == null) return;
            // The search runs only when the cached camera is gone or disabled, and at most once a
            // second.
            if (menuCam == null || !menuCam.isActiveAndEnabled)
            {
                // Look again at most once a second.
                if (Time.unscaledTime >= menuCamSearchAt)
                {
                    menuCamSearchAt = Time.unscaledTime + 1f;
                    menuCam = null;
                    foreach (var cam in Camera.allCameras)
                        if (cam.name == "Camera_Pause" && (cam.cullingMask & (1 << MenuLayer)) != 0)
                        { menuCam = cam; break; }
                }
            }
            if (menuCam != null && menuCam.isActiveAndEnabled)
            {
                // The canvas settings are written only when they differ, so calling this every
                // frame costs little.
                if (c.renderMode != RenderMode.ScreenSpaceCamera || c.worldCamera != menuCam)
                {
                    c.renderMode = RenderMode.ScreenSpaceCamera;
                    c.worldCamera = menuCam;
                    // A plane distance of 1 puts the canvas just in front of the menu camera.
                    c.planeDistance = 1f;
                }
            }
            else if (c.renderMode != RenderMode.ScreenSpaceOverlay)
                c.renderMode = RenderMode.ScreenSpaceOverlay;
        }

        public static Canvas MakeCanvas(string name, int order)
        {
            // On the menu layer, the pause camera's culling mask takes in this canvas once it is
            // attached.
            var go = new GameObject(name) { layer = MenuLayer };
            Object.DontDestroyOnLoad(go);
            var c = go.AddComponent<Canvas>();
            c.renderMode = RenderMode.ScreenSpaceOverlay;
            c.sortingOrder = order;
            Attach(c);
            var s = go.AddComponent<CanvasScaler>();
            s.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            s.referenceResolution = new Vector2(1920, 1080);
            // A value of 0.5 blends width and height scaling against the 1920×1080 reference.
            s.matchWidthOrHeight = 0.5f;
            return c;
        }

        public static RectTransform Rect(Transform parent, string name)
        {
            // The child takes its parent's layer so it draws through the same camera. Passing
            // false to SetParent keeps the child's local values.
            var go = new GameObject(name, typeof(RectTransform)) { layer = parent.gameObject.layer };
            go.transform.SetParent(parent, false);
            var rt = (RectTransform)go.transform;
            rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.pivot = new Vector2(0.5f, 0.5f);
            return rt;
        }

        public static Image Box(Transform parent, string name, Color color, Vector2 pos, Vector2 size, bool rounded = false)
        {
            var rt = Rect(parent, name);
            rt.anchoredPosition = pos;
            rt.sizeDelta = size;
            var img = rt.gameObject.AddComponent<Image>();
            img.color = color;
            img.raycastTarget = false;
            if (rounded && BoxSprite != null)
            {
                img.sprite = BoxSprite;
                // Sliced drawing is used only when the sprite has borders. Otherwise the sprite is
                // stretched whole.
                if (BoxSprite.border.sqrMagnitude > 0f) img.type = Image.Type.Sliced;
            }
            return img;
        }

        public static void Fill(RectTransform rt, float inset)
        {
            // The rect stretches to its parent with the same inset on every side, so an inset of 0
            // fills the parent exactly.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = new Vector2(inset, inset);
            rt.offsetMax = new Vector2(-inset, -inset);
        }

        public static TextMeshProUGUI Text(Transform parent, string name, string text, float size, Color color,
            TextAlignmentOptions align)
        {
            var rt = Rect(parent, name);
            var t = rt.gameObject.AddComponent<TextMeshProUGUI>();
            if (Font != null) t.font = Font;
            t.fontSize = size;
            t.color = color;
            t.alignment = align;
            t.enableWordWrapping = false;
            t.richText = true;
            t.raycastTarget = false;
            t.text = text;
            return t;
        }

        // A player's figure colour: their body colour, else their lobby slot.
        public static Color PlayerColor(Controller c)
        {
            if (c != null)
            {
                var sr = c.GetComponentInChildren<SpriteRenderer>();
                // The colour source is the SetColorWhenDamaged on the first SpriteRenderer found.
                var scd = sr != null ? sr.GetComponent<SetColorWhenDamaged>() : null;
                // Else any child that has one, inactive ones included.
                if (scd == null) scd = c.GetComponentInChildren<SetColorWhenDamaged>(true);
                // A start colour with zero alpha counts as unset. A used colour has its alpha
                // forced to 1.
                if (scd != null && scd.startColor.a > 0f)
                {
                    var sc = scd.startColor; sc.a = 1f; return sc;
                }
                var ch = ControllerHandler.Instance;
                // The slot index is bounds-checked so an unassigned or out-of-range playerID falls
                // through to white.
                if (ch != null && ch.colors != null && c.playerID >= 0 && c.playerID < ch.colors.Length && ch.colors[c.playerID] != null)
                    return ch.colors[c.playerID].color;
            }
            return Color.white;
        }

        // The colour of a lobby/rounds slot, even when nobody has taken it.
        public static Color SlotColor(int id)
        {
            var ch = ControllerHandler.Instance;
            if (ch != null && ch.colors != null && id >= 0 && id < ch.colors.Length && ch.colors[id] != null)
            { Color c = ch.colors[id].color; c.a = 1f; return c; }
            return Color.white;
        }

        public static string Hex(Color c)
        {
            // Alpha is dropped and channels are truncated. For example, (1, 0.5, 0) gives 255,
            // 127, 0, which is "#FF7F00".
            return "#" + ((int)(Mathf.Clamp01(c.r) * 255f)).ToString("X2")
                 + ((int)(Mathf.Clamp01(c.g) * 255f)).ToString("X2")
                 + ((int)(Mathf.Clamp01(c.b) * 255f)).ToString("X2");
        }

        public static string Colored(string text, Color c)
        {
            // Wraps text in a TextMeshPro rich-text colour tag, which needs richText enabled on
            // the target text.
            return "<color=" + Hex(c) + ">" + text + "</color>";
        }

        /// <summary>
        /// Color is a struct, so the caller's value is left unchanged and a copy is returned.
        /// </summary>
        public static Color WithAlpha(Color c, float a) { c.a = a; return c; }
    }
}
