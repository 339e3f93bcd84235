/*
 * Shows a score between 0 and an InitBar count by sliding a mask vertically; call InitBar before
 * UpdateBar. Each UpdateBar step adds one or removes one (never going below zero), and stops
 * having any effect once the bar is full. OnFinish is raised after the tween that reaches the
 * count.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class ProgressBar_Lv2 : MonoBehaviour {
    public Transform sign;
    [SerializeField]
    private Transform mask;
    private const float MaxHight = 5.2f;

    private int m_count;
    public bool isFinished {
        get {
            return m_curPregress >= m_count;
        }
    }

    public event Action OnFinish;

    private int m_curPregress;
    public int curPregressNum {
        get {
            return m_curPregress;
        }
    }
	
	public void InitBar(int count) {
        m_count = count;
        m_curPregress = 0;
        // The mask starts at -2.6, the bottom of the 5.2 span.
        mask.localPosition = Vector3.down * MaxHight * 0.5f;
    }

    public void UpdateBar(bool addScore) {
        if (m_curPregress >= m_count) {
            return;
        }
        if (addScore) {
            m_curPregress++;
        }
        else if (m_curPregress > 0) {
            m_curPregress--;
        }
        AudioManager.Instance.PlaySoundEffect("Lv2/mouseclick", 1f, 0);
        mask.DOKill();
        // Target y = 5.2 × progress / count − 2.6; for example, count 4 and progress 2 gives 0,
        // and a full bar gives 2.6.
        mask.DOLocalMoveY(MaxHight * m_curPregress / m_count - 2.6f, 0.3f).SetEase(Ease.Linear).OnComplete(() => {
            if (m_curPregress == m_count && OnFinish != null) {
                OnFinish();
            }
        });
    }
}
