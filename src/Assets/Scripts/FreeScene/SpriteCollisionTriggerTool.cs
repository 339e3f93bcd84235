/*
 * Turns a SpriteDrag object into a tool that reacts when it is dragged over any of a chosen set of
 * colliders. Start hooks the drag's begin, end and tween-back callbacks and turns on its hover
 * messages. Begin-drag swaps in usedSprite, hides the shadow and starts particles, sounds and
 * optional indicators, and end-drag undoes all of that. While dragging, hover reports are narrowed
 * to the listed colliders, and the first match is stored and announced through onHover. The
 * m_isSendedHover flag is cleared only on tween-back or disable, which lets sendHoverOnce limit
 * that announcement to one per drag-and-return cycle.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;

public class SpriteCollisionTriggerTool : MonoBehaviour
{

    public Sprite usedSprite;
    public GameObject shadow;

    /// <summary>
    /// Colliders the tool responds to; matching is by GameObject, so any collider on the same
    /// object as an entry counts.
    /// </summary>
    public Collider2D[] cols;
    public bool sendHoverOnce = false;

    protected SpriteDrag m_drag;
    /// <summary>
    /// Set once a hover has been announced; cleared only by OnTweenBackAction and OnDisable, not by
    /// ending a drag.
    /// </summary>
    protected bool m_isSendedHover;
    /// <summary>
    /// True between begin and end drag, so OnDisable knows whether a drag still needs closing.
    /// </summary>
    bool m_isDragging;


    private Collider2D m_hoverCollider2D;

    public string beginDragSoundPath = "UI/button36";
    public string draggingSoundPath;
    public string hoverSoundPath;
    public string endDragSoundPath = "UI/hd_fx_sys_popup";
    public string startDragSoundTipPath;

    public ParticleSystem dragingParticle;

    [SerializeField]
    protected UnityEvent m_onHover = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_onBeginDrag = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_onEndDrag = new UnityEvent();

    public bool draggingTips = false;
    public ToolTips toolTipsPrefab;

    public SpriteDrag drag
    {
        get { return m_drag; }
    }


    public UnityEvent onHover
    {
        get { return m_onHover; }
    }

    public UnityEvent onBeginDrag
    {
        get { return m_onBeginDrag; }
    }

    public UnityEvent onEndDrag
    {
        get { return m_onEndDrag; }
    }

    public Collider2D hoverCollider2D
    {
        get { return m_hoverCollider2D; }
    }

    public Sprite defaultSprite
    {
        get { return m_default; }
    }


    protected virtual void Start()
    {
        m_drag = GetComponent<SpriteDrag>();
        m_drag.OnBeginDragAction += OnBeginDragAction;
        m_drag.OnEndDragAction += OnEndDragAction;
        m_drag.sendHoverEvent = true;
        // These strings match the names of the hover handlers in this class, so renaming
        // OnToolHover or OnToolHoverOut means changing them too.
        m_drag.onHoverMethodName = "OnToolHover";
        m_drag.onHoverOutMethodName = "OnToolHoverOut";
        m_drag.OnTweenBackAction += OnTweenBackAction;

        // Without a separate target the object itself is moved, and the sprite renderer is looked
        // up on whichever transform moves.
        if (m_drag.dragTarget == null)
            m_drag.dragTarget = m_drag.transform;

        m_render = m_drag.dragTarget.GetComponent<SpriteRenderer>();

        if (m_render)
        {
            // Cached so that end drag can restore it after usedSprite was shown.
            m_default = m_render.sprite;
        }
    }

    protected virtual void OnTweenBackAction(SpriteDrag obj)
    {
        if (shadow) shadow.SetActive(true);
        m_isSendedHover = false;
    }

    protected virtual void OnToolHover(GameObject target) { }

    protected virtual void OnToolHover(Collider2D[] hoverObjs)
    {
        // With sendHoverOnce set, later hovers in the same cycle are ignored until the tool tweens
        // back.
        if (sendHoverOnce && m_isSendedHover) return;

        Collider2D[] _cols = filterColliders(hoverObjs);

        // Only the first non-null match is used; the break leaves hoverCollider2D on that one
        // collider even when several overlap.
        foreach (Collider2D c in _cols)
        {
            if (c)
            {
                if (!string.IsNullOrEmpty(hoverSoundPath))
                {
                    // Single-hover mode plays a one-shot effect; otherwise the hover sound is
                    // started through PlayMusic and stopped again in OnToolHoverOut or
                    // OnEndDragAction.
                    if (sendHoverOnce)
                        AudioManager.Instance.PlaySoundEffect(hoverSoundPath);
                    else
                        AudioManager.Instance.PlayMusic(hoverSoundPath, 1, true, false);
                }
                m_hoverCollider2D = c;
                m_onHover.Invoke();

                m_isSendedHover = true;

                break;
            }
        }
    }

    protected virtual void OnToolHoverOut()
    {
        if (!string.IsNullOrEmpty(hoverSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(hoverSoundPath);
        }

        m_hoverCollider2D = null;
    }

    protected virtual void OnBeginDragAction(SpriteDrag drag)
    {
        m_isDragging = true;
        if (dragingParticle) dragingParticle.Play();
        if (draggingTips) showIndicators();
        if (!string.IsNullOrEmpty(beginDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(beginDragSoundPath);
        }
        if (!string.IsNullOrEmpty(draggingSoundPath))
        {
            AudioManager.Instance.PlayMusic(draggingSoundPath, 1, true, false);
        }

        if (!string.IsNullOrEmpty(startDragSoundTipPath))
        {
            AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false, false);
        }

        if (shadow) shadow.SetActive(false);

        if (m_render && usedSprite)
            m_render.sprite = usedSprite;

        m_onBeginDrag.Invoke();
    }

    protected virtual void OnEndDragAction(SpriteDrag drag)
    {
        m_isDragging = false;
        if (dragingParticle) dragingParticle.Stop();
        if (draggingTips) removeIndicators();
        if (!string.IsNullOrEmpty(hoverSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(hoverSoundPath);
        }

        if (!string.IsNullOrEmpty(draggingSoundPath))
        {
            AudioManager.Instance.StopMusicByPath(draggingSoundPath);
        }
        if (!string.IsNullOrEmpty(endDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(endDragSoundPath);
        }
        // Stops the hover sound a second time and clears the hover collider before the onEndDrag
        // listeners run.
        OnToolHoverOut();

        // Restores the cached sprite even when usedSprite was never set, which leaves the sprite
        // unchanged.
        if (m_render)
            m_render.sprite = m_default;


        m_hoverCollider2D = null;

        m_onEndDrag.Invoke();
    }

    void OnDisable()
    {
        m_isSendedHover = false;
        // A disable in the middle of a drag still runs the full end-drag cleanup; null is passed
        // because this class's handler does not use its argument.
        if (m_isDragging)
            OnEndDragAction(null);
    }

    protected Collider2D[] filterColliders(Collider2D[] hoverObjs)
    {
        ArrayList array = new ArrayList();

        // Keeps the input order and drops any collider not found in cols; when cols is null the
        // result is empty.
        foreach (Collider2D c in hoverObjs)
        {
            if (inColliders(c)) array.Add(c);
        }

        return (Collider2D[])array.ToArray(typeof(Collider2D));
    }

    protected Sprite m_default;
    protected SpriteRenderer m_render;

    private bool inColliders(Collider2D _col)
    {
        if (cols != null)
        {
            foreach (Collider2D c in cols)
            {
                if (c != null && c.gameObject == _col.gameObject) return true;
            }
        }
        return false;
    }

    public virtual void showIndicators()
    {
        foreach (Collider2D ar in cols)
        {
            // Only enabled colliders on active objects get an indicator, placed at the bounds
            // center and labelled with the object's name.
            if (ar != null && ar.enabled && ar.gameObject.activeSelf)
            {
                Vector3 pos = ar.bounds.center;
                string str = ar.gameObject.name;


                Indicators.Instance.showIndicator(pos, str, ToolTips.Direction.FACE_DEFAULT, toolTipsPrefab);
            }
        }
    }

    public void removeIndicators()
    {
        if (Indicators.Instance != null) Indicators.Instance.removeIndicators();
    }
}
