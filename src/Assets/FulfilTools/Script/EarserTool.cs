/*
 * Runs a drag tool that calls Drawing on each initialized RenderTexturePainter at the screen
 * position of the drag's trigger point, every drag frame. EndDraw is called on each initialized
 * painter before the base drag end. The particle starts at drag begin and stops only when the
 * drag's return tween finishes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EarserTool : BaseTool
{
    /// <summary>
    /// Painters that are not yet initialized are skipped in both drawing and ending.
    /// </summary>
    [Space()]
    [Header("Earser Tool")]
    public RenderTexturePainter[] painterCanvas;

    public ParticleSystem dragingParticle;

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        if (dragingParticle)
        {
            dragingParticle.Play();
        }
        base.OnDragToolBegin(drag, eventData);
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        // When triggerPos is null, the position falls back to the drag target.
        Transform dragPos = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;

        foreach (RenderTexturePainter painter in painterCanvas)
        {
            if (painter.isInited)
            {
                // The world position is converted with Camera.main, so a camera tagged as main
                // must exist.
                painter.Drawing(Camera.main.WorldToScreenPoint(dragPos.position), null, false);
            }
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        foreach (RenderTexturePainter painter in painterCanvas)
        {
            if (painter.isInited)
            {
                painter.EndDraw();
            }
        }
        base.OnDragToolEnd(drag, eventData);
    }

    /// <summary>
    /// The particle stops here rather than in OnDragToolEnd, so it keeps playing while the tool
    /// travels back.
    /// </summary>
    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        if (dragingParticle)
        {
            dragingParticle.Stop();
        }
    }
}
