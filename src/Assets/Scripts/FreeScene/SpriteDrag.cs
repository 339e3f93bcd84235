/*
 * Drags a world object with the mouse, starting from OnMouseDown on its collider, and tweens it
 * back when released. While the button is held, Update moves the object to the pointer plus the
 * grab offset. When button 0 is up or OnMouseUp fires, EndDrag raises OnEndDragAction and starts
 * the return unless BackPosition already ran. DragValidCheckEvent can refuse a drag before it
 * starts.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 拖动Sprite物体（需要Collider2D接收OnMouseDown），松手后缓动回到起点
/// </summary>
public class SpriteDrag : MonoBehaviour
{
    public Transform dragTarget;
    public Transform triggerPos;

    public bool canDrag = true;
    public bool sendHoverEvent = false;
    public string onHoverMethodName;
    public string onHoverOutMethodName;

    public event Func<bool> DragValidCheckEvent;
    public event Action<SpriteDrag> OnBeginDragAction;
    public event Action<SpriteDrag> OnDragAction;
    public event Action<SpriteDrag> OnEndDragAction;
    public event Action<SpriteDrag> OnTweenBackAction;

    private const float BackTime = 0.3f;

    private bool m_isDragging = false;
    private bool m_backed = false;
    private Vector3 m_startPos;
    private Vector3 m_offset;

    void Awake()
    {
        if (dragTarget == null)
        {
            dragTarget = transform;
        }
        m_startPos = dragTarget.position;
    }

    void OnDisable()
    {
        m_isDragging = false;
    }

    void OnMouseDown()
    {
        if (!enabled || !canDrag || m_isDragging)
            return;

        // With several handlers on the Func<bool> event, the value of the last one invoked
        // decides.
        if (DragValidCheckEvent != null && !DragValidCheckEvent())
            return;

        m_isDragging = true;
        m_backed = false;
        // Grabbing during the return kills it, and the partly returned position becomes the new
        // start.
        dragTarget.DOKill();
        m_startPos = dragTarget.position;
        m_offset = dragTarget.position - PointerWorldPos();

        if (OnBeginDragAction != null)
            OnBeginDragAction(this);
    }

    void Update()
    {
        if (!m_isDragging)
            return;

        // Either this check or OnMouseUp ends the drag; EndDrag's flag check turns the second one
        // into a no-op.
        if (!Input.GetMouseButton(0))
        {
            EndDrag();
            return;
        }

        // After BackPosition during a drag the object stops following, but the drag lasts until
        // release.
        if (!canDrag || m_backed)
            return;

        dragTarget.position = PointerWorldPos() + m_offset;

        if (OnDragAction != null)
            OnDragAction(this);

        // Checked again because an OnDragAction listener may have ended or backed the drag.
        if (m_isDragging && !m_backed)
            SendHover();
    }

    void OnMouseUp()
    {
        EndDrag();
    }

    private void EndDrag()
    {
        if (!m_isDragging)
            return;

        m_isDragging = false;

        if (OnEndDragAction != null)
            OnEndDragAction(this);

        if (!m_backed)
            BackPosition();
    }

    public void BackPosition()
    {
        m_backed = true;
        dragTarget.DOKill();
        dragTarget.DOMove(m_startPos, BackTime).OnComplete(() =>
        {
            if (OnTweenBackAction != null)
                OnTweenBackAction(this);
        });
    }

    private Vector3 PointerWorldPos()
    {
        // The mouse position carries z 0, so the depth is replaced with the target's.
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = dragTarget.position.z;
        return pos;
    }

    private void SendHover()
    {
        if (!sendHoverEvent)
            return;

        Transform t = triggerPos != null ? triggerPos : dragTarget;
        // Layer mask -1 covers every layer and the object's own collider is left out. Hits go to
        // onHoverMethodName; none send onHoverOutMethodName with null.
        Collider2D[] cols = Array.FindAll(Physics2D.OverlapPointAll(t.position, -1), col => col.gameObject != gameObject);
        if (cols.Length > 0)
            gameObject.SendMessage(onHoverMethodName, cols, SendMessageOptions.DontRequireReceiver);
        else
            gameObject.SendMessage(onHoverOutMethodName, null, SendMessageOptions.DontRequireReceiver);
    }
}
