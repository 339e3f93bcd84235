/*
 * A pop-up view for the eyelash perm step. Once a frame has ended after show, it waits for the
 * show animation to finish. It then slides the tool container in from just past the right screen
 * edge, starts a finger hint, and listens for the perm tool to finish or the close button to be
 * pressed. Both paths register a close-end callback that raises EyeLashFinished or
 * EyeLashUnfinished and then destroys the view. Both then call hide, which slides the container
 * back out.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 睫毛视图
/// </summary>
public class EyeLashView : PopView
{
    /// <summary>
    /// 关闭按钮
    /// </summary>
    [Header("Button")]
    public GameObject btnClose;

    /// <summary>
    /// 工具容器
    /// </summary>
    [Header("Tool")]
    public Transform toolContainer;

    /// <summary>
    /// 烧睫毛工具
    /// </summary>
    public PermEyelashesTool tool;

    /// <summary>
    /// 眼部的画布
    /// </summary>
    [Header("Other")]
    public Transform lashCanvas;

    /// <summary>
    /// 手指动画
    /// </summary>
    FingerTips m_finger;

    Transform m_eyeShowDiamonds = null;

    /// <summary>
    /// Set by whichever of Finish or Close runs first, so only that path registers its close
    /// callback and hides the view; it is never cleared.
    /// </summary>
    bool m_closing;

    protected override void Start()
    {
        base.Start();
        // Parks the container 5 units right of the screen's middle-right point, keeping its y, so
        // the later slide to local x 0 starts off screen.
        toolContainer.position = new Vector3(Native2dScreenUtil.GetScreenMiddleRight().x + 5, toolContainer.position.y);
        toolContainer.gameObject.SetActive(false);
    }

    public void show(Vector3 startPos)
    {
        base.show(startPos);
        // Handler wiring runs in a coroutine that first waits for the end of the current frame.
        StartCoroutine(DelayInit());
    }

    IEnumerator DelayInit()
    {
        yield return new WaitForEndOfFrame();

        // Everything in this callback waits until the base view reports its show animation has
        // finished.
        OnShowEnd += () =>
        {
            toolContainer.gameObject.SetActive(true);

            //将工具容器移动到指定位置 显示小手指动画 操作烧睫毛工具
            toolContainer.DOLocalMoveX(0, 0.8f).SetEase(Ease.InBack).OnComplete(() =>
            {
                // The finger hint is created only after the 0.8-second slide completes, and is
                // given points one unit above and one unit below the eye canvas.
                m_finger = FingerTips.Create(lashCanvas);
                if (m_finger != null)
                {
                    m_finger.showTips(lashCanvas.position + Vector3.up, lashCanvas.position + Vector3.down, 0.85f);
                }
            });

            //烧睫毛工具操作完成
            this.tool.OnFinished += (BaseTool tool) =>
            {
                // Finish is started as a coroutine because it waits two seconds before hiding.
                StartCoroutine(Finish());
            };
        };

        //点击关闭按钮
        EventTriggerListener.Get(btnClose).OnDown += (go, eventData) =>
        {
            // Closing by button ends the step as unfinished.
            Close();
        };
    }

    /// <summary>
    /// 烧睫毛工具操作完成
    /// </summary>
    /// <returns></returns>
    IEnumerator Finish()
    {
        // A second completion, or one after the close button, does nothing.
        if (m_closing) yield break;
        m_closing = true;
        // Runs once the hide animation ends; the success event is raised before the view object is
        // destroyed.
        OnCloseEnd += () =>
        {
            if (EyeLashFinished != null)
            {
                EyeLashFinished();
            }
            Destroy(gameObject);
        };

        if (m_finger != null)
        {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }
        // Spawns the star particle under the eye canvas, keeping its local transform, then snaps
        // it to the canvas position.
        var particle = GameObject.Instantiate(Resources.Load<GameObject>("1toolstar"));
        particle.transform.SetParent(lashCanvas.transform, false);
        particle.transform.position = lashCanvas.position;

        // The two-second wait lets the particle play before the view hides.
        yield return new WaitForSeconds(2);

        hide();
    }

    /// <summary>
    /// 关闭按钮
    /// </summary>
    void Close()
    {
        if (m_closing) return;
        m_closing = true;
        if (m_finger != null)
        {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }

        // Same shape as the Finish callback, but it raises the unfinished event instead.
        OnCloseEnd += () =>
        {
            if (EyeLashUnfinished != null)
            {
                EyeLashUnfinished();
            }
            Destroy(gameObject);
        };

        if (m_finger != null)
        {
            Destroy(m_finger.gameObject);
            m_finger = null;
        }
        hide();
    }

    public event Action EyeLashFinished;
    public event Action EyeLashUnfinished;

    /// <summary>
    /// Stops any running container tween, then moves the container back past the right screen edge,
    /// one unit below the content, over tweenTime.
    /// </summary>
    public override void hide()
    {
        //将工具容器移动到指定位置
        toolContainer.DOKill();
        toolContainer.DOMove(new Vector3(Native2dScreenUtil.GetScreenMiddleRight().x + 5, content.position.y - 1), tweenTime);
        base.hide();
    }
}
