/*
 * Pops a panel in from a given world point and shrinks it away on close. show moves content to
 * that point at showStartScale, activates it, optionally waits for preloading, then tweens
 * position and scale back to the layout values. hide shrinks the content to zero and deactivates
 * it. Both guard on isShow, so repeat calls do nothing.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class PopView : BaseLoad
{
    public PreLoadResourcesManager preload;
    public Transform content;
    public float tweenTime = .5f;
    public Vector3 showStartScale = Vector3.zero;
    public Vector3 scaleTo = Vector3.one;
    public Vector3 hideStartScale = Vector3.one;

    [Header("sound")]
    public string openSoundPath = "UI/pop_up_open";
    public string closeSoundPath = "UI/pop_up_close";
    private bool m_isShow = false;

    public bool isShow
    {
        get { return m_isShow; }
    }

    
    #region event

    public event Action OnShow;
    public event Action OnShowEnd;
    public event Action OnClose;
    public event Action OnCloseEnd;

    #endregion




    // Use this for initialization
    protected virtual void Start()
    {
        // isShow starts from the active state, so a panel that is active in the scene counts as
        // already shown.
        m_isShow = this.gameObject.activeSelf;
    }

    public virtual void show(Vector3 startPos)
    {
        if (m_isShow)
            return;
        m_isShow = true;
        Vector3 worldPos = startPos;
        if (content == null)
            content = transform; 

        // Only x and y come from startPos, and z stays at the content's own. The content's current
        // position becomes the end of the tween.
        worldPos.z = content.position.z;
        Vector3 endPosition = content.position;

        content.position = worldPos;
        content.localScale = showStartScale;
        gameObject.SetActive(true);

        if (preload != null)
        {
            preload.StartPreLoad(() =>
                {
                    onShow(startPos, endPosition);
                });
            return;
        }

        onShow(startPos, endPosition);

    }

    private void onShow(Vector3 startPos, Vector3 endPosition)
    {
        if (OnShow != null)
        {
			OnShow();
		}
        // Stops a running hide tween so it cannot deactivate the panel in the middle of a show.
        content.DOKill(false);

        content.DOMove(endPosition, tweenTime);
        content.DOScale(scaleTo, tweenTime).OnComplete(() =>
            {
                if (OnShowEnd != null)
                {
                    OnShowEnd();
                }
            });
			
        AudioManager.Instance.PlaySoundEffect(openSoundPath, 1f, 0f);
    }

    public virtual void hide()
    {
        if (!m_isShow)
            return;
        m_isShow = false;
        if (OnClose != null)
        {
            OnClose();
        }
        content.DOKill(false);
        // If content is not at hideStartScale, it first tweens there in 0.2 seconds and then
        // shrinks to zero over tweenTime; otherwise it shrinks straight away. OnCloseEnd fires
        // only after the panel is deactivated.
        if (content.localScale != hideStartScale)
        {
            content.DOScale(hideStartScale, 0.2f).OnComplete(() =>
                {
                    content.DOScale(Vector3.zero, tweenTime).OnComplete(() =>
                        {
                            this.gameObject.SetActive(false);
                            if (OnCloseEnd != null)
                            {
                                OnCloseEnd();
                            }
                        });
                });
        }
        else
        {
            content.DOScale(Vector3.zero, tweenTime).OnComplete(() =>
                {
                    this.gameObject.SetActive(false);
                    if (OnCloseEnd != null)
                    {
                        OnCloseEnd();
                    }
                });
        }


        AudioManager.Instance.PlaySoundEffect(closeSoundPath, 1, 0f);
    }
}
