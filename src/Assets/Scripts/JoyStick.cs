/*
 * On-screen joystick driven by UI drag events. Begin-drag records the pointer's world position,
 * clamped to a circle of radius raduis around the start position, and Update moves dragTarget
 * there. Each drag step turns the offset into one of eight directions raised through
 * OnDirectionChange. End-drag tweens the stick home, blocking input until the tween finishes, and
 * reports DEFAULT. The start position is captured once in Awake, and every offset is measured from
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;

public class JoyStick : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	public RectTransform dragTarget;
	public enum STJoystickEnum {
		DEFAULT = 0,
		D_UP = 1,
		D_DOWN = 2,
		D_LEFT = 3,
		D_RIGHT = 4,
		D_LEFT_UP = 5,
		D_LEFT_DOWN = 6,
		D_RIGHT_UP = 7,
		D_RIGHT_DOWN = 8, 
	};

	public event System.Action<STJoystickEnum> OnDirectionChange;

	/// <summary>
	/// Radius in world units, compared against the squared x/y distance; z is ignored.
	/// </summary>
	public float raduis = 1f;
	/// <summary>
	/// Write-only. BackPosition also sets the underlying flag to false and then true when its tween
	/// ends, replacing any value written during that tween.
	/// </summary>
	public bool canDrag
	{
		set{
			m_canDrag = value;
		}
	}

	private bool m_isDown = false;
	private bool m_canDrag = true;
	private Vector3 m_originalPos;
	private Vector3 m_worldPos;

	private STJoystickEnum m_direction;

	void Awake()
	{
		if (dragTarget == null) {
			dragTarget = transform as RectTransform;
		}
		m_originalPos = dragTarget.position;
	}

	// Use this for initialization
	void Start () 
	{
	}

	public void reset()
	{
		dragTarget.position = m_originalPos;
		m_worldPos = dragTarget.position;
		setDirection (STJoystickEnum.DEFAULT);
	}

	public void OnBeginDrag (PointerEventData eventData)
	{
		// m_isDown blocks a second begin-drag while one is already active.
		if (!enabled || !m_canDrag || m_isDown) {
			return;
		}

		m_isDown = true;
		// Requires a Graphic on this object; its raycasts stay off until OnEndDrag turns them back
		// on.
		GetComponent<Graphic> ().raycastTarget = false;

		m_worldPos = transform.position;
		Vector3 tmpPos = dragTarget.position;
		// Converts the pointer's screen point to a world point on dragTarget's plane, seen through
		// Camera.main.
		RectTransformUtility.ScreenPointToWorldPointInRectangle (dragTarget, eventData.position, Camera.main, out tmpPos);
		m_worldPos = DragZoneRestrict (tmpPos);
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		if (!enabled || !m_canDrag || !m_isDown) {
			return;
		}

		m_isDown = false;
		GetComponent<Graphic> ().raycastTarget = true;
		BackPosition ();

		setDirection (STJoystickEnum.DEFAULT);
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (!enabled || !m_canDrag || !m_isDown) {
			return;
		}

		m_worldPos = transform.position;
		Vector3 tmpPos = dragTarget.position;
		RectTransformUtility.ScreenPointToWorldPointInRectangle (dragTarget, eventData.position, Camera.main, out tmpPos);
		m_worldPos = DragZoneRestrict (tmpPos);

		// Directions are only reported during OnDrag; begin-drag moves the stick without raising
		// an event.
		changeAngle (m_worldPos - m_originalPos);
	}

	private Vector3 DragZoneRestrict(Vector3 dragTaretWorldPos)
	{
		Vector3 offset = dragTaretWorldPos - m_originalPos;
		// Points inside the circle pass through unchanged. A point outside is pulled onto the
		// circle along the same line: with raduis 1 and offset (3,4), k = 4/3, offsetX =
		// sqrt(1/(16/9+1)) = 0.6 and offsetY = 0.8.
		if (offset.x * offset.x + offset.y * offset.y > raduis * raduis) {
			// Nearly vertical offsets skip the slope calculation, since k grows without bound as x
			// approaches zero.
			if (offset.x < 0.001 && offset.x > -0.001) {
				if (offset.y > 0) {
					dragTaretWorldPos = new Vector3 (m_originalPos.x, m_originalPos.y + raduis, dragTaretWorldPos.z);
				} else {
					dragTaretWorldPos = new Vector3 (m_originalPos.x, m_originalPos.y - raduis, dragTaretWorldPos.z);
				}
			} else {
				float k = offset.y / offset.x;
				float offsetX = Mathf.Sqrt (raduis * raduis / (k * k + 1));
				// The square root is always positive, so the sign of x is restored here; offsetY
				// then takes the correct sign through k.
				if (offset.x < 0) {
					offsetX *= -1;
				}
				float offsetY = k * offsetX;
				dragTaretWorldPos = new Vector3 (m_originalPos.x + offsetX, m_originalPos.y + offsetY, dragTaretWorldPos.z);
			}
		}

		return dragTaretWorldPos;
	}

	// Update is called once per frame
	void Update ()
	{
		if (!enabled || !m_canDrag || !m_isDown) {
			return;
		}

		// A lerp factor of 1 returns m_worldPos exactly, so this simply sets the position each
		// frame.
		dragTarget.position = Vector3.Lerp (dragTarget.position, m_worldPos, 1f);
	}


	void BackPosition()
	{
		// Disabling the component stops Update and all three drag handlers for the 0.2 s return
		// tween.
		enabled = false;
		m_canDrag = false;
		dragTarget.DOMove (m_originalPos, 0.2f).OnComplete (() => {
			enabled = true;
			m_canDrag = true;
			m_worldPos = dragTarget.position;
		});
	}

	void changeAngle(Vector3 offset)
	{
		// Atan2 gives -180..180 degrees, which are split into eight 45° sectors centred on the
		// axes; for example offset (1,1) is 45°, which gives D_RIGHT_UP. An angle exactly on a
		// boundary such as 22.5 matches no branch and reports DEFAULT.
		float iAngle = Mathf.Atan2(offset.y,offset.x)  * 180 / Mathf.PI;
		STJoystickEnum direction = STJoystickEnum.DEFAULT;
			
		if( iAngle > -22.5 && iAngle < 22.5 ) //右方
		{
			direction = STJoystickEnum.D_RIGHT;
		}
		else if(iAngle > 22.5 && iAngle < 67.5) //右上方
		{
			direction = STJoystickEnum.D_RIGHT_UP;
		}
		else if(iAngle > 67.5 && iAngle < 112.5) //上方
		{
			direction = STJoystickEnum.D_UP;
		}
		else if(iAngle > 112.5 && iAngle < 157.5) //左上方
		{
			direction = STJoystickEnum.D_LEFT_UP;
		}
		else if((iAngle > 157.5 && iAngle <= 180) || (iAngle < -157.5 && iAngle >= -180)) //左方
		{
			direction = STJoystickEnum.D_LEFT;
		}
		else if(iAngle < -112.5 && iAngle > -157.5) //左下方
		{
			direction = STJoystickEnum.D_LEFT_DOWN;
		}
		else if( iAngle < -67.5 && iAngle > -112.5 ) //下方
		{
			direction = STJoystickEnum.D_DOWN;
		}
		else if( iAngle < -22.5 && iAngle > -67.5 ) //右下方
		{
			direction = STJoystickEnum.D_RIGHT_DOWN;
		}

		setDirection (direction);
	}

	void setDirection(STJoystickEnum dir)
	{
		// Fires on every call, even when the direction has not changed, so listeners get one event
		// per drag step.
		m_direction = dir;
		if (null != OnDirectionChange) {
			OnDirectionChange (m_direction);
		}
	}

}
