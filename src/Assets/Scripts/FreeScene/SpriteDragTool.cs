/*
 * Adds clamped dragging with movement events to a SpriteDrag object. Start hooks begin, drag and
 * end. Begin swaps in usedSprite, shows the dragging tip, hides the idle tip and starts particles
 * and sounds, and end reverses most of that. Each drag step keeps the target inside dragZone and
 * fires onDragMove when the step was long enough.
 */
using UnityEngine;
using System;
using DG.Tweening;


public class SpriteDragTool : MonoBehaviour
{
    protected SpriteDrag m_drag;

    public Sprite usedSprite;

    public string beginDragSoundPath;
    public string draggingSoundPath;
    public string hoverSoundPath;
    public string startDragSoundTipPath;

    public ParticleSystem dragingParticle;

    public Transform tips;

    public Transform draggingTips;

    [Header("Drager Settting")]
    public Collider2D dragZone;

    [SerializeField]
    protected UnityEngine.Events.UnityEvent m_onDragMove = new UnityEngine.Events.UnityEvent();
    /// <summary>
    /// Minimum distance between two consecutive drag callbacks for onDragMove to fire; it is
    /// measured per step, so with 0.02 a run of 0.01 steps never fires.
    /// </summary>
    public float moveDistance = 0.02f;

    private Vector2 m_dragPos;
    private Sprite m_defaultSprite;
    private SpriteRenderer m_sr;

    public UnityEngine.Events.UnityEvent onDragMove
    {
        get { return m_onDragMove; }
    }

    protected virtual void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;
        m_drag.OnDragAction += OnDragAction;
    }

    protected virtual void OnDragAction(SpriteDrag drag)
    {
        // Only x and y are clamped to the zone's bounds box, and z keeps its value.
        if (dragZone)
        {
            Vector3 targetPos = m_drag.dragTarget.position;
            Bounds rangeBounds = dragZone.bounds;

            targetPos.x = Mathf.Clamp(targetPos.x, rangeBounds.min.x, rangeBounds.max.x);
            targetPos.y = Mathf.Clamp(targetPos.y, rangeBounds.min.y, rangeBounds.max.y);

            m_drag.dragTarget.position = targetPos;
        }

        Vector2 pos = m_drag.dragTarget.position;
        if (Vector2.Distance(pos, m_dragPos) > moveDistance)
        {
            m_onDragMove.Invoke();
        }
        // Updated on every call, whether or not the tool moved, so the next comparison starts from
        // here.
        m_dragPos = pos;
    }

    protected virtual void OnBeginDragAction(SpriteDrag drag)
    {
        // Fetched anew at each drag start, so the sprite restored later is whatever was showing at
        // that moment.
        m_sr = m_drag.dragTarget.GetComponent<SpriteRenderer>();
        if (m_sr)
        {
            m_defaultSprite = m_sr.sprite;
        }

        if (usedSprite && m_sr)
        {
            m_sr.sprite = usedSprite;
        }
        if (dragingParticle)
            dragingParticle.Play();

        if (draggingTips)
            draggingTips.gameObject.SetActive(true);

        if (tips) tips.gameObject.SetActive(false);

        if (!String.IsNullOrEmpty(beginDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(beginDragSoundPath);
        }
        if (!String.IsNullOrEmpty(draggingSoundPath))
        {
            AudioManager.Instance.PlayMusic(draggingSoundPath, 1, true, false);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false, false);
        }

        // Seeds the last position so the first drag step is measured from where the drag began.
        m_dragPos = m_drag.dragTarget.position;
    }
    protected virtual void OnEndDragAction(SpriteDrag drag)
    {
        // Restores only when a sprite was swapped in; the idle tip hidden at drag start is not
        // shown again here.
        if (usedSprite && m_sr)
        {
            m_sr.sprite = m_defaultSprite;
        }
        if (dragingParticle)
            dragingParticle.Stop();

        if (draggingTips)
            draggingTips.gameObject.SetActive(false);

        if (!String.IsNullOrEmpty(hoverSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(hoverSoundPath);
        }

        if (!String.IsNullOrEmpty(draggingSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(draggingSoundPath);
        }
    }
    void OnDisable()
    {
        // Runs the end-drag cleanup on every disable, whether or not a drag was in progress.
        OnEndDragAction(null);
    }
}
