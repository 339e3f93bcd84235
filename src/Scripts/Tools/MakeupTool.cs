/*
 * Paints a makeup texture onto one painter canvas by drawing each drag step on a temporary
 * scribble painter and stamping the result onto the main canvas. On first use the main canvas is
 * initialised with the configured source texture, or with a new texture of the same size when it
 * is in scribble mode. Every drag start builds a fresh temporary painter whose source is the
 * makeup texture. Each drag event draws on it, copies the result to the main canvas and resets it,
 * and drag end destroys it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 化妆工具，刷妆
/// </summary>
public class MakeupTool : BaseTool
{
	[Space]
	[Header("Makeup Tool")]
	public RenderTexturePainter painterCanvas;
	public Texture2D penTex;
	public Texture2D sourceTex;
	public string sourceTexPath;

	/// <summary>
	/// Exists only between drag start and drag end. OnDragTool dereferences it, so drag events are
	/// expected only inside that window.
	/// </summary>
	protected RenderTexturePainter m_tempPainterCanvas;
	public float penScale = 1f;

	protected override void OnDragToolBegin (UGUIDrag drag, PointerEventData eventData)
	{
		if (!painterCanvas.isInited) {
			if (sourceTex) {
				painterCanvas.sourceTexture = sourceTex;
			} else {
				// When no sourceTex is assigned, the texture is looked up in
				// BasePageManager.cachedTexture2D by sourceTexPath, so it must be cached before
				// the first drag.
				painterCanvas.sourceTexture = (Texture2D)BasePageManager.cachedTexture2D [sourceTexPath];
			}

			if (painterCanvas.paintType == RenderTexturePainter.PaintType.Scribble) {
				// In scribble mode only the size of the looked-up texture is kept; the canvas
				// receives a new RGBA32 texture of that size instead.
				Texture2D tex = new Texture2D (painterCanvas.sourceTexture.width, 
					painterCanvas.sourceTexture.height, TextureFormat.RGBA32, false);
				painterCanvas.sourceTexture = tex;
			}
			painterCanvas.isErase = false;
			painterCanvas.Init ();
		}
	
		// These are applied on every drag start, including when the canvas was already
		// initialised.
		painterCanvas.penColor = Color.white;
		painterCanvas.canvasColor = Color.white;
		painterCanvas.isErase = false;

		CreateTempPainter ();

		base.OnDragToolBegin (drag, eventData);

	}

	/// <summary>
	/// create temp painter for makeup effect
	/// </summary>
	protected virtual void CreateTempPainter()
	{
		var canvas = new GameObject ("temp paint canvas");
		m_tempPainterCanvas = canvas.AddComponent<RenderTexturePainter> ();
		m_tempPainterCanvas.sortingLayerName = painterCanvas.sortingLayerName;
		m_tempPainterCanvas.sortingOrder = painterCanvas.sortingOrder;
		m_tempPainterCanvas.useSourceTexSize = false;
		m_tempPainterCanvas.canvasWidth = painterCanvas.canvasWidth;
		m_tempPainterCanvas.canvasHeight = painterCanvas.canvasHeight;
		m_tempPainterCanvas.paintShader = painterCanvas.paintShader;
		m_tempPainterCanvas.scribbleShader = painterCanvas.scribbleShader;
		m_tempPainterCanvas.paintType = RenderTexturePainter.PaintType.Scribble;
		if (sourceTex) {
			m_tempPainterCanvas.sourceTexture = sourceTex;
		} else {
			m_tempPainterCanvas.sourceTexture = (Texture2D)BasePageManager.cachedTexture2D [sourceTexPath];
		}
		m_tempPainterCanvas.penTex =  penTex != null ? penTex: painterCanvas.penTex;
		m_tempPainterCanvas.brushScale = penScale;
		m_tempPainterCanvas.isAutoInit = false;
		m_tempPainterCanvas.isAutoDestroy = true;
		m_tempPainterCanvas.transform.parent = painterCanvas.transform.parent;
		// Same parent, scale and rotation as the main canvas, 0.001 further along negative z.
		m_tempPainterCanvas.transform.localPosition = painterCanvas.transform.localPosition + new Vector3 (0f, 0f, -0.001f);
		m_tempPainterCanvas.transform.localScale = painterCanvas.transform.localScale;
		m_tempPainterCanvas.transform.localRotation = painterCanvas.transform.localRotation;
		m_tempPainterCanvas.Init ();
	}

	protected override void OnDragTool (UGUIDrag drag, PointerEventData eventData)
	{
		base.OnDragTool (drag, eventData);

		var t = m_drag.triggerPos != null ? m_drag.triggerPos : m_drag.dragTarget;
		m_tempPainterCanvas.Drawing (Camera.main.WorldToScreenPoint (t.position));

		// The temporary render texture and material are stamped onto the main canvas at the
		// temporary painter's position. The temporary canvas is then reset, so each drag event
		// transfers only the stroke drawn since the previous one.
		painterCanvas.ClickDraw (Camera.main.WorldToScreenPoint (m_tempPainterCanvas.transform.position), Camera.main,
			m_tempPainterCanvas.penTex, 1f, m_tempPainterCanvas.canvasMat,m_tempPainterCanvas.renderTexture);
		m_tempPainterCanvas.ResetCanvas ();
	}

	protected override void OnDragToolEnd (UGUIDrag drag, PointerEventData eventData)
	{
		// EndDraw runs before the object is destroyed, and the field is cleared so that no stale
		// reference remains.
		m_tempPainterCanvas.EndDraw ();
		DestroyImmediate (m_tempPainterCanvas.gameObject);
		m_tempPainterCanvas = null;
		base.OnDragToolEnd (drag, eventData);
	}
}
