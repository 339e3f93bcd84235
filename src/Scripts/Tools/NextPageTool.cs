/*
 * Loads the next scene when the tool is clicked, playing a short squash-and-stretch tween on the
 * tool image while a loading object takes over.
 */
using DG.Tweening;
using UnityEngine;


/// <summary>
/// 下一页场景工具
/// </summary>
public class NextPageTool : BaseTool
{
	[Space]
	[Header("Next Page")]
	public string nextPageName;
	public bool hasAd;

	protected override void OnClickTool ()
	{
		if (enabled) {
			base.OnClickTool ();
			// While the component stays disabled, later clicks skip this block, so the load is not
			// started twice.
			enabled = false;
			//播放点击动画		
			Sequence seq = DOTween.Sequence ();		
			seq.Append (this.tool_default_Image.transform.DOScale (new Vector3 (1.05f, 0.9f, 1f), 0.2f));
			seq.Append (this.tool_default_Image.transform.DOScale (new Vector3 (0.9f, 1.1f, 1f), 0.2f));
			seq.Append (this.tool_default_Image.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.15f));
			seq.Play ();
			//加载下一个场景
			GameObject go = Instantiate (Resources.Load ("SceneLoading") as GameObject);
			go.name = "[SceneLoading]";
			SceneLoading loadingComponent = go.GetComponent<SceneLoading> ();
			loadingComponent.delay = 0.75f;
			loadingComponent.nextScene = nextPageName;
			loadingComponent.isAutoLoad = true;
			// The coroutine runs on the loading object rather than on this tool. The three scale
			// tweens last 0.2 + 0.2 + 0.15 = 0.55 seconds.
			loadingComponent.StartCoroutine (loadingComponent.ShowLoading ());
		}
	}
}
