/*
 * Spawns the "fingerTips" prefab from Resources and animates it as a hint: a move between two
 * points, a linear local path, or a yoyo scale pulse. Each variant destroys the object when its
 * tween completes.
 */
using UnityEngine;
using DG.Tweening;

public class FingerTips : MonoBehaviour {

	public static FingerTips Create()
	{
		// The parent is looked up by the absolute path "/Level/CanvasUI", so that object must
		// exist in the loaded scene.
		GameObject jointObj = Instantiate (Resources.Load<GameObject> ("fingerTips"));
		jointObj.transform.SetParent (GameObject.Find ("/Level/CanvasUI").transform, false);
		return jointObj.GetComponent<FingerTips> ();
	}

	public static FingerTips Create(Transform parent)
	{
		GameObject jointObj = Instantiate (Resources.Load<GameObject> ("fingerTips"));
		jointObj.transform.SetParent (parent, false);
		jointObj.transform.SetAsLastSibling();

		return jointObj.GetComponent<FingerTips> ();
	}


	void Start () {
	}

	public void showTips(Vector3 startPos, Vector3 toPos, float tweenTime, int loopCount = -1)
	{
		transform.position = startPos;
		// With the default loopCount of -1 the tween loops forever, so OnComplete never fires and
		// the object is never destroyed here; the caller must remove it.
		transform.DOMove (toPos, tweenTime, false).SetEase(Ease.OutCubic).SetLoops(loopCount).OnComplete(()=>
			{
				Destroy(gameObject);
			});
	}

	public void showTips(Vector3[] localPos, float tweenTime, int loopCount)
	{
		// A path needs at least two points; with fewer, nothing animates and the object stays
		// where it was spawned.
		if (null == localPos || localPos.Length < 2) {
			return;
		}
		transform.localPosition = localPos [0];
		transform.DOLocalPath (localPos, tweenTime, PathType.Linear, PathMode.Full3D, 10)
			.SetEase (Ease.Linear).SetLoops (loopCount).OnComplete (() => 
				{
					Destroy(gameObject);
				});
	}

	public void showScale(Vector3 pos, Vector3 startScale, Vector3 toScale, float tweenTime, int loopCount = -1)
	{
		// Kills running tweens on this transform without completing them, so their OnComplete
		// destroy callbacks do not fire.
		transform.DOKill (false);
		transform.position = pos;
		transform.localScale = startScale;

		// Yoyo loops alternate out and back, so an even loopCount ends at startScale.
		transform.DOScale (toScale, tweenTime).SetLoops (loopCount, LoopType.Yoyo).OnComplete (()=>{
			Destroy(gameObject);
		});
	}
}
