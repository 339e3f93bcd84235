/*
 * Runs a drag tool that consumes the first enabled collider it is dragged over. It disables that
 * collider, locks the tool, sends the drag back and raises OnPastered with the collider.
 * ResetStatus re-enables every collider in the current list.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CollisionReplaceTool : CollisionTriggerTool
{
    public int toolIndex = 0;
    public event System.Action<CollisionReplaceTool,Collider2D> OnPastered;
    public event System.Action OnDragStart;

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (OnDragStart != null)
        {
            OnDragStart();
        }
    }

    /// <summary>
    /// Only the first enabled collider among the filtered hovers is consumed in each hover call.
    /// </summary>
    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        foreach (Collider2D col in hoverObjs)
        {
            if (col.enabled)
            {
                pasterOn(col);
                break;
            }
        }
    }
    void pasterOn(Collider2D col)
    {
        // Disabling the collider keeps later hover calls from choosing it again.
        col.enabled = false;
        SetDragEnable(false);
        SetTouchEnable(false);
        m_drag.BackPosition();
        removeIndicators();
        if (OnPastered!=null)
        {
            OnPastered(this, col);
        }
    }

    /// <summary>
    /// Colliders removed from the list with removeCollider are not re-enabled here.
    /// </summary>
    public override void ResetStatus()
    {
        base.ResetStatus();
        foreach (Collider2D col in colliders)
        {
            if (col!=null)
            {
                col.enabled = true;
            }
        }
    }
}
