/*
 * Provides the base for drag tools that react when dragged over a known set of target colliders.
 * Start tells the drag component to send hover and hover-out messages to doOnToolHover and
 * doOnToolHoverOut. Incoming hits are filtered to those on the same game object as an entry in
 * colliders, then passed to the overridable OnToolHover. The colliders array is either assigned
 * directly or rebuilt from collidersContainer, and indicators are drawn over it at drag begin and
 * cleared at drag end.
 */
using UnityEngine;
using System.Collections;

public class CollisionTriggerTool : BaseTool
{
    /// <summary>
    /// Target set used by filterColliders; updateContainer overwrites it whenever it runs.
    /// </summary>
    [Space()]
    [Header("Collision Trigger Tool")]
    public Collider2D[] colliders;
    /// <summary>
    /// Parent whose descendant colliders become the target set; when it is null, the target set is
    /// empty.
    /// </summary>
    public Transform collidersContainer;
    /// <summary>
    /// When true, the target set is rebuilt in Start and again at every drag begin.
    /// </summary>
    public bool UpdateColsStartDrag = false;

    public ToolTips toolTipsPrefab;

    public ParticleSystem dragingParticle;

    public bool IsShowToolTips = true;

    /// <summary>
    /// Set when a hover yields at least one valid collider, so that hover-out fires once per hover
    /// rather than on every empty hover.
    /// </summary>
    private bool isHovered = false;

    public event System.Action<CollisionTriggerTool, Collider2D[]> OnHoverEvent;
    public event System.Action<CollisionTriggerTool> OnHoverOutEvent;

    protected override void Start()
    {
        base.Start();
        if (m_drag)
        {
            m_drag.sendHoverEvent = true;
            m_drag.onHoverMethodName = "doOnToolHover";
            m_drag.onHoverOutMethodName = "doOnToolHoverOut";
        }
        if (UpdateColsStartDrag)
        {
            updateContainer();
        }
    }

    /// <summary>
    /// Searches all descendants as well as the container itself.
    /// </summary>
    public virtual void updateContainer()
    {
        if (collidersContainer!=null)
        {
            colliders = collidersContainer.GetComponentsInChildren < Collider2D >();
        }
        else
        {
            colliders = new Collider2D[0];
        }
    }

    /// <summary>
    /// OnToolHover is called even when the filtered list is empty. For example, if collider A is
    /// hovered, isHovered becomes true; if a later hover has only unlisted colliders, the list is
    /// empty and OnToolHoverOut fires once.
    /// </summary>
    protected void doOnToolHover(Collider2D[] hoverObjs)
    {
        if (!IsToolEnable())
		    return;
		Collider2D[] validCols = filterColliders(hoverObjs);
        OnToolHover(validCols);
		if(validCols.Length>0)
			isHovered = true;
		else
			doOnToolHoverOut();
    }

    /// <summary>
    /// Raises OnHoverEvent only when at least one valid collider is present.
    /// </summary>
    protected virtual void OnToolHover(Collider2D[] hoverObjs)
    {
        if (hoverObjs != null && hoverObjs.Length > 0 && OnHoverEvent != null)
        {
            OnHoverEvent(this, hoverObjs);
        }
    }

	protected void doOnToolHoverOut(){
		if(isHovered)
		{
			isHovered = false;
			OnToolHoverOut();
		}
	}

    protected virtual void OnToolHoverOut()
    {
        if (OnHoverOutEvent != null)
        {
            OnHoverOutEvent(this);
        }
    }

    /// <summary>
    /// The target set is refreshed before indicators are drawn, so they match the current
    /// container.
    /// </summary>
    protected override void OnDragToolBegin(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        if (UpdateColsStartDrag)
        {
            updateContainer();
        }
        if (IsShowToolTips && IsToolEnable())
        {
            showIndicators();
        }
        if (dragingParticle)
        {
            dragingParticle.Play();
        }
    }

    protected override void OnDragToolEnd(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        removeIndicators();
        if (dragingParticle)
        {
            dragingParticle.Stop();
        }
    }

    /// <summary>
    /// Matches by game object, so any collider on the same object as a listed one counts.
    /// </summary>
    bool inColliders(Collider2D _col)
    {
        if (colliders != null)
        {
            foreach (Collider2D col in colliders)
            {
                if (col != null && col.gameObject == _col.gameObject)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps the order of hoverObjs, and duplicates stay duplicated.
    /// </summary>
    protected Collider2D[] filterColliders(Collider2D[] hoverObjs)
    {
        ArrayList cols = new ArrayList();
        foreach (Collider2D col in hoverObjs)
        {
            if (inColliders(col))
            {
                cols.Add(col);
            }
        }
        return (Collider2D[])cols.ToArray(typeof(Collider2D));
    }

    /// <summary>
    /// Drops every entry on the given collider's game object, and keeps null entries.
    /// </summary>
    public void removeCollider(Collider2D collider)
    {
        ArrayList tempCols = new ArrayList();
        foreach (Collider2D col in colliders)
        {
            if (col == null || col.gameObject != collider.gameObject)
            {
                tempCols.Add(col);
            }
        }
        colliders = (Collider2D[])tempCols.ToArray(typeof(Collider2D));
    }

    /// <summary>
    /// A collider is skipped if it is disabled or its own object is inactive; the activeSelf check
    /// ignores the parents.
    /// </summary>
    public virtual void showIndicators()
    {
        foreach (Collider2D col in colliders)
        {
            if (col != null)
            {
                if (col.enabled && col.gameObject.activeSelf)
                {
                    showIndicator(col);
                }
            }
        }
    }

    /// <summary>
    /// Each indicator is named after its collider's game object, which is the name removeIndicator
    /// expects.
    /// </summary>
    public void showIndicator(Collider2D col)
    {
        Indicators.Instance.showIndicator(col.bounds.center, col.gameObject.name, ToolTips.Direction.FACE_DEFAULT, toolTipsPrefab);
    }

    public void showIndicator(Collider2D col,Vector3 offset)
    {
        Indicators.Instance.showIndicator(col.bounds.center+offset, col.gameObject.name, ToolTips.Direction.FACE_DEFAULT, toolTipsPrefab);
    }

    public void removeIndicators()
    {
        Indicators.Instance.removeIndicators();
    }

    public void removeIndicator(string indicatorName)
    {
        Indicators.Instance.removeIndicator(indicatorName);
    }


}
