/*
 * Paints one painter canvas at the drag point, initialising it with the source texture on the
 * first drag, and fades it out and disposes it on reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary>
/// 刷工具
/// </summary>
public class ScribbleTool : BaseTool
{
	[Space]
	[Header("Scribble Tool")]
	public RenderTexturePainter painterCanvas;
	public Texture2D penTex;
	public Texture2D sourceTex;
	public string sourceTexPath;
	public float penScale = 1f;

	protected override void Start ()
	{
		base.Start ();
	}

	protected IEnumerator FadeOutPaintCanvas ()
	{
		// canvasAlpha steps down from 1 by 0.02 each frame: i runs 0, 2, ... 98, which gives 50
		// frames ending at 0.02, after which the canvas is disposed.
		if (painterCanvas.isInited) {
			for (int i = 0; i < 100; i+=2) {
				painterCanvas.canvasAlpha = 1f - i * 0.01f;
				yield return new WaitForEndOfFrame ();
			}
			painterCanvas.Dispose ();
		}
	}

	public override void ResetStatus ()
	{
		base.ResetStatus ();
		// Stopping earlier coroutines first keeps two fades from running on the same canvas.
		StopAllCoroutines ();
		StartCoroutine (FadeOutPaintCanvas ());
	}

	protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData)
	{
		if (sourceTex == null) {
			// The cached texture is written back into sourceTex, so the lookup happens only on the
			// first drag.
			sourceTex = (Texture2D)BasePageManager.cachedTexture2D [sourceTexPath];
		}
		if (painterCanvas.isInited) {
			painterCanvas.sourceTexture = sourceTex;
		} else {
			painterCanvas.sourceTexture = sourceTex;
			painterCanvas.brushScale = penScale;
			painterCanvas.penTex = penTex;
			painterCanvas.isErase = false;
			painterCanvas.Init ();
		}
		// Reapplied on every drag start, including when the canvas was already initialised.
		painterCanvas.brushScale = penScale;
		painterCanvas.penTex = penTex;
		painterCanvas.isErase = false;
		base.OnDragToolBegin (drag, eventData);
	}

	protected override void OnDragTool (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);
		var t = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
		painterCanvas.Drawing (Camera.main.WorldToScreenPoint (t.position));
	}

	protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData)
	{
		painterCanvas.EndDraw ();
		base.OnDragToolEnd (drag, eventData);
	}

}
