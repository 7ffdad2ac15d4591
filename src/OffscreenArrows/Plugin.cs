/*
 * Draws a pin at the inset screen edge for each living fighter whose torso is outside the main
 * camera's view, turned to point toward that fighter. Awake binds the on/off setting, clears
 * unclaimed config entries, and creates a hidden object that survives scene loads and carries the
 * Arrows component. On each LateUpdate, Arrows builds its canvas if it has none, reattaches the
 * canvas through SFQoL.Ui, and places or reuses one Image per controller. It then hides pins for
 * controllers not seen that frame and destroys pins whose controller has been destroyed. The pin
 * art is drawn once in code, and it is swapped for a patterned sprite when an optional paint API
 * is found by reflection.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace OffscreenArrows
{
    [BepInPlugin(Guid, Name, Version)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "stickfight.offscreenarrows";
        public const string Name = "Offscreen Arrows";
        public const string Version = "1.0.2";

        /// <summary>
        /// Static, so Arrows can read it without a reference to the plugin; it is set in Awake
        /// before the Arrows component is added.
        /// </summary>
        internal static ConfigEntry<bool> Enabled;

        void Awake()
        {
            Enabled = SFQoL.QolConfig.Enabled(Config, "Arrows",
                "A pin in a player's colour at the screen edge points at anyone out of view.");
            // This runs after the Enabled binding, so the Arrows/Enabled entry is already claimed
            // and survives the clearing of orphans.
            SFQoL.QolConfig.DropOld(Config);

            // Survives scene changes.
            var go = new GameObject("OffscreenArrows");
            Object.DontDestroyOnLoad(go);
            // HideAndDontSave keeps the object out of the hierarchy view and out of scene saving,
            // alongside DontDestroyOnLoad.
            go.hideFlags = HideFlags.HideAndDontSave;
            go.AddComponent<Arrows>();

            Logger.LogInfo(Name + " " + Version + " loaded.");
        }
    }

    internal class Arrows : MonoBehaviour
    {
        /// <summary>
        /// All sizes are in root (canvas) units. Edge is the inset from each screen side. A pin is
        /// NearSize tall when it is barely off-screen and FarSize tall at FarDistance world units
        /// or more.
        /// </summary>
        const float Edge = 72f;
        const float NearSize = 49f;
        const float FarSize = 31f;
        const float FarDistance = 25f;

        Canvas canvas;
        RectTransform root;
        /// <summary>
        /// There is one reused Image per controller. gone is a scratch list, because the dictionary
        /// cannot be changed while it is enumerated. seen holds the controllers that got a pin this
        /// frame.
        /// </summary>
        Dictionary<Controller, Image> arrows = new Dictionary<Controller, Image>();
        List<Controller> gone = new List<Controller>();
        HashSet<Controller> seen = new HashSet<Controller>();
        Sprite arrowSprite;
        /// <summary>
        /// A reusable buffer for GetWorldCorners, so no array is allocated each frame.
        /// </summary>
        Vector3[] corners = new Vector3[4];
        RectTransform barArea;
        CanvasGroup barGroup;
        /// <summary>
        /// The earliest unscaled time at which BarArea may search the scene again for the target
        /// bar.
        /// </summary>
        float nextBarLook;

        void LateUpdate()
        {
            var cam = Camera.main;
            var ch = ControllerHandler.Instance;
            // When this is false, the player loop is skipped and the cleanup pass below hides
            // every pin.
            bool active = Plugin.Enabled.Value && cam != null && ch != null
                && !PauseManager.isPaused
                && (GameManager.inFight || GameManager.stillInMenu) && !SFQoL.Compat.CardScreen;

            // A destroyed canvas also compares equal to null, so the canvas is rebuilt if
            // something destroys it.
            if (canvas == null) Build();
            SFQoL.Ui.Attach(canvas);
            var size = root.rect.size;

            seen.Clear();
            if (active)
                foreach (var c in ch.players)
                {
                    if (c == null || !c.gameObject.activeInHierarchy) continue;
                    var info = c.GetComponent<CharacterInformation>();
                    if (info == null || info.isDead) continue;
                    var torso = c.GetComponentInChildren<Torso>();
                    if (torso == null) continue;
                    // Viewport coordinates run from 0 to 1 across the visible screen, so any
                    // component outside that range means the fighter is off-screen.
                    var vp = cam.WorldToViewportPoint(torso.transform.position);
                    // Anyone still on screen needs no pin.
                    if (vp.x >= 0f && vp.x <= 1f && vp.y >= 0f && vp.y <= 1f) continue;

                    seen.Add(c);
                    var img = Get(c);
                    var pat = PatternedSprite(c);   // the fighter's paint pattern
                    img.sprite = pat != null ? pat : arrowSprite;
                    // A patterned sprite is tinted white so its own colours show. The plain pin is
                    // tinted with the player's colour.
                    img.color = pat != null ? Color.white : SFQoL.Ui.PlayerColor(c);

                    // dir is the offset from the screen middle in root units. For example, with vp
                    // (1.5, 0.5) and a 1920×1080 root, dir is (1920, 0).
                    var dir = new Vector2((vp.x - 0.5f) * size.x, (vp.y - 0.5f) * size.y);
                    if (dir.sqrMagnitude < 1f) dir = Vector2.up;   // dead centre

                    // The pin sits on the inset edge and points away from the screen middle.
                    float bx = size.x * 0.5f - Edge, by = size.y * 0.5f - Edge;
                    // k scales dir to the nearer inset edge, and the 0.001 floor avoids a division
                    // by zero. In the example, bx is 888 and by is 468, so k = 888/1920 and pos is
                    // (888, 0).
                    float k = Mathf.Min(bx / Mathf.Max(Mathf.Abs(dir.x), 0.001f),
                                        by / Mathf.Max(Mathf.Abs(dir.y), 0.001f));
                    var pos = dir * k;

                    // How far off-screen in world units, to scale the pin down with distance.
                    float offs = Mathf.Max(Mathf.Max(-vp.x, vp.x - 1f) * cam.orthographicSize * 2f * cam.aspect,
                                           Mathf.Max(-vp.y, vp.y - 1f) * cam.orthographicSize * 2f);
                    // 8.9 units gives t ≈ 0.36 and s ≈ 42.6. At 0 units s is 49, and from 25 units
                    // on it is 31.
                    float s = Mathf.Lerp(NearSize, FarSize, Mathf.Clamp01(offs / FarDistance));
                    // A slow heartbeat swell so they catch the eye.
                    s *= 1f + 0.06f * Mathf.Sin(Time.unscaledTime * 6f);

                    // Keep clear of the match target bar when the pin is up under it.
                    if (pos.y > 0f)
                    {
                        Rect bar;
                        // s × 0.8 is used as the pin's half-extent. If that box overlaps the bar
                        // horizontally and reaches its bottom edge (root y points up), the pin is
                        // pushed just below the bar.
                        if (BarArea(out bar) && pos.x + s * 0.8f > bar.xMin && pos.x - s * 0.8f < bar.xMax
                            && pos.y + s * 0.8f > bar.yMin)
                            pos.y = bar.yMin - s * 0.8f;
                    }

                    var rt = img.rectTransform;
                    rt.anchoredPosition = pos;
                    // The 1.5:1 size matches the 3:2 texture that MakeArrow draws.
                    rt.sizeDelta = new Vector2(s * 1.5f, s);
                    // The sprite's tail tip points along +x, so rotating by the angle of dir aims
                    // the tip at the fighter.
                    rt.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
                    if (!img.gameObject.activeSelf) img.gameObject.SetActive(true);
                }

            // This runs even when inactive, so pins for everyone not seen this frame are hidden
            // rather than left frozen.
            gone.Clear();
            foreach (var kv in arrows)
                if (kv.Key == null)
                {
                    gone.Add(kv.Key);
                    if (kv.Value != null) Destroy(kv.Value.gameObject);
                }
                else if (!seen.Contains(kv.Key) && kv.Value.gameObject.activeSelf)
                    kv.Value.gameObject.SetActive(false);
            foreach (var c in gone) arrows.Remove(c);
        }

        // Match target bar, in root coordinates. Its RectTransforms are laid out in
        // its own independently-scaled canvas, so read world corners rather than
        // anchoredPosition, and be ready for its bar to move after it appears.
        bool BarArea(out Rect r)
        {
            // Callers get an empty rect whenever the method returns false.
            r = default(Rect);
            // While the bar is not found, the search runs at most once every 2 seconds. Once
            // found, the bar stays cached until it is destroyed.
            if (barArea == null && Time.unscaledTime >= nextBarLook)
            {
                nextBarLook = Time.unscaledTime + 2f;
                var bar = GameObject.Find("MatchTargetBar");
                var area = bar != null ? bar.transform.Find("Bar/Area") : null;
                if (area != null)
                {
                    barArea = (RectTransform)area;
                    // The CanvasGroup on Bar, the parent of Area, is read only to tell when the
                    // bar has faded out.
                    barGroup = area.parent.GetComponent<CanvasGroup>();
                }
            }
            if (barArea == null || !barArea.gameObject.activeInHierarchy
                || (barGroup != null && barGroup.alpha < 0.05f)) return false;
            var srcCanvas = barArea.GetComponentInParent<Canvas>();
            // An overlay canvas has no worldCamera. With a null camera, WorldToScreenPoint treats
            // the world position as a screen position.
            Camera srcCam = srcCanvas != null ? srcCanvas.worldCamera : null;
            Camera c = canvas.worldCamera;
            // Corner 0 is bottom-left and corner 2 is top-right. Both are mapped from the bar's
            // canvas to screen space, then into root space.
            barArea.GetWorldCorners(corners);
            Vector2 lo, hi;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(root,
                RectTransformUtility.WorldToScreenPoint(srcCam, corners[0]), c, out lo);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(root,
                RectTransformUtility.WorldToScreenPoint(srcCam, corners[2]), c, out hi);
            // Min and max are taken again so the rect stays valid even if the mapping flips an
            // axis.
            r = Rect.MinMaxRect(Mathf.Min(lo.x, hi.x), Mathf.Min(lo.y, hi.y),
                                Mathf.Max(lo.x, hi.x), Mathf.Max(lo.y, hi.y));
            return r.width > 1f;
        }

        Image Get(Controller c)
        {
            Image img;
            // A missing entry or a destroyed Image both lead to a fresh Image, which overwrites
            // the dictionary entry.
            if (arrows.TryGetValue(c, out img) && img != null) return img;
            var rt = SFQoL.Ui.Rect(root, "Arrow");
            img = rt.gameObject.AddComponent<Image>();
            img.sprite = arrowSprite;
            img.raycastTarget = false;
            // Pivot on the head, as the sprite does.
            rt.pivot = new Vector2(0.36f, 0.5f);
            arrows[c] = img;
            return img;
        }

        void Build()
        {
            canvas = SFQoL.Ui.MakeCanvas("OffscreenArrowsCanvas", 5);
            root = SFQoL.Ui.Rect(canvas.transform, "Root");
            SFQoL.Ui.Fill(root, 0f);
            // The sprite is kept across canvas rebuilds, and PrepareSprite is called only once, on
            // the freshly drawn sprite.
            if (arrowSprite == null)
            {
                arrowSprite = MakeArrow(192);
                if (FindPaintCan()) prepareSprite(arrowSprite);
            }
        }

        /// <summary>
        /// These are static, so the plugin lookup happens once per process. patternedSprite stays
        /// null unless both API methods were found.
        /// </summary>
        static bool paintLooked;
        static System.Func<Controller, Sprite, Sprite> patternedSprite;
        static System.Action<Sprite> prepareSprite;

        static bool FindPaintCan()
        {
            if (!paintLooked)
            {
                paintLooked = true;
                BepInEx.PluginInfo info;
                if (BepInEx.Bootstrap.Chainloader.PluginInfos.TryGetValue("stickfight.paintcan", out info)
                    && info.Instance != null)
                {
                    var type = info.Instance.GetType().Assembly.GetType("PaintCan.PaintCanApi");
                    var pattern = type != null ? type.GetMethod("PatternedSprite") : null;
                    var prep = type != null ? type.GetMethod("PrepareSprite") : null;
                    if (pattern != null && prep != null)
                    {
                        patternedSprite = (System.Func<Controller, Sprite, Sprite>)
                            System.Delegate.CreateDelegate(typeof(System.Func<Controller, Sprite, Sprite>), pattern);
                        prepareSprite = (System.Action<Sprite>)
                            System.Delegate.CreateDelegate(typeof(System.Action<Sprite>), prep);
                    }
                }
            }
            return patternedSprite != null;
        }

        Sprite PatternedSprite(Controller c)
        {
            if (!FindPaintCan()) return null;
            return patternedSprite(c, arrowSprite);
        }

        // A round head with a triangular tail: a pin, white with a dark rim.
        static Sprite MakeArrow(int h)
        {
            // With h = 192, the texture is 288×192, R ≈ 69.1 and the stroke is about 12.5 pixels.
            int w = h * 3 / 2;
            var tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.filterMode = FilterMode.Bilinear;
            float R = h * 0.36f;        // head radius
            float th = h * 0.065f;      // stroke width
            var centre = new Vector2(w * 0.36f, h * 0.5f);
            var tip = new Vector2(w * 0.96f, h * 0.5f);
            // ua and la are the base corners of the tail triangle, set just right of the head
            // centre and ±0.92R vertically. tip is near the right edge.
            var ua = new Vector2(centre.x + R * 0.30f, h * 0.5f + R * 0.92f);
            var la = new Vector2(centre.x + R * 0.30f, h * 0.5f - R * 0.92f);
            var px = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var p = new Vector2(x + 0.5f, y + 0.5f);
                    // For the winding tip→ua→la, Side is positive inside, so the minimum of the
                    // three sides is the triangle's signed distance: positive inside, negative
                    // outside.
                    float tail = Mathf.Min(Side(p, tip, ua), Mathf.Min(Side(p, ua, la), Side(p, la, tip)));
                    float head = R - Vector2.Distance(p, centre);       // >0 inside the head
                    float sdf = Mathf.Max(tail, head);                  // union, hard edge
                    // Alpha ramps over one pixel around the outline, from 0 at sdf −0.5 to 1 at
                    // sdf 0.5.
                    float alpha = Mathf.Clamp01(sdf + 0.5f);
                    float line = Mathf.Clamp01(sdf - th + 0.5f);        // the dark rim
                    // Within th of the outline the grey is 0.12 × 255 ≈ 30, and deeper inside it
                    // is white, which forms the dark rim.
                    byte v = (byte)(Mathf.Lerp(0.12f, 1f, line) * 255f);
                    // Rows are filled from the bottom up, matching the bottom-left-first order of
                    // SetPixels32.
                    px[y * w + x] = new Color32(v, v, v, (byte)(alpha * 255f));
                }
            tex.SetPixels32(px);
            tex.Apply();
            // The pivot sits on the head centre, and the sprite uses 100 pixels per unit.
            return Sprite.Create(tex, new Rect(0, 0, w, h), new Vector2(0.36f, 0.5f), 100f);
        }

        /// <summary>
        /// Returns the signed perpendicular distance of p from the line a→b, which is positive on
        /// the left (counter-clockwise) side.
        /// </summary>
        static float Side(Vector2 p, Vector2 a, Vector2 b)
        {
            var d = b - a;
            var n = new Vector2(-d.y, d.x).normalized;
            return Vector2.Dot(p - a, n);
        }
    }
}
