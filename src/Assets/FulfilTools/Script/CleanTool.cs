/*
 * Runs a drag tool that carries one item from its original container onto a plate, repeated until
 * cleanCount items have been placed. Drag begin sets the step to CleanStart, points the collider
 * list at the original container and shows the plate. The first enabled collider hovered is hidden
 * and carried, the collider list is retargeted to the plate and the step becomes SpirteIn.
 * Hovering a plate collider hands PlaceSprite to the plate and locks the tool until the plate
 * calls onToPlate back. Ending a drag before placement brings the carried item back, and the
 * plate's OnShowEnd callback redraws indicators once the plate has finished appearing.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.EventSystems;

public class CleanTool : CollisionTriggerTool
{
    /// <summary>
    /// Steps move from None through CleanStart and SpirteIn to SpirtePlaced on each pickup;
    /// CleanEnd is set whenever a drag ends, and ResetStatus returns the step to None.
    /// </summary>
    public enum CleanStep
    {
        None,
        CleanStart,//开始
        SpirteIn,//放在盘子中
        SpirtePlaced,//清理盘子里的精灵
        CleanEnd,//清理完成
    }
    /// <summary>
    /// The plate is used in Start, so it must be assigned; leaving it null makes Start throw.
    /// </summary>
    [Header("plate")]
    public Plate plate;
    /// <summary>
    /// Sprite shown on the tool while an item is carried.
    /// </summary>
    public Sprite MoveingSprite;
    /// <summary>
    /// Sprite handed to the plate when the carried item is dropped on it.
    /// </summary>
    public Sprite PlaceSprite;

    /// <summary>
    /// Placements needed before finishTool runs; only exact equality with the running count
    /// triggers it.
    /// </summary>
    public int cleanCount = 1;

    [Header("sound")]
    public string cleanSoundPath;

    public string placeSoundPath = "Tools/place";

    /// <summary>
    /// Trigger point used only while an item is carried; when null, the drag component's own
    /// trigger point stays in use.
    /// </summary>
    [Tooltip("与盘子的触发点，默认为UGUIDrag的触发点")]
    public Transform toPlateTriggerPos;


    /// <summary>
    /// Cached from the drag component in Start so it can be put back at each drag begin after
    /// toPlateTriggerPos has replaced it.
    /// </summary>
    private Transform m_UGUIDragTriggerPos;
    /// <summary>
    /// Container captured in Start, so collidersContainer can be switched back after it was pointed
    /// at the plate.
    /// </summary>
    private Transform m_originalTarget;
    private CleanStep m_cleanStep = CleanStep.None;
    public CleanStep cleanStep { get { return m_cleanStep; } }
    /// <summary>
    /// Completed placements since the last ResetStatus, compared with cleanCount in onToPlate.
    /// </summary>
    private int m_cleanedCount = 0;
    /// <summary>
    /// Item that has been picked up but not yet placed; it is non-null only in the SpirteIn step.
    /// </summary>
    private Collider2D m_spriteToClean;
    [SerializeField]
    private UnityEvent m_OnCatchSpriteEvent = new UnityEvent();
    public UnityEvent OnCatchSpriteEvent
    {
        get { return m_OnCatchSpriteEvent; }
    }
    /// <summary>
    /// Captures the original container and trigger point before any drag can change them, then
    /// subscribes to the plate's show-end callback.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        m_originalTarget = collidersContainer;
        m_UGUIDragTriggerPos = this.m_drag.triggerPos;

        plate.showSetSpriteEffect = true;
        plate.OnShowEnd += OnShowEnd;
    }

    /// <summary>
    /// Only the first enabled collider in the filtered hover list is passed to clean.
    /// </summary>
    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        foreach (Collider2D col in hoverObjs)
        {
            if (col.enabled)
            {
                clean(col);
                break;
            }
        }
    }

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        // The collider list is restored before the base drag begin because the base shows
        // indicators from that list.
        setTarget(m_originalTarget);
        m_spriteToClean = null;
        base.OnDragToolBegin(drag, eventData);
        m_cleanStep = CleanStep.CleanStart;
        this.m_drag.triggerPos = m_UGUIDragTriggerPos;
        plate.showPlate();
    }

    protected override void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolEnd(drag, eventData);
        m_cleanStep = CleanStep.CleanEnd;
        // A non-null item here means the drag ended while carrying it, so it is made visible again
        // at its source.
        if (m_spriteToClean != null)
        {
            m_spriteToClean.enabled = true;
            m_spriteToClean.gameObject.SetActive(true);
            m_spriteToClean = null;
        }
        plate.hidePlate();
    }

    /// <summary>
    /// Indicators for the plate are drawn only after the plate has finished showing, and only while
    /// an item is carried.
    /// </summary>
    private void OnShowEnd()
    {
        if (m_cleanStep == CleanStep.SpirteIn)
        {
            removeIndicators();
            showIndicators();
        }
    }
    /// <summary>
    /// Advances the step: in CleanStart the hovered collider is picked up, and in SpirteIn the
    /// hovered plate collider triggers placement. In other steps hovering does nothing.
    /// </summary>
    protected virtual void clean(Collider2D col)
    {
        if (m_cleanStep == CleanStep.CleanStart)
        {
            onCatchSprite(col);
            tool_default_Image.sprite = this.MoveingSprite;
            this.tool_default_Image.SetNativeSize();
            this.removeIndicators();
            // From here on, hover filtering accepts only colliders under the plate's transform.
            setTarget(this.plate.transform);
            // When the plate is still animating in, OnShowEnd draws these indicators later.
            if (plate.isShowing && plate.isShowEnd)
            {
                showIndicators();
            }
            m_cleanStep = CleanStep.SpirteIn;
            // The item is hidden rather than its collider disabled; OnDragToolEnd and ResetStatus
            // reactivate it.
            col.gameObject.SetActive(false);
            m_spriteToClean = col;
            if (toPlateTriggerPos != null)
            {
                this.m_drag.triggerPos = toPlateTriggerPos;
            }
            AudioManager.Instance.PlaySoundEffect(cleanSoundPath);
        }
        else if (m_cleanStep == CleanStep.SpirteIn)
        {
            // The collider passed in belongs to the plate, so the carried item is reported
            // instead.
            onSpirtePlaced(m_spriteToClean);
            // Clearing the item first keeps OnDragToolEnd from restoring it once it has been
            // placed.
            m_spriteToClean = null;
            this.SetDragEnable(false);
            this.SetTouchEnable(false);
            this.tool_default_Image.gameObject.SetActive(false);
            this.removeIndicators();
            m_cleanStep = CleanStep.SpirtePlaced;
            // Dragging and touching stay locked until the plate calls onToPlate.
            plate.setSpriteInPlate(this.PlaceSprite, onToPlate);


            AudioManager.Instance.PlaySoundEffect(placeSoundPath);
        }
    }

    protected virtual void onCatchSprite(Collider2D col)
    {
        m_OnCatchSpriteEvent.Invoke();
    }

    protected virtual void onSpirtePlaced(Collider2D col)
    {

    }

    /// <summary>
    /// Plate callback that restores the tool after a placement. With cleanCount 3, the third call
    /// moves m_cleanedCount from 2 to 3 and runs finishTool.
    /// </summary>
    void onToPlate()
    {
        this.tool_default_Image.gameObject.SetActive(true);
        this.m_drag.BackImmediate();
        this.SetDragEnable(true);
        this.SetTouchEnable(true);
        plate.hidePlate();
        m_cleanedCount++;
        if (m_cleanedCount == cleanCount)
        {
            finishTool();
        }
    }

    /// <summary>
    /// Rebuilds colliders from the new target's children, so hover filtering follows it
    /// immediately.
    /// </summary>
    void setTarget(Transform target)
    {
        this.collidersContainer = target;
        updateContainer();
    }

    public override void ResetStatus()
    {
        base.ResetStatus();
        plate.hidePlate();
        // Reactivates the original container and its direct children, which undoes items hidden
        // during pickup at that level.
        if (m_originalTarget != null)
        {
            m_originalTarget.gameObject.SetActive(true);
            for (int i = 0; i < m_originalTarget.childCount; i++)
            {
                m_originalTarget.GetChild(i).gameObject.SetActive(true);
            }
        }
        m_cleanStep = CleanStep.None;
        m_cleanedCount = 0;
    }
}
