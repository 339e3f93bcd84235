/*
 * Erases makeup on several painter canvases by working on temporary copies during a single drag.
 * At drag start each initialised canvas gets a temporary erasing painter whose source is a
 * snapshot of that canvas's current render texture, and the originals are hidden. Drag events
 * erase on every copy at the trigger point. At drag end each original is shown again, reset and
 * redrawn from its copy through one shared scribble material. The copies, their snapshot textures
 * and the material are then destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 清洁刷工具
/// </summary>
public class MakeupCleanTool : BaseTool 
{
	[Space]
	[Header("Scribble Clean Tool")]
	public ParticleSystem showerParticle;
	public RenderTexturePainter[] painterCanvas;
	public Texture2D penTex;
	public float penScale = 1f;

	/// <summary>
	/// Holds one entry per painterCanvas element at the same index. A null entry marks a canvas
	/// that was not initialised, so OnDragToolEnd can still pair copy and target by index.
	/// </summary>
	private List<RenderTexturePainter> m_tempPainterCanvas = new List<RenderTexturePainter>();

	protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData)
	{
		if (showerParticle) {
			showerParticle.Play ();
		}

		//create temp paint canvas for makeup effect
		m_tempPainterCanvas.Clear();
		foreach (var p in painterCanvas) {
			if (p.isInited) {
				m_tempPainterCanvas.Add (CreateTempPainter (p));
			} else {
				m_tempPainterCanvas.Add (null);
			}
			// Every original is hidden, initialised or not, and OnDragToolEnd shows each one
			// again.
			p.gameObject.SetActive (false);
		}

		base.OnDragToolBegin (drag, eventData);
	}

	/// <summary>
	/// create temp painter for makeup effect
	/// </summary>
	/// <param name="sourcePainer">Source pener.</param>
	protected virtual RenderTexturePainter CreateTempPainter(RenderTexturePainter sourcePainer)
	{
		var canvas = new GameObject ("temp paint canvas");
		var temp = canvas.AddComponent<RenderTexturePainter> ();
		temp.sortingLayerName = sourcePainer.sortingLayerName;
		temp.sortingOrder = sourcePainer.sortingOrder;
		temp.useSourceTexSize = false;
		temp.canvasWidth = sourcePainer.canvasWidth;
		temp.canvasHeight = sourcePainer.canvasHeight;
		temp.paintShader = sourcePainer.paintShader;
		temp.scribbleShader = sourcePainer.scribbleShader;
		temp.paintType = RenderTexturePainter.PaintType.Scribble;

		//copy render texture
		var tex = new Texture2D (sourcePainer.renderTexture.width, 
			sourcePainer.renderTexture.height, TextureFormat.RGBA32, false);
		// ReadPixels reads from the active render texture, so the source is made active first and
		// the active texture is reset to null afterwards.
		RenderTexture.active = sourcePainer.renderTexture;
		tex.ReadPixels (new Rect (0, 0, tex.width, tex.height), 0, 0);
		tex.Apply ();
		RenderTexture.active = null;
		temp.sourceTexture = tex;
		temp.penTex = penTex != null ? penTex: sourcePainer.penTex;
		temp.brushScale = penScale;
		temp.isAutoInit = false;
		temp.isAutoDestroy = true;
		temp.isErase = true;
		temp.transform.parent = sourcePainer.transform.parent;
		// The copy shares the source's parent, scale and rotation and sits 0.001 further along
		// negative z, so it lies exactly over the hidden original.
		temp.transform.localPosition = sourcePainer.transform.localPosition + new Vector3 (0f, 0f, -0.001f);
		temp.transform.localScale = sourcePainer.transform.localScale;
		temp.transform.localRotation = sourcePainer.transform.localRotation;
		temp.Init ();

		return temp;
	}

	protected override void OnDragTool (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);

		var t = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
		foreach (var p in m_tempPainterCanvas) {
			if (p != null) {
				p.Drawing (Camera.main.WorldToScreenPoint (t.position));
			}
		}
	}

	protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData)
	{
		// The material is built once from the first canvas and reused for every target, so
		// painterCanvas must hold at least one element.
		var scribbleMat = painterCanvas[0].CreateMat (painterCanvas[0].scribbleShader, 
			new Color (1f, 1f, 1f, 0f), UnityEngine.Rendering.BlendMode.One, 
			UnityEngine.Rendering.BlendMode.Zero, 1f, 0f);

		//draw makeup canvas
		for (int i = 0; i < m_tempPainterCanvas.Count; i++) {
			var target = painterCanvas [i];
			target.gameObject.SetActive (true);
			var temp = m_tempPainterCanvas [i];
			if (temp != null) {
				scribbleMat.SetTexture ("_SourceTex", temp.sourceTexture);
				scribbleMat.SetTexture ("_RenderTex", temp.renderTexture);
				// The target is reset and then redrawn in a single ClickDraw, with the copy's
				// snapshot and render texture bound to the scribble material.
				target.ResetCanvas ();
				target.ClickDraw (Camera.main.WorldToScreenPoint (temp.transform.position), Camera.main,
					temp.penTex, 1f, scribbleMat, temp.renderTexture);

				// This frees the snapshot texture created in CreateTempPainter, and the copy's
				// object is destroyed next, so no copy outlives the drag.
				DestroyImmediate (temp.sourceTexture);
				DestroyImmediate (temp.gameObject);
			}
		}
		m_tempPainterCanvas.Clear ();
		DestroyImmediate (scribbleMat);

		base.OnDragToolEnd (drag, eventData);
	}
	protected override void OnDragToolTweenOver (UGUIDrag drag)
	{
		base.OnDragToolTweenOver (drag);

		// The particle started in OnDragToolBegin stops only once the tool's return tween is over,
		// not at drag end.
		if (showerParticle) {
			showerParticle.Stop ();
		}
	}
}
