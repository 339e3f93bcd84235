/*
 * Places a hint arrow near a point and bobs it in a loop. The two-argument showIndicator picks a
 * direction from where the point lies against the screen centre, moves the point 0.1 away, and
 * hands off to the three-argument form. That form moves the arrow there, rotates it by the
 * direction's angle, and loops a 0.25 s out-and-back DOTween sequence.
 */
using DG.Tweening;
using UnityEngine;

public class ToolTips : MonoBehaviour
{
	public enum Direction
	{
		FACE_DEFAULT,	//默认不旋转
		FACE_TOP,
		FACE_BOTTOM,
		FACE_LEFT,
		FACE_RIGHT,
		FACE_TOP_RIGHT,
		FACE_BOTTOM_RIGHT,
		FACE_BOTTOM_LEFT,
		FACE_TOP_LEFT
	}

	private void Start()
	{
	}

	//根据坐标动态旋转提示箭头
	public void showIndicator(Vector3 pos, string name)
	{
		// These values are compared directly with pos, so pos must be in the same space they use.
		Vector3 screenCenterPos = Native2dScreenUtil.GetScreenCenter();
		Vector3 screenTopLeftPos = Native2dScreenUtil.GetScreenTopLeft();
		Vector3 screenBottomRightPos = Native2dScreenUtil.GetScreenBottomRight();

		Direction dire = Direction.FACE_DEFAULT;
		Vector3 pos_new = pos;
		float offset = 0.1f;

		// The left bound lies a quarter of the way from the centre to the left edge; the right,
		// top and bottom bounds lie three quarters of the way. For example, with centre x 0 and
		// edges at -4 and 4, x below -1 or above 3 counts as outside.
		if (pos.x < screenTopLeftPos.x * 0.25f + screenCenterPos.x * 0.75f ||
		    pos.x > screenBottomRightPos.x * 0.75f + screenCenterPos.x * 0.25f ||
		    pos.y > screenTopLeftPos.y * 0.75f + screenCenterPos.y * 0.25f ||
		    pos.y < screenBottomRightPos.y * 0.75f + screenCenterPos.y * 0.25f)
		{
			//pos在屏幕中心距离0.5倍区域外
			if (pos.x < screenCenterPos.x)
			{
				// A y within 0.01 of centre height counts as level and gives a plain left or right
				// arrow instead of a diagonal.
				if (pos.y > screenCenterPos.y - 0.01f && pos.y < screenCenterPos.y + 0.01f)
				{
					dire = Direction.FACE_LEFT;
					pos_new.x += offset;
				}
				else if (pos.y > screenCenterPos.y)
				{
					dire = Direction.FACE_TOP_LEFT;
					pos_new.x += offset;
					pos_new.y -= offset;
				}
				else
				{
					dire = Direction.FACE_BOTTOM_LEFT;
					pos_new.x += offset;
					pos_new.y += offset;
				}
			}
			else
			{
				if (pos.y > screenCenterPos.y - 0.01f && pos.y < screenCenterPos.y + 0.01f)
				{
					dire = Direction.FACE_RIGHT;
					pos_new.x -= offset;
				}
				else if (pos.y > screenCenterPos.y)
				{
					dire = Direction.FACE_TOP_RIGHT;
					pos_new.x -= offset;
					pos_new.y -= offset;
				}
				else
				{
					dire = Direction.FACE_BOTTOM_RIGHT;
					pos_new.x -= offset;
					pos_new.y += offset;
				}
			}
		}
		else
		{
			//pos在屏幕中心距离0.5倍区域内
			if (pos.x < screenCenterPos.x)
			{
				// Inside the region, every direction is the opposite of the outside branch, so a
				// point left of centre gets a right-facing arrow.
				if (pos.y > screenCenterPos.y - 0.01f && pos.y < screenCenterPos.y + 0.01f)
				{
					dire = Direction.FACE_RIGHT;
					pos_new.x -= offset;
				}
				else if (pos.y > screenCenterPos.y)
				{
					dire = Direction.FACE_BOTTOM_RIGHT;
					pos_new.x -= offset;
					pos_new.y += offset;
				}
				else
				{
					dire = Direction.FACE_TOP_RIGHT;
					pos_new.x -= offset;
					pos_new.y -= offset;
				}
			}
			else
			{
				if (pos.y > screenCenterPos.y - 0.01f && pos.y < screenCenterPos.y + 0.01f)
				{
					dire = Direction.FACE_LEFT;
					pos_new.x += offset;
				}
				else if (pos.y > screenCenterPos.y)
				{
					dire = Direction.FACE_BOTTOM_LEFT;
					pos_new.x += offset;
					pos_new.y += offset;
				}
				else
				{
					dire = Direction.FACE_TOP_LEFT;
					pos_new.x += offset;
					pos_new.y -= offset;
				}
			}
		}
		
		// The arrow's own z replaces the point's depth.
		pos_new.z = transform.position.z;
		showIndicator(pos_new, dire, name);
	}

	//根据坐标，方向显示提示箭头
	public void showIndicator(Vector3 pos, Direction dire, string name)
	{
		// The name argument only renames this GameObject.
		gameObject.name = name;
		transform.position = pos;

		Vector3 posNew = pos;
		Vector3 toRotation = transform.rotation.eulerAngles;
		float offset = 0.1f;
		float moveDuration = 0.25f;

		// Angles step by 45° from FACE_BOTTOM at 0. posNew lies 0.1 opposite the facing, so the
		// arrow pulls back and returns to pos. FACE_DEFAULT matches no branch, so posNew equals
		// pos and the arrow does not bob.
		if (dire == Direction.FACE_BOTTOM)
		{
			toRotation = new Vector3(0, 0, 0);
			posNew = new Vector3(pos.x, pos.y + offset, pos.z);
		}
		else if (dire == Direction.FACE_BOTTOM_RIGHT)
		{
			toRotation = new Vector3(0, 0, 45);
			posNew = new Vector3(pos.x - offset, pos.y + offset, pos.z);
		}
		else if (dire == Direction.FACE_RIGHT)
		{
			toRotation = new Vector3(0, 0, 90);
			posNew = new Vector3(pos.x - offset, pos.y, pos.z);
		}
		else if (dire == Direction.FACE_TOP_RIGHT)
		{
			toRotation = new Vector3(0, 0, 135);
			posNew = new Vector3(pos.x - offset, pos.y - offset, pos.z);
		}
		else if (dire == Direction.FACE_TOP)
		{
			toRotation = new Vector3(0, 0, 180);
			posNew = new Vector3(pos.x, pos.y - offset, pos.z);
		}
		else if (dire == Direction.FACE_TOP_LEFT)
		{
			toRotation = new Vector3(0, 0, 225);
			posNew = new Vector3(pos.x + offset, pos.y - offset, pos.z);
		}
		else if (dire == Direction.FACE_LEFT)
		{
			toRotation = new Vector3(0, 0, 270);
			posNew = new Vector3(pos.x + offset, pos.y, pos.z);
		}
		else if (dire == Direction.FACE_BOTTOM_LEFT)
		{
			toRotation = new Vector3(0, 0, 315);
			posNew = new Vector3(pos.x + offset, pos.y + offset, pos.z);
		}

		// Rotate adds to the current rotation rather than setting it. For FACE_DEFAULT, toRotation
		// is the current Euler angles themselves.
		transform.Rotate(toRotation);

		Sequence seq = DOTween.Sequence();
		seq.Append(transform.DOMove(posNew, moveDuration));
		seq.Append(transform.DOMove(pos, moveDuration));
		// Loops of -1 repeats the sequence until it is killed elsewhere; this method keeps no
		// reference to it.
		seq.Play().SetLoops(-1);
	}
}
