/*
 * Persistent transition overlay. Create spawns it, and Start plays an intro (either the bat
 * animation or background music). LoadNextScene then passes through the "LoadingPage" scene to
 * nextScene, raising OnLoadStart, OnLoading and OnLoadEnd along the way. The overlay stays up
 * until Remove fades it out, destroys it and raises OnRemoved. The static current keeps it to one
 * overlay at a time.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;

/*
 * 加载界面相关脚本
 * create是创建loading，目标场景是nextScene
 */
public class Loading : MonoBehaviour
{
	public static Loading current;

	//界面
	public Canvas canvas;
	public Image block;
	public GameObject content;
	//延迟
	public float delay;
	public float nextDelay;

	public string nextScene;
	public bool isLaunchLoading;

	//背景音乐
	public AudioClip backGroundMusic;

	//协程
	AsyncOperation m_ao;
	Image m_canvasBlock;

	//蝙蝠侠过场动画
	public GameObject batAnim;

	//studio log
	public GameObject studioAnim;

	public event Action<Loading> OnLoadStart;
	public event Action<Loading> OnLoading;
	public event Action<Loading> OnLoadEnd;
	public event Action<Loading> OnRemoved;

	public static string prevSceneName = string.Empty;

	public float tweenTime = 0.5f;

	void Awake()
	{
		// Keeps the overlay alive across both scene loads; only RemoveAnim destroys it.
		DontDestroyOnLoad (gameObject);
		Vector3 pos = transform.position;
		pos.z = Camera.main.transform.position.z + Camera.main.nearClipPlane - 100;
		transform.position = pos;
		current = this;

		//防止点击穿透
		InputUtil.isOnUI = true;

		if (batAnim) {
			batAnim.SetActive (false);
		}
	}

	IEnumerator Start()
	{
		canvas.worldCamera = Camera.main;
		//加载界面移动到层级前面
		transform.position = new Vector3 (0, 0, Camera.main.nearClipPlane + 1 + Camera.main.transform.position.z);
		//黑屏
		block.color = new Color (0, 0, 0, 0);
		AddCanvasBlock ();
		//延迟
		yield return new WaitForSeconds (delay);
		// Launch loading skips the bat animation and plays backGroundMusic instead, if one is
		// assigned.
		if (!isLaunchLoading && batAnim) {
			AudioManager.Instance.PlaySoundEffect ("UI/batfly");
			batAnim.SetActive (true);
			Vector3 sc = batAnim.transform.localScale;
			// Held at zero scale for one frame, then restored before the 1.5 s wait.
			batAnim.transform.localScale = Vector3.zero;
			yield return new WaitForEndOfFrame ();
			batAnim.transform.localScale = sc;
			yield return new WaitForSeconds (1.5f);
		} else {
			//基本加载界面的背景音乐
			if (null != backGroundMusic) {
				AudioManager.Instance.PlayBgMusic (backGroundMusic);
			}
		}

		if (null != OnLoadStart) {
			OnLoadStart (this);
		}
		// With no nextScene, no load starts and the overlay stays up until Remove is called.
		if (!string.IsNullOrEmpty (nextScene)) {
			StartCoroutine (LoadNextScene ());
		}
	}

	private void CheckAdShow()
	{
		if (string.IsNullOrEmpty(nextScene)) {
			Remove();
		} else {
			StartCoroutine(LoadNextScene ());
		}
	}

	IEnumerator LoadNextScene()
	{
		// Records the scene being left in prevSceneName before anything is unloaded.
		prevSceneName = SceneManager.GetActiveScene ().name;

		//场景加载
		Messenger.Cleanup ();
		System.GC.Collect ();
		// Loads the intermediate "LoadingPage" scene first; the overlay survives because of
		// DontDestroyOnLoad.
		m_ao = SceneManager.LoadSceneAsync ("LoadingPage");
		while (!m_ao.isDone)
			yield return 0;

		// Camera.main belongs to the new scene after each load, so the canvas camera is reassigned
		// every time.
		canvas.worldCamera = Camera.main;
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		if (batAnim) {
			Destroy (batAnim);
		}

		// studioAnim adds a fixed 3 s hold on the intermediate scene.
		if (studioAnim) {
			studioAnim.SetActive (true);
			Resources.UnloadUnusedAssets ();
			yield return new WaitForSeconds (3f);
		}
		if (nextDelay > 0) {
			yield return new WaitForSeconds (nextDelay);
		}

		//通知外部加载完成，可以在外部写加载完成的事件
		if (null != OnLoading) {
			OnLoading (this);
		}

		m_ao = SceneManager.LoadSceneAsync (nextScene);
		while (!m_ao.isDone)
			yield return 0;


		//设置加载页面的block，模拟黑DIVE, 本地化
		transform.Find ("Content/Bg").GetComponent<Image> ().color = Color.black;

		//外部可以设置block对象参数
		canvas.worldCamera = Camera.main;

		//加载界面移动到层级前面, 本地化
		transform.position = new Vector3 (0, 0, Camera.main.nearClipPlane + 1 + Camera.main.transform.position.z);
		// Each call creates a new block under Level/CanvasUI. m_canvasBlock only tracks the latest
		// one, and that is the one RemoveAnim destroys.
		AddCanvasBlock ();

		yield return new WaitForEndOfFrame ();

		//界面布置
		m_ao = null;

		//通知外部加载完成，可用于更换背景图片以及淡入界面
		if (null != OnLoadEnd) {
			OnLoadEnd (this);
		}
	}

	public void Remove()
	{		
		StartCoroutine (RemoveAnim ());
	}

	IEnumerator RemoveAnim()
	{
		//通过黑遮罩改变透明度
		yield return block.DOFade (1, tweenTime).WaitForCompletion ();

		Destroy (content);
		yield return block.DOFade (0, tweenTime).WaitForCompletion ();
		current = null;
		if (null != OnRemoved) {
			OnRemoved (this);
		}
		// Destroy is deferred to the end of the frame, so the lines after it still run in this
		// coroutine step.
		Destroy (gameObject);

		InputUtil.isOnUI = false;

		if (m_canvasBlock != null) {
			Destroy (m_canvasBlock.transform.gameObject);
		}
	}

	private void AddCanvasBlock()
	{
		GameObject canvasObj = new GameObject ("___block");
		m_canvasBlock = canvasObj.AddComponent<Image> ();
		m_canvasBlock.color = new Color (0, 0, 0, 0);
		// A transparent 2048×2048 Image, which is a raycast target by default, so it catches taps
		// on the level UI beneath it.
		m_canvasBlock.rectTransform.sizeDelta = new Vector2 (2048, 2048);
		canvasObj.transform.SetParent (GameObject.Find ("Level/CanvasUI").transform);
		canvasObj.transform.localScale = Vector3.one;
		canvasObj.transform.localPosition = Vector3.zero;
	}

	/*
	 * 这个方法用于创建Loading对象
	 */
	public static Loading Create(string nextScene, float delay = 0)
	{
		// If an overlay already exists it is returned unchanged, and the nextScene and delay
		// passed in are ignored.
		if (current == null) {
			Loading obj = Instantiate<Loading> (Resources.Load<Loading> ("SceneLoading"));
			obj.nextScene = nextScene;
			obj.delay = delay;
			return obj;
		} else {
			return current;
		}
	}
}
