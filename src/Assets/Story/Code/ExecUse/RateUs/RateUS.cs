/**
* 五星好评
*/
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RateUS : SoundView 
{
	public static void ShowRateUS(Transform parent, RateUSType type, Action callBack = null) 
	{
		// The type is static and set before the prefab is made, so the new pop-up reads it; the
		// latest call decides it for every open instance.
		m_type = type;
		String path = type == RateUSType.ByAuto ? "list_rateUS_Auto" : "list_rateUS_Click";
		
		GameObject obj = Instantiate<GameObject>(Resources.Load<GameObject>(path));
		obj.transform.SetParent(parent, false);

		if (callBack != null) 
		{
			RateUS rateUS = obj.GetComponent<RateUS>();
			rateUS.OnCloseCallBack += callBack;
		}
	}
	
	public event Action OnCloseCallBack = null;

	public GameObject btnOk;
	public GameObject btnCancel;
	private ViewEffect m_viewEffect;
	private bool m_clickEnable = true;
	private static RateUSType m_type = RateUSType.ByClick;
	public enum RateUSType { ByClick, ByAuto }

	protected override void Init()
	{
		base.Init();

		EventTriggerListener.Get(btnCancel).OnDown += delegate(GameObject go, PointerEventData eventData) {
			OnClickCancel();
		};

		EventTriggerListener.Get(btnOk).OnDown += delegate(GameObject go, PointerEventData eventData) {
			OnClickOk();
		};

		m_viewEffect = GetComponent<ViewEffect>();		
		m_viewEffect.delayShow(0.1f);
		playOpenSound();

		PopUpManager.Instance.addView(transform);
	}

    void OnDestroy()
    {
      PopUpManager.Instance.removeView(transform);
     }

	void OnClickCancel()
	{
		if (!m_clickEnable)
		{
			return;
		}

		// Blocks double handling of taps; nothing in this class turns it back on.
		m_clickEnable = false;

		// Cancelling the automatic variant opens the click variant and hands it this callback, so
		// the caller is told only when that second pop-up closes.
		if (m_type == RateUSType.ByAuto)
		{
			ShowRateUS(transform.parent, RateUSType.ByClick, OnCloseCallBack);
		}
		else if (OnCloseCallBack != null)
		{
			OnCloseCallBack();
		}
		close();
	}

	void OnClickOk()
	{
		if (!m_clickEnable)
		{
			return;
		}
		
		m_clickEnable = false;

		// Calls the internal SDK's rateUs before the callback runs and the pop-up closes.
		PluginManager.Instance.internalSDk.rateUs();

		if (OnCloseCallBack != null)
		{
			OnCloseCallBack();
		}
		
		close();
	}

	void close()
	{
		playCloseSound();
		m_viewEffect.disAppear();
	}
}
