/*
 * Passes pointer-down and drag on a UI object to OnDown and OnDragging, with an optional press
 * bounce. Get returns the listener already on the object or adds one, so every caller on that
 * object shares it and its events.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// UI事件监听：按下（带缩放效果）和拖动
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerDownHandler, IDragHandler
{
    public delegate void VoidDelegate(GameObject go, PointerEventData eventData);
    public delegate void VoidDelegate1(GameObject go);

    public event VoidDelegate OnDown;
    public event VoidDelegate OnDragging;

    public bool showEffect = true;

    private Vector3 m_scale;

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    void Awake()
    {
        // The scale read in Awake is the size every bounce returns to.
        m_scale = transform.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (showEffect)
        {
            Sequence seq = DOTween.Sequence();
            // Shrinks to 90% in 0.1 s and grows back in 0.1 s, so a scale of 1 goes to 0.9 and
            // back to 1.
            seq.Append(transform.DOScale(m_scale * 0.9f, 0.1f));
            seq.Append(transform.DOScale(m_scale, 0.1f));
            seq.Play();
        }

        if (OnDown != null)
            OnDown(gameObject, eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (OnDragging != null)
            OnDragging(gameObject, eventData);
    }
}
