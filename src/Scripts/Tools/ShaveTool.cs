/*
 * Shaves a fixed set of colliders one by one. Each time a single pass completes, a copy with a
 * random sprite drops away. The tool finishes once toolDone has run as many times as there were
 * colliders at Start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// 剃刀工具,需要在多边框内进行切换的工具可以使用此工具
/// </summary>
public class ShaveTool : StayTool
{
	public Sprite[] nostrilsSprite;

	private int m_vibrissaCount;
	private int m_cleanedCount;

	protected override void Start ()
	{
		base.Start ();
		// The target count is fixed here, from the colliders present at Start.
		m_vibrissaCount = colliders.Length;
	}

	protected override void toolInPlace (Vector3 colliderPos)
	{
		base.toolInPlace (colliderPos);
	}

	protected override void toolLeavePlace ()
	{
		base.toolLeavePlace ();
	}

	protected override bool canToolInPlace ()
	{
		return true;
	}

	protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolBegin (drag, eventData);
		changeToolAnim (true);
	}

	protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragToolEnd (drag, eventData);
		changeToolAnim (false);
	}

	protected override void oneTimeDone ()
	{
		if (currentCollider) {
			// The copy appears at the trigger point with the collider's rotation, moves to 5 below
			// the collider's local y over 2 seconds, and is then destroyed.
			var vibrissa = Instantiate (currentCollider.gameObject,
				               m_drag.triggerPos.position,
				               currentCollider.transform.rotation);
			if (nostrilsSprite.Length > 0) {
				var vibrissa_sp = vibrissa.GetComponent<SpriteRenderer> ();
				int randomSp = Random.Range (0, nostrilsSprite.Length);
				vibrissa_sp.sprite = nostrilsSprite [randomSp];
			}
			vibrissa.transform.DOLocalMoveY (currentCollider.transform.localPosition.y - 5f,
				2f).OnComplete (() => {
				Destroy (vibrissa);
			});
		}
	}

	protected override void toolDone ()
	{
		if (currentCollider) {
			removeIndicator (currentCollider.gameObject.name);
			currentCollider.enabled = false;
			// The collider is disabled before DestroyImmediate, and updateContainer runs once it
			// is gone.
			DestroyImmediate (currentCollider.gameObject);
			currentCollider = null;
			updateContainer ();
		}
		toolLeavePlace ();
		m_cleanedCount++;
		// Every toolDone call is counted, whether or not a collider was current. finishTool runs
		// when the count equals the total taken at Start.
		if (m_cleanedCount == m_vibrissaCount) {
			finishTool ();
		}
	}
}
