/*
 * Runs a dressmaking level as a chain of drag tools. The chain goes tapeline measuring, table
 * choice, fabric and pins, tape, scissor cuts and skirt folds, then needle seams, and ends with a
 * show where the finished dress is dropped on a character. Each tool's OnFinished handler clears
 * its own canUse and sets the next tool's canUse, so the steps can only be done in that order.
 * Progress is kept in shared counters: curMeasureProgress for measuring, curCutProgress for cuts
 * and folds, and curProgress for which arrMat stage sprite is visible. onToolDone counts finished
 * tools, and once all are done InitShow starts the final scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Level controller built on UIController. It reuses the base toolsPlate, toolsList, uiCanvas and
/// finished-tool bookkeeping.
/// </summary>
public class StudioController : UIController
{
    #region Tools
    /// <summary>
    /// Measuring tool, stretched from the start point to the end point of each MeasurePoint pair in
    /// turn.
    /// </summary>
    [Header("Tools")]
    public CollisionEnterTool tapelineTool;

    /// <summary>
    /// Locked tools start with canUse false in InitLevel and are unlocked by the previous tool's
    /// OnFinished.
    /// </summary>
    public CollisionEnterTool oneTableTool;
    public CollisionEnterTool fabricTool;

    public CollisionEnterTool tapeTool;
    public CollisionEnterTool scissorTool;

    public CollisionEnterTool needleTool;

    /// <summary>
    /// Pin box tool. pinRoot holds the loose pins shown while dragging, and lstPin shrinks as pins
    /// are placed; when it is empty the fabric step finishes.
    /// </summary>
    public CollisionEnterTool pinTool;
    public GameObject pinRoot;
    public List<Pin> lstPin;
    #endregion

    #region Common
    [Header("Common")]
    [SerializeField]
    ToolsPlate firstToolsPlate;
    [SerializeField]
    SecondTools secondTools;
    /// <summary>
    /// Counts table picks since the bar opened; praise audio plays when the count is a multiple of
    /// 3.
    /// </summary>
    int m_SoundTrigger = 0;
    /// <summary>
    /// One shared hint instance. It is created lazily wherever a hint is needed and destroyed as
    /// soon as the matching drag begins.
    /// </summary>
    FingerTips m_finger;
    #endregion

    #region Scenery
    [Header("Scenery")]
    [SerializeField]
    UIEffect npcController;
    [SerializeField]
    UIEffect oneTableController;
    /// <summary>
    /// One measuring target: a start and an end marker, each with the collider the tapeline must
    /// touch.
    /// </summary>
    [System.Serializable]
    class MeasurePoint
    {
        public SpriteRenderer startPoint;
        public Collider2D startCol;
        public SpriteRenderer endPoint;
        public Collider2D endCol;
    }
    [SerializeField]
    MeasurePoint[] arrMeasurePoints = null;
    [SerializeField]
    RectTransform rectTapeline;
    [SerializeField]
    SpriteRenderer oneTable;
    /// <summary>
    /// Full resource name is this prefix, a table index and ".png", e.g. index 2 gives
    /// "Level4/Scenery/OneTable/onetable_2.png".
    /// </summary>
    const string OneTablePath = "Level4/Scenery/OneTable/onetable_";
    [SerializeField]
    SpriteRenderer[] arrMat;
    int curProgress = 0;
    #endregion

    #region Prop
    [Header("Prop")]
    [SerializeField]
    Sprite[] arrPinSprite;

    [SerializeField]
    RectTransform rectTape;
    [SerializeField]
    List<TapePoint> lstTapePoint;

    [SerializeField]
    SpriteRenderer tapeIndicator;

    [SerializeField]
    Animator aniScissor;
    /// <summary>
    /// A cutting or sewing stroke: col is the zone that starts it and points is the path the tool
    /// then follows.
    /// </summary>
    [System.Serializable]
    class CutPath
    {
        public Collider2D col;
        public Transform[] points;
    }
    [SerializeField]
    CutPath[] cutPaths = null;
    [SerializeField]
    EventTriggerListener[] skirtFoldListener;

    [SerializeField]
    Spine.Unity.SkeletonAnimation needle;
    [SerializeField]
    CutPath[] seamPaths = null;

    /// <summary>
    /// Pins are faded out after the last seam, tape pieces after the last cut.
    /// </summary>
    [SerializeField]
    SpriteRenderer[] arrPinsRenderer;
    [SerializeField]
    SpriteRenderer[] arrTapeRenderer;
    #endregion

    #region Show
    [Header("Show")]
    [SerializeField]
    SpriteCollisionTriggerTool dressTool;
    [SerializeField]
    Spine.Unity.SkeletonAnimation girl1;
    /// <summary>
    /// Index of the current measuring pair; it equals arrMeasurePoints.Length once every pair is
    /// measured.
    /// </summary>
    int curMeasureProgress = 0;
    #endregion

    /// <summary>
    /// True while the tapeline is anchored at the current start point and being stretched toward
    /// the end point.
    /// </summary>
    bool isFixed = false;
    DataNoteView dataNoteView;
    /// <summary>
    /// Tape point the tape is anchored at, or null when no strip is in progress.
    /// </summary>
    TapePoint fixedTapePoint = null;
    /// <summary>
    /// Values 0 to 3 count finished cuts, 4 to 6 count finished folds, and 7 ends the scissor step.
    /// </summary>
    int curCutProgress = 0;

    protected override void Start()
    {
        // The scissor and needle animations are hidden and frozen here; they only play while a
        // tool follows a path.
        pinTool.gameObject.SetActive(false);

        aniScissor.gameObject.SetActive(false);
        aniScissor.speed = 0.0f;

        needle.state.TimeScale = 0.0f;
        needle.gameObject.SetActive(false);

        publicBtnListController.btnCheck.gameObject.SetActive(false);
        dressTool.GetComponent<Collider2D>().enabled = false;
        girl1.GetComponent<Collider2D>().enabled = false;

        // The story book opens only after preloading completes.
        PreLoadResourcesManager.Instance.StartPreLoad(() =>
       {
           showBook(GameData.Instance.CurrentLevelId, "Lv4/lv4story", 7.0f, 1.0f);
       });
    }

    /// <summary>
    /// Subscribes every tool's events and sets the initial locks. base.InitLevel is called last,
    /// after these handlers are in place.
    /// </summary>
    protected override void InitLevel()
    {
        tapelineTool.OnEnterZone += OnTapelineEnterZone;
        tapelineTool.OnDragStart += OnTapelineDragStart;
        tapelineTool.drag.OnTweenStartAction += OnTapelineDragEnd;
        tapelineTool.drag.OnDragAction += OnTapelineDrag;
        // Measuring done: the tape indicator is hidden, the tapeline can no longer be dragged, and
        // ChangeUI moves to the table scene.
        tapelineTool.OnFinished += (BaseTool tool) => 
        {
            showToolParticles(npcController.transform.position + Vector3.up * 1.2f);
            tapeIndicator.color = new Color(1, 1, 1, 0);
            tapelineTool.drag.enabled = false;
            StartCoroutine(ChangeUI());
        };

        oneTableTool.OnEnterZone += OnOneTableEnterZone;
        // Chosen table confirmed, which unlocks the fabric.
        oneTableTool.OnFinished += (BaseTool tool) =>
        {
            showToolParticles(oneTable.transform.position);
            tool.drag.enabled = false;
            tool.canUse = false;
            fabricTool.canUse = true;
        };
        fabricTool.canUse = false;
        fabricTool.OnEnterZone += OnFabricEnterZone;
        // Fabric finishes only after every pin is placed (see OnPinEnterZone). It shows the tape
        // indicator and unlocks the tape.
        fabricTool.OnFinished += (BaseTool tool) =>
        {
            showToolParticles(oneTable.transform.position);
            tapeIndicator.DOFade(1.0f, 0.5f);
            tool.canUse = false;
            tapeTool.canUse = true;
        };

        tapeTool.canUse = false;
        tapeTool.OnEnterZone += OnTapeEnterZone;
        tapeTool.OnDragStart += OnTapeDragStart;
        tapeTool.OnDragEnd += OnTapeDragEnd;
        tapeTool.drag.OnDragAction += OnTapeDrag;
        tapeTool.OnFinished += (BaseTool tool) =>
        {
            showToolParticles(oneTable.transform.position);
            tapeIndicator.color = new Color(1, 1, 1, 0);
            tool.canUse = false;
            scissorTool.canUse = true;

        };

        scissorTool.canUse = false;
        scissorTool.OnDragStart += OnScissorDragStart;
        scissorTool.OnDragEnd += OnScissorDragEnd;
        scissorTool.OnEnterZone += OnScissorEnterZone;
        scissorTool.OnFinished += (BaseTool tool) =>
        {
            showToolParticles(oneTable.transform.position);
            tool.canUse = false;
            needleTool.canUse = true;
        };

        needleTool.canUse = false;
        needleTool.OnDragStart += OnNeedleDragStart;
        needleTool.drag.OnTweenOverAction += OnNeedleDragEnd;
        needleTool.OnEnterZone += OnNeedleEnterZone;
        needleTool.OnFinished += (BaseTool tool) =>
        {
            showToolParticles(oneTable.transform.position);
            needleTool.drag.enabled = false;
        };

        base.InitLevel();
    }

    /// <summary>
    /// Measuring cannot start until the character's show animation ends, because InitTapeLine is
    /// hooked to OnShowEnd.
    /// </summary>
    public override void StartGame()
    {
        if (firstToolsPlate != null)
        {
            firstToolsPlate.OnPopTools += () =>
            {
                ShowUIButtonEffect();
            };
            firstToolsPlate.PopTools(0.5f);
        }

        if (npcController != null)
        {
            npcController.OnShowEnd += InitTapeLine;
            npcController.show();
        }
    }

    /// <summary>
    /// Finishes a tool after a delay. The null check covers a tool destroyed while waiting.
    /// </summary>
    IEnumerator delayFinish(BaseTool tool, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (tool != null)
        {
            tool.finishTool();
        }
    }

    /// <summary>
    /// Creates the data note popup under uiCanvas and wires its events. Each finished measurement
    /// hides its pair and advances curMeasureProgress, and OnSuccess finishes the tapeline.
    /// </summary>
    void InitTapeLine()
    {
        string path = "PopView/DataNoteView";
        GameObject go = Resources.Load<GameObject>(path);

        go = Instantiate(go);
        go.transform.SetParent(uiCanvas, false);
        dataNoteView = go.transform.GetComponent<DataNoteView>();

        // After each measurement is shown, the tapeline returns and the current pair is hidden
        // with its colliders disabled. When the last pair is done, the next return also disables
        // dragging.
        dataNoteView.OnShowDataEnd += () =>
        {
            tapelineTool.drag.BackPosition();
            if (curMeasureProgress >= arrMeasurePoints.Length)
            {
                return;
            }

            MeasurePoint mp = arrMeasurePoints[curMeasureProgress];
            mp.startPoint.DOFade(0.0f, 0.2f);
            mp.startCol.enabled = false;
            mp.endPoint.DOFade(0.0f, 0.2f);
            mp.endCol.enabled = false;

            if (++curMeasureProgress == arrMeasurePoints.Length)
            {
                tapelineTool.drag.OnTweenOverAction += (UGUIDrag drag) =>
                {
                    drag.enabled = false;
                };
            }
        };
        dataNoteView.OnSuccess += () =>
        {
            tapelineTool.finishTool();
        };
        dataNoteView.OnClose += () =>
        {
        };
        // On close the check button appears and the popup is destroyed; the field is cleared so
        // later handlers do not use a destroyed view.
        dataNoteView.OnCloseEnd += () =>
        {
            publicBtnListController.btnCheck.gameObject.SetActive(true);
            Destroy(dataNoteView.gameObject);
            dataNoteView = null;
        };
        dataNoteView.show(npcController.transform.position);
    }

    /// <summary>
    /// The start marker is shown only when not anchored; the end marker appears later, in
    /// OnTapelineEnterZone.
    /// </summary>
    void OnTapelineDragStart(CollisionEnterTool tool)
    {
        if(!isFixed)
        {
            var mp = arrMeasurePoints[curMeasureProgress];
            mp.startPoint.DOKill(false);
            mp.startPoint.DOFade(1.0f, 0.3f);
            mp.startCol.enabled = true;
        }

        tool.updateContainer();
        tool.showIndicators();
    }

    /// <summary>
    /// Hooked to the drag's return-tween start, so letting go always hides both markers, drops the
    /// anchor and collapses the tape to zero width.
    /// </summary>
    void OnTapelineDragEnd(UGUIDrag drag)
    {
        var mp = arrMeasurePoints[curMeasureProgress];
        mp.startPoint.DOKill(false);
        mp.startPoint.DOFade(0.0f, 0.3f);
        mp.startCol.enabled = false;
        mp.endPoint.DOKill(false);
        mp.endPoint.DOFade(0.0f, 0.3f);
        mp.endCol.enabled = false;

        isFixed = false;
        rectTapeline.sizeDelta = new Vector2(0, rectTapeline.sizeDelta.y);
    }

    /// <summary>
    /// While anchored, the tool is turned to face the start point and then rotated a further -90
    /// degrees about z. The tape width is set to the world distance divided by canvas scale times
    /// dragChangeScale. For example, 2 world units at scale 0.01 and dragChangeScale 1 give a width
    /// of 200.
    /// </summary>
    void OnTapelineDrag(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData data)
    {
        if(isFixed)
        {
            var startPoint = arrMeasurePoints[curMeasureProgress].startPoint.transform;
            Vector3 offset = startPoint.position - rectTapeline.position;
            tapelineTool.transform.LookAt(startPoint, Vector3.back);
            tapelineTool.transform.localEulerAngles += new Vector3(0, 0, -90);
            rectTapeline.sizeDelta = new Vector2(((Vector2)offset).magnitude / (uiCanvas.localScale.x * drag.dragChangeScale), rectTapeline.sizeDelta.y);
        }
    }

    /// <summary>
    /// First contact (not anchored) is the start collider: it is disabled, the end marker appears
    /// and the tool becomes anchored. Second contact is the end collider: the tool snaps onto it
    /// and the data for the current index is shown.
    /// </summary>
    void OnTapelineEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        if (!isFixed)
        {
            col.enabled = false;
            arrMeasurePoints[curMeasureProgress].endPoint.DOFade(1.0f, 0.3f);
            arrMeasurePoints[curMeasureProgress].endCol.enabled = true;
            StartCoroutine(UpdateTip(tool)); 
            isFixed = true;
        }
        else
        {
            tool.drag.enabled = false;
            tool.transform.DOMove(col.transform.position, 0.2f).OnComplete(() => 
            {
                dataNoteView.ShowData((DataNoteView.Data)curMeasureProgress);
                isFixed = false;
            });
        }
        AudioManager.Instance.PlaySoundEffect("UI/button36", 1.0f, 0.0f);
    }

    /// <summary>
    /// Indicators are removed and rebuilt one frame later, after the collider changes made in the
    /// same frame.
    /// </summary>
    IEnumerator UpdateTip(CollisionEnterTool tool)
    {
        tool.removeIndicators();
        yield return new WaitForEndOfFrame();
        tool.showIndicators();
    }

    /// <summary>
    /// Scene change after measuring: wait 1 s, the character leaves, the first plate hides and the
    /// main plate pops, then 1 s later the table appears.
    /// </summary>
    IEnumerator ChangeUI()
    {
        yield return new WaitForSeconds(1.0f);
        npcController.disAppear();

        if (firstToolsPlate != null)
        {
            firstToolsPlate.HideTools(0.0f);
        }

        if (toolsPlate != null)
        {
            toolsPlate.PopTools(1.5f);
        }

        yield return new WaitForSeconds(1.0f);
        oneTableController.show();
    }

    /// <summary>
    /// Reveals arrMat[curProgress] at full opacity and fades the previous stage. For example,
    /// curProgress 2 shows arrMat[2], fades arrMat[1] and becomes 3. Once every stage is shown,
    /// further calls do nothing.
    /// </summary>
    void ChangeProgress()
    {
        if(curProgress >= arrMat.Length)
        {
            return;
        }

        arrMat[curProgress].gameObject.SetActive(true);
        arrMat[curProgress].color = Color.white;
        if(curProgress > 0)
        {
            arrMat[curProgress - 1].DOFade(0.0f, 0.3f);
        }
        curProgress++;
    }

    /// <summary>
    /// Dropping the table tool loads table sprite 0. When it loads, the sprite fades in if
    /// transparent and the plate is swapped for the table choice bar.
    /// </summary>
    void OnOneTableEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        tool.drag.enabled = false;
        tool.drag.BackImmediate();

        StartCoroutine(LoadSpriteAndReplace(OneTablePath + 0 + ".png", oneTable, (Texture2D t) => 
        {
            if (oneTable.color.a < 1)
            {
                oneTable.DOFade(1.0f, 0.3f);
            }
            toolsPlate.HideTools(0.0f);
            ShowOneTableBar();
        }));
    }

    /// <summary>
    /// Each click tool's toolIndex is its order among the bar's children, and that index picks the
    /// table image in ChangeOneTable.
    /// </summary>
    void ShowOneTableBar()
    {
        string path = "SecondTool/OneTableTools";
        var target = secondTools.loadSecondTools(path);
        var loader = target.GetComponent<ToolsImageLoader>();
        loader.OnSelectItem += OnSelectOneTablePaster;

        var clickTools = target.GetComponentsInChildren<CollisionClickTool>();
        for (int i = 0; i < clickTools.Length; ++i)
        {
            var clickTool = clickTools[i];
            clickTool.toolIndex = i;
            clickTool.OnPastered += ChangeOneTable;
            clickTool.lockTool(MiniShopController.ShopType.Tools);
        }
        m_SoundTrigger = 0;
        secondTools.popTools();
    }

    /// <summary>
    /// Swaps the table image to the clicked choice. Praise plays on picks 1, 4, 7 and so on, since
    /// the counter starts at 0.
    /// </summary>
    void ChangeOneTable(CollisionClickTool tool)
    {
        var loader = secondTools.GetComponentInChildren<ToolsImageLoader>();
        if (loader != null)
        {
            loader.showSelectBtn();
        }
        StartCoroutine(LoadSpriteAndReplace(OneTablePath + tool.toolIndex + ".png", oneTable, null));

        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1.0f, 0.0f);
        if (m_SoundTrigger % 3 == 0)
        {
            string[] lstSound = new string[] { "UI/good_job", "UI/Nice", "UI/great" };
            string SoundStr = lstSound[Random.Range(0, lstSound.Length)];
            AudioManager.Instance.PlaySoundEffect(SoundStr, 1.0f, 0.0f);
        }
        m_SoundTrigger++;
    }

    /// <summary>
    /// Confirming the choice restores the plate, hides the bar and finishes oneTableTool after 1 s,
    /// which unlocks the fabric.
    /// </summary>
    void OnSelectOneTablePaster()
    {
        toolsPlate.PopTools(0.5f);
        secondTools.hideTools(0.0f, true);
        StartCoroutine(delayFinish(oneTableTool, 1.0f));
    }

    /// <summary>
    /// The fabric is laid down as the next stage, then the fabric tool is hidden and the pin box
    /// takes its place. Disabling the zone collider keeps this from running twice.
    /// </summary>
    void OnFabricEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        tool.drag.enabled = false;
        col.enabled = false;
        ChangeProgress();
        tool.drag.BackImmediate();
        tool.gameObject.SetActive(false);
        pinTool.gameObject.SetActive(true);
        pinTool.OnDragStart += OnPinToolDragStart;
        pinTool.OnDragEnd += OnPinToolDragEnd;
        pinTool.OnEnterZone += OnPinToolEnterZone;

        AudioManager.Instance.PlaySoundEffect("UI/Click", 1.0f, 0.0f);
        showToolParticles(col.bounds.center + Vector3.up);
    }

    /// <summary>
    /// During a drag the pin box icon is replaced by the loose pins under pinRoot.
    /// </summary>
    void OnPinToolDragStart(CollisionEnterTool tool)
    {
        tool.tool_default_Image.gameObject.SetActive(false);
        pinRoot.gameObject.SetActive(true);
    }

    void OnPinToolDragEnd(CollisionEnterTool tool)
    {
        tool.tool_default_Image.gameObject.SetActive(true);
        pinRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// The pin box is fixed at the zone and its sounds cleared, and every pin is enabled. After the
    /// box slides in (keeping its own z), pinRoot is moved onto the box's parent so the pins stay
    /// while the box can later leave. A hint is then shown from the first pin to its first target.
    /// </summary>
    void OnPinToolEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        tool.drag.enabled = false;
        tool.enabled = false;
        if (tool.clickToolSound != null)
        {
            tool.clickToolSound = null;
        }
        if (tool.startDragSound != null)
        {
            tool.startDragSound = null;
        }
        col.enabled = false;
        InitPins();

        tool.transform.DOMove(new Vector3(col.transform.position.x, col.transform.position.y, tool.transform.position.z), 0.2f)
            .OnComplete(()=>
            {
                foreach (var pin in lstPin)
                {
                    pin.updateContainer();
                }
                pinRoot.transform.SetParent(tool.transform.parent);

                if (m_finger == null)
                {
                    m_finger = FingerTips.Create();
                }
                m_finger.showTips(
                    lstPin[0].transform.position,
                    lstPin[0].colliders[0].transform.position,
                    1.0f,
                    -1
                    );
            });
    }

    /// <summary>
    /// Enables every pin and subscribes its handlers.
    /// </summary>
    void InitPins()
    {
        foreach (var pin in lstPin)
        {
            pin.drag.enabled = true;
            pin.enabled = true;
            pin.OnEnterZone += OnPinEnterZone;
            pin.OnDragStart += OnPinDragStart;
            pin.OnDragEnd += OnPinDragEnd;
        }
    }

    /// <summary>
    /// Removes the hint and makes this pin's targets pulse with endless yoyo fades.
    /// </summary>
    void OnPinDragStart(CollisionEnterTool tool)
    {
        if (m_finger != null)
        {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }

        for (int i = 0; i < tool.colliders.Length; i++)
        {
            tool.colliders[i].GetComponent<SpriteRenderer>().DOFade(1.0f, 0.5f)
                .SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Stops the pulsing. Only still-enabled targets are hidden, so a target already filled keeps
    /// its pin sprite.
    /// </summary>
    void OnPinDragEnd(CollisionEnterTool tool)
    {
        for (int i = 0; i < tool.colliders.Length; i++)
        {
            tool.colliders[i].GetComponent<SpriteRenderer>().DOKill(false);
            if (tool.colliders[i].enabled)
            {
                tool.colliders[i].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            }
        }
    }

    /// <summary>
    /// The target collider is disabled before OnPinDragEnd runs, so this target is kept visible and
    /// instead gets the pin's sprite faded in. Once the pin's icon fades out, the pin is removed
    /// and destroyed. When none remain, pinRoot goes back under the pin box, the box returns, and
    /// on arrival the fabric tool reappears and is finished.
    /// </summary>
    void OnPinEnterZone(Pin tool, Collider2D col)
    {
        tool.drag.enabled = false;
        if (tool.clickToolSound != null)
        {
            tool.clickToolSound = null;
        }
        if (tool.startDragSound != null)
        {
            tool.startDragSound = null;
        }
        col.enabled = false;
        OnPinDragEnd(tool);
        var render = col.GetComponent<SpriteRenderer>();
        render.DOKill(false);
        render.color = new Color(1, 1, 1, 0);
        render.sprite = arrPinSprite[tool.toolIndex];

        render.DOFade(1.0f, 0.3f);

        AudioManager.Instance.PlaySoundEffect("UI/Click", 1.0f, 0.0f);
        showStepParticles(col.bounds.center);
        tool.tool_default_Image.DOFade(0.0f, 0.3f).OnComplete(()=>
        {
            lstPin.Remove(tool);
            Destroy(tool.gameObject);
            foreach (var pin in lstPin)
            {
                pin.updateContainer();

            }
            if (lstPin.Count == 0)
            {
                pinRoot.transform.SetParent(pinTool.transform);
                pinTool.drag.OnTweenOverAction += (drag) =>
                {
                    pinTool.gameObject.SetActive(false);
                    fabricTool.gameObject.SetActive(true);
                    fabricTool.finishTool();
                };
                pinTool.drag.BackPosition();
            }
        });
    }

    /// <summary>
    /// Shows every remaining tape point as a target while dragging.
    /// </summary>
    void OnTapeDragStart(CollisionEnterTool tool)
    {
        foreach (var point in lstTapePoint)
        {
            point.ShowPoint(false);
        }
        tool.showIndicators();
    }

    /// <summary>
    /// Releasing the tape hides the points, drops any anchor and collapses the strip to zero
    /// height.
    /// </summary>
    void OnTapeDragEnd(CollisionEnterTool tool)
    {
        foreach (var point in lstTapePoint)
        {
            point.HidePoint(false);
        }
        fixedTapePoint = null;
        rectTape.sizeDelta = new Vector2(rectTape.sizeDelta.x, 0);
    }

    /// <summary>
    /// Same stretching as the tapeline but along height. Length is the world distance over canvas
    /// scale times dragChangeScale.
    /// </summary>
    void OnTapeDrag(UGUIDrag drag, UnityEngine.EventSystems.PointerEventData data)
    {
        if(fixedTapePoint != null)
        {
            Vector3 offset = fixedTapePoint.transform.position - rectTape.position;

            drag.transform.LookAt(fixedTapePoint.transform, Vector3.forward);

            rectTape.sizeDelta = new Vector2(rectTape.sizeDelta.x, ((Vector2)offset).magnitude / (uiCanvas.localScale.x * drag.dragChangeScale));
        }
    }

    /// <summary>
    /// The first point touched becomes the anchor and is the only one left shown. The second touch
    /// completes a strip between the two points via FinishTape, then the tool returns to its slot.
    /// </summary>
    void OnTapeEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        if (fixedTapePoint == null)
        {
            foreach (var point in lstTapePoint)
            {
                point.HidePoint(false);
            }
            TapePoint tp = col.GetComponent<TapePoint>();
            tp.ShowPoint(true);
            fixedTapePoint = tp;

            StartCoroutine(UpdateTip(tool));
        }
        else
        {
            tool.drag.enabled = false;

            if (tool.clickToolSound != null)
            {
                tool.clickToolSound = null;
            }
            if (tool.startDragSound != null)
            {
                tool.startDragSound = null;
            }
            rectTape.sizeDelta = new Vector2(rectTape.sizeDelta.x, 0);

            TapePoint tp = col.GetComponent<TapePoint>();
            // Removes whichever point FinishTape passes back, which shrinks the list of remaining
            // points.
            System.Action<TapePoint> action = (p) =>
            {
                lstTapePoint.Remove(p);
            };
            fixedTapePoint.FinishTape(tp, action);
            fixedTapePoint = null;
            GameObject eff_go = Instantiate(Resources.Load("18stepfinish")) as GameObject;

            eff_go.transform.position = tool.drag.dragTarget.position;
            tool.updateContainer();

            // Checked right after FinishTape; if nothing is left, the tool finishes once its
            // return tween ends.
            if (lstTapePoint.Count == 0)
            {
                tool.drag.OnTweenOverAction += (drag) =>
                {
                    tool.finishTool();
                };
            }
            tool.drag.BackPosition();
        }
        AudioManager.Instance.PlaySoundEffect("Lv4/AdhesiveTapeUnroll2", 1.0f, 0.0f);
    }

    /// <summary>
    /// While dragging, the scissor icon is replaced by the scissor animation.
    /// </summary>
    void OnScissorDragStart(CollisionEnterTool tool)
    {
        tool.tool_default_Image.gameObject.SetActive(false);
        aniScissor.gameObject.SetActive(true);
    }

    void OnScissorDragEnd(CollisionEnterTool tool)
    {
        tool.tool_default_Image.gameObject.SetActive(true);
        aniScissor.gameObject.SetActive(false);
    }

    /// <summary>
    /// The path is taken from cutPaths[curCutProgress], not from col. The tool snaps to the zone
    /// and then follows the points for 3 s linearly, with the animation and looping sound running.
    /// Each cut reveals the next stage, and after the fourth cut the tape pieces fade and the folds
    /// begin when the tool returns.
    /// </summary>
    void OnScissorEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        tool.drag.enabled = false;
        if (tool.clickToolSound != null)
        {
            tool.clickToolSound = null;
        }
        if (tool.startDragSound != null)
        {
            tool.startDragSound = null;
        }

        List<Vector3> path = new List<Vector3>();
        foreach (var point in cutPaths[curCutProgress].points)
        {
            path.Add(point.position);
        }

        cutPaths[curCutProgress].col.enabled = false;

        tool.transform.DOMove(col.transform.position, 0.2f).OnComplete(() =>
        {
            aniScissor.speed = 1f;
            var _guid = AudioManager.Instance.PlayMusic("Lv3/hairbrush", 1.0f, true, false);

            tool.transform.DOPath(path.ToArray(), 3.0f, PathType.Linear, PathMode.Full3D, 10, null)
            .SetLookAt(10f, Vector3.left, Vector3.forward)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                AudioManager.Instance.StopMusicByGUID(_guid);
                ChangeProgress();
                showStepParticles(tool.transform.position);

                // The pre-increment makes this true after the fourth cut, with curCutProgress at
                // 4. Otherwise only the next cut's zone is enabled.
                if (++curCutProgress > 3)
                {
                    for (int i = 0; i < arrTapeRenderer.Length; i++)
                    {
                        arrTapeRenderer[i].DOFade(0.0f, 0.5f);
                    }
                    tool.drag.OnTweenOverAction += (UGUIDrag drag) =>
                    {
                        drag.enabled = false;
                        ShowSkirtFold();
                    };
                }
                else
                {
                    cutPaths[curCutProgress].col.enabled = true;
                }
                // The animation is frozen and the icon restored before the tool returns to its
                // slot.
                aniScissor.speed = 0f;
                OnScissorDragEnd(tool);
                tool.drag.BackPosition();
            });
        });
    }

    /// <summary>
    /// Activates the fold handle for the current fold (curCutProgress 4 gives handle 0) and hints a
    /// top-to-bottom drag over it.
    /// </summary>
    void ShowSkirtFold()
    {
        if (m_finger == null)
        {
            m_finger = FingerTips.Create();
        }

        var seam = skirtFoldListener[curCutProgress - 4];
        seam.gameObject.SetActive(true);
        seam.OnDragging += FoldSkirt;

        m_finger.showTips(
            seam.transform.position + Vector3.up * 1.0f,
            seam.transform.position + Vector3.down * 1.0f,
            1.0f,
            -1
            );
    }

    /// <summary>
    /// Any drag on a handle completes that fold: the handle is hidden and the next stage is shown.
    /// After the third fold curCutProgress reaches 7 and the scissor tool finishes, which unlocks
    /// the needle; the guard ignores calls after that.
    /// </summary>
    void FoldSkirt(GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (m_finger != null)
        {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }

        if (curCutProgress > 6)
        {
            return;
        }

        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1.0f, 0.0f);
        go.SetActive(false);
        ChangeProgress();
        showStepParticles(go.transform.position);
        if (++curCutProgress > 6)
        {
            scissorTool.finishTool();
        }
        else
        {
            ShowSkirtFold();
        }
    }

    void OnNeedleDragStart(CollisionEnterTool tool)
    {
        tool.tool_default_Image.gameObject.SetActive(false);
        needle.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hooked to the return tween's end, so the needle icon comes back only after the tool is back
    /// in its slot.
    /// </summary>
    void OnNeedleDragEnd(UGUIDrag drag)
    {
        needleTool.tool_default_Image.gameObject.SetActive(true);
        needle.gameObject.SetActive(false);
    }

    void OnNeedleEnterZone(CollisionEnterTool tool, Collider2D col)
    {
        tool.drag.enabled = false;
        if (tool.clickToolSound != null)
        {
            tool.clickToolSound = null;
        }
        if (tool.startDragSound != null)
        {
            tool.startDragSound = null;
        }
        StartCoroutine(DoSeam(tool, col));
    }
    
    /// <summary>
    /// Sews every seam path in order without further input. For each one the tool snaps to its
    /// start zone, starts the needle animation and sound and builds the path, then follows it for 3
    /// s. The first seam reveals a stage. The last one fades the pins and sends the tool back,
    /// finishing it on arrival.
    /// </summary>
    IEnumerator DoSeam(CollisionEnterTool tool, Collider2D col)
    {
        List<Vector3> path = new List<Vector3>();
        string _guid = null;
        for (int i = 0; i < seamPaths.Length; i++)
        {
            // Stops any tween still running on the tool before the next move.
            tool.transform.DOKill(false);
            yield return tool.transform.DOMove(seamPaths[i].col.transform.position, 0.2f)
                .OnComplete(() =>
                {
                    needle.state.TimeScale = 1.0f;
                    _guid = AudioManager.Instance.PlayMusic("Lv4/NeedleScratch", 1.0f, true, false);
                    path.Clear();
                    foreach (var point in seamPaths[i].points)
                    {
                        path.Add(point.position);
                    }

                })
                .WaitForCompletion();

            yield return tool.transform.DOPath(path.ToArray(), 3.0f, PathType.Linear, PathMode.Full3D, 10, null)
            .SetLookAt(10f, Vector3.left, Vector3.forward)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                print(i);
                AudioManager.Instance.StopMusicByGUID(_guid);
                _guid = null;
                if (i == seamPaths.Length - 1)
                {
                    for (int j = 0; j < arrPinsRenderer.Length; j++)
                    {
                        arrPinsRenderer[j].DOFade(0.0f, 0.5f);
                    }
                    tool.drag.OnTweenOverAction += (UGUIDrag drag) =>
                    {
                        tool.finishTool();
                    };
                    tool.drag.BackPosition();
                }
                else if (i == 0)
                {
                    ChangeProgress();
                }
                needle.state.TimeScale = 0f;
            }).WaitForCompletion();
            showStepParticles(tool.transform.position);
            // A short pause between seams, after the step particles.
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Counts each tool from toolsList once, ignoring unknown or already finished tools. When every
    /// tool is done the plate is unblocked and the show begins.
    /// </summary>
    protected override void onToolDone(BaseTool tool)
    {
        bool inToolsList = false;
        foreach(var tools in toolsList)
        {
            for(int i = 0; i < tools.Length; i++)
            {
                if(tools[i] == tool)
                {
                    inToolsList = true;
                    break;
                }
            }
        }
        if(!inToolsList)
        {
            return;
        }

        string toolName = tool.toolName;
        if (isToolFinished(toolName))
        {
            return;
        }
        Debug.Log("toolDone-------------------->" + toolName);
        toolsFinishedDic[toolName] = true;
        toolsFinishedCount++;
        Debug.Log(toolsFinishedCount + " / " + toolsTotalCount);
        this.publicBtnListController.UpdateCheckList(toolName, true);
        if (toolsFinishedCount == toolsTotalCount)
        {
            toolsPlate.SetBlock(false);

            StartCoroutine(InitShow());
        }
    }

    /// <summary>
    /// Final scene: the plate hides, the table slides left and the character slides back in. Then
    /// the dress and character colliders are enabled, and a hint shows the drag from the dress to
    /// its first target.
    /// </summary>
    IEnumerator InitShow()
    {
        toolsPlate.HideTools(0.0f);
        yield return new WaitForSeconds(0.5f);
        oneTableController.transform.DOLocalMoveX(-1.53f, 0.5f).SetEase(Ease.Linear);
        npcController.gameObject.SetActive(true);
        npcController.transform.DOLocalMoveX(1.27f, 0.5f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.5f);
        dressTool.GetComponent<Collider2D>().enabled = true;
        girl1.GetComponent<Collider2D>().enabled = true;
        dressTool.onHover.AddListener(OnDressEnterZone);
        dressTool.onBeginDrag.AddListener(OnDressDragStart);
        if (m_finger == null)
        {
            m_finger = FingerTips.Create();
        }
        m_finger.showTips(dressTool.GetComponent<Collider2D>().bounds.center
            , dressTool.cols[0].bounds.center, 1.0f, -1);
    }

    /// <summary>
    /// Removes the hint and draws the dress at sorting order 10 while it is held.
    /// </summary>
    void OnDressDragStart()
    {
        if (m_finger != null)
        {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }
        dressTool.GetComponent<SpriteRenderer>().sortingOrder = 10;
    }

    void OnDressDragEnd()
    {
        dressTool.GetComponent<SpriteRenderer>().sortingOrder = 3;
    }

    /// <summary>
    /// The listener is removed so the drop is handled once. The last garment stage fades, the
    /// character loops animation2, and the level ends after 5.5 s.
    /// </summary>
    void OnDressEnterZone()
    {
        dressTool.drag.enabled = false;
        dressTool.onHover.RemoveListener(OnDressEnterZone);
        arrMat[arrMat.Length - 1].DOFade(0.0f, 0.3f);
        girl1.state.SetAnimation(0, "animation2", true);
        showToolParticles(npcController.transform.position + Vector3.up * 1.2f);
        AudioManager.Instance.PlaySoundEffect("Lv4/showevelyn", 1.0f, 0.0f);
        delayLevelDone(5.5f);
    }
}
