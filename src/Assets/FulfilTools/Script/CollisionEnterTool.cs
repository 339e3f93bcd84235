/*
 * Runs a drag tool that only reports what happens: drag start and end are forwarded as events, and
 * the first enabled hovered collider is sent through OnEnterZone. It changes no collider state, so
 * the same zone can fire again on a later hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class CollisionEnterTool :CollisionTriggerTool
{
    public event System.Action<CollisionEnterTool, Collider2D> OnEnterZone;
    public event System.Action<CollisionEnterTool> OnDragStart;
    public event System.Action<CollisionEnterTool> OnDragEnd;


    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (OnDragStart != null)
        {
            OnDragStart(this);
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        if (OnDragEnd != null)
        {
            OnDragEnd(this);
        }
    }

    /// <summary>
    /// The base OnToolHover is not called, so OnHoverEvent is not raised for this tool.
    /// </summary>
    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        foreach (Collider2D col in hoverObjs)
        {
            if (col.enabled)
            {
                enterZone(col);
                break;
            }
        }
    }

    protected virtual void enterZone(Collider2D col)
    {
        if (OnEnterZone != null)
        {
            OnEnterZone(this, col);
        }
        // Indicators are cleared after listeners run, so any that listeners draw during
        // OnEnterZone are removed as well.
        removeIndicators();
    }
}
