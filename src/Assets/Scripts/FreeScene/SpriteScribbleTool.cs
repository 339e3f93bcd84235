/*
 * Turns a SpriteDrag object into a scribble tool that paints on one or more RenderTexturePainters.
 * Each painter needs a PaintCompleteChecker on the same object, and Start collects these into a
 * parallel array. Every drag step converts the trigger point to screen space and draws with every
 * painter and checker. The task ends once every checker's progress reaches checkOverRate.
 */
using System;
using UnityEngine;

public class SpriteScribbleTool : MonoBehaviour
{
	public Sprite usedSprite;
	public RenderTexturePainter[] painters;
	private PaintCompleteChecker[] m_checkers;


	//中间完成度检查的值
	public float checkOverRate = 0.9f;

	public Action onComplete;
	public Action<float> onProgress;

	public GameObject tip;
	public GameObject draggingTip;

	[Header("Sound Effect")]
	public string startDragSoundPath;
	public string dragingToolSoundPath;

	void Start()
	{
		m_drag = GetComponent<SpriteDrag>();
		// The renderer is read from this object, not from the drag target.
		m_render = GetComponent<SpriteRenderer>();

		m_default = m_render.sprite;

		m_drag.OnDragAction += OnDragAction;
		m_drag.OnBeginDragAction += OnBeginDragAction;
		m_drag.OnEndDragAction += OnEndDragAction;

		m_checkers = new PaintCompleteChecker[painters.Length];
		for (int i = 0; i < painters.Length; i++)
		{
			m_checkers[i] = painters[i].GetComponent<PaintCompleteChecker>();
		}
	}

	private void OnBeginDragAction(SpriteDrag obj)
	{
		if (tip) tip.SetActive(false);

		if (draggingTip)
			draggingTip.SetActive(true);

		if (usedSprite)
		{
			m_render.sprite = usedSprite;

		}

		if (!string.IsNullOrEmpty(startDragSoundPath))
		{
			AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
		}
		if (!string.IsNullOrEmpty(dragingToolSoundPath))
		{
			AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, true);
		}
	}

	private SpriteDrag m_drag;
	private Sprite m_default;
	private SpriteRenderer m_render;

	private void OnDragAction(SpriteDrag obj)
	{
		Transform triggerTrans = obj.triggerPos ? obj.triggerPos : obj.dragTarget;

		// Painters and checkers are given screen coordinates, so the point goes through the main
		// camera.
		Vector3 pos = Camera.main.WorldToScreenPoint(triggerTrans.position);

		bool isOver = true;
		float totalRate = 0;

		for (int i = 0; i < painters.Length; i++)
		{
			painters[i].Drawing(pos, null, false);

			m_checkers[i].Drawing(pos);

			if (m_checkers[i].Progress < checkOverRate)
				isOver = false;

			totalRate += m_checkers[i].Progress;
		}

		if (isOver)
		{
			OnOver();
		}
		else
		{
			if (onProgress != null)
			{
				// Average progress plus the share above checkOverRate; e.g. two painters at 0.5
				// and 0.7 with a rate of 0.9 give 0.6 + 0.1 = 0.7.
				onProgress(totalRate / painters.Length + (1 - checkOverRate));
			}
		}
	}

	private void OnOver()
	{
		for (int i = 0; i < painters.Length; i++)
		{
			painters[i].EndDraw();

			m_checkers[i].EndDraw();
		}

		if (!string.IsNullOrEmpty(dragingToolSoundPath))
		{
			AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
		}

		m_drag.canDrag = false;
		m_drag.BackPosition();
		m_drag.transform.localScale = Vector3.one;
		m_render.sprite = m_default;

		if (draggingTip)
			draggingTip.SetActive(false);

		// Unlike the foam tools, onComplete runs at once rather than after the tween back.
		if (onComplete != null)
		{
			onComplete();
		}
	}

	private void OnEndDragAction(SpriteDrag obj)
	{
		m_render.sprite = m_default;

		for (int i = 0; i < painters.Length; i++)
		{
			// Ends the current stroke on each painter and checker when the drag is released.
			painters[i].EndDraw();
			m_checkers[i].EndDraw();
		}
		if (!string.IsNullOrEmpty(dragingToolSoundPath))
		{
			AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
		}

	}
}
