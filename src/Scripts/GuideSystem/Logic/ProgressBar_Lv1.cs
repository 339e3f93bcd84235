/*
 * Moves a mask in count equal steps to reveal a progress bar, raising OnFinish when the tween of
 * the last step completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Lv1进度条
/// </summary>
public class ProgressBar_Lv1 : MonoBehaviour
{
    [SerializeField]
    private RectTransform mask;
    private const float MaxWith = 4.8f;

    private int count;
    private int curPregress = -1;

    public event System.Action OnFinish;

    public void InitBar(int count)
    {
        this.count = count;
        curPregress = 0;
        mask.anchoredPosition = new Vector2(-MaxWith * 150, -54);
    }
    public void UpdateBar()
    {
        if (curPregress >= count)
        {
            return;
        }
        curPregress++;
        // X moves from -720 toward -240, so with count 4 the first step goes to -600. Calls made
        // after count is reached are ignored.
        mask.DOAnchorPosX(-MaxWith * 150 + MaxWith * 100 * curPregress / count, 0.3f).SetEase(Ease.Linear).OnComplete(() =>
        {
            if (null != OnFinish && curPregress == count)
            {
                OnFinish();
            }
        });
    }
}
