/*
 * Runs a click tool that plays a squash-and-stretch on its image and then raises OnPastered. While
 * the animation runs, m_endAni stays false and further clicks are ignored. With showEffect off,
 * the event fires at once.
 */
using UnityEngine;
using DG.Tweening;

public class CollisionClickTool : BaseTool
{
    [Header("ClickTool")]
    public int toolIndex = 0;
    public bool showEffect = true;
    /// <summary>
    /// False while the click animation plays; it is set back to true in the X sequence's completion
    /// callback.
    /// </summary>
    private bool m_endAni = true;

    public event System.Action<CollisionClickTool> OnPastered;

    protected override void OnClickTool()
    {
        if (!m_endAni)
            return;

        base.OnClickTool();
        if (showEffect)
        {
            // The scale is read at click time and each step multiplies it, so the image ends at
            // the scale it had before the click.
            Vector3 scale = tool_default_Image.transform.localScale;
            m_endAni = false;
            Sequence sequenceX = DOTween.Sequence();
            sequenceX.Append(tool_default_Image.transform.DOScaleX(scale.x * 0.7f, 0.1f));
            sequenceX.Append(tool_default_Image.transform.DOScaleX(scale.x * 1.25f, 0.1f));
            sequenceX.Append(tool_default_Image.transform.DOScaleX(scale.x * 0.9f, 0.1f));
            sequenceX.Append(tool_default_Image.transform.DOScaleX(scale.x * 1f, 0.05f));
            // The X sequence lasts 0.35s (0.7, 1.25, 0.9, 1.0 times the scale), and OnPastered
            // fires only when it completes.
            sequenceX.Play().OnComplete(()=> {
                pasterOn();
                m_endAni = true;
            });

            // Y runs the opposite pattern (1.25, 0.7, 1.1, 1.0) over the same timing, so width and
            // height trade off each step.
            Sequence sequenceY = DOTween.Sequence();
            sequenceY.Append(tool_default_Image.transform.DOScaleY(scale.y * 1.25f, 0.1f));
            sequenceY.Append(tool_default_Image.transform.DOScaleY(scale.y * 0.7f, 0.1f));
            sequenceY.Append(tool_default_Image.transform.DOScaleY(scale.y * 1.1f, 0.1f));
            sequenceY.Append(tool_default_Image.transform.DOScaleY(scale.y * 1f, 0.05f));
            sequenceY.Play();
        }
        else
        {
            pasterOn();
        }
    }

    void pasterOn()
    {
        if (OnPastered != null)
        {
            OnPastered(this);
        }
    }
}
