/*
 * A perm rub tool for eyelashes, where each lash pairs an original image, a burned image and a
 * collider. While a lash is rubbed, its burned image's alpha follows that lash's rub count as a
 * fraction of rubCount. When rubbing a lash ends, its collider is turned off, the original fades
 * out, the burned image becomes opaque and a click plays. Once the number of finished lashes
 * equals the number of colliders, dragging stops, the tool finishes and returns home, and any drag
 * sound is stopped.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 烧睫毛的工具
/// </summary>
public class PermEyelashesTool : RubTool
{
    /// <summary>
    /// 每个线条的状态
    /// </summary>
    [Serializable]
    public class LashSprite
    {
        public Image original;
        public Image success;
        public Collider2D col;
    }

    /// <summary>
    /// 烧过的线条和原始线条
    /// </summary>
    public List<LashSprite> LashSprites;

    //已完成的线条数
    int m_spriteChangeCount;

    protected override void Start()
    {
        base.Start();
        UpdateColsStartDrag = false;
        foreach (Collider2D col in colliders)
        {
            if (col != null)
            {
                getCount(col.name);
            }
        }
    }

    protected override void OnRub(Collider2D col)
    {
        base.OnRub(col);
        //烧前和烧后的线条图片切换
        var lashSprite = LashSprites.Find(l => l.col == col);

        if (lashSprite != null)
        {
            // Example: 5 rubs with rubCount 10 gives an alpha of 0.5.
            float alhpa = (float)getCount(col.name) / rubCount;
            lashSprite.success.color = new Color(1, 1, 1, alhpa);
        }
    }

    protected override void OnRubEnd(Collider2D col)
    {
        base.OnRubEnd(col);

        // Turning off the collider keeps a finished lash from being rubbed or counted again.
        col.enabled = false;
        m_spriteChangeCount++;

        //烧前和烧后的线条图片切换
        var lashSprite = LashSprites.Find(l => l.col == col);

        if (lashSprite != null)
        {
            lashSprite.original.DOFade(0, 0.2f);
            lashSprite.success.color = Color.white;
        }
        AudioManager.Instance.PlaySoundEffect("UI/Click");
        //判断线条是否全部变型完成
        if (m_spriteChangeCount == colliders.Length)
        {
            //关闭拖拽
            SetDragEnable(false);
            //工具回到原位
            finishTool();

            // The tool is sent back to its start only after finishTool has run.
            drag.BackPosition();

            if (dragingToolSound && !string.IsNullOrEmpty(m_dragingToolSoundId))
            {
                AudioManager.Instance.StopMusicByGUID(m_dragingToolSoundId);
            }
        }
    }
}
