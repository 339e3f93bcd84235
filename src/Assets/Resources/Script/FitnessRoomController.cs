/*
 * Runs a fitness level in which the girl changes clothes at a locker and then plays three exercise
 * mini-games (treadmill, bicycle and dance), each in its own scene. Dropping the cloth on the zone
 * puts the uniform on and pops the tool plate. Pasting an exercise tool calls ChangScene, which
 * fades through black, and its ChangeEnd callback chains a tap prompt and a 3-2-1 countdown into a
 * Start method that wires step callbacks to the progress bar. When the bar reports finish, the
 * handler unhooks itself, fades back to the locker and calls finishTool on the tool. onToolDone
 * counts finished tools and, after the last one, switches to the story scene and plays the dialog.
 * The guid field is shared by the step callbacks and ChangScene so that only one feedback clip
 * plays at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins;

public class FitnessRoomController : UIController
{
    #region 变量   
    #region 组件
    [Header("Tool")]
    public SpriteCollisionTriggerTool clothTool;
    public CollisionClickTool treadmillTool;
    public CollisionClickTool bicycleTool;
    public CollisionClickTool pomponTool;

    [Header("Common")] 
    [SerializeField]
    private Image shadow; //切换场景时的黑色遮罩
    /// <summary>
    /// Icons in SceneType order: ShowSportIcon puts the icon at the scene's integer value in the
    /// middle and wraps the neighbours.
    /// </summary>
    [SerializeField]
	private Sprite[] arrSportIcon;
	[SerializeField]
	private SpriteRenderer leftSportIcon;
	[SerializeField]
	private SpriteRenderer middleSportIcon;
	[SerializeField]
	private SpriteRenderer rightSportIcon;
    [SerializeField]
    private SecondTools secondTools; //二级工具栏
	[SerializeField]
	private ProgressBar_Lv1 progressBar;
	/// <summary>
	/// Handle of the clip started by a step callback. Empty or null means nothing is playing, which
	/// is how the callbacks avoid starting a second clip and how ChangScene and a miss know whether
	/// there is a clip to stop.
	/// </summary>
	private string guid;
    [SerializeField]
    private TapBegin tapBegin;
    [SerializeField]
    private Go321 go321;

    private GameObject curScene;
    private GameObject curSceneUI;

    /// <summary>
    /// The integer values are also used as indexes into arrSportIcon through
    /// ShowSportIcon((int)type), so the member order matters.
    /// </summary>
    private enum SceneType
    {
        LockerScene,
        TreadmillScene,
        BicycleScene,
        PomponScene,
        StoryScene
    }

    #region 衣柜场景页面组件 
    [Header("LockerScene")]
    [SerializeField]
    private GameObject lockerScene;
    /// <summary>
    /// The value times two indexes arrCloth: the cloth sprite is at 2n and the reflection at 2n+1,
    /// so these three values use arrCloth[0] through arrCloth[5].
    /// </summary>
    private enum WearType
    {
        None,
        Uniform,
        SportsWear
    }
    [SerializeField]
    private SpriteRenderer cloth;
    [SerializeField]
    private SpriteRenderer clothReflection;
    [SerializeField]
    private Sprite[] arrCloth;
    [SerializeField]
    private UIEffect girlController_lockerScene;
    [SerializeField]
    private SkeletonAnimation girl_lockerScene;
    #endregion

    #region 跑步机场景组件 
    [Header("TreadmillScene")]
    [SerializeField]
    private GameObject treadmillScene;
    [SerializeField]
    private LeftRightBtn treadmillSceneUI;
    [SerializeField]
    private SkeletonAnimation girl_treadmillScene;
    [SerializeField]
    private GameObject particle_treadmillScene;
    /// <summary>
    /// Passed to progressBar.InitBar when the treadmill scene opens; each successful step calls
    /// UpdateBar once.
    /// </summary>
    private const int TreadmillStepNum = 30;
    #endregion

    #region 自行车场景组件 
    [Header("BicycleScene")]
    [SerializeField]
    private GameObject bicycleScene;
    [SerializeField]
    private LeftRightBtn bicycleSceneUI;
    [SerializeField]
    private SkeletonAnimation girl_bicycleScene;
    [SerializeField]
    private GameObject particle_bicycleScene;
    private const int BicycleStepNum = 30;
    #endregion

    #region 舞蹈场景组件 
    [Header("DanceScene")]
    [SerializeField]
    private GameObject pomponScene;
    [SerializeField]
    private DanceBtn pomponSceneUI; //舞蹈场景ui
    [SerializeField]
    private JumpCharacter girl_pomponScene;
    private const int DanceStepNum = 10;
    /// <summary>
    /// Hint finger, created for the locker start tip and destroyed on the first cloth drag or the
    /// first successful dance click.
    /// </summary>
    private FingerTips m_finger;
    #endregion

    #region ScortScene
    [Header("StoryScene")]
    [SerializeField]
    private GameObject storyScene;
    [SerializeField]
    private AudioClip storyBGM;
    [SerializeField]
	private Sprite haleyName;
    [SerializeField]
	private SkeletonAnimation girl_storyScene;
    #endregion

    #endregion
    #endregion

    #region ---初始化---

    //@Override
    protected override void Start()
	{
		// Scene value 0 is LockerScene, so the locker icon starts in the middle.
		ShowSportIcon(0);
		ShowWearAndShadow(WearType.SportsWear);
		curScene = lockerScene;
        curSceneUI = null;
        // The shadow starts transparent and hidden; ChangScene fades it to black and back to
        // clear.
        shadow.color = new Color(0, 0, 0, 0);
        shadow.gameObject.SetActive(false);

		// Scene objects are set up only after preloading completes, and only the locker scene is
		// left active.
		PreLoadResourcesManager.Instance.StartPreLoad(() =>
        {
			showBook(GameData.Instance.CurrentLevelId, "Lv1/lv1story", 8.5f);

			lockerScene.SetActive(true);
			treadmillScene.SetActive(false);
			treadmillSceneUI.gameObject.SetActive(false);
			bicycleScene.SetActive(false);
			bicycleSceneUI.gameObject.SetActive(false);
			pomponScene.SetActive(false);
			pomponSceneUI.gameObject.SetActive(false);
			storyScene.SetActive(false);
        });
	}

	protected override void InitLevel()
    {
        // Starting a drag hides the locker outfit and ending it restores sports wear, unless
        // OnClothEnterZone has already removed the end listener.
        clothTool.onBeginDrag.AddListener(OnClothDragBegin);
        clothTool.onEndDrag.AddListener(OnClothDragEnd);
        clothTool.onHover.AddListener(OnClothEnterZone);

        // Pasting each equipment tool opens its exercise scene.
        treadmillTool.OnPastered += OnTreadmillPastered;
        treadmillTool.OnFinished += tool =>
        {

        };

        bicycleTool.OnPastered += OnBicyclePastered;
        bicycleTool.OnFinished += tool =>
        {
 
        };

        pomponTool.OnPastered += OnPompomPastered;
        pomponTool.OnFinished += tool =>
        {
 
        };

        // This handler is added alongside TreadmillStep. A success starts a looping clip when none
        // is playing, and a miss, whether a wrong press or a LeftRightBtn timeout, stops it, so
        // the music lasts only while the player keeps the rhythm.
        treadmillSceneUI.Step += success =>
        {
            if (success)
            {
                if (string.IsNullOrEmpty(guid))
                {
                    guid = AudioManager.Instance.PlayMusic("Lv1/hannah13", 1f, true);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(guid))
                {
                    AudioManager.Instance.StopMusicByGUID(guid);
                    guid = null;
                }
            }
        };
	    bicycleSceneUI.Step += success =>
	    {
	        if (success)
	        {
	            if (string.IsNullOrEmpty(guid))
	            {
	                guid = AudioManager.Instance.PlayMusic("Lv1/hannah13", 1f, true);
	            }
	        }
	        else
	        {
	            if (!string.IsNullOrEmpty(guid))
	            {
	                AudioManager.Instance.StopMusicByGUID(guid);
	                guid = null;
	            }
	        }
	    };
        // A success plays one random non-looping voice clip. While that clip holds guid, later
        // successes stay silent, until DelayStopMusic clears guid when the clip ends.
        pomponSceneUI.Step += (go, success) =>
        {
            if (success)
            {
                if (string.IsNullOrEmpty(guid))
                {
                    string[] names = new[] {"UI/great", "UI/perfect", "UI/good_job", "UI/amazing", "Lv1/hannah15", "Lv1/hannah14"};
                    AudioClip clip = Resources.Load<AudioClip>(names[UnityEngine.Random.Range(0, names.Length)]);
                    guid = AudioManager.Instance.PlayMusic(clip, 1f);
                    StartCoroutine(DelayStopMusic(clip));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(guid))
                {
                    AudioManager.Instance.StopMusicByGUID(guid);
                    guid = null;
                }
            }
        };
		
		base.InitLevel();
    }

    /// <summary>
    /// Captures guid when the clip starts. After the clip's length it stops and clears guid only if
    /// guid still matches, so a guid already cleared by a miss or by ChangScene, or a newer clip,
    /// is left alone.
    /// </summary>
    private IEnumerator DelayStopMusic(AudioClip clip)
    {
        string clipGuid = guid;
        yield return new WaitForSeconds(clip.length);
        if (!string.IsNullOrEmpty(guid) && guid == clipGuid)
        {
            AudioManager.Instance.StopMusicByGUID(guid);
            guid = null;
        }
    }
    #endregion
    #region 初始化游戏内容
    //@Override
    public override void StartGame()
    {
        // The start hint is shown only after the locker girl's show animation ends.
        if (girlController_lockerScene != null)
        {
            girlController_lockerScene.OnShowEnd += ShowStartFinger;
            girlController_lockerScene.show();
        }
    }

    void ShowStartFinger()
    {
        if (m_finger == null)
        {
            m_finger = FingerTips.Create();   
        }
        m_finger.showTips(clothTool.transform.position + Vector3.up, girl_lockerScene.transform.position + Vector3.up, 1, -1);
    }

    #endregion

    #region 公用方法   

    /// <summary>
    /// Puts the icon at index in the middle and its neighbours on the sides, wrapping at both ends.
    /// For example, with 5 icons and index 0, the left slot shows icon 4 and the right slot icon 1.
    /// An out-of-range index leaves all three icons unchanged.
    /// </summary>
    private void ShowSportIcon(int index)
	{
        if (index < 0 || index >= arrSportIcon.Length)
		{
			return;
		}

        middleSportIcon.sprite = arrSportIcon[index];
        leftSportIcon.sprite = arrSportIcon[index - 1 < 0 ? arrSportIcon.Length - 1 : index - 1];
        rightSportIcon.sprite = arrSportIcon[index + 1 > arrSportIcon.Length-1 ? 0 : index + 1];     
    }

    private void ShowWearAndShadow(WearType type)
    {
        // For Uniform (1), the cloth gets arrCloth[2] and the reflection arrCloth[3].
        cloth.sprite = arrCloth[((int)type) * 2];
        clothReflection.sprite = arrCloth[((int)type) * 2 + 1];
    }
    #endregion

    #region 公共方法
    /// <summary>
    /// Fades the shadow to black over 0.3s after delay, swaps the active scene and UI objects, sets
    /// the progress bar and check button for the new scene, updates the icons, fades back over 0.3s
    /// and only then calls ChangeEnd. Any clip held in guid is stopped first, so feedback audio
    /// does not carry across scenes.
    /// </summary>
    IEnumerator ChangScene(SceneType type, float delay = 0, Action ChangeEnd = null)
    {
        if (!string.IsNullOrEmpty(guid))
        {
            AudioManager.Instance.StopMusicByGUID(guid);
            guid = null;
        }
        shadow.gameObject.SetActive(true);
        toolsPlate.SetBlock(false);

        // Nothing is swapped until the screen is fully black.
        yield return shadow.DOFade(1, 0.3f).SetDelay(delay).WaitForCompletion();

        if (curScene != null)
        {
            curScene.SetActive(false);
        }

        if (curSceneUI != null)
        {
            curSceneUI.SetActive(false);
        }

        // Exercise scenes hide the check button and show the progress bar sized for that exercise,
        // and the locker reverses both. The story scene changes neither.
        switch (type)
        {
            case SceneType.LockerScene:
            {
                curScene = lockerScene;
                curSceneUI = null;
                HideProgressBar();
                publicBtnListController.btnCheck.gameObject.SetActive(true);
                break;
            }
            case SceneType.TreadmillScene:
            {
                curScene = treadmillScene;
                curSceneUI = treadmillSceneUI.gameObject;
                ShowProgressBar(TreadmillStepNum);
                publicBtnListController.btnCheck.gameObject.SetActive(false);
                break;
            }
            case SceneType.BicycleScene:
            {
                curScene = bicycleScene;
                curSceneUI = bicycleSceneUI.gameObject;
                ShowProgressBar(BicycleStepNum);
                publicBtnListController.btnCheck.gameObject.SetActive(false);
                break;
            }
            case SceneType.PomponScene:
            {
                curScene = pomponScene;
                curSceneUI = pomponSceneUI.gameObject;
                ShowProgressBar(DanceStepNum);
                publicBtnListController.btnCheck.gameObject.SetActive(false);
                break;
            }
            case SceneType.StoryScene:
            {
                curScene = storyScene;
                curSceneUI = null;
                break;
            }
        }

        // For StoryScene the index may fall outside arrSportIcon, in which case ShowSportIcon
        // keeps the previous icons.
        ShowSportIcon((int)type);
        if (curScene != null)
        {
            curScene.SetActive(true);
        }
        if (curSceneUI != null)
        {
            curSceneUI.SetActive(true);
        }

        // OnComplete hides the shadow so it no longer covers the screen, and ChangeEnd runs only
        // after this fade has finished.
        yield return shadow.DOFade(0, 0.3f).OnComplete(() => { shadow.gameObject.SetActive(false); }).WaitForCompletion();
        if (ChangeEnd != null)
        {
            ChangeEnd();
        }
    }

    /// <summary>
    /// Swaps the main tool plate for the second-level toolbar and resets the progress bar to count
    /// steps.
    /// </summary>
    void ShowProgressBar(int count)
    {
        toolsPlate.HideTools();
        progressBar.InitBar(count);
        secondTools.popTools();
    }

    /// <summary>
    /// Reverses ShowProgressBar by hiding the second-level toolbar and popping the main tool plate
    /// back.
    /// </summary>
    void HideProgressBar()
    {
        secondTools.hideTools(0, false);
        toolsPlate.PopTools();
    }

    //通知父类，工具完成了
    protected override void onToolDone(BaseTool tool)
	{
		// Tools not found in toolsList, and tools already marked finished, return early, so each
		// tool is counted once.
		bool getIt = false;
		foreach (var tools in toolsList)
		{
			for (int j = 0; j < tools.Length; ++j)
			{
				if (tools[j] == tool)
				{
					getIt = true;
					break;
				}
			}
		}
		if (!getIt)
		{
			return;
		}
		string toolName = tool.toolName;
		if (isToolFinished(toolName))
		{
			return;
		}
		Debug.Log("toolDone-------------------->" + toolName);
		//标记工具完成
		toolsFinishedDic[toolName] = true;
		toolsFinishedCount++;
		Debug.Log(toolsFinishedCount + " / " + toolsTotalCount);

		publicBtnListController.UpdateCheckList(toolName, true);

		// After the last tool, a fade delayed by 3.5s leads to the story scene, and the dialog
		// starts once the fade has completed.
		if (toolsFinishedCount == toolsTotalCount)
		{
			toolsPlate.SetBlock(false);

			AudioManager.Instance.PlaySoundEffect("Lv1/aftersports");

			StartCoroutine(ChangScene(SceneType.StoryScene, 3.5f, () =>
			{
				StartCoroutine(PlayStoryAni());
			}));
		}
	}

	//剧情播放
	IEnumerator PlayStoryAni()
	{
        // Hides the tools and plays the story music without looping, then waits 1.5s before
        // queuing the dialog.
        toolsPlate.HideTools();
        AudioManager.Instance.PlayBgMusic(storyBGM, false);
		yield return new WaitForSeconds(1.5f);
		// The queue holds a spoken line, a door sound and a second spoken line. PlayStoryTalk
		// plays them in order and ends the level 0.5s after the last one.
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "I still can't believe Evelyn cheated with Jason behind my back. It's her locker; there's an envelope there...", "Lv1/haley1", null, haleyName, 1.2f, 6.2f));
		storyTalk.Add(new StoryAnimationTalk("Lv1/DoorLocker", 0, 0.5f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "What's this? I think it's my shoe! The shoe I wore on the rehearsal day before I fell to the floor and broke my leg. Why did she keep my shoe? I want to know the truth.", "Lv1/haley2", null, haleyName, 0, 11.8f));
		PlayStoryTalk(true, () =>
		{
            delayLevelDone(0.5f);
		});

        // Skip freezes the girl's animation and ends the level with the same 0.5s delay.
        ShowSkip(() =>
        {
            girl_storyScene.state.TimeScale = 0;
            delayLevelDone(0.5f);
        });

		// Clearing the tracks first makes the story animation start from its beginning on track 0
		// and play once.
		girl_storyScene.state.ClearTracks();
		girl_storyScene.state.SetAnimation(0, "animation", false);

	}
    #endregion

    #region 衣柜场景方法
    /// <summary>
    /// The first drag removes the start hint, and the locker cloth sprite is emptied while the
    /// cloth is dragged.
    /// </summary>
    private void OnClothDragBegin()
    {
        if (m_finger != null)
        {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }
        ShowWearAndShadow(WearType.None);
    }
    private void OnClothDragEnd()
    {
        ShowWearAndShadow(WearType.SportsWear);
    }

    /// <summary>
    /// Runs when the cloth reaches the zone: it pops the tool plate, starts the looping duifu
    /// animation, shows the uniform and destroys the cloth tool. The end-drag listener is removed
    /// before the destroy, so OnClothDragEnd can no longer switch the locker back to sports wear.
    /// </summary>
    private void OnClothEnterZone()
    {

        if (toolsPlate != null)
        {
            toolsPlate.OnPopTools += ShowUIButtonEffect;
            toolsPlate.PopTools();
        }
        //开始表演动画
        girl_lockerScene.state.SetAnimation(0, "duifu", true);
        ShowWearAndShadow(WearType.Uniform);
        clothTool.onEndDrag.RemoveListener(OnClothDragEnd);
        Destroy(clothTool.gameObject);
    }
    #endregion

    #region 跑步机场景方法
    /// <summary>
    /// Opens the treadmill scene, and ShowTreadmillTapBegin runs after the fade back to clear.
    /// </summary>
    private void OnTreadmillPastered(CollisionClickTool tool)
    {
        StartCoroutine(ChangScene(SceneType.TreadmillScene, 0, ShowTreadmillTapBegin));
    }

    /// <summary>
    /// Chains the tap prompt to the 3-2-1 countdown and the countdown's end to StartTreadmill.
    /// tapBegin and go321 are shared by all three exercises, which is why StartTreadmill unhooks
    /// both before another exercise hooks them again.
    /// </summary>
    void ShowTreadmillTapBegin()
    {
        tapBegin.OnTapBegin += go321.show321GO;
        go321.OnAnimationEnd += StartTreadmill;
        tapBegin.showTap();
    }

    /// <summary>
    /// InitLeftRightBtn adds TreadmillStep to Step and enables the first expected button.
    /// </summary>
    void StartTreadmill()
    {
        tapBegin.OnTapBegin -= go321.show321GO;
        go321.OnAnimationEnd -= StartTreadmill;
        progressBar.OnFinish += TreadmillFinish;
        treadmillSceneUI.InitLeftRightBtn(TreadmillStep);
    }

    /// <summary>
    /// A success advances the bar and switches from the idle daiji animation to the looping paobu
    /// animation with particles. A miss drops back to daiji without moving the bar. Animations
    /// change only at these transitions, so repeated calls do not restart them.
    /// </summary>
    private void TreadmillStep(bool isSuccess)
    {
        string state = girl_treadmillScene.state.GetCurrent(0).Animation.Name;
        if (isSuccess)
        {
            progressBar.UpdateBar();
            if (state.Equals("daiji"))
            {
                girl_treadmillScene.state.SetAnimation(0, "paobu", true);
                particle_treadmillScene.SetActive(true);
            }
        }
        else
        {
            if (state.Equals("paobu"))
            {
                girl_treadmillScene.state.SetAnimation(0, "daiji", true);
                particle_treadmillScene.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Unhooks from the bar and the buttons first, so later presses do not advance the bar. It then
    /// calls TreadmillStep(false) directly to put the girl back to idle and stop the particles.
    /// After 3s it fades to the locker and calls finishTool once that fade ends.
    /// </summary>
    private void TreadmillFinish()
    {
        progressBar.OnFinish -= TreadmillFinish;
        treadmillSceneUI.Step -= TreadmillStep;
        TreadmillStep(false);
        showToolParticles(curScene.transform.position);
        StartCoroutine(ChangScene(SceneType.LockerScene, 3, () =>
        {
            treadmillTool.finishTool();
        }));
    }


    #endregion

    #region 自行车场景方法
    /// <summary>
    /// Opens the bicycle scene, and ShowBicycleTapBegin runs after the fade back to clear.
    /// </summary>
    private void OnBicyclePastered(CollisionClickTool tool)
    {
        StartCoroutine(ChangScene(SceneType.BicycleScene, 0, ShowBicycleTapBegin));
    }

    /// <summary>
    /// Uses the same shared tap prompt and countdown as the treadmill, ending in StartBicycle.
    /// </summary>
    void ShowBicycleTapBegin()
    {
        tapBegin.OnTapBegin += go321.show321GO;
        go321.OnAnimationEnd += StartBicycle;
        tapBegin.showTap();
    }

    void StartBicycle()
    {
        tapBegin.OnTapBegin -= go321.show321GO;
        go321.OnAnimationEnd -= StartBicycle;
        progressBar.OnFinish += BicycleFinish;
        bicycleSceneUI.InitLeftRightBtn(BicycleStep);
    }

    /// <summary>
    /// Same rule as TreadmillStep, with qiche as the moving animation: a success advances the bar
    /// and starts qiche with particles, and a miss returns to daiji.
    /// </summary>
    private void BicycleStep(bool isSuccess)
    {
        string state = girl_bicycleScene.state.GetCurrent(0).Animation.Name;
        if (isSuccess)
        {
            progressBar.UpdateBar();
            if (state.Equals("daiji"))
            {
                girl_bicycleScene.state.SetAnimation(0, "qiche", true);
                particle_bicycleScene.SetActive(true);
            }
        }
        else
        {
            if (state.Equals("qiche"))
            {
                girl_bicycleScene.state.SetAnimation(0, "daiji", true);
                particle_bicycleScene.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Unhooks, resets the girl to idle, and after 3s returns to the locker before calling
    /// finishTool on the bicycle tool.
    /// </summary>
    private void BicycleFinish()
    {
        progressBar.OnFinish -= BicycleFinish;
        bicycleSceneUI.Step -= BicycleStep;
        BicycleStep(false);
        showToolParticles(curScene.transform.position);
        StartCoroutine(ChangScene(SceneType.LockerScene, 3, () =>
        {
            bicycleTool.finishTool();
        }));
    }

    #endregion

    #region 舞蹈场景方法
    /// <summary>
    /// Opens the dance scene, and ShowDanceTapBegin runs after the fade back to clear.
    /// </summary>
    private void OnPompomPastered(CollisionClickTool tool)
    {
        StartCoroutine(ChangScene(SceneType.PomponScene, 0, ShowDanceTapBegin));
    }

    void ShowDanceTapBegin()
    {
        tapBegin.OnTapBegin += go321.show321GO;
        go321.OnAnimationEnd += StartDance;
        tapBegin.showTap();
    }

    /// <summary>
    /// Unhooks the shared countdown, hooks DanceFinish to the bar and shows the dance buttons with
    /// OnDanceBtnClickAction as the handler.
    /// </summary>
    void StartDance()
    {
        tapBegin.OnTapBegin -= go321.show321GO;
        go321.OnAnimationEnd -= StartDance;
        progressBar.OnFinish += DanceFinish;
        pomponSceneUI.ShowDanceBtn(OnDanceBtnClickAction);
    }

    /// <summary>
    /// Failed clicks are ignored. A success removes any hint, plays the jump matching the clicked
    /// object's name (action1 to action3) and advances the bar. Any other name still advances the
    /// bar, just without a jump.
    /// </summary>
    private void OnDanceBtnClickAction(GameObject go, bool isSuccess)
	{
        if (!isSuccess)
        {
            return;
        }

        if (m_finger != null)
        {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }

        switch (go.name)
        {
            case "action1":
                girl_pomponScene.Jump(JumpCharacter.JumpAnimationName1);
                break;
            case "action2":
                girl_pomponScene.Jump(JumpCharacter.JumpAnimationName2);
                break;
            case "action3":
                girl_pomponScene.Jump(JumpCharacter.JumpAnimationName3);
                break;
        }
        progressBar.UpdateBar();
    }

    /// <summary>
    /// Unhooks, hides the dance buttons, and after 3s returns to the locker before calling
    /// finishTool on the pompon tool.
    /// </summary>
    private void DanceFinish()
    {
        progressBar.OnFinish -= DanceFinish;
        pomponSceneUI.Step -= OnDanceBtnClickAction;
        pomponSceneUI.HideDanceBtn();
        showToolParticles(curScene.transform.position);
        StartCoroutine(ChangScene(SceneType.LockerScene, 3, () =>
        {
            pomponTool.finishTool();
        }));
    }

    #endregion
}
