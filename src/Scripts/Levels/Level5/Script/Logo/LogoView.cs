/*
 * Runs a two-step logo puzzle popup. In step one the player picks one of the choose buttons. The
 * pick animates away the other buttons, and PreLoadTip2 loads that logo's piece and shadow sprites
 * in parallel. It then waits until m_curTip leaves 0, which happens when the pick animation ends,
 * and only then shows the matching PiecesGroup. The pieces appear on their shadows, fly to their
 * start points and become draggable. Each fixed piece adds a star and a progress count. At
 * PIECE_COUNT the finish sprite replaces the shadow, blinks, and the popup closes, raising
 * OnSuccess with the chosen index once the close finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Logo view.
/// </summary>
public class LogoView : PopView
{
    [SerializeField]
    GameObject btnClose;

    [Header("--------Tip1--------")]
    [SerializeField]
    Transform chooseContainer;
    [SerializeField]
    List<CollisionClickTool> chooseBtns;

    [Header("--------Tip2--------")]
    [Header("pieces")]
    [SerializeField]
    GameObject toolBox;
    [SerializeField]
    List<PiecesGroup> lstPieceGourps;

    public event Action<int> OnSuccess;

    /// <summary>
    /// Index of the chosen logo, -1 until Tip1Finish sets it. It selects the lstPieceGourps entry
    /// and the logo sprite folder.
    /// </summary>
    int shooseIndex = -1;

    /// <summary>
    /// The finish check compares against this constant of 4, not against the size of the chosen
    /// group's pieces list.
    /// </summary>
    const int PIECE_COUNT = 4;
    int m_finishPiece;
    int m_curTip;

    const string LogoBasePath = "Level5/UI/View/LogoView/";

    protected override void Start()
    {
        base.Start();

        chooseContainer.gameObject.SetActive(true);

        OnShowEnd += InitTip1; 
    }

    void InitTip1()
    {
        EventTriggerListener.Get(btnClose).OnDown += (go, pointData) =>
        {
            ClosePopup();
        };
        m_curTip = 0;
        chooseContainer.gameObject.SetActive(true);
        for (int i = 0; i < chooseBtns.Count; i++)
        {
            chooseBtns[i].OnPastered += OnPastered;
            chooseBtns[i].lockTool(MiniShopController.ShopType.Tools,new Vector2(105,-105),1.3f);
        }
    }

    void OnPastered(CollisionClickTool tool)
    {
        // Every button is unsubscribed after the first paste, so a second paste cannot start
        // another step-two load.
        for (int i = 0; i < chooseBtns.Count; i++)
        {
            chooseBtns[i].OnPastered -= OnPastered;
        }
        Tip1Finish(tool.toolIndex);
        StartCoroutine(PreLoadTip2(tool.toolIndex));
    }

    void Tip1Finish(int chooseIndex)
    {
        shooseIndex = chooseIndex;
        foreach (var item in chooseBtns)
        {
            if (chooseIndex == item.toolIndex)
            {
                item.tool_default_Image.DOFade(0, 1f);
                // The chosen button fades out and moves to (0,110) over 1 s. Only on completion
                // does m_curTip become 1, which releases the wait loop in PreLoadTip2.
                item.transform.DOLocalMove(new Vector3(0,110,0), 1f).OnComplete(()=>
                    {
                        chooseContainer.gameObject.SetActive(false);
                        m_curTip++;
                    });
            }
            else
            {
                var itemImgs = item.GetComponentsInChildren<Image>();
                foreach (var img in itemImgs)
                {
                    img.DOFade(0, 0.5f);
                }
            }
        }
    }

    IEnumerator PreLoadTip2(int index)
    {
        var piecesGroup = lstPieceGourps[index];

        // Each iteration loads piece i's sprite logo_<index>_<i>.png and then the group's shadow
        // sprite. Yielding on the inner coroutines makes the loads run one after another.
        for (int i = 0; i < piecesGroup.pieces.Count && i < piecesGroup.pieceShadows.Count; i++)
        {
            yield return StartCoroutine(LoadSpriteAndReplace(LogoBasePath + "Logo_" + index + "/logo_" + index + "_" + i + ".png",piecesGroup.pieces[i].tool_default_Image));
            yield return StartCoroutine(LoadSpriteAndReplace(LogoBasePath + "Logo_" + index + "/logo_" + index + "_shadow.png", piecesGroup.pieceShadowRoot));
        }

        while (m_curTip == 0)
        {
            yield return null;
        }
        toolBox.SetActive(true);
        piecesGroup.tableRoot.SetActive (true);
        piecesGroup.toolRoot.SetActive(true);
        // Defers InitTip2 to the end of the frame in which the roots were activated, before it
        // reads the shadow positions.
        yield return new WaitForEndOfFrame();
        InitTip2(piecesGroup);
    }

    void InitTip2(PiecesGroup piecesGroup)
    {
        m_finishPiece = 0;
        for (int i = 0; i < piecesGroup.pieces.Count && i < piecesGroup.piecePoints.Count && i < piecesGroup.pieceShadows.Count; i++)
        {
            // Each piece starts on top of its shadow, hidden, with both its drag and its own
            // component disabled, so it cannot be grabbed until PlayMoveToStratSlotAnim enables
            // it.
            piecesGroup.pieces[i].transform.position = piecesGroup.pieceShadows[i].transform.position;
            piecesGroup.pieces[i].gameObject.SetActive(false);
            piecesGroup.pieces[i].drag.enabled = false;
            piecesGroup.pieces[i].enabled = false;
            piecesGroup.pieces[i].OnFixed += OnItemHover;
        }

        StartCoroutine(PlayMoveToStratSlotAnim(piecesGroup));
    }
    IEnumerator PlayMoveToStratSlotAnim(PiecesGroup piecesGroup)
    {
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < piecesGroup.pieces.Count && i < piecesGroup.piecePoints.Count; i++)
        {
            piecesGroup.pieces[i].gameObject.SetActive(true);
            piecesGroup.pieces[i].transform.DOLocalMove(piecesGroup.piecePoints[i].localPosition, 0.5f);
        }
        AudioManager.Instance.PlaySoundEffect("UI/cracking");
        yield return new WaitForSeconds(0.5f);
        // Dragging is enabled only after the 0.5 s wait that matches the 0.5 s move tween, so
        // pieces cannot be grabbed mid-flight.
        for (int i = 0; i < piecesGroup.pieces.Count; i++)
        {
            piecesGroup.pieces[i].enabled = true;
            piecesGroup.pieces[i].drag.enabled = true;
        }
    }

    void OnItemHover(FixPiece tool)
    {
        AddProgress(tool.collidersContainer.transform.position);
        tool.SetDragEnable(false);
        tool.enabled = false;
        StartCoroutine(PlayPlaceItemSuccessAnim(tool));
        AudioManager.Instance.PlaySoundEffect("UI/Click");
    }

    public void AddProgress(Vector3 pos)
    {
        m_finishPiece++;

        // The star prefab comes from Resources and is parented under Level/CanvasUI without
        // keeping world position, then placed at the world position of the fixed piece.
        GameObject star = Instantiate(Resources.Load<GameObject>("1toolstar"));
		star.transform.SetParent(GameObject.Find("Level/CanvasUI").transform,false);
        star.transform.position = pos;
    }

    public IEnumerator PlayPlaceItemSuccessAnim(FixPiece tool)
    {
        // This runs after every fix but acts only once the count reaches PIECE_COUNT. The third
        // fix does nothing here, and the fourth starts the finish sequence.
        if (m_finishPiece >= PIECE_COUNT)
        {
            yield return StartCoroutine(LoadSpriteAndReplace(LogoBasePath + "Logo_" + shooseIndex + "/logo_" + shooseIndex + "_finish.png",lstPieceGourps[shooseIndex].pieceShadowRoot,true, (t) =>
                {
                    //传入回调删除拼块
                    foreach(var item  in lstPieceGourps[shooseIndex].pieces)
                    {
                        item.gameObject.SetActive(false);
                    }
                }));
            // OnSuccess is raised only after the close animation ends, not at the moment the
            // puzzle is completed.
            OnCloseEnd += () =>
                {
                    if (OnSuccess != null)
                        OnSuccess(shooseIndex);
                };
            
            // Five yoyo loops of 0.5 s fade the shadow between its alpha and 0.5 for 2.5 s. An odd
            // loop count ends at 0.5.
            yield return lstPieceGourps[shooseIndex].pieceShadowRoot.DOFade(0.5f, 0.5f).SetEase(Ease.Linear).SetLoops(5, LoopType.Yoyo).WaitForCompletion();
            ClosePopup();
        }
    }
    public void ClosePopup()
    {
        StopAllCoroutines();
        hide();
    }

    /// <summary>
    /// Holds one logo's roots and shadow image. Index i of pieces, piecePoints and pieceShadows
    /// refers to the same piece.
    /// </summary>
    [System.Serializable]
    class PiecesGroup
    {
        public GameObject tableRoot;
        public GameObject toolRoot;
        public Image pieceShadowRoot;
        public List<RectTransform> piecePoints;
        public List<FixPiece> pieces;
        public List<RectTransform> pieceShadows;
    }
}
