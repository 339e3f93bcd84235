/*
 * Pops a window in from zero scale; on disAppear it shrinks the window and destroys the GameObject
 * after disAppearEnd. m_isShown and m_isDisAppearing let show and disAppear each run at most once
 * per instance.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 弹窗特效：缩放弹出，缩小消失后移除弹窗
/// </summary>
public class ViewEffect : Effect
{
    public float tweenTime = 0.3f;
    private bool m_isShown;
    private bool m_isDisAppearing;

    protected override void Start()
    {
        //SoundView 在 Init 之后自己调用 show
        if (autoShow && GetComponent<SoundView>() == null)
        {
            delayShow(delay);
        }
    }

    public override void show()
    {
        if (m_isShown)
            return;

        m_isShown = true;
        Transform target = effectTarget != null ? effectTarget : transform;
        showStart();
        target.localScale = Vector3.zero;
        target.DOScale(Vector3.one, tweenTime).SetEase(Ease.OutBack).OnComplete(showEnd);
    }

    public override void disAppear()
    {
        if (m_isDisAppearing)
            return;

        m_isDisAppearing = true;
        Transform target = effectTarget != null ? effectTarget : transform;
        // Killing the tween stops an unfinished show, and its showEnd then never runs.
        target.DOKill();
        disAppearStart();
        target.DOScale(Vector3.zero, tweenTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            disAppearEnd();
            Destroy(gameObject);
        });
    }
}
