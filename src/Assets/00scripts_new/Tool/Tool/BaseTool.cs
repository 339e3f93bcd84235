/*
 * Makes one draggable tool icon behave inside a scrollable UI list. Pointer input goes first to
 * the IPointer and IDrag handlers here. Those forward drags to the parent ScrollRect until the
 * UGUIDrag component on the same object takes over, and turn a short press into a jump animation
 * plus a click event. UGUIDrag then calls back on drag begin, move, end and return-tween
 * completion. Those callbacks swap sprites, play sounds, clamp and flip the tool, and toggle the
 * flag that makes this graphic transparent to raycasts. Locking, the can-use overlay, the finished
 * state with its done icon, and Spine animation swapping all change the same cached pose and the
 * same UGUIDrag enabled state.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Spine.Unity;

public class BaseTool : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler, IBeginDragHandler, ICanvasRaycastFilter
{
    /// <summary>
    /// Selects where finishTool spawns its particle prefab: nowhere, at the UGUIDrag trigger point,
    /// or at this object's own position.
    /// </summary>
    public enum FinishParticles
    {
        None,
        TriggerPos,
        ToolPos
    }

    public const string EVENT_TOOL_DONE = "event_tool_done";
    public static BaseTool currentTool = null;

    [Header("Images")]
    public Image tool_default_Image;
    public Image tool_bottom_img;
    public Image tool_done_img;
    public Sprite tool_used_sprite;
    public Transform toolSkeleton;

    [Header("Lock")]
    public Sprite lockSprite;
    public string lockId;

    [Header("Can Use")]
    public Sprite canUseSprite;

    public Vector3 canUseSpriteOffset = Vector3.zero;
    public Vector3 canUseSpriteScale = Vector3.one;
    /// <summary>
    /// Tint of the overlay that SetCanUse creates; the default is black at 60% alpha.
    /// </summary>
    public Color canUseSpriteColor = new Color(0f, 0f, 0f, 0.6f);

    [Header("Anim")]
    public string animName;
    /// <summary>
    /// Captured once in Start so OnDragToolTweenOver can restore it after OnDragToolBegin swapped
    /// in tool_used_sprite.
    /// </summary>
    protected Sprite m_tool_default_sprite;
    protected UGUIDrag m_drag;
    protected ScrollRect m_pageView;
    protected Toggle m_toggle;
    /// <summary>
    /// Scale, anchored position and euler rotation of tool_default_Image as read in Start;
    /// ResetAnim, PlayJumpAnim, rotateTool and FlipTool all return the image to or measure from
    /// these values.
    /// </summary>
    protected Vector3 m_cacheToolScale;
    protected Vector3 m_cacheDefaultPos;
    protected Vector3 m_cacheDefaultRotate;

    /// <summary>
    /// Added to the image's local position when the used sprite is shown at drag begin and
    /// subtracted again when the return tween ends, so the two calls must stay paired.
    /// </summary>
    public Vector3 offset_of_use = Vector3.zero;
    public float jumpHeight = 25f;
    public float rotateAngle = 15f;
    public bool autoRotateTool = true;

    [Header("Edge Flip")]
    public bool canEdgeFlip = false;
    public float edgeDistance = 20f;

    [Header("Drag Zone Restrict")]
    public bool restrict = false;
    /// <summary>
    /// World-space bounds applied by DragZoneRestrict when restrict is set; the default spans x
    /// -3.84 to 3.84 and y -3 to 5.
    /// </summary>
    public Rect dragZone = new Rect(-3.84f, -3f, 7.68f, 8f);

    public FinishParticles finishParticles = FinishParticles.TriggerPos;

    public delegate bool ToolEnableCheckHandler(BaseTool tool);
    /// <summary>
    /// When subscribed, IsToolEnable returns the handler's result instead of true; with several
    /// subscribers C# returns the last one's value.
    /// </summary>
    public event ToolEnableCheckHandler toolEnableCheckHandler;

    [Header("Sound AudioClip")]
    public AudioClip clickToolSound;
    public AudioClip startDragSound;
    public AudioClip dragingToolSound;
    public AudioClip endDragSound;

    public AudioClip finishSound;

    public string clickToolSoundPath = "UI/button36";
    public string startDragSoundPath = "UI/button36";
    public string startDragVoicePath = string.Empty;
    public string endDragSoundPath = "UI/hd_fx_sys_popup";
    public string dragingToolSoundPath;
    /// <summary>
    /// Identifier returned by PlayMusic for the looping drag sound, kept so OnDragToolEnd can stop
    /// exactly that sound.
    /// </summary>
    protected string m_dragingToolSoundId;
    public string toolAnimSoundPath;
    /// <summary>
    /// Starts as string.Empty, and changeToolAnim compares against that value to know whether the
    /// animation sound is running.
    /// </summary>
    protected string m_toolAnimSoundId = string.Empty;
    [Header("Call Functions")]
    [SerializeField]
    protected UnityEvent m_OnToolStart = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_OnToolEnd = new UnityEvent();
    [SerializeField]
    protected UnityEvent m_OnToolClick = new UnityEvent();

    public UnityEvent onToolStart
    {
        get
        {
            return m_OnToolStart;
        }
    }
    public UnityEvent onToolEnd
    {
        get
        {
            return m_OnToolEnd;
        }
    }
    public UnityEvent onToolClick
    {
        get
        {
            return m_OnToolClick;
        }
    }
    /// <summary>
    /// Set only through SetLocked and SetUnlocked; while it is true, the canUse setter leaves
    /// UGUIDrag disabled and clicks are ignored.
    /// </summary>
    private bool m_isToolLocked;
    private bool m_canUse = true;
    private Image m_canUseImg;


    public event Action<BaseTool> OnToolTweenOver;
    public event Action<BaseTool> OnFinished;


    private bool m_toolFinished = false;

    public UGUIDrag drag
    {
        get
        {
            return m_drag;
        }
    }

    public string toolName
    {
        get
        {
            return gameObject.name;
        }
    }


    public bool isToolLocked
    {
        get
        {
            return m_isToolLocked;
        }
    }

    /// <summary>
    /// Turning this off disables UGUIDrag (unless locked, where it is already off) and this
    /// component, then shows the overlay image. Turning it on re-enables UGUIDrag only when not
    /// locked, so a can-use change never overrides a lock.
    /// </summary>
    public bool canUse
    {
        get
        {
            return m_canUse;
        }
        set
        {
            m_canUse = value;
            if (m_drag && !m_isToolLocked)
            {
                m_drag.enabled = value;
            }
            this.enabled = value;
            SetCanUse(value);
        }
    }

    public bool toolFinished
    {
        get { return m_toolFinished; }
        set { m_toolFinished = value; }
    }

    /// <summary>
    /// Runs after lockTool(shopType) may already have called SetLocked. At that time m_drag was
    /// still null, so the lock is reapplied here once UGUIDrag has been found and hooked.
    /// </summary>
    protected virtual void Start()
    {
        if (tool_default_Image)
        {
            // These cached values are read from the image in its inspector pose, before any tween
            // moves it.
            m_cacheDefaultPos = tool_default_Image.rectTransform.anchoredPosition;
            m_cacheToolScale = tool_default_Image.transform.localScale;
            m_cacheDefaultRotate = tool_default_Image.transform.localEulerAngles;

            m_tool_default_sprite = tool_default_Image.sprite;
        }

        // The nearest ScrollRect above this object receives forwarded drag events so the list can
        // still scroll when the user drags across a tool.
        m_pageView = GetComponentInParent<ScrollRect>();
        m_toggle = GetComponent<Toggle>();
        m_drag = GetComponent<UGUIDrag>();

        if (m_drag)
        {
            m_drag.OnBeginDragAction += OnDragToolBegin;
            m_drag.OnEndDragAction += OnDragToolEnd;
            m_drag.OnDragAction += OnDragTool;

            m_drag.OnTweenOverAction += OnDragToolTweenOver;
        }

        setDoneIcon(false);

        if (m_isToolLocked)
        {
            lockTool();
        }
    }

    public virtual bool IsToolEnable()
    {
        if (toolEnableCheckHandler != null)
        {
            return toolEnableCheckHandler(this);
        }

        return true;
    }
    /// <summary>
    /// mark the tool as locked and lock it
    /// </summary>
    private void SetLocked()
    {
        m_isToolLocked = true;
        lockTool();

    }
    /// <summary>
    /// lock the tool
    /// </summary>
    private void lockTool()
    {
        if (m_drag)
        {
            m_drag.enabled = false;
        }

    }
    /// <summary>
    /// mark the tool as unlocked and try to unlock it
    /// </summary>
    private void SetUnlocked()
    {
        m_isToolLocked = false;
        unlockTool();

    }
    /// <summary>
    /// unlcok the tool.
    /// </summary>
    private void unlockTool()
    {
        //it should only within can use
        if (m_canUse && m_drag)
        {
            m_drag.enabled = true;
        }

    }

    /// <summary>
    /// Measures the drag direction from the press point to the current point. Example: moving 10
    /// right and 0 up gives atan2(0,-10)=180°, so dif=-180 and the check passes. Moving 1 right and
    /// 10 up gives dif of about 95.7, which fails. The result is true only when the latest delta
    /// moves right and the overall movement lies within about 80° of straight right.
    /// </summary>
    protected virtual bool DragValidCheck(PointerEventData eventData)
    {
        float dif = -Mathf.Atan2(eventData.pressPosition.y - eventData.position.y, eventData.pressPosition.x - eventData.position.x) * Mathf.Rad2Deg;

        if (eventData.delta.x > 0)
        {
            if (dif > 100 || dif < -100)
            {
                return true;
            }
        }

        return false;
    }

    public virtual void ResetStatus()
    {
        m_toolFinished = false;
        setDoneIcon(false);
    }

    public virtual void OnLevelDone()
    {

    }


    /// <summary>
    /// Called by UGUIDrag when the tool is picked up. A clip field takes priority over its path
    /// string for each sound. The drag-loop sound is started with PlayMusic so it keeps playing
    /// until OnDragToolEnd stops it by id.
    /// </summary>
    protected virtual void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        if (tool_used_sprite)
        {
            tool_default_Image.sprite = tool_used_sprite;
            tool_default_Image.SetNativeSize();

            // Only applied when a used sprite exists, matching the identical guard in
            // OnDragToolTweenOver that subtracts the offset again.
            tool_default_Image.transform.localPosition = tool_default_Image.transform.localPosition + offset_of_use;

        }

        if (tool_bottom_img)
        {
            tool_bottom_img.DOFade(0, 0.5f);
        }

        // While true, IsRaycastLocationValid returns false, so the dragged tool does not block
        // raycasts to whatever lies under it.
        m_isDragTool = true;

        if (startDragSound)
        {
            AudioManager.Instance.PlaySoundEffect(startDragSound);
        }
        else if (!string.IsNullOrEmpty(startDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
        }

        if (!string.IsNullOrEmpty(startDragVoicePath))
        {
            AudioManager.Instance.PlaySoundEffect(startDragVoicePath);
        }

        if (dragingToolSound)
        {
            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSound);
        }
        else if (!string.IsNullOrEmpty(dragingToolSoundPath))
        {
            m_dragingToolSoundId = AudioManager.Instance.PlayMusic(dragingToolSoundPath);
        }

        if (autoRotateTool)
        {
            rotateTool();
        }

        m_OnToolStart.Invoke();
    }

    /// <summary>
    /// DOKill stops any running jump or rotate tween on the transform first. The image then snaps
    /// 45° off its cached rotation and springs back over 0.5 s with an elastic ease.
    /// </summary>
    private void rotateTool()
    {
        tool_default_Image.transform.DOKill();

        tool_default_Image.transform.localEulerAngles = m_cacheDefaultRotate + new Vector3(0, 0, 45f);
        tool_default_Image.transform.DOLocalRotate(m_cacheDefaultRotate, 0.5f).SetEase(Ease.OutElastic);
    }

    protected bool m_isDragTool = false;
    protected virtual void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        DragZoneRestrict();
        FlipTool();
    }

    /// <summary>
    /// Clamps UGUIDrag's world target to dragZone on each axis. With the default rect, a target of
    /// (5, -4) becomes (3.84, -3), while a target inside the rect is written back unchanged.
    /// </summary>
    protected virtual void DragZoneRestrict()
    {
        if (restrict && m_drag)
        {
            Vector3 tr = m_drag.dragTargetWorldPos;

            if (tr.x < dragZone.xMin)
            {
                tr.x = dragZone.xMin;
            }
            else if (tr.x > dragZone.xMax)
            {
                tr.x = dragZone.xMax;
            }

            if (tr.y < dragZone.yMin)
            {
                tr.y = dragZone.yMin;
            }
            else if (tr.y > dragZone.yMax)
            {
                tr.y = dragZone.yMax;
            }


            m_drag.dragTargetWorldPos = tr;
        }
    }

    /// <summary>
    /// Mirrors the image on x when the mouse is within edgeDistance pixels of the left screen edge
    /// and restores the cached scale near the right edge. Between the two zones the last scale is
    /// kept, which gives a hysteresis instead of flipping back and forth.
    /// </summary>
    protected virtual void FlipTool()
    {
        if (canEdgeFlip)
        {
            if (Input.mousePosition.x < edgeDistance)
                tool_default_Image.transform.localScale = new Vector3(-m_cacheToolScale.x, m_cacheToolScale.y, m_cacheToolScale.z);
            else if (Input.mousePosition.x > Screen.width - edgeDistance)
                tool_default_Image.transform.localScale = m_cacheToolScale;


        }

    }

    protected virtual void OnDragToolEnd(UGUIDrag drag, PointerEventData eventData)
    {
        m_isDragTool = false;
        if (endDragSound)
        {
            AudioManager.Instance.PlaySoundEffect(endDragSound);
        }
        else if (!string.IsNullOrEmpty(endDragSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(endDragSoundPath);
        }

        // The id is cleared after stopping, so a second end callback does not stop the sound
        // again.
        if (!string.IsNullOrEmpty(m_dragingToolSoundId))
        {
            AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
            m_dragingToolSoundId = null;
        }

        m_OnToolEnd.Invoke();
    }

    /// <summary>
    /// Runs when UGUIDrag's return tween finishes. The done icon is shown here if finishTool was
    /// called during the drag, because finishTool skips the icon while dragging.
    /// </summary>
    protected virtual void OnDragToolTweenOver(UGUIDrag drag)
    {
        if (tool_used_sprite)
        {
            tool_default_Image.sprite = m_tool_default_sprite;
            tool_default_Image.SetNativeSize();

            tool_default_Image.transform.localPosition = tool_default_Image.transform.localPosition - offset_of_use;
        }

        if (tool_bottom_img)
        {
            tool_bottom_img.DOFade(1, 0.5f);
        }

        if (m_toolFinished)
        {
            setDoneIcon(true);
        }

        m_isDragTool = false;
        if (OnToolTweenOver != null)
            OnToolTweenOver(this);

    }


    /// <summary>
    /// A release counts as a click when no drag happened, or when the drag stayed tiny: a frame
    /// delta under 1.1 and less than 12 pixels from the press point. For example, drifting 8 pixels
    /// still clicks, while 15 pixels does not.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (m_isToolLocked)
        {
            UnityEngine.Debug.Log("tool is locked------->");
            return;
        }

        if (!eventData.dragging || (eventData.delta.magnitude < 1.1f && Vector2.Distance(eventData.pressPosition, eventData.position) < 12f))
        {
            if (m_drag && m_drag.isDragging)
                return;

            // PlayJumpAnim disables UGUIDrag while it runs, so this check also stops a second jump
            // from starting mid-jump. A locked tool or one with canUse off is skipped for the same
            // reason.
            if (m_drag && m_drag.enabled)
            {
                PlayJumpAnim();
            }
            if (clickToolSound)
            {
                AudioManager.Instance.PlaySoundEffect(clickToolSound);
            }
            else if (!string.IsNullOrEmpty(clickToolSoundPath))
            {
                AudioManager.Instance.PlaySoundEffect(clickToolSoundPath);
            }

            OnClickTool();
        }
    }
    /// <summary>
    /// m_isDown stops repeated begin calls from re-forwarding. The Toggle is made non-interactable
    /// so releasing after a drag does not flip it.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (m_isDown)
            return;

        m_isDown = true;
        if (m_pageView != null)
            m_pageView.OnBeginDrag(eventData);

        if (m_toggle != null)
            m_toggle.interactable = false;


    }
    protected bool m_isDown = false;

    /// <summary>
    /// With no UGUIDrag, every move scrolls the list. Otherwise moves go to the ScrollRect only
    /// until UGUIDrag reports it is dragging, so once the tool is lifted the list stops scrolling
    /// under it.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!m_isDown)
            return;
        m_isDragTool = false;

        if (m_drag == null)
        {
            if (m_pageView != null)
                m_pageView.OnDrag(eventData);

            return;
        }

        if (!m_drag.isDragging)
        {
            if (m_pageView != null)
                m_pageView.OnDrag(eventData);
        }

        m_isDragTool = m_drag.isDragging;
    }

    /// <summary>
    /// End is forwarded to the ScrollRect even if the tool took the drag, so the list finishes its
    /// own drag state. The Toggle and m_isDown are restored for the next gesture.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (m_pageView)
            m_pageView.OnEndDrag(eventData);


        if (m_toggle != null)
            m_toggle.interactable = true;

        m_isDown = false;
    }

    protected virtual void OnClickTool()
    {
        m_OnToolClick.Invoke();
    }

    /// <summary>
    /// Disables dragging and this component for the four 0.1 s steps and re-enables both on
    /// completion. Heights are relative to the cached y. With jumpHeight 25, the image goes to
    /// y+25, back to y, to y+12.5, then back to y. The bottom image bounces the opposite way from
    /// its current y. m_drag must be set; OnPointerClick only calls this when it is.
    /// </summary>
    public virtual void PlayJumpAnim()
    {

        m_drag.enabled = false; this.enabled = false;

        Sequence seq = DOTween.Sequence();

        float tar = m_cacheDefaultPos.y;

        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(tar + jumpHeight, .1f));
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(tar, .1f));

        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(tar + jumpHeight / 2, .1f));
        seq.Append(tool_default_Image.rectTransform.DOAnchorPosY(tar, .1f));


        seq.OnComplete(delegate ()
        {
            m_drag.enabled = true; this.enabled = true;
        });

        seq.Play();


        if (tool_bottom_img)
        {
            Sequence seq1 = DOTween.Sequence();

            tar = tool_bottom_img.rectTransform.anchoredPosition.y;

            seq1.Append(tool_bottom_img.rectTransform.DOAnchorPosY(tar - jumpHeight, .1f));
            seq1.Append(tool_bottom_img.rectTransform.DOAnchorPosY(tar, .1f));

            seq1.Append(tool_bottom_img.rectTransform.DOAnchorPosY(tar - jumpHeight / 2, .1f));
            seq1.Append(tool_bottom_img.rectTransform.DOAnchorPosY(tar, .1f));

            seq1.Play();
        }
    }

    /// <summary>
    /// Raises the image and tilts it to rotateAngle in 0.25 s. It then rocks between +rotateAngle
    /// and -rotateAngle forever (a loop count of -1, yoyo) until ResetAnim kills the tweens.
    /// </summary>
    public virtual void PlayRotateAnim()
    {

        tool_default_Image.rectTransform.DOKill();

        tool_default_Image.rectTransform.DOAnchorPosY(m_cacheDefaultPos.y + jumpHeight, .25f);
        tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0, 0, rotateAngle), .25f).OnComplete(delegate ()
            {
                tool_default_Image.rectTransform.DOLocalRotate(new Vector3(0, 0, -rotateAngle), .5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            });

        if (tool_bottom_img)
        {
            tool_bottom_img.DOKill();

            tool_bottom_img.DOFade(0, 0.5f);
        }
    }

    /// <summary>
    /// DOKill stops the endless rock from PlayRotateAnim before tweening back to the cached
    /// position, rotation and scale.
    /// </summary>
    public virtual void ResetAnim()
    {
        tool_default_Image.rectTransform.DOKill();

        tool_default_Image.rectTransform.DOAnchorPos(m_cacheDefaultPos, 0.5f);
        tool_default_Image.rectTransform.DOLocalRotate(m_cacheDefaultRotate, 0.25f);

        tool_default_Image.rectTransform.DOScale(m_cacheToolScale, 0.5f);

        if (tool_bottom_img)
        {
            tool_bottom_img.DOKill();
            tool_bottom_img.DOFade(1, 0.5f);
        }
    }

    /// <summary>
    /// Uses the Graphic on this same object, so raycast hits on the tool's own image are switched,
    /// not on its children.
    /// </summary>
    public virtual void SetTouchEnable(bool value)
    {
        GetComponent<Graphic>().raycastTarget = value;
    }

    public bool GetTouchEnable()
    {
        return GetComponent<Graphic>().raycastTarget;
    }

    /// <summary>
    /// Disabling also clears m_isDown, so OnDrag ignores further moves of the current gesture until
    /// a new OnBeginDrag.
    /// </summary>
    public virtual void SetDragEnable(bool value)
    {
        if (!value)
        {
            if (m_drag)
                m_drag.canDrag = false;

            m_isDown = false;
        }
        else if (m_drag)
        {
            m_drag.canDrag = true;
        }
    }

    #region CanvasHiterFilter
    /// <summary>
    /// Makes the tool ignore raycasts at any point only while a tool drag is active; otherwise
    /// normal hit-testing applies.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return !m_isDragTool;
    }
    #endregion

    //完成工具效果
    public virtual void finishTool()
    {
        if (!m_toolFinished)
        {
            m_toolFinished = true;
            Messenger.DispatchEvent(EVENT_TOOL_DONE, this);

            if (m_drag == null || !m_drag.isDragging)
            {
                setDoneIcon(true);
            }
        }

        if (finishParticles == FinishParticles.TriggerPos)
        {
            if (m_drag != null)
                showToolParticles(m_drag.triggerPos.position);
        }
        else if (finishParticles == FinishParticles.ToolPos)
        {
            showToolParticles(transform.position);
        }

        AudioManager.Instance.PlaySoundEffect(finishSound);
        if (OnFinished != null)
            OnFinished(this);
    }

    /// <summary>
    /// Hides the icon, or shows it by popping its scale from zero to one over 0.5 s with a sound.
    /// Without a tool_done_img this does nothing.
    /// </summary>
    private void setDoneIcon(bool done)
    {
        if (tool_done_img != null)
        {
            tool_done_img.gameObject.SetActive(done);
            if (done)
            {
                tool_done_img.transform.localScale = Vector3.zero;
                tool_done_img.transform.DOScale(Vector3.one, 0.5f);
                AudioManager.Instance.PlaySoundEffect("UI/pencil");
            }
        }
    }

    /// <summary>
    /// Loads the particle prefab from Resources on each call and places it one unit forward on z
    /// from the given position.
    /// </summary>
    protected void showToolParticles(Vector3 pos)
    {
        GameObject par = (GameObject)GameObject.Instantiate(Resources.Load("1toolstar"));
        par.transform.position = pos + Vector3.forward;
    }

    #region spine anim support

    /// <summary>
    /// change from default anim to spine anim or revert
    /// </summary>
    protected void changeToolAnim(bool _showAnim)
    {
        if (toolSkeleton == null)
        {
            return;
        }

        if (_showAnim)
        {
            this.tool_default_Image.gameObject.SetActive(false);
            this.toolSkeleton.gameObject.SetActive(true);
            playToolAnimation();
            if (!string.IsNullOrEmpty(toolAnimSoundPath) && m_toolAnimSoundId.Equals(string.Empty))
            {
                m_toolAnimSoundId = AudioManager.Instance.PlayMusic(toolAnimSoundPath);
            }
        }
        else
        {
            this.tool_default_Image.gameObject.SetActive(true);
            this.toolSkeleton.gameObject.SetActive(false);
            if (!m_toolAnimSoundId.Equals(string.Empty))
            {
                AudioManager.Instance.StopMusicByGUID(m_toolAnimSoundId);
                m_toolAnimSoundId = string.Empty;
            }
        }
    }
    /// <summary>
    /// play skeleton anmi
    /// </summary>
    protected void playToolAnimation(bool loop = true)
    {
        var skeletonAnim = this.toolSkeleton.GetComponent<SkeletonAnimation>();
        if (skeletonAnim != null)
        {
            skeletonAnim.state.SetAnimation(0, animName, loop);
        }
        else
        {
            var skeletonGrap = this.toolSkeleton.GetComponent<SkeletonGraphic>();
            if (skeletonGrap != null)
            {
                skeletonGrap.AnimationState.SetAnimation(0, animName, loop);
            }
        }
    }
    /// <summary>
    /// 暂停或恢复skeleton anim
    /// </summary>
    protected void pauseToolAnimation(bool pause)
    {
        float scale = 1;
        if (pause)
            scale = 0;

        var skeletonAnim = this.toolSkeleton.GetComponent<SkeletonAnimation>();
        if (skeletonAnim != null)
        {
            skeletonAnim.timeScale = scale;
        }
        else
        {
            var skeletonGrap = this.toolSkeleton.GetComponent<SkeletonGraphic>();
            if (skeletonGrap != null)
            {
                skeletonGrap.timeScale = scale;
            }
        }
    }
    #endregion spine anim support

    #region 锁住功能支持
    /// <summary>
    /// lock the tool in a minshop
    /// </summary>
    public void lockTool(MiniShopController.ShopType shopType, Vector2 localOffset, float localScale)
    {
        if (string.IsNullOrEmpty(this.lockId))
            return;

        if (!UnlockManager.instance.Islocked(UnlockManager.UnLockTime.UnLockOnce, this.lockId, shopType))
            return;

        if (UnlockManager.instance.Islocked(UnlockManager.UnLockTime.UnLockInTime, this.lockId, shopType))
        {
            this.SetLocked();

            LockIcon lockIcon = this.gameObject.AddComponent<LockIcon>();

            lockIcon.unlockTime = UnlockManager.UnLockTime.UnLockInTime;
            lockIcon.lockSprite = this.lockSprite;
            lockIcon.id = this.lockId;
            lockIcon.isLocked = true;
            lockIcon.lockImgPos = new Vector3(localOffset.x, localOffset.y);
            lockIcon.lockImgScale = localScale;
            lockIcon.shopType = shopType;

            lockIcon.UnlockedAction += (LockIcon icon) =>
            {
                Unlocked(icon);
                this.SetUnlocked();
            };


        }

    }

    /// <summary>
    /// Same lock with the icon offset (30, -30) from the tool and at scale 1.
    /// </summary>
    public void lockTool(MiniShopController.ShopType shopType)
    {
        lockTool(shopType, new Vector2(30, -30), 1f);
    }


    /// <summary>
    /// The effect is parented under the root object named GameLayer without keeping world position.
    /// It is then moved to the lock icon's world position.
    /// </summary>
    private void Unlocked(LockIcon lockIcon)
    {
        var starUI = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("17unlock"));

        starUI.transform.SetParent(GameObject.Find("/GameLayer").transform, false);
        starUI.transform.position = lockIcon.transform.position;

    }
    #endregion    能否使用功能支持
    /// <summary>
    /// Creates the overlay at most once, because m_canUseImg is checked first, and only when a
    /// canUseSprite is assigned. It has raycastTarget off so it does not swallow clicks meant for
    /// the tool. Turning can-use back on destroys it.
    /// </summary>
    private void SetCanUse(bool canUse)
    {
        if (!canUse)
        {
            if (canUseSprite != null && m_canUseImg == null)
            {
                var img = new GameObject("canUseImg");
                m_canUseImg = img.AddComponent<Image>();
                m_canUseImg.raycastTarget = false;
                m_canUseImg.sprite = canUseSprite;
                m_canUseImg.color = canUseSpriteColor;
                m_canUseImg.rectTransform.SetParent(this.transform);
                m_canUseImg.transform.localPosition = canUseSpriteOffset;
                m_canUseImg.transform.localScale = canUseSpriteScale;
                m_canUseImg.SetNativeSize();

            }
        }
        else if (m_canUseImg != null)
        {
            GameObject.Destroy(m_canUseImg.gameObject);
            m_canUseImg = null;
        }
    }
}
