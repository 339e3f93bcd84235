/*
 * Links points with tapes. Each point keeps nodes that name a partner point and the tape renderer
 * between them. Points start invisible and unclickable. ShowPoint(true) and HidePoint(true) act on
 * all partners instead of on this point itself. FinishTape hides this point's partners, then
 * removes the link from both ends and fades the tape fully in. A point left with no links reports
 * itself through the callback and destroys its GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TapePoint : MonoBehaviour
{
    [SerializeField]
    List<TapePointNode> lstOtherNode;

    [SerializeField]
    SpriteRenderer selfRenderer;
    [SerializeField]
    Collider2D selfCol;

    void Start()
    {
        selfRenderer.color = new Color(1, 1, 1, 0);
        selfCol.enabled = false;
    }

    public void ShowPoint(bool showOther = false)
    {
        if (!showOther)
        {
            // A point with no remaining links is never shown or made clickable.
            if (lstOtherNode.Count == 0) return;
            selfRenderer.DOFade(1, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
            selfCol.enabled = true;
        }
        else
        {
            foreach (TapePointNode item in lstOtherNode)
            {
                item.anotherNode.ShowPoint();
            }
        }
    }

    public void HidePoint(bool hideOther = false)
    {
        if (!hideOther)
        {
            selfRenderer.DOKill();
            selfRenderer.color = new Color(1, 1, 1, 0);
            selfCol.enabled = false;
        }
        else
        {
            foreach (TapePointNode item in lstOtherNode)
            {
                item.anotherNode.HidePoint();
            }
        }
    }

    public void FinishTape(TapePoint another, Action<TapePoint> onDestorySelf = null)
    {
        if (another == null) return;

        // HidePoint(true) hides the partners, not this point itself.
        HidePoint(true);
        CloseNodeContact(another, onDestorySelf);
        another.CloseNodeContact(this, onDestorySelf);
    }

    public void CloseNodeContact(TapePoint another, Action<TapePoint> onDestorySelf = null)
    {
        TapePointNode curNode = lstOtherNode.Find(n => n.anotherNode == another);

        if (curNode == null) return;

        lstOtherNode.Remove(curNode);

        if (curNode.tape != null)
        {
            if (curNode.tape.color.a < 1)
                curNode.tape.DOFade(1, 0.5f);
        }
        // For example, a point linked to B and C keeps one link after finishing with B and is
        // destroyed after finishing with C.
        if (lstOtherNode.Count == 0)
        {
            if (onDestorySelf != null) onDestorySelf(this);
            Destroy(gameObject);
        }
    }


    [Serializable]
    class TapePointNode
    {
        [SerializeField]
        public TapePoint anotherNode;
        [SerializeField]
        public SpriteRenderer tape;
    }
}
