// Stand-in for the Unity engine (UnityEngine): camera, renderers, sprites, textures, audio, animator, particles,
// 2D colliders and point queries, WWW; they hold and record state, nothing is drawn or played.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 3.84f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0, 0, 1, 1);

        // First enabled Camera on an active GameObject, or null.
        public static Camera main => Host.Active<Camera>().FirstOrDefault(c => c.enabled);

        // Screen 1024x768, centre of the screen at the camera's x/y; Screen.height / (2 * size) pixels per unit.
        public Vector3 ScreenToWorldPoint(Vector3 p) => ToWorld(p, transform.position, orthographicSize);
        public Vector3 WorldToScreenPoint(Vector3 w) => ToScreen(w, transform.position, orthographicSize);

        internal static Vector3 ToWorld(Vector3 p, Vector3 c, float size)
        {
            float k = Screen.height / (2 * size);
            return new Vector3(c.x + (p.x - Screen.width / 2f) / k, c.y + (p.y - Screen.height / 2f) / k, c.z + p.z);
        }

        internal static Vector3 ToScreen(Vector3 w, Vector3 c, float size)
        {
            float k = Screen.height / (2 * size);
            return new Vector3((w.x - c.x) * k + Screen.width / 2f, (w.y - c.y) * k + Screen.height / 2f, w.z - c.z);
        }
    }

    public static class RectTransformUtility
    {
        // Orthographic camera looking along +z: the point on the rectangle's plane under the screen point.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            worldPoint.z = rect.position.z;
            return true;
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        // World bounds of a local 2D box (centre, size) under t, as Unity gives them for sprites and 2D colliders.
        internal static Bounds WorldBox(Transform t, Vector2 center, Vector2 size)
        {
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                var p = t.TransformPoint(new Vector3(center.x + (i % 2 == 0 ? -0.5f : 0.5f) * size.x, center.y + (i < 2 ? -0.5f : 0.5f) * size.y, 0));
                x0 = System.Math.Min(x0, p.x); y0 = System.Math.Min(y0, p.y); x1 = System.Math.Max(x1, p.x); y1 = System.Math.Max(y1, p.y);
            }
            return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2, t.position.z), new Vector3(x1 - x0, y1 - y0, 0));
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds => sprite == null ? base.bounds : WorldBox(transform, sprite.bounds.center, sprite.bounds.size);
    }

    public class MeshRenderer : Renderer { }

    public enum SpriteMeshType { FullRect }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }          // in pixels, as Unity
        public float pixelsPerUnit { get; private set; } = 100f;
        public bool packed => false;

        public Bounds bounds => new Bounds(
            new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0),
            new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public enum TextureFormat { RGBA32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Bilinear }

    public class Texture : Object
    {
        public int width { get; }
        public int height { get; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;

        internal Texture(int width, int height) { this.width = width; this.height = height; }
    }

    // Pixels are held in a real grid, row by row from the bottom-left corner (Unity's GetPixels order).
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : base(width, height) { pixels = new Color[width * height]; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public Color GetPixel(int x, int y) => pixels[System.Math.Clamp(y, 0, height - 1) * width + System.Math.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public void SetPixels(Color[] colors) => System.Array.Copy(colors, pixels, System.Math.Min(colors.Length, pixels.Length));

        // Copies from RenderTexture.active (no-op when none).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var rt = RenderTexture.active;
            if (rt == null) return;
            int sx0 = (int)source.xMin, sy0 = (int)source.yMin;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (sx0 + x >= 0 && sy0 + y >= 0 && sx0 + x < rt.width && sy0 + y < rt.height)
                        SetPixel(destX + x, destY + y, rt.pixels[(sy0 + y) * rt.width + sx0 + x]);
        }

        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        // Stand-in only: the render target as a pixel grid (row by row from the bottom-left) that painters draw into.
        public Color[] pixels;

        public RenderTexture(int width, int height, int depth) : base(width, height) { pixels = new Color[width * height]; }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader) { }

        public Texture mainTexture
        {
            get => textures.TryGetValue("_MainTex", out var t) ? t : null;
            set => SetTexture("_MainTex", value);
        }

        public void SetTexture(string name, Texture value) => textures[name] = value;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        // Stand-in only: every state played and trigger set, in order.
        public List<string> played { get; } = new List<string>();

        public void Play(string stateName) => played.Add(stateName);
        public void SetTrigger(string name) => played.Add(name);
    }

    // Every clip is a placeholder of 1 s (Resources.Load makes them).
    public class AudioClip : Object
    {
        public float length => 1f;

        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float startTime;

        // Playing from Play until Stop or, when not looping, until the clip's length has passed.
        public bool isPlaying => playing && (loop || clip == null || Time.time - startTime < clip.length);

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            startTime = Time.time;
            Record(clip);
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip clip, float volumeScale) => Record(clip);

        static void Record(AudioClip clip)
        {
            if (clip != null) Host.Sounds.Add(clip.name);
        }
    }

    public class ParticleSystem : Component
    {
        public bool isStopped { get; private set; } = true;

        public void Play() => isStopped = false;
        public void Stop() => isStopped = true;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);

        public virtual bool OverlapPoint(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        public override Bounds bounds => Renderer.WorldBox(transform, offset, size);

        public override bool OverlapPoint(Vector2 point)
        {
            var p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Mathf.Abs(p.x - offset.x) <= size.x / 2 && Mathf.Abs(p.y - offset.y) <= size.y / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        float WorldRadius()
        {
            var c = transform.TransformPoint(offset);
            float rx = (transform.TransformPoint(new Vector3(offset.x + radius, offset.y, 0)) - c).magnitude;
            float ry = (transform.TransformPoint(new Vector3(offset.x, offset.y + radius, 0)) - c).magnitude;
            return System.Math.Max(rx, ry);
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector2.one * (2 * WorldRadius()));

        public override bool OverlapPoint(Vector2 point)
        {
            var c = transform.TransformPoint(offset);
            return new Vector2(point.x - c.x, point.y - c.y).magnitude <= WorldRadius();
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        // Only the point query the game makes (zero direction/distance): every enabled collider on an active object
        // whose world shape holds the origin, nearest the camera (smallest z) first, when the mask holds the Default
        // layer (0), the layer of every object here.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return OverlapPointAll(origin, layerMask).Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            return Host.Active<Collider2D>()
                .Where(c => c.enabled && (layerMask & 1) != 0 && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z).ToArray();
        }
    }

    // Obsolete Unity download API: every request is done at once without error; textures are blank 4x4 placeholders.
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        readonly string url;
        Texture2D tex;

        readonly int frame = Host.YieldFrame;

        public WWW(string url) { this.url = url; }

        // Like a real download, never done in the frame it starts.
        public override bool keepWaiting => Host.frame <= frame;
        public bool isDone => true;
        public string error => null;
        public Texture2D texture => tex ?? (tex = new Texture2D(4, 4) { name = url });
        public Texture2D textureNonReadable => texture;

        public void Dispose() { }
    }
}

namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero, One }
}
