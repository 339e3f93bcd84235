/*
 * Hides the assigned PopView when a mouse click on this object's collider is released.
 */
using UnityEngine;

public class HidePopView : MonoBehaviour
{
	public PopView popView;

	public void OnMouseUp()
	{
		popView.hide ();
	}
}
