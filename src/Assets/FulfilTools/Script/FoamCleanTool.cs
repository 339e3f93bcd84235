/*
 * Runs a shower tool whose drag removes foam from every listed FoamTool within clearRadius of the
 * drag's trigger point, on each drag frame. Drag begin first releases any active FoamTool and
 * starts the shower particle. The particle stops once the return tween ends.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using DG.Tweening;

public class FoamCleanTool : BaseTool
{
    [Space()]
    [Header("Foam Clean Tool")]
    public ParticleSystem showerParticle;

    public FoamTool[] foamTools;

    public float clearRadius = 0.2f;


    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        if (showerParticle)
        {
            showerParticle.Play();
        }
        // Clears FoamTool's shared current-tool slot and restores that tool's default sprite
        // before this drag starts.
        FoamTool.DisableCurrentFoamTool();

        base.OnDragToolBegin(drag, eventData);
    }

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        for (int i = 0; i < foamTools.Length; i++)
        {
            // Requires triggerPos to be set on the drag component; the radius is measured in each
            // foam container's local space.
            foamTools[i].RemoveFoam(m_drag.triggerPos.position, clearRadius);
        }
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
