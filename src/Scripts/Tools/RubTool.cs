/*
 * Counts how often the dragged tool hovers each enabled collider and raises a rub event for each
 * pass until that collider reaches rubCount, then raises a success event. Counts are kept by
 * collider name in a dictionary created in Start. ResetStatus clears it, and so does each drag
 * start when resetOnStart is set. The rub sound is limited so that only one plays at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RubTool : CollisionTriggerTool
{
	public bool resetOnStart;

	[Header("sound")]
	public AudioClip rubSound;
	/// <summary>
	/// Keyed by name, so colliders that share a name also share one count.
	/// </summary>
	protected Dictionary<string, int> rubedCountDic;
	public int rubCount = 100;

	public event Action<RubTool, Collider2D> OnRubEvent;
	public event Action<RubTool, Collider2D> OnRubSuccessEvent;

	private string m_rubSoundId = string.Empty;

	protected override void Start ()
	{
		base.Start ();
		rubedCountDic = new Dictionary<string, int> ();
	}

	protected override void OnToolHover (Collider2D[] hoverObjs)
	{
		// Each hover event rubs only the first enabled collider.
		foreach (var col in hoverObjs) {
			if (col.enabled) {
				rub (col);
				break;
			}
		}
	}

	protected override void OnDragToolBegin (UGUIDrag drag, UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnDragToolBegin (drag, eventData);
		if (resetOnStart) {
			rubedCountDic.Clear ();
		}
	}

	protected  int getCount (string colName)
	{
		if (!rubedCountDic.ContainsKey (colName)) {
			// A name seen for the first time is stored as 0.
			rubedCountDic [colName] = 0;
			return 0;
		} else {
			return rubedCountDic [colName];
		}
	}

	protected void setCount (string colName,int count)
	{
		rubedCountDic [colName] = count;
	}

	protected void rub (Collider2D col)
	{
		if (col == null) {
			return;
		}
		var curCount = getCount (col.name);
		// With rubCount 100, the first 100 rubs raise OnRubEvent and the 101st raises
		// OnRubSuccessEvent. The count is not advanced past rubCount, so every later hover of that
		// collider raises success again.
		if (curCount < rubCount) {
			setCount (col.name, curCount + 1);
			OnRub (col);
			playRubSound ();
		} else {
			removeIndicator (col.gameObject.name);
			OnRubEnd (col);
		}
	}

	protected virtual void OnRub (Collider2D col)
	{
		if (OnRubEvent != null) {
			OnRubEvent (this, col);
		}
	}

	protected virtual void OnRubEnd (Collider2D col)
	{
		if (OnRubSuccessEvent != null) {
			OnRubSuccessEvent (this, col);
		}
	}
		
	private void playRubSound ()
	{
		// A new sound starts only when none is playing. clearRubSound stops it after 0.5 seconds
		// and clears the id.
		if (string.IsNullOrEmpty(m_rubSoundId) && rubSound != null) {
			m_rubSoundId = AudioManager.Instance.PlayMusic (rubSound, 1f, false, false);
			StartCoroutine (clearRubSound ());
		}
	}

	private IEnumerator clearRubSound ()
	{
		yield return new WaitForSeconds (0.5f);
		if (!m_rubSoundId.Equals (string.Empty)) {
			AudioManager.Instance.StopMusicByGUID (m_rubSoundId);
			m_rubSoundId = string.Empty;
		}
	}

	public override void ResetStatus ()
	{
		base.ResetStatus ();
		rubedCountDic.Clear ();
	}
}
