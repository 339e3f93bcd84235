/*
 * Keeps a pixel canvas centred on this object's origin, with each pixel a hundredth of a unit.
 * Init creates the render texture and its material and fills the canvas. Drawing maps a screen
 * point to canvas pixels and stamps discs there, joining each point to the previous one until
 * EndDraw, or leaving the canvas, breaks the stroke. Every drawing call does nothing until Init
 * has run, or again after Dispose.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 画布：以transform为中心、宽高为 像素/100 的区域，笔刷在renderTexture的像素上画出源图（没有源图时画笔的颜色），擦除时还原画布颜色
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType
    {
        Scribble
    }

    private const float PixelsPerUnit = 100f;
    private const float DefaultPenSize = 32f;

    public PaintType paintType;
    public int canvasWidth = 512;
    public int canvasHeight = 512;
    public Color canvasColor = new Color(1f, 1f, 1f, 0f);
    public float canvasAlpha = 1f;
    public Texture2D sourceTexture;
    public Texture penTex;
    public Color penColor = Color.white;
    public float brushScale = 1f;
    public bool isErase = false;
    public bool isAutoInit = true;
    public bool isAutoDestroy = true;
    /// <summary>
    /// When this is set and a source exists, Init sizes the canvas to the source instead of
    /// canvasWidth and canvasHeight.
    /// </summary>
    public bool useSourceTexSize = false;
    public Shader paintShader;
    public Shader scribbleShader;
    public string sortingLayerName = "Default";
    public int sortingOrder = 0;

    public RenderTexture renderTexture;
    public Material canvasMat;

    private bool m_isInited = false;
    private bool m_isDrawing = false;
    private Vector2 m_lastPoint;

    public bool isInited
    {
        get { return m_isInited; }
    }

    void Start()
    {
        // This is skipped when Init was already called by hand before Start.
        if (isAutoInit && !m_isInited)
        {
            Init();
        }
    }

    void OnDestroy()
    {
        if (isAutoDestroy)
        {
            Dispose();
        }
    }

    public void Init()
    {
        int w = canvasWidth;
        int h = canvasHeight;
        if (useSourceTexSize && sourceTexture != null)
        {
            w = sourceTexture.width;
            h = sourceTexture.height;
        }
        renderTexture = new RenderTexture(w, h, 0);
        canvasMat = new Material(paintShader);
        canvasMat.mainTexture = renderTexture;
        m_isInited = true;
        // This must come after m_isInited is set, since ResetCanvas returns at once otherwise.
        ResetCanvas();
    }

    /// <summary>
    /// 清空画布；擦除模式的画布从完整的源图开始
    /// </summary>
    public void ResetCanvas()
    {
        if (!m_isInited)
            return;

        for (int y = 0; y < renderTexture.height; y++)
        {
            for (int x = 0; x < renderTexture.width; x++)
            {
                renderTexture.pixels[y * renderTexture.width + x] = isErase && sourceTexture != null ? SourceColor(x, y) : canvasColor;
            }
        }
        // The next Drawing starts a new stroke instead of joining the old point.
        m_isDrawing = false;
    }

    public void Drawing(Vector3 screenPos, Camera cam = null, bool drawOutside = false)
    {
        if (!m_isInited)
            return;

        Vector2 p = ScreenToCanvas(screenPos, cam);
        // Leaving the canvas also ends the stroke, so coming back does not draw a line across the
        // gap; with drawOutside the point is still stamped and Stamp clips it to the canvas.
        if (!drawOutside && (p.x < 0 || p.y < 0 || p.x >= renderTexture.width || p.y >= renderTexture.height))
        {
            m_isDrawing = false;
            return;
        }

        // The radius is in canvas pixels: a 64-pixel pen at scale 1 gives 32.
        float radius = (penTex != null ? penTex.width : DefaultPenSize) * brushScale / 2f;
        if (m_isDrawing)
        {
            //连接上一个点，避免笔画断开
            float dis = Vector2.Distance(m_lastPoint, p);
            // For radius 32 the step is 16, so a 50-pixel jump stamps at 16, 32 and 48 and then at
            // the new point.
            float step = System.Math.Max(radius / 2f, 1f);
            for (float d = step; d < dis; d += step)
            {
                Stamp(new Vector2(m_lastPoint.x + (p.x - m_lastPoint.x) * d / dis, m_lastPoint.y + (p.y - m_lastPoint.y) * d / dis), radius);
            }
        }
        Stamp(p, radius);
        m_lastPoint = p;
        m_isDrawing = true;
    }

    public void EndDraw()
    {
        m_isDrawing = false;
    }

    /// <summary>
    /// 把rt的内容按透明度叠加到画布上，中心在screenPos
    /// </summary>
    public void ClickDraw(Vector3 screenPos, Camera cam, Texture pen, float scale, Material mat, RenderTexture rt)
    {
        if (!m_isInited)
            return;

        // rt is scaled by scale around the centre point and sampled at the nearest pixel; the
        // loops clip it to the canvas.
        Vector2 c = ScreenToCanvas(screenPos, cam);
        float x0 = c.x - rt.width * scale / 2f;
        float y0 = c.y - rt.height * scale / 2f;
        int w = renderTexture.width;
        for (int y = System.Math.Max(0, (int)y0); y < System.Math.Min(renderTexture.height, (int)(y0 + rt.height * scale)); y++)
        {
            for (int x = System.Math.Max(0, (int)x0); x < System.Math.Min(w, (int)(x0 + rt.width * scale)); x++)
            {
                int sx = System.Math.Clamp((int)((x - x0) / scale), 0, rt.width - 1);
                int sy = System.Math.Clamp((int)((y - y0) / scale), 0, rt.height - 1);
                Color s = rt.pixels[sy * rt.width + sx];
                Color d = renderTexture.pixels[y * w + x];
                // This is a source-over blend: red at alpha 0.5 over opaque white gives (1, 0.5,
                // 0.5, 1).
                float a = s.a + d.a * (1f - s.a);
                renderTexture.pixels[y * w + x] = new Color(s.r * s.a + d.r * (1f - s.a), s.g * s.a + d.g * (1f - s.a),
                    s.b * s.a + d.b * (1f - s.a), a);
            }
        }
    }

    public Material CreateMat(Shader s, Color c, BlendMode src, BlendMode dst, float a, float b)
    {
        // Each call makes a new Material that the caller owns; Dispose does not destroy it.
        Material mat = new Material(s);
        mat.color = c;
        return mat;
    }

    public void Dispose()
    {
        if (renderTexture != null)
        {
            Destroy(renderTexture);
            renderTexture = null;
        }
        if (canvasMat != null)
        {
            Destroy(canvasMat);
            canvasMat = null;
        }
        // A second Dispose finds both fields null and only clears the flags.
        m_isInited = false;
        m_isDrawing = false;
    }

    private Vector2 ScreenToCanvas(Vector3 screenPos, Camera cam)
    {
        if (cam == null)
            cam = Camera.main;
        Vector3 local = transform.InverseTransformPoint(cam.ScreenToWorldPoint(screenPos));
        // Local (0, 0) maps to the canvas centre: on a 512 canvas, local (1, 0) becomes pixel
        // (356, 256). InverseTransformPoint takes the object's scale into account.
        return new Vector2(local.x * PixelsPerUnit + renderTexture.width / 2f, local.y * PixelsPerUnit + renderTexture.height / 2f);
    }

    private void Stamp(Vector2 center, float radius)
    {
        int w = renderTexture.width;
        int h = renderTexture.height;
        // Only the disc's bounding box, clipped to the canvas, is scanned; a pixel is painted when
        // its centre lies within the radius.
        for (int y = System.Math.Max(0, (int)(center.y - radius)); y <= System.Math.Min(h - 1, (int)(center.y + radius)); y++)
        {
            for (int x = System.Math.Max(0, (int)(center.x - radius)); x <= System.Math.Min(w - 1, (int)(center.x + radius)); x++)
            {
                float dx = x + 0.5f - center.x;
                float dy = y + 0.5f - center.y;
                if (dx * dx + dy * dy > radius * radius)
                    continue;

                // Erasing wins over the source image, and the source image wins over the plain pen
                // colour.
                if (isErase)
                    renderTexture.pixels[y * w + x] = canvasColor;
                else if (sourceTexture != null)
                    renderTexture.pixels[y * w + x] = SourceColor(x, y);
                else
                    renderTexture.pixels[y * w + x] = penColor;
            }
        }
    }

    //源图在画布像素(x, y)处的颜色（乘以笔的颜色）
    private Color SourceColor(int x, int y)
    {
        // Sampling is nearest-pixel by integer division: a 1024-wide source on a 512 canvas reads
        // x * 2. GetPixel needs the source texture to be readable.
        Color c = sourceTexture.GetPixel(x * sourceTexture.width / renderTexture.width, y * sourceTexture.height / renderTexture.height);
        // A white pen leaves the source colour unchanged.
        return new Color(c.r * penColor.r, c.g * penColor.g, c.b * penColor.b, c.a * penColor.a);
    }
}
