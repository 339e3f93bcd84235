/*
 * Opens a pop-up view when the dragged tool hovers an enabled collider, hides the tool until the
 * view closes, and finishes the tool if the view reports success.
 */
using UnityEngine;

/// <summary>
/// 使用这个工具弹出一个界面来进行选择，需要配合ToolPopView制作出一个新的界面
/// </summary>
public class PopViewTool : CollisionTriggerTool
{
	public ToolPopView popView;

	protected override void Start ()
	{
		base.Start ();
		popView.OnClose += onViewClose;
	}

	protected override void OnToolHover (Collider2D[] hoverObjs)
	{
		foreach (var col in hoverObjs) {
			if (col.enabled) {
				if (!popView.isShow) {
					popView.show (col.transform.position);
					m_drag.OnEndDrag (null);
					//hide drag tool
					gameObject.SetActive (false);
				}
				// Only the first enabled collider counts, whether or not the view was already
				// showing.
				break;
			}
		}
	}

	private void onViewClose()
	{
		gameObject.SetActive (true);

		if (popView.isSuccess ()) {
			finishTool ();
		}
	}
}
