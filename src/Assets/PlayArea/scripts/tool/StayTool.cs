/*
 * While its UGUIDrag is dragging, this checks each frame which listed collider lies under the
 * trigger point and times how long the tool stays on it. Entering a collider resets the timer and
 * count; leaving it, or moving to another, ends the stay. Each StayInterval of staying calls
 * oneTimeDone, and reaching StayTimes calls toolDone. Subclasses fill these virtual hooks.
 * OnDragToolBegin shows indicators on the targets, and OnDragToolEnd removes them and drops any
 * stay.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 停留工具：拖到目标碰撞体上停留，每隔一段时间完成一次，停留够次数后该目标完成
/// </summary>
public class StayTool : BaseTool
{
    [Space()]
    [Header("Stay Tool")]
    public Collider2D[] colliders;

    private const float StayInterval = 0.5f;    //每次停留的时间
    private const int StayTimes = 3;            //停留几次后目标完成

    protected Collider2D currentCollider;
    protected bool isToolInPlace;
    private float m_stayTime;
    private int m_stayCount;

    void Update()
    {
        if (!m_drag || !m_drag.isDragging)
            return;

        Collider2D col = getStayCollider();
        // Moving straight from one collider to another leaves the old one here and enters the new
        // one in the next step, both in the same frame.
        if (isToolInPlace && col != currentCollider)
        {
            toolLeavePlace();
        }
        if (!isToolInPlace && col != null && canToolInPlace())
        {
            currentCollider = col;
            toolInPlace(col.transform.position);
        }
        if (isToolInPlace)
        {
            m_stayTime += Time.deltaTime;
            if (m_stayTime >= StayInterval)
            {
                // Resetting to 0 drops the overshoot. With deltaTime 0.2 a step fires at 0.6, so
                // three steps take 1.8 s, not 1.5.
                m_stayTime = 0;
                m_stayCount++;
                oneTimeDone();
                if (m_stayCount >= StayTimes)
                {
                    toolDone();
                }
            }
        }
    }

    //触发点下的目标碰撞体
    Collider2D getStayCollider()
    {
        Transform trigger = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
        // Returns the first hit, in OverlapPointAll order and over all layers, that is one of the
        // listed colliders, or null.
        return Array.Find(Physics2D.OverlapPointAll(trigger.position, -1), col => Array.IndexOf(colliders, col) >= 0);
    }

    protected virtual bool canToolInPlace()
    {
        return !toolFinished && IsToolEnable();
    }

    protected virtual void toolInPlace(Vector3 colliderPos)
    {
        isToolInPlace = true;
        m_stayTime = 0;
        m_stayCount = 0;
    }

    protected virtual void toolLeavePlace()
    {
        isToolInPlace = false;
        currentCollider = null;
    }

    protected virtual void oneTimeDone()
    {
    }

    //当前目标完成
    protected virtual void toolDone()
    {
        isToolInPlace = false;
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (IsToolEnable())
        {
            foreach (Collider2D col in colliders)
            {
                // Only colliders that are enabled and whose own GameObject is active get an
                // indicator, at the centre of their bounds and named after that GameObject.
                if (col.enabled && col.gameObject.activeSelf)
                    Indicators.Instance.showIndicator(col.bounds.center, col.gameObject.name);
            }
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        removeIndicators();
        if (isToolInPlace)
        {
            toolLeavePlace();
        }
    }

    //去掉已销毁的碰撞体
    protected void updateContainer()
    {
        // Destroyed colliders compare equal to null, so they are dropped here and later loops over
        // colliders do not reach them.
        colliders = Array.FindAll(colliders, col => col != null);
    }

    protected void removeIndicators()
    {
        Indicators.Instance.removeIndicators();
    }

    protected void removeIndicator(string indicatorName)
    {
        Indicators.Instance.removeIndicator(indicatorName);
    }
}
