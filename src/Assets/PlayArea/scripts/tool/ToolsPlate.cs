/*
 * Slides a tool bar between its scene position and that position plus hideOffset, playing a rope
 * sound with the same delay, and switches dragging for the tools under it. Start records the shown
 * position and moves the bar out, so PopTools and HideTools rely on Start having run.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 工具栏：弹出/收起，屏蔽工具的点击
/// </summary>
public class ToolsPlate : MonoBehaviour
{
    public Vector3 hideOffset = new Vector3(-200, 0, 0);
    public float tweenTime = 1f;
    public event Action OnPopTools;

    private Vector3 m_showPos;

    void Start()
    {
        m_showPos = transform.localPosition;
        // With the bar at (100,0,0) and the default offset, it starts hidden at (-100,0,0).
        transform.localPosition = m_showPos + hideOffset;
    }

    public void PopTools(float delay = 0)
    {
        // Killing first keeps a pop and a hide from running together. OnPopTools fires only when a
        // pop finishes, never on hide.
        transform.DOKill();
        transform.DOLocalMove(m_showPos, tweenTime).SetEase(Ease.OutBack).SetDelay(delay).OnComplete(() =>
        {
            if (OnPopTools != null)
            {
                OnPopTools();
            }
        });
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_RopeSwing, 1, delay);
    }

    public void HideTools(float delay = 0)
    {
        transform.DOKill();
        transform.DOLocalMove(m_showPos + hideOffset, tweenTime).SetDelay(delay);
        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_RopeSwing, 1, delay);
    }

    //block为false时工具栏里的工具不能拖动（正在拖动的工具不受影响）
    public void SetBlock(bool block)
    {
        // Tools with no drag are switched too; only those in the middle of a drag are skipped.
        foreach (BaseTool tool in GetComponentsInChildren<BaseTool>())
        {
            if (!tool.drag || !tool.drag.isDragging)
            {
                tool.SetDragEnable(block);
            }
        }
    }
}
