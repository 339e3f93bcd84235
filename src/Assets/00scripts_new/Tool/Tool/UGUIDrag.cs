/*
 * Drags a UGUI object in world space under the pointer and tweens it back with DOTween when the
 * drag ends. OnBeginDrag saves the start position and scale, scales the target by dragChangeScale
 * and keeps the grab offset. OnDrag works out dragTargetWorldPos, lets OnDragAction listeners see
 * or rewrite it, then moves the target and may send hover messages. OnEndDrag starts the return
 * unless one already began. m_isDragging, m_isBacking (return tween running) and m_backed (a
 * return began, which freezes the rest of the drag) keep these calls in order.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拖动UGUI物体（世界坐标），拖动结束后缓动回到起点
/// </summary>
public class UGUIDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform dragTarget;
    public Transform triggerPos;
    public float dragChangeScale = 1f;

    public bool canDrag = true;
    public bool sendHoverEvent = false;
    public string onHoverMethodName;
    public string onHoverOutMethodName;
    /// <summary>
    /// The position OnDrag applies after OnDragAction, so a listener may change it before the
    /// target moves.
    /// </summary>
    public Vector3 dragTargetWorldPos;

    private const float BackTime = 0.3f;

    public event Action<UGUIDrag, PointerEventData> OnBeginDragAction;
    public event Action<UGUIDrag, PointerEventData> OnDragAction;
    public event Action<UGUIDrag, PointerEventData> OnEndDragAction;
    public event Action<UGUIDrag> OnTweenStartAction;
    public event Action<UGUIDrag> OnTweenOverAction;

    private bool m_isDragging = false;
    private bool m_isBacking = false;
    private bool m_backed = false;
    private bool m_tweenOverDue = false;
    private Vector3 m_startPos;
    private Vector3 m_startScale;
    private Vector3 m_offset;

    public bool isDragging
    {
        get { return m_isDragging; }
    }

    void Awake()
    {
        if (dragTarget == null)
        {
            dragTarget = transform;
        }
        m_startPos = dragTarget.position;
        m_startScale = dragTarget.localScale;
    }

    void OnDisable()
    {
        m_isDragging = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // A new drag is refused while the return tween runs, so the start position is never read
        // from a half-returned target.
        if (!canDrag || m_isDragging || m_isBacking)
            return;

        m_isDragging = true;
        m_backed = false;
        m_startPos = dragTarget.position;
        m_startScale = dragTarget.localScale;
        dragTarget.localScale = m_startScale * dragChangeScale;
        // The offset keeps the grab point. With the target at (2,1) and the pointer at (1.5,1) the
        // offset is (0.5,0); a pointer at (3,0) then puts the target at (3.5,0).
        m_offset = dragTarget.position - PointerWorldPos(eventData);
        dragTargetWorldPos = dragTarget.position;

        if (OnBeginDragAction != null)
            OnBeginDragAction(this, eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!canDrag || !m_isDragging || m_isBacking || m_backed)
            return;

        dragTargetWorldPos = PointerWorldPos(eventData) + m_offset;

        if (OnDragAction != null)
            OnDragAction(this, eventData);

        // Checked again because a listener may have ended or backed the drag. After BackImmediate,
        // dragTargetWorldPos already holds the start, so the move below leaves the target there.
        if (!m_isDragging || m_isBacking)
            return;

        dragTarget.position = dragTargetWorldPos;
        SendHover();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_isDragging)
            return;

        m_isDragging = false;

        if (OnEndDragAction != null)
            OnEndDragAction(this, eventData);

        if (!m_backed)
            BackPosition();
        else if (m_tweenOverDue)
        {
            //拖动中被直接放回：拖动结束时补发缓动结束
            m_tweenOverDue = false;
            if (OnTweenOverAction != null)
                OnTweenOverAction(this);
        }
    }

    public void BackPosition()
    {
        m_backed = true;
        m_isBacking = true;
        m_tweenOverDue = false;
        // Stops earlier tweens on the target so the return does not fight a scale or move still
        // running.
        dragTarget.DOKill();

        if (OnTweenStartAction != null)
            OnTweenStartAction(this);

        dragTarget.DOScale(m_startScale, BackTime);
        dragTarget.DOMove(m_startPos, BackTime).OnComplete(() =>
        {
            m_isBacking = false;
            enabled = true;
            if (OnTweenOverAction != null)
                OnTweenOverAction(this);
        });
    }

    public void BackImmediate()
    {
        m_backed = true;
        m_isBacking = false;
        // Only a call during a drag owes OnTweenOverAction, raised later at OnEndDrag.
        // BackImmediate itself raises no tween events.
        m_tweenOverDue = m_isDragging;
        dragTarget.DOKill();
        dragTarget.position = m_startPos;
        dragTarget.localScale = m_startScale;
        dragTargetWorldPos = m_startPos;
    }

    private Vector3 PointerWorldPos(PointerEventData eventData)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
        // The screen point carries z 0, so the depth is replaced with the target's to keep it on
        // its own plane.
        pos.z = dragTarget.position.z;
        return pos;
    }

    private void SendHover()
    {
        if (!sendHoverEvent)
            return;

        Transform t = triggerPos != null ? triggerPos : dragTarget;
        // Layer mask -1 covers every layer and the dragged object's own collider is left out. Hits
        // go to onHoverMethodName as an array; no hits send onHoverOutMethodName with null.
        // DontRequireReceiver means a missing method raises no error.
        Collider2D[] cols = Array.FindAll(Physics2D.OverlapPointAll(t.position, -1), col => col.gameObject != gameObject);
        if (cols.Length > 0)
            gameObject.SendMessage(onHoverMethodName, cols, SendMessageOptions.DontRequireReceiver);
        else
            gameObject.SendMessage(onHoverOutMethodName, null, SendMessageOptions.DontRequireReceiver);
    }
}
