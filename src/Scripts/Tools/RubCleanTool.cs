/*
 * Makes hovered objects need repeated rubbing before the base clean removes them, shrinking them
 * with each rub and allowing only one rub sound at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  擦除工具，必须反复多次将悬浮物体擦掉才会消失
/// </summary>
public class RubCleanTool : CleanTool
{
	public int hoverCount = 20;
	public string rubSoundPath = string.Empty;

	private string m_rubSoundId = string.Empty;

	protected override void clean (Collider2D col)
	{
		if (cleanStep == CleanStep.SpirteIn) {
			base.clean (col);
		} else {
			// Outside the SpirteIn step, colliders without a RubCounter are ignored.
			var rubCounter = col.transform.GetComponent<RubCounter> ();
			if (rubCounter != null) {
				if (rubCounter.rubCount < hoverCount) {
					rubCounter.rubCount++;
					// Scale falls linearly from 1 toward 0.6. With hoverCount 20, ten rubs give
					// (20 - 10) * 0.4 / 20 + 0.6 = 0.8 and twenty give 0.6; the next call after
					// that cleans.
					float localScale = (hoverCount - rubCounter.rubCount) * 0.4f / hoverCount + 0.6f;
					col.transform.localScale = Vector3.one * localScale;
					playRubSound ();
				} else {
					base.clean (col);
				}
			}
		}
	}

	private void playRubSound ()
	{
		// The sound id acts as a lock: it is set while a sound plays and cleared 0.5 seconds
		// later, which lets the next sound start.
		if (m_rubSoundId.Equals (string.Empty) && !rubSoundPath.Equals (string.Empty)) {
			m_rubSoundId = AudioManager.Instance.PlayMusic (rubSoundPath, 1f, false, false);
			StartCoroutine (clearRubSound ());
		}
	}

	private IEnumerator clearRubSound ()
	{
		yield return new WaitForSeconds(0.5f);
		if (!m_rubSoundId.Equals (string.Empty)) {
			AudioManager.Instance.StopMusicByGUID (m_rubSoundId);
			m_rubSoundId = string.Empty;
		}
	}
}
