/*
 * Shows a pop-up check list of item icons, marking finished ones with an animated tick.
 * ShowCheckList loads the prefab, parents it under Level/CanvasUI, fills the CheckListItem slots
 * through InitItems and then shows it from a start position. The static instance is set in Awake
 * and cleared when the close animation ends, so only one list can be open at a time.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CheckListItem : MonoBehaviour
{
    public Image item;
    public GameObject done;
    public void ShowItem(Sprite sprite, bool isDone, float delay = 0f)
    {
        // A null sprite hides the slot with full transparency and no tick; InitItems uses this to
        // blank every slot first.
        if (sprite == null)
        {
            item.color = new Color(1, 1, 1, 0);
            done.SetActive(false);
            return;
        }
        item.color = Color.white;
        item.sprite = sprite;
        var rect = item.rectTransform;
        var oriSize = rect.sizeDelta;
        item.SetNativeSize();
        var size = rect.sizeDelta;
        // Fits the native size into the slot's original box and keeps the aspect ratio: with a
        // 100x100 box, a 200x50 native size gives 100x25 and a 50x200 native size gives 25x100.
        if (size.x > size.y)
        {
            rect.sizeDelta = new Vector2(oriSize.x, size.y * oriSize.x / size.x);
        }
        else
        {
            rect.sizeDelta = new Vector2(size.x * oriSize.y / size.y, oriSize.y);
        }
        done.SetActive(isDone);
        if (isDone)
        {
            var oriScale = done.transform.localScale;
            done.transform.localScale = Vector3.zero;
            done.transform.DOKill();
            var seq = DOTween.Sequence();
            seq.Append(done.transform.DOScale(oriScale * 1.2f, 0.5f).OnComplete(delegate
            {
                AudioManager.Instance.PlaySoundEffect("UI/pencil");
            }));
            seq.Append(done.transform.DOScale(oriScale, 0.2f));
            seq.SetDelay(delay).Play();
        }
    }
}

public class CheckListView : PopView
{
    public static CheckListView instance { get; private set; }
    public List<CheckListItem> checkItems;
    public GameObject btnClose;
    const string ViewPath = "CheckListView";

    public struct CheckItemData
    {
        public Sprite sprite;
        public bool isDone;
    }

    void Awake()
    {
        instance = this;
    }
    protected override void Start()
    {
        base.Start();
        // The close button is wired only after the show animation ends, so the list cannot be
        // closed while it is still appearing.
        OnShowEnd += delegate
        {
            EventTriggerListener.Get(btnClose).OnDown += delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
            {
                hide();
            };
        };
        OnCloseEnd += () =>
        {
            Destroy(gameObject);
            instance = null;
        };
    }

    public static void ShowCheckList(Vector3 startPos, List<CheckItemData> items)
    {
        if (instance != null)
        {
            return;
        }
        var obj = Instantiate<CheckListView>(Resources.Load<CheckListView>(ViewPath));
        obj.transform.SetParent(GameObject.Find("Level/CanvasUI").transform, false);
        if (items != null)
        {
            obj.InitItems(items);
        }
        obj.show(startPos);
    }

    void InitItems(List<CheckItemData> items)
    {
        foreach (var item in checkItems)
        {
            item.ShowItem(null, false);
        }
        // Ticks start after the show tween, and each done item adds 0.1s: with tweenTime 0.3 the
        // first tick starts at 0.5s and the next at 0.6s. Items beyond the slot count are dropped.
        float delay = tweenTime + 0.2f;
        for (int i = 0; i < items.Count && i < checkItems.Count; ++i)
        {
            checkItems[i].ShowItem(items[i].sprite, items[i].isDone, delay);
            if (items[i].isDone)
            {
                delay += 0.1f;
            }
        }
    }
}
