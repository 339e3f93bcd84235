/*
 * A yes/no confirm pop-up. CreateAlert instantiates it under TopCanvas, and Show sets the text and
 * adds the caller's callback. Either button stores the answer and starts the disappear effect,
 * after which the callback gets true for yes and false for close. It registers with PopUpManager
 * in Init and unregisters on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/**
* 弹窗脚本
*/
public class ConfirmPopUpController : SoundView
{
	public Text txtInfo;
	public event Action<bool> OnCallBack;
	private bool m_result;
	private ViewEffect m_viewEffect;

	protected override void Init()
	{
		base.Init();

		EventTriggerListener.Get(transform.Find("Content/btn_close").gameObject).OnDown += delegate(GameObject go, UnityEngine.EventSystems.PointerEventData eventData) {
			OnClickNO();
		};

		EventTriggerListener.Get(transform.Find("Content/btn_yes").gameObject).OnDown += delegate(GameObject go, UnityEngine.EventSystems.PointerEventData eventData) {
			OnClickYES();
		};

		m_viewEffect = GetComponent<ViewEffect>();
		m_viewEffect.OnDisAppearEnd += delegate {
				// Reporting after the disappear animation means the callback runs once the pop-up
				// is gone.
				if(OnCallBack != null)
				{
					OnCallBack(m_result);
				}
			};

		m_viewEffect.delayShow(0.1f);

		playOpenSound();

		PopUpManager.Instance.addView(transform);
	}

     void OnDestroy()
    {
      PopUpManager.Instance.removeView(transform);
     }

	public void Show(string info, Action<bool> callBack)
	{
		txtInfo.text = info;
		OnCallBack += callBack;
	}

	private void OnClickYES()
	{
		if (enabled)
		{
			m_result = true;
			Close();
		}
	}

	private void OnClickNO()
	{
		if (enabled)
		{
			m_result = false;
			Close();
		}
	}

	private void OnClickClose()
	{
		if (enabled)
		{
			AudioManager.Instance.PlaySoundEffect("UI/button");
			m_result = false;
			Close();
		}
	}

	private void Close()
	{
		playCloseSound();
		// Disabling the component makes later clicks fail the enabled check, so the stored answer
		// cannot change.
		enabled = false;
		m_viewEffect.disAppear();
	}

	public static ConfirmPopUpController CreateAlert()
	{
		RectTransform pfbAlertPopUp = Resources.Load<RectTransform>("ConfirmPopUp");
		if (pfbAlertPopUp)
		{
			RectTransform rectTrans = GameObject.Instantiate<RectTransform>(pfbAlertPopUp);
			rectTrans.SetParent(GameObject.Find("TopCanvas").transform, false);
			rectTrans.localScale = Vector3.one;
			rectTrans.localPosition = Vector2.zero;
			return rectTrans.GetComponent<ConfirmPopUpController>();
		}
		return null;
	}
}
