/*
 * Base component for visual effects whose show and disappear animations come from subclasses that
 * override show and disAppear. Either one can run at once or after a delay through a coroutine.
 * The protected raise methods let subclasses fire the four lifecycle events. While enabled, each
 * instance listens for a global message, so one call to DisAppearUI starts the disappear path on
 * every enabled Effect that has showDisAppearEffect set.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

public class Effect : MonoBehaviour
{
    public const string EVENT_UI_DISAPPEAR_EFFECT = "event_ui_disappear_effect"; // UI消失特效

    public Transform effectTarget;      //目标
    public bool autoShow = true;        //自动播放
    public float delay = 0;             //延迟
    public float disappearDelay = 0;    //消失延时
    public bool showDisAppearEffect = true; //当触发disappear特效时是否显示


    public event Action OnShowStart;
    public event Action OnShowEnd;
    public event Action OnDisAppearStart;
    public event Action OnDisAppearEnd;

    protected virtual void OnEnable()
    {
        // Subscription is tied to enable and disable so that an inactive effect stops receiving
        // the broadcast, and the two registrations must stay paired.
        Messenger.AddListener(EVENT_UI_DISAPPEAR_EFFECT, OnDisAppear);
    }

    protected virtual void OnDisable()
    {
        Messenger.RemoveListener(EVENT_UI_DISAPPEAR_EFFECT, OnDisAppear);
    }

    /// <summary>
    /// UI消失 
    /// </summary>
    public static void DisAppearUI()
    {
        Messenger.DispatchEvent(EVENT_UI_DISAPPEAR_EFFECT);
    }

    /// <summary>
    /// UI消失
    /// </summary>
    private void OnDisAppear()
    {
        if (!showDisAppearEffect)
            return;

        delayDisAppear(disappearDelay);
    }

    protected virtual void Start()
    {
        
    }

    public virtual void show()
    {

    }

    /// <summary>
    /// 延迟显示，避免多个特效同时触发
    /// </summary>
    /// <param name="time">延迟时间</param>
    public void delayShow(float time)
    {
        // Delays of 0.01 seconds or less run in the same frame: delayShow(0.005f) calls show at
        // once, while delayShow(0.5f) waits half a second. A pending coroutine is dropped if the
        // GameObject is deactivated before it fires.
        if (time > 0.01)
            StartCoroutine(doDelayShow(time));    
        else
            show();
    }


    private IEnumerator doDelayShow(float time)
    {
        yield return new WaitForSeconds(time);

        show();
    }

    public virtual void disAppear()
    {

    }


    public void delayDisAppear(float time)
    {
        if (time > 0.01)
            StartCoroutine(doDelayDisAppear(time));
        else
            disAppear();
    }

    private IEnumerator doDelayDisAppear(float time)
    {
        yield return new WaitForSeconds(time);

        disAppear();
    }

    protected void showStart()
    {
        // The null check covers the case where nothing has subscribed; the three methods below use
        // the same pattern.
        if (OnShowStart != null) OnShowStart();
    }
    protected void showEnd()
    {
        if (OnShowEnd != null) OnShowEnd();
    }
    protected void disAppearStart()
    {
        if (OnDisAppearStart != null) OnDisAppearStart();
    }
    protected void disAppearEnd()
    {
        if (OnDisAppearEnd != null) OnDisAppearEnd();
    }
}
