/*
 * A single-button pop-up whose OnCallBack fires only after its closing animation ends, so callers
 * act once the pop-up is gone.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SoccerStartView : SoundView
{
    [SerializeField]
    private GameObject btnConfirm;

    [SerializeField]
    private AudioClip audioOnShow;

    public event Action OnCallBack;

    protected override void Init()
    {
        base.Init();
        viewEffect.OnShowStart += OnShowStart;
    }

    void OnShowStart()
    {
        // Wiring happens when the show effect starts. The button reacts on pointer down, and the
        // pop-up registers itself with PopUpManager.
        EventTriggerListener.Get(btnConfirm).OnDown += (go, eventData) => { OnClickYes(); };
        EventTriggerListener.Get(btnConfirm).showEffect = false;
        viewEffect.OnDisAppearEnd += () =>
        {
            if (OnCallBack != null)
            {
                OnCallBack();
            }
        };
        playOpenSound();
        PopUpManager.Instance.addView(this.transform);
        if (audioOnShow != null)
        {
            AudioManager.Instance.PlaySoundEffect(audioOnShow);
        }
    }


    private void OnClickYes()
    {
        // Close disables the component, so extra presses during the closing animation do nothing.
        if (enabled)
        {
            Close();
        }
    }

    private void Close()
    {
        playCloseSound();
        enabled = false;
        viewEffect.disAppear();
    }
}
