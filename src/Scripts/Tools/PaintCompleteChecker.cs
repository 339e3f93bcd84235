/*
 * Measures how much of an area has been painted, using a 20 by 20 grid centred on this object's
 * origin. Drawing turns a screen point into local units and takes the brush radius and area size
 * from a RenderTexturePainter on the same object if there is one. It then marks every cell near
 * the stroke, and EndDraw stops the next point from being joined to the last.
 */
using UnityEngine;

/// <summary>
/// 涂画完成度检查：把区域（同物体上的画布，或精灵）分成格子，笔刷经过的格子记为已涂
/// </summary>
public class PaintCompleteChecker : MonoBehaviour
{
    private const int GridCount = 20;
    private const float PixelsPerUnit = 100f;
    private const float DefaultPenSize = 32f;

    private bool[] m_cells = new bool[GridCount * GridCount];
    private int m_paintedCount = 0;
    private bool m_isDrawing = false;
    private Vector2 m_lastPoint;

    public float Progress
    {
        // Cells are only ever set, so Progress only grows: 100 marked cells give 0.25.
        get { return (float)m_paintedCount / (GridCount * GridCount); }
    }

    public void Drawing(Vector3 screenPos, Camera cam = null)
    {
        if (cam == null)
            cam = Camera.main;

        Vector3 local = transform.InverseTransformPoint(cam.ScreenToWorldPoint(screenPos));
        Vector2 p = new Vector2(local.x, local.y);
        RenderTexturePainter painter = GetComponent<RenderTexturePainter>();
        Vector2 size = AreaSize(painter);
        // The radius is pixels turned into local units: a 64-pixel pen at scale 1 gives 64 / 100 /
        // 2 = 0.32. Without a painter, the 32-pixel default is not scaled.
        float radius = painter == null ? DefaultPenSize : (painter.penTex != null ? painter.penTex.width : DefaultPenSize) * painter.brushScale;
        radius = radius / PixelsPerUnit / 2f;

        if (m_isDrawing)
        {
            float dis = Vector2.Distance(m_lastPoint, p);
            // Gaps between points are filled every half radius, but never closer than 0.01 units.
            float step = System.Math.Max(radius / 2f, 0.01f);
            for (float d = step; d < dis; d += step)
            {
                Mark(new Vector2(m_lastPoint.x + (p.x - m_lastPoint.x) * d / dis, m_lastPoint.y + (p.y - m_lastPoint.y) * d / dis), size, radius);
            }
        }
        Mark(p, size, radius);
        m_lastPoint = p;
        m_isDrawing = true;
    }

    public void EndDraw()
    {
        m_isDrawing = false;
    }

    //检查区域的大小（本地坐标）
    private Vector2 AreaSize(RenderTexturePainter painter)
    {
        if (painter != null)
        {
            if (painter.isInited)
                return new Vector2(painter.renderTexture.width / PixelsPerUnit, painter.renderTexture.height / PixelsPerUnit);
            return new Vector2(painter.canvasWidth / PixelsPerUnit, painter.canvasHeight / PixelsPerUnit);
        }
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null && sr.sprite != null)
            return new Vector2(sr.sprite.bounds.size.x, sr.sprite.bounds.size.y);
        // With neither a painter nor a sprite, the area is a one-unit square.
        return Vector2.one;
    }

    private void Mark(Vector2 p, Vector2 size, float radius)
    {
        float cellW = size.x / GridCount;
        float cellH = size.y / GridCount;
        //笔刷至少覆盖它所在的格子
        float r = System.Math.Max(radius, Mathf.Sqrt(cellW * cellW + cellH * cellH) / 2f);
        for (int j = 0; j < GridCount; j++)
        {
            for (int i = 0; i < GridCount; i++)
            {
                if (m_cells[j * GridCount + i])
                    continue;
                // Cell centres are measured from the area's lower-left corner: cell (0, 0) of that
                // canvas sits at (-2.432, -2.432).
                float dx = -size.x / 2f + (i + 0.5f) * cellW - p.x;
                float dy = -size.y / 2f + (j + 0.5f) * cellH - p.y;
                if (dx * dx + dy * dy <= r * r)
                {
                    m_cells[j * GridCount + i] = true;
                    m_paintedCount++;
                }
            }
        }
    }
}
