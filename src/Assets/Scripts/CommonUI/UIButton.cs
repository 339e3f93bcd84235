/*
 * Every instance shrinks to zero scale in Awake and joins a static list. ShowUIButton tweens each
 * listed button back to its saved scale, and OnDestroy takes a button off the list.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 界面按钮：开始隐藏，ShowUIButton 时弹出
/// </summary>
public class UIButton : MonoBehaviour
{
    static List<UIButton> s_buttons = new List<UIButton>();
    private Vector3 m_scale;

    void Awake()
    {
        m_scale = transform.localScale;
        transform.localScale = Vector3.zero;
        s_buttons.Add(this);
    }

    void OnDestroy()
    {
        s_buttons.Remove(this);
    }

    public static void ShowUIButton()
    {
        foreach (UIButton button in s_buttons)
        {
            button.transform.DOScale(button.m_scale, 0.5f).SetEase(Ease.OutBack);
        }
    }
}
