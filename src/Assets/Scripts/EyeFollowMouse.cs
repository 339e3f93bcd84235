/*
 * While the left mouse button is held, nudges the object's local position toward the pointer each
 * frame, clamped to a box of radiusX by radiusY around its starting local position. When the
 * button is released, it eases back to that start.
 */
using UnityEngine;

public class EyeFollowMouse : MonoBehaviour
{
	public float radiusX = 1f;
	public float radiusY = 1f;
	public float followDamp = 2f;
	public float backDamp = 10f;

	private Vector3 m_Pos;
	private float m_MinX;
	private float m_MinY;
	private float m_MaxX;
	private float m_MaxY;

	void Start()
	{
		m_Pos = transform.localPosition;
		m_MaxX = m_Pos.x + radiusX;
		m_MaxY = m_Pos.y + radiusY;
		m_MinX = m_Pos.x - radiusX;
		m_MinY = m_Pos.y - radiusY;
	}

	void Update()
	{
		if(Input.GetMouseButton(0))
		{
			Vector3 tmpPos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
			// Normalized, so the target sits one unit from the current position whatever the
			// pointer's distance; the clamp then keeps it inside the box.
			tmpPos = tmpPos.normalized;
			Vector3 pos = transform.localPosition + tmpPos;
			pos.x = Mathf.Clamp(pos.x, m_MinX, m_MaxX);
			pos.y = Mathf.Clamp(pos.y, m_MinY, m_MaxY);
			pos.z = transform.localPosition.z;
			// The lerp factor is followDamp times deltaTime: at 60 fps a followDamp of 2 closes
			// about 3% of the gap per frame.
			transform.localPosition = Vector3.Lerp(transform.localPosition, pos, followDamp * Time.deltaTime);
		}
		else
		{
			transform.localPosition = Vector3.Lerp(transform.localPosition, m_Pos, backDamp * Time.deltaTime);
		}


	}
}
