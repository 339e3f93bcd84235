/*
 * A confirm button for a secondary tool bar: hidden in Start and popped in by showSelectBtn.
 * Pressing it hides it again and raises OnSelectItem.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 二级工具栏：选过一项后显示确定按钮，点击确定发出OnSelectItem
/// </summary>
public class ToolsImageLoader : MonoBehaviour
{
    public GameObject selectBtn;
    public event Action OnSelectItem;

    void Start()
    {
        EventTriggerListener.Get(selectBtn).OnDown += delegate (GameObject go, PointerEventData eventData)
        {
            selectBtn.SetActive(false);
            if (OnSelectItem != null)
            {
                OnSelectItem();
            }
        };
        selectBtn.SetActive(false);
    }

    public void showSelectBtn()
    {
        selectBtn.SetActive(true);
        // Killing the tween and starting from zero makes repeated calls restart the pop instead of
        // stacking tweens.
        selectBtn.transform.DOKill();
        selectBtn.transform.localScale = Vector3.zero;
        selectBtn.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
    }
}
