/*
 * Erases directly on initialised painter canvases while the tool is dragged, with an optional
 * particle effect running from drag start until the tool's return tween ends. At drag start each
 * canvas is switched to erase mode with this tool's pen and scale. Uninitialised canvases are
 * skipped throughout.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 清洁刷工具
/// </summary>
public class ScribbleCleanTool : BaseTool 
{
	[Space]
	[Header("Scribble Clean Tool")]
	public ParticleSystem showerParticle;
	public RenderTexturePainter[] painterCanvas;
	public Texture2D penTex;

	public float penScale = 1f;

	protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData)
	{
		if (showerParticle) {
			showerParticle.Play ();
		}

		foreach (var p in painterCanvas) {
			if (p.isInited) {
				// penTex replaces the canvas pen only when it is assigned; penScale and erase mode
				// are always applied.
				p.penTex = penTex != null ? penTex: p.penTex;
				p.brushScale = penScale;
				p.isErase = true;
			}
		}

		base.OnDragToolBegin (drag, eventData);
	}

	protected override void OnDragTool (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);
		foreach (var p in painterCanvas) {
			if (p.isInited) {
				var t = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
				p.Drawing (Camera.main.WorldToScreenPoint (t.position));
			}
		}
	}

	protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData)
	{
		foreach (var p in painterCanvas) {
			if (p.isInited) {
				p.EndDraw ();
			}
		}
		base.OnDragToolEnd (drag, eventData);
	}

	protected override void OnDragToolTweenOver (UGUIDrag drag)
	{
		base.OnDragToolTweenOver (drag);

		if (showerParticle) {
			showerParticle.Stop ();
		}
	}
}
