/*
 * Runs a drag tool that snaps into place on the first enabled target collider it touches. It
 * rebuilds its targets at each drag begin, then moves itself so that fixPistion sits on the
 * collider's position. It then invokes OnToolFixed, disables dragging and finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class FixTool : CollisionTriggerTool
{
    /// <summary>
    /// Point on the tool that is aligned to the target; it must be assigned, or fix throws.
    /// </summary>
    public Transform fixPistion;

    public string fixSoundPath = string.Empty;

    /// <summary>
    /// Invoked once the tool has snapped, before dragging is disabled.
    /// </summary>
    [Header("Call Functions")]
    [SerializeField]
    protected UnityEvent m_OnToolFixed = new UnityEvent();

    //Function Event
    public UnityEvent OnToolFixed
    {
        get { return m_OnToolFixed; }
    }

    /// <summary>
    /// Unlike the base flag, this always rebuilds the collider list at drag begin.
    /// </summary>
    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        updateContainer();
    }
    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        foreach (Collider2D col in hoverObjs)
        {
            if (col.enabled)
            {
                fix(col.transform.position);
                // The collider is disabled only after fix has run, so listeners of OnToolFixed
                // still see it enabled.
                col.enabled = false;
                removeIndicators();
                break;
            }
        }
    }

    void fix(Vector3 position)
    {
        if (!string.IsNullOrEmpty(fixSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(fixSoundPath);
        }
        // Example: with the target at (2,1,0) and fixPistion at (1.5,0.5,0), the offset is
        // (0.5,0.5), which is added to the tool's x and y.
        Vector3 offset = position - fixPistion.position;
        // Z is kept, so only the 2D placement changes.
        transform.position = new Vector3(transform.position.x + offset.x, transform.position.y + offset.y, transform.position.z);
        m_OnToolFixed.Invoke();
        SetDragEnable(false);
        m_drag.enabled = false;
        finishTool();
    }
}
