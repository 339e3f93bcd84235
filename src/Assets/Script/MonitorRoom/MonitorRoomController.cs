/*
 * Runs one level as a chain of phases: a start story, a soccer mini-game whose progress breaks
 * objects in the scene, a tool phase that repairs them, and an end story. Start resets the scene
 * and opens the level book after preloading; StartGame plays the start story, which fades into the
 * soccer game. FinishSoccerGame hands over to base.StartGame for the tools. The tools share the
 * base class's toolsFinishedCount and toolsTotalCount: the flashlight becomes usable only when one
 * tool remains, and the flashlight is completed through the CD tool. onToolDone counts each
 * finished tool once and starts the end story when every tool is done.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class MonitorRoomController : UIController {
    [Header("Tools")]
	public RubTool brushTool;
	public CollisionEnterTool glueTool;
    public BroomTool broomTool;
	public CollisionEnterTool bulbTool;
	public CollisionEnterTool flashlightTool;
	public SpriteCollisionTriggerTool CDTool;

    [Header("Common")]
    [SerializeField]
    private SecondTools secondTools;
    [SerializeField]
    private Image shadow;
    [SerializeField]
    private Transform sceneTrans;

    private FingerTips m_finger;

    [Header("StartStory")]
    [SerializeField]
    private SkeletonAnimation aniStartStory;
    [SerializeField]
    private Sprite haleyName;
    [SerializeField]
    private Sprite boyName;

    [Header("SoccerGame")]
    [SerializeField]
    private SoccerGame soccerGame;

    [Header("SceneObj")]
    [SerializeField]
    private GameObject chair;
	[SerializeField]
	private GameObject chair_broken;
		
	[SerializeField]
    private GameObject vase;
    [SerializeField]
    private GameObject[] vases_broken;
    [SerializeField]
    private SpriteRenderer lampLight;
    [SerializeField]
    private GameObject[] dusts;

    [Header("ToolsProp")]
    [SerializeField]
    private Transform dustpan;
    [SerializeField]
    private SpriteRenderer light;

    [Header("EndStory")]
    [SerializeField]
    private GameObject endStoryAni;
    [SerializeField]
    private SkeletonAnimation aniEndStory;
    [SerializeField]
    private SkeletonAnimation videotape;
    [SerializeField]
    private AudioClip endStoryBGM;

    protected override void Start() {
        endStoryAni.SetActive(false);

		// The light starts fully transparent; the flashlight zone pulses it in, and the first CD
		// drag makes it transparent again.
		light.color = new Color(1, 1, 1, 0);
		// The flashlight's trigger point stays hidden except while the flashlight is being
		// dragged.
		flashlightTool.drag.triggerPos.gameObject.SetActive(false);

		chair.SetActive(true);
		chair_broken.SetActive(false);

        vase.SetActive(true);
        for(int i = 0; i < vases_broken.Length; i++) {
            vases_broken[i].SetActive(false);
        }
        lampLight.color = Color.white;
        for(int i = 0; i < dusts.Length; i++) {
            dusts[i].SetActive(false);
        }

        publicBtnListController.btnCheck.SetActive(false);

        shadow.gameObject.SetActive(false);
        // The start animation is frozen here and only resumes when PlayStartStoryAni sets its time
        // scale back to 1.
        aniStartStory.state.TimeScale = 0;

        Vector2 pos = Native2dScreenUtil.GetScreenMiddleRight();
        // A zero duration places the dustpan at once, 3 units past the right screen edge, where
        // ShowDustpan slides it from and back to.
        dustpan.DOMoveX(pos.x + 3f, 0);

        // The level book is shown only in the preload callback, after preloading ends.
        PreLoadResourcesManager.Instance.StartPreLoad(() => { //开始数据预加载
            showBook(GameData.Instance.CurrentLevelId, "Lv2/lv2story", 6f, 1);
        });
    }

    /// <summary>
    /// Every tool sets toolsPlate.SetBlock(false) while it is in use and SetBlock(true) when it
    /// ends or finishes. Brush, glue, broom and bulb also call UnlockFlashlightTool when they
    /// finish, so each of them can be the one that unlocks the flashlight.
    /// </summary>
    protected override void InitLevel() {
        //初始化工具，添加事件监听
        brushTool.onToolStart.AddListener(OnBrushDragStart);
        brushTool.onToolEnd.AddListener(OnBrushDragEnd);
        brushTool.onToolStart.AddListener(() => { toolsPlate.SetBlock(false); });
        brushTool.onToolEnd.AddListener(() => { toolsPlate.SetBlock(true); });
        brushTool.OnRubSuccessEvent += OnBrushRubEnd;
        brushTool.OnFinished += (BaseTool tool) => {
            UnlockFlashlightTool();
            toolsPlate.SetBlock(true);
        };

        glueTool.onToolStart.AddListener(() => { toolsPlate.SetBlock(false); });
        glueTool.onToolEnd.AddListener(() => { toolsPlate.SetBlock(true); });
        glueTool.OnEnterZone += OnGlueEnterZoon;
        glueTool.OnFinished += (BaseTool tool) => {
            UnlockFlashlightTool();
            toolsPlate.SetBlock(true);
        };

        broomTool.onToolStart.AddListener(() => { toolsPlate.SetBlock(false); });
        broomTool.onToolEnd.AddListener(() => { toolsPlate.SetBlock(true); });
        broomTool.OnRubSuccessEvent += (RubTool tool, Collider2D col) => {
            toolsPlate.SetBlock(true);
        };
        broomTool.OnFinished += (BaseTool tool) => {
            UnlockFlashlightTool();
            toolsPlate.SetBlock(true);
        };

        bulbTool.onToolStart.AddListener(() => { toolsPlate.SetBlock(false); });
        bulbTool.onToolEnd.AddListener(() => { toolsPlate.SetBlock(true); });
        bulbTool.OnEnterZone += OnBulbEnterZoon;
        bulbTool.OnFinished += (BaseTool tool) => {
            UnlockFlashlightTool();
            toolsPlate.SetBlock(true);
        };
        
        // Both stay locked until later steps: the flashlight until UnlockFlashlightTool, and CD
        // dragging until DelayBack.
        flashlightTool.canUse = false;
        CDTool.drag.enabled = false;
        flashlightTool.onToolStart.AddListener(() => { toolsPlate.SetBlock(false); });
        flashlightTool.onToolEnd.AddListener(() => { toolsPlate.SetBlock(true); });
        flashlightTool.OnDragStart += tool => {
            flashlightTool.drag.triggerPos.gameObject.SetActive(true);
        };
        flashlightTool.OnDragEnd += tool => {
            flashlightTool.drag.triggerPos.gameObject.SetActive(false);
        };
        flashlightTool.OnEnterZone += OnFlashlightEnterZone;
        // Unlike the other tools, finishing the flashlight does not call UnlockFlashlightTool.
        flashlightTool.OnFinished += (BaseTool tool) => { toolsPlate.SetBlock(true); };

        // The listeners are attached before base.InitLevel runs.
        base.InitLevel();
    }

    public override void StartGame() {
        StartCoroutine(PlayStartStoryAni());
    }

    private IEnumerator PlayStartStoryAni() {
        aniStartStory.state.TimeScale = 1;

        toolsPlate.HideTools(0);

        yield return new WaitForSeconds(1.5f);
        // The talk lines are queued in storyTalk and played in order by PlayStoryTalk below.
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "Who is that?", "Lv2/boy1", null, boyName, 2.7f, 1.3f));
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "Hi, I am looking for Mr.Benz.", "Lv2/haley3", null, haleyName, 0, 2.5f));
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "It's Saturday, my dad is not here, I am in charge.", "Lv2/boy2", null, boyName, 0.5f, 3.5f));
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "Could you help me find a video clip?", "Lv2/haley4", null, haleyName, 0, 2.5f));
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "Win me if you want my help! Come on!", "Lv2/boy3", null, boyName, 0f, 2.5f));
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "Oh, come on~ You really want to play soccer with me here?", "Lv2/haley5", null, haleyName, 0f, 4f));
        // Finishing the talk and pressing skip run the same steps: the shadow fades in, the start
        // animation is hidden at full black, and the soccer game starts once the shadow has faded
        // out.
        PlayStoryTalk(true, () => {
            ShowShadow(StartStoryAniEnd, StartSoccerGame);
            publicBtnListController.HideSkip();
        });

        ShowSkip(() => {
            ShowShadow(StartStoryAniEnd, StartSoccerGame);
            publicBtnListController.HideSkip();
        });

        aniStartStory.state.SetAnimation(0, "animation", false);
    }

    private void StartStoryAniEnd() {
        aniStartStory.state.TimeScale = 0;
        aniStartStory.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Tools missing from toolsList are ignored, and tools already marked finished return early, so
    /// calling finishTool twice counts only once. For example, with toolsTotalCount 5, the fifth
    /// distinct tool blocks the plate and starts the end story.
    /// </summary>
    protected override void onToolDone(BaseTool tool) {
        bool hasFound = false;
        foreach (var group in toolsList) {
            for (int i = 0; i < group.Length; i++) {
                if (group[i] == tool) {
                    hasFound = true;
                    // This break only leaves the inner loop; the outer loop keeps scanning, but
                    // hasFound stays true.
                    break;
                }
            }
        }
        if (!hasFound) {
            return;
        }
        var toolName = tool.toolName;
        if (isToolFinished(toolName)) {
            return;
        }
        Debug.Log("toolDone-------------------->" + toolName);
        toolsFinishedDic[toolName] = true;
        toolsFinishedCount++;
        Debug.Log(toolsFinishedCount + " / " + toolsTotalCount);
        publicBtnListController.UpdateCheckList(toolName, true);
        if (toolsFinishedCount == toolsTotalCount) {
            toolsPlate.SetBlock(false);
            StartCoroutine(PlayEndStoryAni());
        }
    }

    /// <summary>
    /// Hides the tools and waits 1.5 s, then starts the end music and queues the talk. It then
    /// opens the videotape with "kaiqi". When that completes, "yunxing" loops and the end animation
    /// starts, and the tape freezes when that animation completes.
    /// </summary>
    private IEnumerator PlayEndStoryAni() {
        toolsPlate.HideTools(0);

        yield return new WaitForSeconds(1.5f);

        AudioManager.Instance.PlayBgMusic(endStoryBGM, false);

        storyTalk.Add(new StoryAnimationTalk("Lv2/cd1", 0, 1.5f));
        storyTalk.Add(new StoryAnimationTalk("Lv2/cd2", 0, 1.5f));
        storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "Oh my god, I can't believe this!", "Lv2/icantbelive", null, haleyName, 13, 3f));
        PlayStoryTalk(true, () => {
            videotape.state.TimeScale = 0;
            delayLevelDone(0.5f);
        });

        // Skipping freezes the end animation as well as the tape; normal completion freezes only
        // the tape.
        ShowSkip(() => {
            videotape.state.TimeScale = 0;
            aniEndStory.state.TimeScale = 0;
            delayLevelDone(0.5f);
        });

        videotape.state.SetAnimation(0, "kaiqi", false).Complete += (trackEntry) => {
            videotape.state.SetAnimation(0, "yunxing", true);
            endStoryAni.SetActive(true);
            var te = aniEndStory.state.SetAnimation(0, "animation", false);
            // The end animation starts 20 seconds into its track, not from the beginning.
            te.TrackTime = 20;
            te.Complete += _trackEntry => {
                videotape.state.TimeScale = 0;
            };
        };
    }

    public override void levelDone() {
        // The end animation is hidden before base.levelDone runs.
        endStoryAni.SetActive(false);
        base.levelDone();
    }
    
    #region 公共方法
    /// <summary>
    /// Fades the shadow in over 0.5 s and runs change at full black. It then fades out over 0.5 s,
    /// runs end and deactivates the shadow, so a call takes about 1 s. Either action may be null.
    /// </summary>
    private void ShowShadow(Action change, Action end) {
        shadow.gameObject.SetActive(true);
        shadow.DOFade(1, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
            if (change != null)
                change();
            shadow.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(() =>{
                if (end != null)
                    end();
                shadow.gameObject.SetActive(false);
            });
        });
    }

    private void SceneZoomIn() {
        // Killing the running tween first keeps a zoom-in and a zoom-out from fighting over the
        // scale.
        sceneTrans.DOKill();
        sceneTrans.DOScale(Vector3.one * 1.2f, 0.3f);
    }

    private void SceneZoomOut() {
        sceneTrans.DOKill();
        sceneTrans.DOScale(Vector3.one, 0.3f);
    }
    #endregion 公共方法

    #region 行星碰撞/双人颠球
    /// <summary>
    /// Progress and finish handlers are attached before the transition. The UI and NPC appear at
    /// full black, and play starts after the fade-out.
    /// </summary>
    private void StartSoccerGame() {
        soccerGame.OnProgressChange += SceneChange;
        soccerGame.OnGameFinish += FinishSoccerGame;
        ShowShadow(() => { soccerGame.ShowUIAndNpc(); }, () => { soccerGame.StartGame(); });
    }

    private void FinishSoccerGame() {
        // Both handlers are removed so that later soccer events no longer change the scene or
        // restart the tool phase.
        soccerGame.OnProgressChange -= SceneChange;
        soccerGame.OnGameFinish -= FinishSoccerGame;
        soccerGame.HideUIAndNpc();

        // The check button, hidden in Start, appears only once the tool phase begins.
        publicBtnListController.btnCheck.SetActive(true);
        base.StartGame();
    }
    /// <summary>
    /// Only progress values 3, 8, 13 and 15 change the scene; every other value does nothing. The
    /// guards make repeated values harmless: the vase and chair break only while their whole
    /// versions are active, and the lamp flickers only while its alpha is above 0.
    /// </summary>
    private void SceneChange(int curProgressNum) {
        switch (curProgressNum) {
            case 3: //破碎玻璃瓶：本质是修玻璃瓶碎片
                if (vase.activeInHierarchy) {
                    vase.SetActive(false);
                    for (int i = 0; i < vases_broken.Length; i++) {
                        vases_broken[i].SetActive(true);
                    }
                    AudioManager.Instance.PlaySoundEffect("Lv2/GlassShatter", 1f, 0);
                }
                break;
            case 8: //破碎木椅：修理木椅
				if (chair.activeInHierarchy) {
					chair.SetActive(false);
					chair_broken.SetActive(true);
					AudioManager.Instance.PlaySoundEffect("Lv2/GlassShatter", 1f, 0);
				}
                break;
            case 13: //灯泡闪烁：修理灯泡线路
                if (lampLight.color.a > 0) {
                    string guid = AudioManager.Instance.PlayMusic("Lv2/Welding", 1f, true);
                    // Three yoyo loops end on the 0.5 end of the fade; OnComplete then forces
                    // alpha to 0, so a later 13 skips the flicker. The looping welding sound is
                    // stopped through its guid.
                    lampLight.DOFade(0.5f, 0.2f).SetLoops(3, LoopType.Yoyo).OnComplete(() => {
                        lampLight.color = new Color(1, 1, 1, 0);
                        AudioManager.Instance.StopMusicByGUID(guid);
                    });
                }
                break;
            case 15: //灰尘：刷灰清理
                for (int i = 0; i < dusts.Length; i++) {
                    dusts[i].SetActive(true);
                }
                break;
        }
    }
    #endregion 行星碰撞/双人颠球

    #region 刷尘土
    private void OnBrushDragStart() {
        ShowDustpan(true);
        SceneZoomIn();
    }

    private void OnBrushDragEnd() {
        ShowDustpan(false);
        SceneZoomOut();
    }

    private void ShowDustpan(bool showState) {
        // Killing the tween stops a show slide and a hide slide from overlapping. Indicators
        // appear only after the dustpan reaches the center, but they are removed as soon as the
        // hide starts.
        dustpan.DOKill();
        if (showState) {
            Vector2 pos = Native2dScreenUtil.GetScreenCenter();
            dustpan.DOMoveX(pos.x, 0.5f).SetEase(Ease.OutBack).OnComplete(() => {
                brushTool.showIndicators();
            });
        }
        else {
            Vector2 pos = Native2dScreenUtil.GetScreenMiddleRight();
            dustpan.DOMoveX(pos.x + 3f, 0.5f).SetEase(Ease.OutBack);
            brushTool.removeIndicators();
        }
    }

    /// <summary>
    /// Only the Collider2D component is destroyed, so the dust sprite remains. It is parented under
    /// the dustpan, drawn one sorting order above it and slid to its origin. Destroy is deferred,
    /// so BrushRubCheck waits until the end of the frame before counting colliders.
    /// </summary>
    private void OnBrushRubEnd(RubTool tool, Collider2D col) {
        StartCoroutine(BrushRubCheck(tool));
        Transform dust = col.transform;
        Destroy(col);
        dust.SetParent(dustpan);
        dust.GetComponent<SpriteRenderer>().sortingOrder = dustpan.GetComponent<SpriteRenderer>().sortingOrder + 1;
        dust.DOLocalMove(Vector3.zero, 0.5f);
	}

	private IEnumerator BrushRubCheck(RubTool tool) {
		yield return new WaitForEndOfFrame();
		// Once no dust collider is left, the brush returns, particles play at the dustpan and the
		// tool finishes. OnBrushDragEnd then hides the dustpan and resets the zoom.
		if (CheckDustClear(tool)) {
			tool.drag.BackPosition();
			showToolParticles(dustpan.position);
            tool.finishTool();
            OnBrushDragEnd();
        }
	}

    private bool CheckDustClear(RubTool tool) {
        // GetComponentsInChildren skips inactive children by default, so dust objects that are
        // inactive do not count as remaining.
        var cols = tool.collidersContainer.GetComponentsInChildren<Collider2D>();
        return cols == null || cols.Length == 0;
    }
    #endregion 刷尘土

    #region 修理
    //胶带修椅子
    private void OnGlueEnterZoon(CollisionEnterTool tool, Collider2D col) {
        toolsPlate.SetBlock(false);
        Indicators.Instance.removeIndicators();

        tool.drag.enabled = false;
        Sequence sq = DOTween.Sequence();
        sq.Append(tool.transform.DOMove(col.bounds.center + Vector3.down * 0.1f, 0.2f).SetEase(Ease.Linear));
        sq.Append(tool.transform.DOMove(col.bounds.center + Vector3.down * 0.1f + Vector3.right * 0.5f, 0.5f).SetEase(Ease.Linear).SetLoops(4, LoopType.Yoyo));
        sq.OnComplete(() => {
            tool.drag.BackPosition();
            toolsPlate.SetBlock(true);
            ShowChairView(tool, col, col.bounds.center);
        }).Play();
    }
    private void ShowChairView(CollisionEnterTool tool, Collider2D col, Vector3 startPos) {
        string viewPath = "PopView/ChairView";
        // The prefab is loaded from Resources and parented with worldPositionStays false, so it
        // keeps its own UI layout under uiCanvas.
        GameObject go = Instantiate(Resources.Load<GameObject>(viewPath));
        go.transform.SetParent(uiCanvas, false);
        var view = go.transform.GetComponent<FixView>();
        // On success the chair is restored and the collider is disabled, so the glue cannot
        // trigger this zone again.
        view.OnSuccess += () => {
            if (!chair.activeInHierarchy) {
                chair.SetActive(true);
                chair_broken.SetActive(false);
            }
            col.enabled = false;
            tool.finishTool();
        };
        view.OnClose += () => {
        };
        // When closing finishes, the tool is shown, snapped back and the view destroyed, whether
        // or not the repair succeeded.
        view.OnCloseEnd += () => {
            tool.gameObject.SetActive(true);
            tool.drag.BackImmediate();
            Destroy(view.gameObject);
        };
        view.show(startPos);
    }

    //烧焊修理灯泡线路
    private void OnBulbEnterZoon(CollisionEnterTool tool, Collider2D col) {
        // The bulb stays hidden while its wire view is open; OnCloseEnd shows it again and snaps
        // it back.
        tool.gameObject.SetActive(false);
        string viewPath = "PopView/CarWireView";
        GameObject go = Instantiate(Resources.Load<GameObject>(viewPath));
        go.transform.SetParent(uiCanvas, false);
        var view = go.transform.GetComponent<CarWireView>();
        view.OnSuccess += () => {
            showToolParticles(lampLight.transform.position);
            // This restores the lamp to full alpha, undoing the blackout from soccer progress 13.
            lampLight.DOFade(1f, 0.5f);
            col.enabled = false;
            tool.finishTool();
        };
        view.OnClose += () => {
        };
        view.OnCloseEnd += () => {
            tool.gameObject.SetActive(true);
            tool.drag.BackImmediate();
            Destroy(view.gameObject);
        };
        view.show(col.bounds.center);
    }
    #endregion 修理

    #region 手电筒
    /// <summary>
    /// The flashlight unlocks when exactly one tool is still unfinished; for example, with
    /// toolsTotalCount 5 it unlocks once toolsFinishedCount is 4.
    /// </summary>
    private void UnlockFlashlightTool() {
        if (toolsFinishedCount == toolsTotalCount - 1) {
            flashlightTool.canUse = true;
        }
    }

    private void OnFlashlightEnterZone(CollisionEnterTool tool, Collider2D col) {
        // Both the drag and the tool are disabled so the zone cannot fire again. The light then
        // pulses with infinite yoyo loops (-1) until OnCDDragStart kills that tween.
        tool.drag.enabled = false;
        tool.enabled = false;
        tool.transform.DOMove(col.bounds.center + new Vector3(0.5f, 0.5f), 0.5f);
        light.DOFade(1, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        AudioManager.Instance.PlaySoundEffect("Lv2/itsthisone", 1f, 0);

        StartCoroutine(DelayBack(tool));
    }

    private IEnumerator DelayBack(CollisionEnterTool tool) {
        yield return new WaitForSeconds(2f);
        tool.drag.triggerPos.gameObject.SetActive(false);
        // The callback leaves the flashlight's drag disabled once its return tween ends.
        tool.drag.OnTweenOverAction += (drag) => {
            drag.enabled = false;
        };
        tool.drag.BackPosition();
        // The CD only becomes draggable after the flashlight has returned, and a finger hint
        // points from the CD to its first collider.
        CDTool.drag.enabled = true;
        CDTool.onBeginDrag.AddListener(OnCDDragStart);
        CDTool.onHover.AddListener(OnCDEnterZone);

        // The hint object is created at most once and is destroyed when the CD is first dragged.
        if (m_finger == null) {
            m_finger = FingerTips.Create();
        }
        m_finger.showTips(CDTool.transform.position, CDTool.cols[0].bounds.center, 1f);
    }

    private void OnCDDragStart() {
        // Stops the endless pulse and leaves the light transparent.
        light.DOKill();
        light.color = new Color(1, 1, 1, 0);

        if (m_finger != null) {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }
    }

    private void OnCDEnterZone() {
        // Removing its own listener makes this run only once. After the CD fades over 0.3 s,
        // finishing the flashlight sends it through the normal tool-completion count.
        CDTool.onHover.RemoveListener(OnCDEnterZone);

        CDTool.drag.enabled = false;
        CDTool.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).OnComplete(() => {
            flashlightTool.finishTool();
        });

        AudioManager.Instance.PlaySoundEffect("UI/Click", 1f, 0);
    }
    #endregion 手电筒
}
