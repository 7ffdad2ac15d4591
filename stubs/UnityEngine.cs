// Stand-in for the Unity engine: only what the plugin, its example and tests call. No rendering;
// the screen is 1920x1080, a screen-space overlay canvas maps world to screen pixels.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None, HideAndDontSave }

    public class Object
    {
        internal static readonly List<Object> Live = new List<Object>();
        internal bool destroyed;
        string ownName;

        public Object() { Live.Add(this); }

        public virtual string name { get { return ownName; } set { ownName = value; } }
        public HideFlags hideFlags { get; set; }

        public static void DontDestroyOnLoad(Object o) { }

        /// <summary>
        /// Destroys at once, removing the object from Live and tearing down a GameObject's
        /// components and children, whereas Unity waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if ((object)o == null || o.destroyed) return;
            o.destroyed = true;
            Live.Remove(o);
            o.OnDestroyed();
        }

        internal virtual void OnDestroyed() { }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
    }

    public static class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.Live.OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
        }

        public int layer { get; set; }
        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            // Unity calls Awake as the component is added.
            var awake = typeof(T).GetMethod("Awake", System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            // Awake runs here even on an inactive GameObject, and OnEnable and Start never run,
            // unlike Unity, which holds Awake until the object is active.
            if (awake != null) awake.Invoke(c, null);
            return c;
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T GetComponent<T>() where T : class
        {
            return components.Where(c => c != null).OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Live.OfType<GameObject>().FirstOrDefault(g => g.name == name);
        }

        internal override void OnDestroyed()
        {
            foreach (var c in components) Destroy(c);
            foreach (var child in transform.children.ToArray()) Destroy(child.gameObject);
            if (transform.parent != null) transform.parent.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive) where T : class
        {
            if (!includeInactive && !gameObject.activeInHierarchy) return null;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var found = child.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return null;
        }

        public T GetComponentInParent<T>() where T : class
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, whereas in Unity enabled is a property whose change runs OnEnable or
        /// OnDisable.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }
        public Quaternion localRotation { get; set; }
        public Transform parent { get; private set; }

        /// <summary>
        /// worldPositionStays is ignored and position is never combined with a parent's, so a child
        /// keeps exactly the position set on it, unlike Unity.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (parent != null) parent.children.Remove(this);
            parent = p;
            if (p != null) p.children.Add(this);
        }

        // A path of child names such as "Bar/Area".
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }
    }

    public class RectTransform : Transform
    {
        internal static readonly Vector2 Screen = new Vector2(1920, 1080);

        /// <summary>
        /// Anchors and sizeDelta start at zero here, unlike Unity, where a new RectTransform is
        /// anchored at (0.5, 0.5) and is 100 by 100.
        /// </summary>
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set { var max = offsetMax; sizeDelta = max - value; anchoredPosition = value + Vector2.Scale(sizeDelta, pivot); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { var min = offsetMin; sizeDelta = value - min; anchoredPosition = min + Vector2.Scale(sizeDelta, pivot); }
        }

        // A parent that is not a RectTransform (a canvas) is the whole screen, its pivot in the middle.
        Rect ParentRect { get { var p = parent as RectTransform; return p != null ? p.rect : new Rect(-Screen.x / 2, -Screen.y / 2, Screen.x, Screen.y); } }
        Vector2 ParentPivot { get { var p = parent as RectTransform; return p != null ? p.ScreenPivot : Screen * 0.5f; } }

        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(ParentRect.size, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        // Where the pivot is on the screen.
        Vector2 ScreenPivot
        {
            get
            {
                var pr = ParentRect;
                var anchor = Vector2.Scale(anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot), pr.size);
                return ParentPivot + new Vector2(pr.xMin, pr.yMin) + anchor + anchoredPosition;
            }
        }

        /// <summary>
        /// Rotation and scale are ignored here, unlike Unity. For example, anchors and pivot at
        /// (0.5, 0.5), sizeDelta (800, 80) and anchoredPosition (0, 500) directly under the canvas
        /// put the pivot at (960, 1040) and the corners at (560, 1000) to (1360, 1080).
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            var o = ScreenPivot;
            corners[0] = new Vector3(o.x + r.xMin, o.y + r.yMin, 0f);
            corners[1] = new Vector3(o.x + r.xMin, o.y + r.yMax, 0f);
            corners[2] = new Vector3(o.x + r.xMax, o.y + r.yMax, 0f);
            corners[3] = new Vector3(o.x + r.xMax, o.y + r.yMin, 0f);
        }

        internal Vector2 ToLocal(Vector2 screen) { return screen - ScreenPivot; }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// cam is ignored and the world x and y come back as screen pixels, whereas Unity does this
        /// only for a null camera and otherwise projects through cam.
        /// </summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 world) { return new Vector2(world.x, world.y); }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screen, Camera cam, out Vector2 local)
        {
            local = rect.ToLocal(screen);
            return true;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Settable here, whereas in Unity main is read-only and is found as the enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main { get; set; }
        public static Camera[] allCameras { get { return Resources.FindObjectsOfTypeAll<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }

        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = RectTransform.Screen.x / RectTransform.Screen.y;
        public int cullingMask { get; set; } = -1;

        // Orthographic: the view is 2 * size high and 2 * size * aspect wide, centred on the camera.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            // Every camera is treated as orthographic and its rotation is ignored. With size 10
            // and aspect 1920/1080, a point at x 30 gives 30 / 35.56 + 0.5 ≈ 1.34, past the right
            // edge at 1.
            var d = p - transform.position;
            return new Vector3(d.x / (2f * orthographicSize * aspect) + 0.5f, d.y / (2f * orthographicSize) + 0.5f, d.z);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class SpriteRenderer : Behaviour { }

    public class Material : Object
    {
        public Color color { get; set; }
    }

    public enum TextureFormat { RGBA32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear }

    public class Texture2D : Object
    {
        Color32[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { pixels = new Color32[width * height]; }

        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
        public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Vector4 border { get; set; }

        // pivot is given as a fraction of the rect and kept in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size) };
        }
    }

    public static class LayerMask
    {
        // This stand-in has no named layers.
        public static int NameToLayer(string name) { return -1; }
    }

    /// <summary>
    /// Settable so a host can step frames, whereas in Unity both are read-only and advanced by the
    /// engine.
    /// </summary>
    public static class Time
    {
        public static float unscaledTime { get; set; }
        public static int frameCount { get; set; }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        public const float PI = (float)Math.PI;
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Clamp01(float f) { return Math.Max(0f, Math.Min(1f, f)); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public float sqrMagnitude { get { return x * x + y * y; } }
        public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
        public Vector2 normalized { get { float m = magnitude; return m > 0f ? this * (1f / m) : zero; } }

        public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
        public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public float sqrMagnitude { get { return x * x + y * y + z * z + w * w; } }
    }

    // Keeps the Euler angles it was made from.
    public struct Quaternion
    {
        /// <summary>
        /// eulerAngles comes back exactly as given, so Euler(0, 0, -90) reads -90 here, where Unity
        /// would report 270.
        /// </summary>
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 size { get { return new Vector2(width, height); } }
        public float xMin { get { return x; } }
        public float yMin { get { return y; } }
        public float xMax { get { return x + width; } }
        public float yMax { get { return y + height; } }
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }
}
