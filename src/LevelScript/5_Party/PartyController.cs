/*
 * Runs a level where the player drags five tools onto the scene and then watches a scripted
 * dialogue with animated characters. InitLevel wires every tool's start, end and finish to the
 * tools plate's block flag and sends each zone entry to its own handler. The LED, decoration and
 * beam handlers open a picker bar whose items restyle part of the scenery, while the cake and logo
 * handlers open pop-up views. onToolDone counts each listed tool once, and when the count reaches
 * the total, PlayStoryAni queues the talk lines and steps the character animations on fixed waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;

public class PartyController : UIController
{

	[Header("Tools")]
	public CollisionEnterTool ledTool;
	public CollisionEnterTool cakeTool;
	public CollisionEnterTool decorationTool;
	public CollisionEnterTool logoTool;
	public CollisionEnterTool beamTool;

	[Header("Common")]
	[SerializeField]
	private SecondTools secondTools;

	/// <summary>
	/// Counts picks in the picker bar that is currently open. Each bar setup resets it to 0, so the
	/// first, fourth, seventh and later picks also play a praise sound.
	/// </summary>
	private int m_SoundTrigger;
	private FingerTips m_finger;

	[Header("Scenery")]
	[SerializeField]
	private Transform gameLayer;

	[SerializeField]
	private SpriteRenderer led;
	/// <summary>
	/// The picked item's index and ".png" are appended to this prefix, so index 2 loads led_2.png
	/// from this folder. DecorationPath and LogoPath are built the same way.
	/// </summary>
	private const string LedPath = "Level5/Scenery/LED/led_";

	[SerializeField]
	private SpriteRenderer decoration;
	private const string DecorationPath = "Level5/Scenery/Decoration/decoration_";

	[SerializeField]
	private SpriteRenderer logo;
	private const string LogoPath = "Level5/Scenery/Logo/logo_";

	[SerializeField]
	private BeamZone beamZone;

	[SerializeField]
	private Transform cakeContainer;

	[Header("Story")]
	[SerializeField]
	private UIEffect storyController;

	[SerializeField]
	private SkeletonAnimation haley;

	[SerializeField]
	private SkeletonAnimation evelyn;

	[SerializeField]
	private SkeletonAnimation jason;

	[SerializeField]
	private Sprite haleyName;

	[SerializeField]
	private Sprite evelynName;

	[SerializeField]
	private Sprite jasonName;

	[SerializeField]
	private AudioClip storyBGM;

	/// <summary>
	/// Holds every Collider2D found under gameLayer when CloseCols ran. ResumeCols enables each of
	/// them again and then empties the list.
	/// </summary>
	private List<Collider2D> lstEnableCol = new List<Collider2D>();


	/// <summary>
	/// The decoration starts fully transparent and is faded in by OnDecorationEnterZone. The story
	/// book is shown only from the preload callback, so it waits for preloading to report done.
	/// </summary>
	protected override void Start()
	{
		//特殊处理装饰条幅透明度为0
		decoration.color = new Color(1f, 1f, 1f, 0f);

		PreLoadResourcesManager.Instance.StartPreLoad(() =>
		{
			showBook(GameData.Instance.CurrentLevelId, "Lv5/lv5story", 10f, 1f);
		});
	}

	/// <summary>
	/// All five tools get the same wiring: SetBlock(false) when a drag starts and SetBlock(true)
	/// when it ends or the tool finishes. The handlers are attached before base.InitLevel runs.
	/// </summary>
	protected override void InitLevel()
	{
		ledTool.onToolStart.AddListener(() =>
		{
			toolsPlate.SetBlock(false);
		});
		ledTool.onToolEnd.AddListener(() =>
		{
			toolsPlate.SetBlock(true);
		});
		ledTool.OnEnterZone += OnLedEnterZone;
		ledTool.OnFinished += (tool) =>
		{
			toolsPlate.SetBlock(true);
		};

		cakeTool.onToolStart.AddListener(() =>
		{
			toolsPlate.SetBlock(false);
		});
		cakeTool.onToolEnd.AddListener(() =>
		{
			toolsPlate.SetBlock(true);
		});
		cakeTool.OnEnterZone += OnCakeEnterZone;
		cakeTool.OnFinished += (tool) =>
		{
			// The cake, decoration, logo and beam finish handlers play particles at the spot they
			// changed. The LED finish handler only resets the plate.
			showToolParticles(cakeContainer.position);
			toolsPlate.SetBlock(true);
		};

		decorationTool.onToolStart.AddListener(() =>
		{
			toolsPlate.SetBlock(false);
		});
		decorationTool.onToolEnd.AddListener(() =>
		{
			toolsPlate.SetBlock(true);
		});
		decorationTool.OnEnterZone += OnDecorationEnterZone;
		decorationTool.OnFinished += (tool) =>
		{
			showToolParticles(decoration.transform.position);
			toolsPlate.SetBlock(true);
		};

		logoTool.onToolStart.AddListener(() =>
		{
			toolsPlate.SetBlock(false);
		});
		logoTool.onToolEnd.AddListener(() =>
		{
			toolsPlate.SetBlock(true);
		});
		logoTool.OnEnterZone += OnLogoEnterZone;
		logoTool.OnFinished += (tool) =>
		{
			showToolParticles(logo.transform.position);
			toolsPlate.SetBlock(true);
		};

		beamTool.onToolStart.AddListener(() =>
		{
			toolsPlate.SetBlock(false);
		});
		beamTool.onToolEnd.AddListener(() =>
		{
			toolsPlate.SetBlock(true);
		});
		beamTool.OnEnterZone += OnBeamEnterZone;
		beamTool.OnFinished += (tool) =>
		{
			showToolParticles(beamZone.transform.position);
			toolsPlate.SetBlock(true);
		};

		base.InitLevel();
	}

	/// <summary>
	/// The null test uses Unity's overloaded equality, so a tool object destroyed during the wait
	/// is skipped instead of being finished.
	/// </summary>
	private IEnumerator delayFinish(BaseTool tool, float delay)
	{
		yield return new WaitForSeconds(delay);
		if (tool != null)
		{
			tool.finishTool();
		}
	}

	/// <summary>
	/// Switches off the scene's colliders while the cake pop-up is open. The list is cleared first,
	/// so it holds only the colliders from this call.
	/// </summary>
	private void CloseCols()
	{
		lstEnableCol.Clear();
		Collider2D[] cols = gameLayer.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D c in cols)
		{
			lstEnableCol.Add(c);
			c.enabled = false;
		}
	}

	private void ResumeCols()
	{
		foreach (Collider2D c in lstEnableCol)
		{
			c.enabled = true;
		}
		lstEnableCol.Clear();
	}

	/// <summary>
	/// Returns early for tools not in any toolsList group and for tools already marked finished, so
	/// a repeated finish counts only once. Example: if toolsTotalCount is 5, the fifth distinct
	/// tool makes the counts equal and starts the story.
	/// </summary>
	protected override void onToolDone(BaseTool tool)
	{
		bool inToolsList = false;
		foreach (BaseTool[] ts in toolsList)
		{
			for (int i = 0; i < ts.Length; i++)
			{
				if (ts[i] == tool)
				{
					inToolsList = true;
					break;
				}
			}
		}
		if (!inToolsList)
		{
			return;
		}

		String toolName = tool.toolName;
		if (isToolFinished(toolName))
		{
			return;
		}

		Debug.Log("toolDone-------------------->" + toolName);
		toolsFinishedDic[toolName] = true;
		toolsFinishedCount++;
		Debug.Log(toolsFinishedCount + " / " + toolsTotalCount);
		publicBtnListController.UpdateCheckList(toolName, true);
		if (toolsFinishedCount == toolsTotalCount)
		{
			toolsPlate.SetBlock(false);
			StartCoroutine(PlayStoryAni());
		}
	}

	/// <summary>
	/// Queues the talk lines and, alongside them, drives the three skeletons on track 0. Most waits
	/// match a talk's last argument: the first line carries 5f and is followed by
	/// WaitForSeconds(5f). Changing a line's timing therefore means changing its matching wait as
	/// well.
	/// </summary>
	private IEnumerator PlayStoryAni()
	{
		// Animations run only during the story. The TimeScale is set back to 0 at the end and in
		// both finish callbacks.
		haley.state.TimeScale = 1;
		evelyn.state.TimeScale = 1;
		jason.state.TimeScale = 1;
		toolsPlate.HideTools(0);
		yield return new WaitForSeconds(1.5f);
		AudioManager.Instance.PlayBgMusic(storyBGM,false);
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "I dare you to go to the balcony and yell \"Evelyn is the love of my life.\"", "Lv5/evelyn1", null, evelynName, 0.5f, 5f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "haha~", "Lv5/jason1", null, jasonName, 0f, 1.6f));
		storyTalk.Add(new StoryAnimationTalk("Lv5/door", 0f, 1.3f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "You guys use the L word so quickly.", "Lv5/haley6", null, haleyName, 0f, 2.7f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "Haley, why are you here?", "Lv5/evelyn2", null, evelynName, 0f, 2.5f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "Today is Jason's birthday, I am here to celebrate with your guys. You are playing TRUTH or DARE, right? Count me in.", "Lv5/haley7", null, haleyName, 0f, 6.7f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "Did you change your hairstyle? It's so fresh.", "Lv5/jason2", null, jasonName, 0f, 3.5f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "Evelyn, I want to play with you. I dare you to tell Jason how you framed me.", "Lv5/haley8", null, haleyName, 0f, 6.8f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "......", null, null, evelynName, 0f, 1f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "This is the evidence. You damaged my shoes and caused my injury intentionally. Your plan was to take my place in the cheerleader team and hit on Jason behind my back, right? It's a shame that you forgot that there's camera outside the locker room.", "Lv5/haley9", null, haleyName, 0f, 14f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "And I should really congratulate you for finding this lovely kind girlfriend, Jason.", "Lv5/haley10", null, haleyName, 0f, 5f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Left, "Haley, don't go. I can explain, she is not my girlfriend yet. I am so wrong in this. Please forgive me, I love you.", "Lv5/jason3", null, jasonName, 0f, 9f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "It is enough. I have already broken up with you.", "Lv5/haley11", null, haleyName, 0.5f, 4f));
		storyTalk.Add(new StoryAnimationTalk(StoryAnimationTalk.Side.Right, "Evelyn, I will get my place back on the cheerleader’s team. I will not let you win. And no, I will not frame you, I am not like you. Wish you two have a happy ending.", "Lv5/haley12", null, haleyName, 0.5f, 11f));
		// The natural end of the talk and the skip button do the same thing: hide skip, freeze the
		// skeletons and end the level after 0.5 s.
		PlayStoryTalk(true, () =>
		{
			publicBtnListController.HideSkip();
			haley.state.TimeScale = 0;
			evelyn.state.TimeScale = 0;
			jason.state.TimeScale = 0;
			delayLevelDone(0.5f);
		});
		ShowSkip(() =>
		{
			publicBtnListController.HideSkip();
			haley.state.TimeScale = 0;
			evelyn.state.TimeScale = 0;
			jason.state.TimeScale = 0;
			delayLevelDone(0.5f);
		});
		storyController.show();
		yield return new WaitForSeconds(0.5f);
		// Each step clears track 0 before setting that step's clip. Looping clips are idle poses
		// that hold until the next step replaces them.
		evelyn.state.ClearTrack(0);
		jason.state.ClearTrack(0);
		haley.state.ClearTrack(0);
		evelyn.state.SetAnimation(0, "1_evelyn_1", false);
		jason.state.SetAnimation(0, "0_standby", true);
		haley.state.SetAnimation(0, "0_standby", true);
		yield return new WaitForSeconds(5f);
		evelyn.state.ClearTrack(0);
		jason.state.ClearTrack(0);
		evelyn.state.SetAnimation(0, "1_standby", true);
		jason.state.SetAnimation(0, "1_jason_1", false);
		yield return new WaitForSeconds(1.6f);
		evelyn.state.ClearTrack(0);
		jason.state.ClearTrack(0);
		haley.state.ClearTrack(0);
		evelyn.state.SetAnimation(0, "2_1_get_in", false);
		jason.state.SetAnimation(0, "2_get_in", false);
		haley.state.SetAnimation(0, "1_get_in", false);
		yield return new WaitForSeconds(1.3f);
		evelyn.state.ClearTrack(0);
		jason.state.ClearTrack(0);
		haley.state.ClearTrack(0);
		evelyn.state.SetAnimation(0, "2_2_standby", true);
		jason.state.SetAnimation(0, "2_standby", true);
		haley.state.SetAnimation(0, "2_haley_6", false);
		yield return new WaitForSeconds(2.7f);
		evelyn.state.ClearTrack(0);
		haley.state.ClearTrack(0);
		evelyn.state.SetAnimation(0, "3_evelyn_2", false);
		haley.state.SetAnimation(0, "3_standby", true);
		yield return new WaitForSeconds(2.5f);
		evelyn.state.SetAnimation(0, "2_2_standby", true);
		haley.state.SetAnimation(0, "4_haley_7", false);
		yield return new WaitForSeconds(6.9f);
		jason.state.SetAnimation(0, "3_jason_2", false);
		haley.state.SetAnimation(0, "3_standby", true);
		yield return new WaitForSeconds(3.5f);
		evelyn.state.ClearTrack(0);
		jason.state.ClearTrack(0);
		haley.state.ClearTrack(0);
		evelyn.state.SetAnimation(0, "5_fear", false);
		jason.state.SetAnimation(0, "4_1", false);
		haley.state.SetAnimation(0, "5_haley_8", false);
		yield return new WaitForSeconds(7.3f);
		evelyn.state.ClearTrack(0);
		jason.state.ClearTrack(0);
		haley.state.ClearTrack(0);
		evelyn.state.SetAnimation(0, "6_fear_standby", true);
		jason.state.SetAnimation(0, "4_2_standby", true);
		haley.state.SetAnimation(0, "6_haley_9", false);
		yield return new WaitForSeconds(14.3f);
		haley.state.ClearTrack(0);
		haley.state.SetAnimation(0, "7_haley_10", false);
		yield return new WaitForSeconds(5.4f);
		jason.state.ClearTrack(0);
		haley.state.ClearTrack(0);
		jason.state.SetAnimation(0, "5_jason_3", false);
		haley.state.SetAnimation(0, "8_haley_standby", true);
		yield return new WaitForSeconds(9.1f);
		haley.state.ClearTrack(0);
		jason.state.SetAnimation(0, "6_standby", true);
		haley.state.SetAnimation(0, "9_haley_11", false);
		yield return new WaitForSeconds(3.9f);
		haley.state.ClearTrack(0);
		haley.state.SetAnimation(0, "10_haley_12", false);
		yield return new WaitForSeconds(12.5f);
		haley.state.TimeScale = 0;
		evelyn.state.TimeScale = 0;
		jason.state.TimeScale = 0;
	}

	/// <summary>
	/// The tool goes back to its slot at once and the main plate is hidden. The LED tool is
	/// finished only later, in OnSelectLEDPaster, after a pick is confirmed.
	/// </summary>
	private void OnLedEnterZone(CollisionEnterTool tool, Collider2D col)
	{
		tool.drag.enabled = false;
		tool.drag.BackImmediate();
		toolsPlate.HideTools(0);
		ShowLedBar();
	}

	/// <summary>
	/// Numbers the picker's clickable items by child order, so an item's toolIndex picks
	/// led_&lt;index&gt;.png in ChangeLed. Each item is also passed to lockTool with the Tools shop
	/// type.
	/// </summary>
	private void ShowLedBar()
	{
		string path = "SecondTool/LEDTools";
		Transform items = secondTools.loadSecondTools(path);
		ToolsImageLoader sl = items.GetComponent<ToolsImageLoader>();
		sl.OnSelectItem += OnSelectLEDPaster;
		CollisionClickTool[] slItems = items.GetComponentsInChildren<CollisionClickTool>();
		for (int i = 0; i < slItems.Length; i++)
		{
			CollisionClickTool item = slItems[i];
			item.toolIndex = i;
			item.OnPastered += ChangeLed;
			item.lockTool(MiniShopController.ShopType.Tools);
		}
		m_SoundTrigger = 0;
		secondTools.popTools();
	}

	/// <summary>
	/// Swaps the LED sprite through a coroutine and plays a chime. A praise clip is added only when
	/// m_SoundTrigger is 0, 3, 6 and so on, which pass the % 3 test.
	/// </summary>
	private void ChangeLed(CollisionClickTool tool)
	{
		ToolsImageLoader sl = secondTools.GetComponentInChildren<ToolsImageLoader>();
		if (sl != null)
		{
			sl.showSelectBtn();
		}
		StartCoroutine(LoadSpriteAndReplace(LedPath + tool.toolIndex + ".png", led, null));
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		if (m_SoundTrigger % 3 == 0)
		{
			string[] sfxs = { "UI/great", "UI/lovely", "Lv5/satisfying" };
			// Random.Range with int arguments excludes its maximum, so the index runs from 0 to 2
			// and covers all three clips.
			string sfx = sfxs[UnityEngine.Random.Range(0, sfxs.Length)];
			AudioManager.Instance.PlaySoundEffect(sfx);
		}
		m_SoundTrigger++;
	}

	/// <summary>
	/// Called from the picker's select action: it brings the main plate back, hides the bar and
	/// finishes the LED tool one second later.
	/// </summary>
	private void OnSelectLEDPaster()
	{
		toolsPlate.PopTools(0.5f);
		secondTools.hideTools(0, true);
		StartCoroutine(delayFinish(ledTool, 1f));
	}

	/// <summary>
	/// The tool slides to the collider's center over 0.2 s, and the cake view opens from the tool's
	/// position once that slide completes.
	/// </summary>
	private void OnCakeEnterZone(CollisionEnterTool tool, Collider2D col)
	{
		tool.drag.enabled = false;
		tool.transform.DOMove(col.bounds.center, 0.2f).SetEase(Ease.Linear).OnComplete(() =>
		{
			ShowCakeView(tool.transform.position);
		});
	}

	/// <summary>
	/// Colliders are closed just before the view is shown and are reopened only in OnCloseEnd,
	/// together with the plate reset.
	/// </summary>
	private void ShowCakeView(Vector3 startPos)
	{
		string path = "PopView/CakeView";
		GameObject popView = Instantiate(Resources.Load<GameObject>(path));
		popView.transform.SetParent(uiCanvas, false);
		CakeView view = popView.transform.GetComponent<CakeView>();
		// Any earlier cake under cakeContainer is destroyed first, so only one cake remains. The
		// returned object is then copied into the container.
		view.OnClose += (obj) =>
		{
			if (cakeContainer.childCount > 0)
			{
				// Walks the children from the last one down to index 0.
				for (int i = cakeContainer.childCount - 1; i > -1; i--)
				{
					Destroy(cakeContainer.GetChild(i).gameObject);
				}
			}
			GameObject cakeInPaper = Instantiate<GameObject>(obj);
			// SetParent without a false second argument keeps the world transform, so the local
			// position, rotation and scale are reset right after it.
			cakeInPaper.transform.SetParent(cakeContainer);
			cakeInPaper.transform.localPosition = Vector3.zero;
			cakeInPaper.transform.localRotation = Quaternion.Euler(Vector3.zero);
			cakeInPaper.transform.localScale = Vector3.one;
			//更改层级
			SpriteRenderer[] sps = cakeInPaper.transform.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer sp in sps)
			{
				sp.sortingLayerName = "Prop";
			}
			cakeTool.drag.BackImmediate();
			cakeTool.finishTool();
		};
		view.OnCloseEnd += () =>
		{
			Destroy(view.gameObject);
			ResumeCols();
			toolsPlate.SetBlock(true);
		};
		CloseCols();
		view.show(startPos);
	}

	/// <summary>
	/// Always loads decoration_0 first and fades it from the zero alpha set in Start to 1 over 0.3
	/// s. The picker opens only in the load callback.
	/// </summary>
	private void OnDecorationEnterZone(CollisionEnterTool tool, Collider2D col)
	{
		tool.drag.enabled = false;
		tool.drag.BackImmediate();
		StartCoroutine(LoadSpriteAndReplace("Level5/Scenery/Decoration/decoration_0.png", decoration, (t) =>
		{
			decoration.DOFade(1f, 0.3f);
			toolsPlate.HideTools(0);
			ShowDecorationBar();
		}));
	}

	/// <summary>
	/// Follows the same steps as ShowLedBar, with decoration items that call ChangeDecoration.
	/// </summary>
	private void ShowDecorationBar()
	{
		string path = "SecondTool/DecorationTools";
		Transform items = secondTools.loadSecondTools(path);
		ToolsImageLoader sl = items.GetComponent<ToolsImageLoader>();
		sl.OnSelectItem += OnSelectDecorationPaster;
		CollisionClickTool[] slItems = items.GetComponentsInChildren<CollisionClickTool>();
		for (int i = 0; i < slItems.Length; i++)
		{
			CollisionClickTool item = slItems[i];
			item.toolIndex = i;
			item.OnPastered += ChangeDecoration;
			item.lockTool(MiniShopController.ShopType.Tools);
		}
		m_SoundTrigger = 0;
		secondTools.popTools();
	}

	/// <summary>
	/// Uses the same pick counting as ChangeLed but a different set of praise clips.
	/// </summary>
	private void ChangeDecoration(CollisionClickTool tool)
	{
		ToolsImageLoader sl = secondTools.GetComponentInChildren<ToolsImageLoader>();
		if (sl != null)
		{
			sl.showSelectBtn();
		}
		StartCoroutine(LoadSpriteAndReplace(DecorationPath + tool.toolIndex + ".png", decoration, null));
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		if (m_SoundTrigger % 3 == 0)
		{
			string[] sfxs = { "UI/amazing", "UI/perfect", "UI/stunning" };
			string sfx = sfxs[UnityEngine.Random.Range(0, sfxs.Length)];
			AudioManager.Instance.PlaySoundEffect(sfx);
		}
		m_SoundTrigger++;
	}

	private void OnSelectDecorationPaster()
	{
		toolsPlate.PopTools(0.5f);
		secondTools.hideTools(0, true);
		StartCoroutine(delayFinish(decorationTool, 1f));
	}

	/// <summary>
	/// Opens the logo pop-up at the zone's center. The tool is finished only through OnSuccess and
	/// ShowLogo, so closing without success leaves it unfinished.
	/// </summary>
	private void OnLogoEnterZone(CollisionEnterTool tool, Collider2D col)
	{
		tool.drag.enabled = false;
		tool.drag.BackImmediate();
		string path = "PopView/LogoView";
		GameObject popView = (GameObject)Instantiate(Resources.Load(path));
		popView.transform.SetParent(uiCanvas, false);
		LogoView view = popView.transform.GetComponent<LogoView>();
		view.OnSuccess += ShowLogo;
		view.OnClose += () =>
		{
		};
		view.OnCloseEnd += () =>
		{
			Destroy(popView);
			toolsPlate.SetBlock(true);
		};
		view.show(col.bounds.center);
	}

	/// <summary>
	/// After logo_&lt;index&gt;.png loads, starts an endless yoyo fade toward alpha 0.8 over 1 s in
	/// each direction, then finishes the logo tool.
	/// </summary>
	private void ShowLogo(int index)
	{
		StartCoroutine(LoadSpriteAndReplace(LogoPath + index + ".png", logo, (t) =>
			{
				logo.DOFade(0.8f, 1f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
				logoTool.finishTool();
			}));
	}

	/// <summary>
	/// Sets beam 0 first, and only in its callback returns the tool and opens the beam picker.
	/// Dragging stays off until then.
	/// </summary>
	private void OnBeamEnterZone(CollisionEnterTool tool, Collider2D col)
	{
		tool.drag.enabled = false;
		beamZone.SetBeam(0, (t) =>
		{
			tool.drag.BackImmediate();
			toolsPlate.HideTools(0);
			ShowBeamBar();
		});
	}

	private void ShowBeamBar()
	{
		string path = "SecondTool/BeamTools";
		Transform items = secondTools.loadSecondTools(path);
		ToolsImageLoader sl = items.GetComponent<ToolsImageLoader>();
		sl.OnSelectItem += OnSelectBeamPaster;
		CollisionClickTool[] slItems = items.GetComponentsInChildren<CollisionClickTool>();
		for (int i = 0; i < slItems.Length; i++)
		{
			CollisionClickTool item = slItems[i];
			item.toolIndex = i;
			item.OnPastered += ChangeBeam;
			item.lockTool(MiniShopController.ShopType.Tools);
		}
		m_SoundTrigger = 0;
		secondTools.popTools();
	}

	/// <summary>
	/// Beams are switched by index through beamZone instead of by loading a sprite. The sound logic
	/// is the same as in the other pickers.
	/// </summary>
	private void ChangeBeam(CollisionClickTool tool)
	{
		ToolsImageLoader sl = secondTools.GetComponentInChildren<ToolsImageLoader>();
		if (sl != null)
		{
			sl.showSelectBtn();
		}
		beamZone.SetBeam(tool.toolIndex);
		AudioManager.Instance.PlaySoundEffect("UI/shiny");
		if (m_SoundTrigger % 3 == 0)
		{
			string[] sfxs = { "Lv3/fantastic", "UI/perfect", "UI/lovely" };
			string sfx = sfxs[UnityEngine.Random.Range(0, sfxs.Length)];
			AudioManager.Instance.PlaySoundEffect(sfx);
		}
		m_SoundTrigger++;
	}

	/// <summary>
	/// Brings the main plate back, hides the bar and finishes the beam tool one second later.
	/// </summary>
	private void OnSelectBeamPaster()
	{
		toolsPlate.PopTools(0.5f);
		secondTools.hideTools(0, true);
		StartCoroutine(delayFinish(beamTool, 1f));
	}
}
