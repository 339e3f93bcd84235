/*
 * Runs a shower tool like FoamCleanTool, but for FoamToolNoHand targets and without releasing any
 * FoamTool. It calls finishTool on any drag frame after which every target reports cleared.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using DG.Tweening;

public class FoamCleanToolNoHand : BaseTool
{
    [Space()]
    [Header("Foam Clean Tool")]
    public ParticleSystem showerParticle;

    public FoamToolNoHand[] foamTools;

    public float clearRadius = 0.2f;

    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        if (showerParticle)
        {
            showerParticle.Play();
        }

        base.OnDragToolBegin(drag, eventData);
    }

    /// <summary>
    /// The clear check runs on each drag frame, so finishTool follows the first frame that leaves
    /// all targets empty.
    /// </summary>
    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);
        if (RemoveFoams())
        {
            finishTool();
        }
    }

    /// <summary>
    /// Every target gets its removal pass, because the loop never stops early; the result is true
    /// only if each one reports cleared. With an empty foamTools array it is true at once.
    /// </summary>
    protected bool RemoveFoams()
    {
        bool result = true;
        for (int i = 0; i < foamTools.Length; i++)
        {
            foamTools[i].RemoveFoam(m_drag.triggerPos.position, clearRadius);
            if (!foamTools[i].isCleared())
            {
                result = false;
            }
        }
        return result;
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        if (showerParticle)
        {
            showerParticle.Stop();
        }
    }
}
