/*
 * Shows a start screen that pulses its content until tapped, then raises OnTapBegin and hides
 * itself.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 开始界面
/// </summary>
public class TapBegin : MonoBehaviour
{
    public Transform content;

    public event System.Action OnTapBegin;

    void Start()
    {
    }

    public void showTap()
    {
        content.localScale = Vector3.one;
        this.gameObject.SetActive(true);
        // Killing old tweens and resetting the scale first keeps repeated calls from stacking
        // pulses. The scale then swings between 1 and 0.8 every 0.5 s.
        content.DOKill();
        content.DOScale(Vector3.one * 0.8f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        AudioManager.Instance.PlaySoundEffect("Lv1/hannah12");
    }

    public void OnClick()
    {
        if (null != OnTapBegin)
        {
            OnTapBegin();
        }
        AudioManager.Instance.PlaySoundEffect("UI/button36");
        this.gameObject.SetActive(false);
    }
}
