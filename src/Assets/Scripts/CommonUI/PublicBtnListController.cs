/*
 * Drives the in-level button bar: shop, home, an optional check-list button and an optional skip
 * button. A dictionary keyed by tool name holds each tool's icon and done state. InitCheckList
 * fills it, UpdateCheckList changes entries and spins the check button, and clicking that button
 * passes a snapshot of the values to CheckListView. ShowSkip and HideSkip swap the normal buttons
 * for the skip button with chained scale tweens, and clickSkip fires OnSkip at most once per
 * subscription.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PublicBtnListController : MonoBehaviour
{
    [Header("button")]
    public GameObject btnShop;
    public GameObject btnHome;
    public GameObject btnCheck;
    public GameObject btnSkip;
    Dictionary<string, CheckListView.CheckItemData> dicChecklist;

    //退出 返回主地图
    public event Action OnQuit;
    public event Action OnSkip;
    private bool m_clickEnable = true;

    void Start()
    {
        EventTriggerListener.Get(btnShop).OnDown += delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            clickShop();
        };
        EventTriggerListener.Get(btnHome).OnDown += delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            clickOutdoor();
        };
        if (btnCheck != null)
        {
            EventTriggerListener.Get(btnCheck).OnDown += delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
            {
                clickCheckList();
            };
        }
        // Created here unless InitCheckList already made it, so an already filled list is kept.
        if (dicChecklist == null)
            dicChecklist = new Dictionary<string, CheckListView.CheckItemData>();
        if (btnSkip != null)
        {
            EventTriggerListener.Get(btnSkip).OnDown += delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
            {
                clickSkip();
            };
            // The skip button starts at zero scale and stays hidden until ShowSkip.
            btnSkip.transform.localScale = Vector3.zero;
        }
    }

    void clickShop()
    {
        ShopController.ShowShop(GameObject.Find("TopCanvas").transform);
    }

    void clickOutdoor()
    {
        if (m_clickEnable && OnQuit != null)
        {
            OnQuit.Invoke();
        }
    }

    public void InitCheckList(List<BaseTool[]> toolsList)
    {
        if (toolsList == null)
        {
            return;
        }
        if (dicChecklist == null)
        {
            dicChecklist = new Dictionary<string, CheckListView.CheckItemData>();
        }
        else
        {
            dicChecklist.Clear();
        }

        foreach (var tool in toolsList)
        {
            for (var j = 0; j < tool.Length; j++)
            {
                var item = new CheckListView.CheckItemData();
                item.sprite = tool[j].tool_default_Image.sprite;
                item.isDone = false;
                // Add throws on a duplicate key, so each toolName across all arrays must be
                // unique.
                dicChecklist.Add(tool[j].toolName, item);
            }
        }
    }

    public void UpdateCheckList(string toolName,bool isDone)
    {
        if (dicChecklist.ContainsKey(toolName))
        {
            var item = dicChecklist[toolName];
            // CheckItemData is a struct, so the changed copy must be written back into the
            // dictionary.
            item.isDone = isDone;
            dicChecklist[toolName] = item;
            // Kills any running spin first, and the reset to identity on completion keeps spins
            // from adding up.
            btnCheck.transform.DOKill();
            btnCheck.transform.DOLocalRotate(new Vector3(0, 0, 360), 1, RotateMode.FastBeyond360).SetEase(Ease.InOutQuart).OnComplete(delegate
            {
                btnCheck.transform.localRotation = Quaternion.identity;
            });
            if (isDone)
            {
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }
        }
    }

    void clickCheckList()
    {
        var items = new List<CheckListView.CheckItemData>();
        items.AddRange(dicChecklist.Values);
        CheckListView.ShowCheckList(btnCheck.transform.position, items);
    }

    public void ShowSkip()
    {
        btnSkip.transform.localScale = Vector3.zero;

        var seq = DOTween.Sequence();
        seq.Append(btnShop.transform.DOScale(Vector3.zero, 0.1f));
        seq.Append(btnHome.transform.DOScale(Vector3.zero, 0.1f));
        // The check button is shrunk only if it exists and is active, so a hidden one is left
        // untouched.
        if (btnCheck != null && btnCheck.activeInHierarchy)
        {
            seq.Append(btnCheck.transform.DOScale(Vector3.zero, 0.1f));
        }
        seq.Append(btnSkip.transform.DOScale(Vector3.one, 0.2f).OnComplete(delegate
         {
             // The skip listener turns on only after the grow finishes, and HideSkip turns it off
             // first, so taps during either tween are ignored.
             EventTriggerListener.Get(btnSkip).enabled = true;
             AudioManager.Instance.PlaySoundEffect("UI/heart");
         }));
        seq.Play();
    }
    public void HideSkip()
    {
        EventTriggerListener.Get(btnSkip).enabled = false;
        var seq = DOTween.Sequence();
        seq.Append(btnSkip.transform.DOScale(Vector3.zero, 0.1f));
        if (btnCheck != null && btnCheck.activeInHierarchy)
        {
            seq.Append(btnCheck.transform.DOScale(Vector3.one, 0.2f));
        }
        seq.Append(btnHome.transform.DOScale(Vector3.one, 0.2f));
        seq.Append(btnShop.transform.DOScale(Vector3.one, 0.2f));
        seq.OnComplete(delegate
        {
            AudioManager.Instance.PlaySoundEffect("UI/heart");
        });
        seq.Play();
    }

    void clickSkip()
    {
        if (OnSkip != null)
        {
            OnSkip.Invoke();
            // Clearing the event after invoking makes a skip handler run once; later taps only
            // hide the button.
            OnSkip = null;
        }
        HideSkip();
    }

    public void ClearSkipAction()
    {
        OnSkip = null;
    }
}
