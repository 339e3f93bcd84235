/*
 * Runs a popup car-assembly puzzle: pieces start hidden on their shadow slots. After the show
 * animation the shadows fade out while the pieces fly to their start points and become draggable.
 * Each piece fixed through FixPiece.OnFixed raises the counter, plays a particle at its slot,
 * shows the slot image and hides the piece. When the count reaches PIECE_COUNT the popup closes
 * and OnSuccess runs on close.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 拼车
/// </summary>

public class FixView : PopView
{
    [Header("pieces")]
    public int PIECE_COUNT = 5;
    public GameObject btnClose;
    public Text compress;
    public ParticleSystem particle;
    public event System.Action OnSuccess;

    private int m_finishPiece = 0;

    public List<RectTransform> piecePoints;//固定位置
    public List<FixPiece> pieces;//拖拽碎片
    public List<Image> pieceShadows;//Shadow标志

    protected override void Start()
    {
        base.Start();

        OnShowEnd += () => {
            StartCoroutine(PlayMoveToStratSlotAnim());
        };

        StartCoroutine(Reset());
    }

    public IEnumerator Reset()
    {
        yield return new WaitForEndOfFrame();

        m_finishPiece = 0;

        // Only indices present in all three lists are set up, so if one list is shorter the extra
        // pieces stay untouched and get no OnFixed handler.
        for (int i = 0; i < pieces.Count && i < piecePoints.Count && i < pieceShadows.Count; i++)
        {
            pieces[i].transform.position = pieceShadows[i].transform.position;
            pieces[i].drag.enabled = false;
            pieces[i].enabled = false;
            pieces[i].gameObject.SetActive(false);
            pieces[i].OnFixed += OnItemHover;
            pieceShadows[i].color = Color.white;
        }
    }

    IEnumerator PlayMoveToStratSlotAnim()
    {
        EventTriggerListener.Get(btnClose).OnDown += (go, eventData) => {
            ClosePopup();
        };
        yield return new WaitForSeconds(1);
        for (int i = 0; i < pieceShadows.Count; i++)
        {
            pieceShadows[i].color = new Color(1, 1, 1, 0);
        }
        for (int i = 0; i < pieces.Count && i < piecePoints.Count; i++)
        {
            pieces[i].gameObject.SetActive(true);
            pieces[i].transform.DOLocalMove(piecePoints[i].localPosition, 0.5f);
        }
        AudioManager.Instance.PlaySoundEffect("UI/cracking");
        // Dragging is enabled only after the 0.5 s move tween has had time to finish.
        yield return new WaitForSeconds(0.5f);
        for(int i = 0;i<pieces.Count;i++)
        {
            pieces[i].enabled = true;
            pieces[i].drag.enabled = true;
        }
    }
    void OnItemHover(CollisionTriggerTool tool)
    {
        AddProgress(tool.collidersContainer.transform.position);
        tool.SetDragEnable(false);
        tool.enabled = false;
        StartCoroutine(PlayPlaceItemSuccessAnim(tool));
        AudioManager.Instance.PlaySoundEffect("UI/Click");
    }
    public void AddProgress(Vector3 pos)
    {
        m_finishPiece += 1;
        // Shows progress as, for example, "2 / 5" after the second piece.
        compress.text = m_finishPiece + " / " + PIECE_COUNT;

        particle.transform.position = pos;
        particle.Play();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
    }
    public IEnumerator PlayPlaceItemSuccessAnim(CollisionTriggerTool tool)
    {
        tool.collidersContainer.GetComponent<Image>().color = Color.white;
        tool.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        // The 0.5 s wait lets the placement feedback play before the success check closes the
        // popup.
        if (m_finishPiece >= PIECE_COUNT)
        {
            OnCloseEnd += OnSuccess;
            ClosePopup();
        }

    }
    public void ClosePopup()
    {
        // Killing the piece tweens and stopping coroutines keeps the fly-in or a pending success
        // check from running after hide.
        foreach (FixPiece piece in pieces) piece.transform.DOKill();
        StopAllCoroutines();
        hide();
    }

}
