/*
 * Fades rubbed sprites out as this RubTool is used on them, and finishes the tool once spriteCount
 * of them are fully rubbed; ResetStatus re-enables every collider and makes its sprite opaque
 * again.
 */
using UnityEngine;
using DG.Tweening;

public class SpriteRubFadeTool : RubTool
{
    public int spriteCount = 1;
    private int m_spriteCleanedCount = 0;

    protected override void OnRub(Collider2D col)
    {
        base.OnRub(col);

        SpriteRenderer r = col.transform.GetComponent<SpriteRenderer>();
        if (r != null)
        {
            // Alpha falls with the rub count; e.g. a rubCount of 5 and 2 rubs gives 3 / 5 = 0.6.
            float alpha = (float)(rubCount - getCount(col.name)) / rubCount;
            r.color = new Color(r.color.r, r.color.g, r.color.b, alpha);
        }
    }


    protected override void OnRubEnd(Collider2D col)
    {
        base.OnRubEnd(col);
        col.enabled = false;
        m_spriteCleanedCount++;

        // Needs an exact match, so with spriteCount 3 the tool finishes on the third cleaned
        // sprite.
        if (m_spriteCleanedCount == spriteCount)
        {
            SetDragEnable(false);
            m_drag.BackPosition();
            finishTool();
        }


    }


    public override void ResetStatus()
    {
        base.ResetStatus();
        m_spriteCleanedCount = 0;
        foreach (Collider2D col in colliders)
        {
            col.enabled = true;
            SpriteRenderer r = col.transform.GetComponent<SpriteRenderer>();
            if (r != null)
            {
                r.color = new Color(r.color.r, r.color.g, r.color.b, 1);
            }
        }
    }
}
