/*
 * A dance-step game on a set of buttons. One randomly chosen button pulses as the right step, and
 * each click tells the Step listeners which button was clicked and whether it was that one.
 * ShowDanceBtn adds the listener, shows every button and picks the first target; a right click
 * picks the next. HideDanceBtn clears the target, so later clicks are ignored.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 舞蹈按钮：跳动的按钮是正确的一步，点中为true，点错为false
/// </summary>
public class DanceBtn : MonoBehaviour
{
    [SerializeField] private Button[] btns;
    public event Action<GameObject, bool> Step;
    private Button m_target;

    void Start()
    {
        foreach (Button btn in btns)
        {
            btn.onClick.AddListener(() => OnClickBtn(btn));
        }
    }

    public void ShowDanceBtn(Action<GameObject, bool> callback)
    {
        Step += callback;
        foreach (Button btn in btns)
        {
            btn.gameObject.SetActive(true);
        }
        NextTarget();
    }

    public void HideDanceBtn()
    {
        m_target = null;
        foreach (Button btn in btns)
        {
            btn.transform.DOKill();
            btn.transform.localScale = Vector3.one;
            btn.gameObject.SetActive(false);
        }
    }

    void OnClickBtn(Button btn)
    {
        if (m_target == null)
            return;

        bool isCorrect = btn == m_target;
        if (Step != null)
        {
            Step(btn.gameObject, isCorrect);
        }
        // The target is checked again because a Step listener may have called HideDanceBtn.
        if (isCorrect && m_target != null)
        {
            NextTarget();
        }
    }

    //随机选下一个正确的按钮并让它跳动
    void NextTarget()
    {
        if (m_target != null)
        {
            m_target.transform.DOKill();
            m_target.transform.localScale = Vector3.one;
        }
        // Integer Random.Range excludes the upper bound, so any index can come up, including the
        // same button again.
        m_target = btns[UnityEngine.Random.Range(0, btns.Length)];
        m_target.transform.DOScale(Vector3.one * 1.2f, 0.3f).SetLoops(-1, LoopType.Yoyo);
    }
}
