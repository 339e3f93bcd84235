/*
 * Pins an object to one of nine screen anchor points from Native2dScreenUtil, then shifts it by
 * offset scaled by the parent's x scale while keeping its original z. SetPosition runs once at the
 * end of the frame in which Start begins and can also be called directly. Because of
 * ExecuteInEditMode this also happens in the editor.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class Native2dAnchorOffset : MonoBehaviour
{
    public enum Position
    {
        CENTER,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT
    }
    public Position position;

    public Vector2 offset = new Vector2(0.0f, 0.0f);
    public bool updateByEditor = true;

    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        SetPosition();
    }

    public void SetPosition()
    {
		// The anchor getters replace the whole position, so z is saved first and restored at the
		// end.
		float zPos = this.transform.position.z;
		switch (position) {
		case Position.CENTER:
			this.transform.position	= Native2dScreenUtil.GetScreenCenter ();
			break;
		case Position.TOP:
			this.transform.position	= Native2dScreenUtil.GetScreenTopCenter ();
			break;
		case Position.BOTTOM:
			this.transform.position	= Native2dScreenUtil.GetScreenBottomCenter ();
			break;
		case Position.LEFT:
			this.transform.position	= Native2dScreenUtil.GetScreenMiddleLeft ();
			break;
		case Position.RIGHT:
			this.transform.position	= Native2dScreenUtil.GetScreenMiddleRight ();
			break;
		case Position.TOP_LEFT:
			this.transform.position	= Native2dScreenUtil.GetScreenTopLeft ();
			break;
		case Position.TOP_RIGHT:
			this.transform.position	= Native2dScreenUtil.GetScreenTopRight ();
			break;
		case Position.BOTTOM_LEFT:
			this.transform.position	= Native2dScreenUtil.GetScreenBottomLeft ();
			break;
		case Position.BOTTOM_RIGHT:
			this.transform.position	= Native2dScreenUtil.GetScreenBottomRight ();
			break;
		}

		// Only the parent's x scale is used, for both axes. For example, a parent scale of 0.5 and
		// an offset of (2, 4) shift the object by (1, 2).
		float scale = 1.0f;
		if (this.transform.parent) {
			scale = this.transform.parent.localScale.x;
		}
		this.transform.position = new Vector3(this.transform.position.x+offset.x*scale, this.transform.position.y+offset.y*scale, zPos);
	}
}
