/*
 * A confirm/cancel pop-up that passes the chosen button as a bool through OnCallBack once its
 * closing animation has finished.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SoccerTryAgainView : SoundView
{
    [SerializeField]
    private GameObject btnConfirm;

    [SerializeField]
    private GameObject btnCancel;

    [SerializeField]
    private AudioClip audioShow;

    [SerializeField]
    private AudioClip audioConfirm;

    public event Action<bool> OnCallBack;

    private bool m_result;

    protected override void Init()
    {
        base.Init();
        viewEffect.OnShowStart += OnShowStart;
    }

    void OnShowStart()
    {
        // Handlers are attached when the show effect starts; confirm also plays its own clip when
        // one is set.
        EventTriggerListener.Get(btnConfirm).OnDown += (go, eventData) =>
        {
            if (audioConfirm != null)
            {
                AudioManager.Instance.PlaySoundEffect(audioConfirm);
            }

            OnClick(true);
        };
        EventTriggerListener.Get(btnCancel).OnDown += (go, eventData) => { OnClick(false); };
        // m_result is read here, after the disappear animation, which is why OnClick stores it
        // before closing.
        viewEffect.OnDisAppearEnd += () =>
        {
            if (OnCallBack != null)
            {
                OnCallBack(m_result);
            }
        };
        playOpenSound();
        PopUpManager.Instance.addView(this.transform);
        if (audioShow != null)
        {
            AudioManager.Instance.PlaySoundEffect(audioShow);
        }
    }

    private void OnClick(bool result)
    {
        // Only the first press counts, because Close disables the component.
        if (enabled)
        {
            m_result = result;
            Close();
        }
    }

    private void Close()
    {
        playCloseSound();
        enabled = false;
        viewEffect.disAppear();
    }

    /// <summary>
    /// Plays a fixed pop-up clip by resource path rather than a serialized clip.
    /// </summary>
    protected void playOpenSound()
    {
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_open");
    }

    protected void playCloseSound()
    {
        AudioManager.Instance.PlaySoundEffect("UI/pop_up_close");
    }
}
