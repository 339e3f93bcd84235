/*
 * Scales an object, or its effectTarget, in from zero with a back ease and out to zero, then
 * deactivates it. Since show reactivates it, the effect can run again.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 场景UI特效：缩放出现，缩小消失后隐藏（可再次show）
/// </summary>
public class UIEffect : Effect
{
    public float tweenTime = 0.5f;

    protected override void Start()
    {
        if (autoShow)
        {
            delayShow(delay);
        }
    }

    public override void show()
    {
        Transform target = effectTarget != null ? effectTarget : transform;
        gameObject.SetActive(true);
        // Killing first lets show cut a running disappear, whose completion would otherwise
        // deactivate the object.
        target.DOKill();
        showStart();
        target.localScale = Vector3.zero;
        target.DOScale(Vector3.one, tweenTime).SetEase(Ease.OutBack).OnComplete(showEnd);
    }

    public override void disAppear()
    {
        Transform target = effectTarget != null ? effectTarget : transform;
        target.DOKill();
        disAppearStart();
        target.DOScale(Vector3.zero, tweenTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            gameObject.SetActive(false);
            // After hiding, the scale goes back to one rather than staying at zero.
            target.localScale = Vector3.one;
            disAppearEnd();
        });
    }
}
