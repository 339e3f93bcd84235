/*
 * A one-button message pop-up. CreateAlert instantiates it under /Canvas and Show sets the text.
 * The close button plays the close sound and the disappear effect once, and the enabled flag
 * blocks repeat clicks.
 */
using UnityEngine;
using UnityEngine.UI;

/**
* 弹窗脚本
*/
public class AlertPopUp : SoundView
{
	public Text txtInfo;
	private ViewEffect m_viewEffect;

	void Start()
	{
		EventTriggerListener.Get(transform.Find("Content/ButtonClose").gameObject).OnDown += delegate(GameObject go, UnityEngine.EventSystems.PointerEventData eventData) {
			OnClickClose();
		};

		m_viewEffect = GetComponent<ViewEffect>();
		m_viewEffect.delayShow(0.1f);

		playOpenSound();
	}

	public void Show(string info)
	{
		txtInfo.text = info;
	}

	public void OnClickClose()
	{
		if (enabled)
		{
			playCloseSound();
			enabled = false;
			m_viewEffect.disAppear();
		}
	}

	public static AlertPopUp CreateAlert()
	{
		RectTransform pfbAlertPopUp = Resources.Load<RectTransform>("AlertPopUp");
		if (pfbAlertPopUp)
		{
			RectTransform rectTrans = GameObject.Instantiate<RectTransform>(pfbAlertPopUp);
			// This parenting keeps the world transform, so scale and position are reset to canvas
			// values right after.
			rectTrans.SetParent(GameObject.Find("/Canvas").transform);
			rectTrans.localScale = Vector3.one;
			rectTrans.localPosition = Vector3.zero;
			return rectTrans.GetComponent<AlertPopUp>();
		}
		return null;
	}
}
