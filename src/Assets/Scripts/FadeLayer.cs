/*
 * Fades its Image to opaque after fadeDelayTime, fires onFadeEnd, then fades back to transparent
 * and fires onShowEnd. The image blocks raycasts only while this runs. changeView relies on Start
 * having already cached the Image.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class FadeLayer : MonoBehaviour {
	public float fadeTime = 0.5f;
	public float showTime = 0.5f;
	public float fadeDelayTime = 0.5f;

	private Image image;

	void Start()
	{
		image = GetComponent<Image> ();
		image.raycastTarget = false;
	}

	public void changeView()
	{
		image.raycastTarget = true;
		fade ();
	}

	public event Action onFadeEnd;
	public event Action onShowEnd;

	private void fade()
	{
		image.DOFade (1f, fadeTime).SetDelay(fadeDelayTime).SetEase(Ease.Linear).OnComplete (delegate 
			{
				// onFadeEnd runs while the image is fully opaque, before the fade back out starts.
				if(null != onFadeEnd){
					onFadeEnd();
				}
				show();
			});
	}

	private void show()
	{
		image.DOFade (0f, showTime).SetEase(Ease.Linear)
			.OnComplete(()=>
				{
					if(null!=onShowEnd){
						onShowEnd();
					}
					image.raycastTarget = false;
				});
	}
}
