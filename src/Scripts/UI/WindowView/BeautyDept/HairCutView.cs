/*
 * A pop-up haircut step that shows one hair image at a time and has a scissor rub tool cut the
 * hairs in order. The scissor animator stays paused at speed 0 and only plays while the tool is
 * rubbing. It pauses again when the tool hovers out. Each successful rub advances m_curTip, drops
 * a checkmark and reveals the next hair. After the last hair the tool returns home, OnSuccess is
 * chained onto OnClose and the view hides after one second. Dragging is blocked during the show
 * animation and enabled when it ends.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HairCutView : PopView
{
    [SerializeField]
    GameObject btnClose;

    [Header("Tool")]
    [SerializeField]
    RubTool scissorTool;

    [SerializeField]
    Animator scissorAni;
    [SerializeField]
    Image[] hairs;

    public event Action OnSuccess;

    /// <summary>
    /// Index of the hair that can currently be cut; it reaches hairs.Length once every hair is
    /// done.
    /// </summary>
    int m_curTip;

    protected override void Start()
    {
        base.Start();
        m_curTip = 0;
        // Speed 0 freezes the scissor animation until the first rub.
        scissorAni.speed = 0;
        // Hair 0 starts opaque with its collider on, and every other hair is fully transparent
        // with its collider off, so only the current hair can be rubbed.
        for (int i = 0; i < hairs.Length; i++)
        {
            if (i == m_curTip)
            {
                hairs[i].color = Color.white;
                hairs[i].GetComponent<BoxCollider2D>().enabled = true;
            }
            else
            {
                hairs[i].color = new Color(1, 1, 1, 0);
                hairs[i].GetComponent<BoxCollider2D>().enabled=false;
            }

        }
        OnShow += () => { scissorTool.drag.enabled = false; };
        OnShowEnd += InitScissorTool;
    }

    private void InitScissorTool()
    {
        scissorTool.drag.enabled = true;
        EventTriggerListener.Get(btnClose).OnDown += (go, eventData) =>
        {
            hide();
        };
        scissorTool.OnRubEvent += (tool, col) =>
        {
            if (scissorAni.speed == 0)
            {
                scissorAni.speed = 1;
            }
        };
        scissorTool.OnHoverOutEvent += (tool) =>
        {
            if (scissorAni.speed == 1)
            {
                scissorAni.speed = 0;
            }
        };
        scissorTool.OnRubSuccessEvent += (tool, col) =>
        {
            // Turning off the cut hair's collider stops further rubs on it.
            col.enabled = false;
            m_curTip++;

            //显示对勾提示完成任务
            var finish = (GameObject)GameObject.Instantiate(Resources.Load("18stepfinish"));
            // The checkmark is placed at the dragged tool, pushed one unit along z.
            finish.transform.position = tool.drag.dragTarget.position + Vector3.forward;

            // Example: with three hairs, cutting hair 0 makes m_curTip 1, so hair 1 shows and the
            // rest fade out over 0.3 seconds. Cutting hair 2 makes it 3, which takes the else
            // branch.
            if (m_curTip < hairs.Length)
            {
                for (int i = 0; i < hairs.Length; i++)
                {
                    if (i == m_curTip)
                    {
                        hairs[i].color = Color.white;
                        hairs[i].GetComponent<BoxCollider2D>().enabled = true;
                    }
                    else
                    {
                        hairs[i].DOFade(0, 0.3f);
                        hairs[i].GetComponent<BoxCollider2D>().enabled = false;
                    }
                }
                tool.showIndicators();
            }
            else
            {
                if (scissorAni.speed == 1)
                {
                    scissorAni.speed = 0;
                }
                tool.drag.BackPosition();
                // Dragging is switched off only after the tool's return tween ends.
                tool.drag.OnTweenOverAction += (drag) => { drag.enabled = false; };
                // OnSuccess is chained only on this path, so closing with the button does not
                // raise it.
                OnClose += OnSuccess;
                StartCoroutine(DelayClose());
            }
            
        };
    }

    IEnumerator DelayClose()
    {
        // One-second pause after the last cut before hiding.
        yield return new WaitForSeconds(1);
        hide();
    }
}
