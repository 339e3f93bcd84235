/*
 * Drives a cleaning tool that wipes away foam placed by a SpriteFoamTool. Each drag step caps the
 * tool's local height at maxY and asks foamTool to remove foam within triggerRadius of the trigger
 * point. Once no foam remains, Over stops the tool, sends it back and removes its collider.
 * onComplete fires later, from the tween-back callback, and only if cleaning finished.
 */
using UnityEngine;
using System;
using DG.Tweening;
public class SpriteFoamCleanTool : MonoBehaviour
{
	public Sprite used;
	public ParticleSystem dragParticle;
	public SpriteFoamTool foamTool;
	public System.Action onComplete;

	public GameObject tip;
	public GameObject draggingTip;

	public float maxY;


	[Header("Sound Effect")]
	public string startDragSoundPath;
	public string dragingToolSoundPath;

	public string startDragSoundTipPath;

	protected SpriteDrag m_drag;

	void Start()
	{
		m_drag = GetComponent<SpriteDrag>();

		m_drag.OnTweenBackAction += OnTweenBackAction;
		m_drag.OnDragAction += OnDragAction;
		m_drag.OnBeginDragAction += OnBeginDragAction;
		m_drag.OnEndDragAction += OnEndDragAction;
		if (m_drag.dragTarget)
		{
			m_render = m_drag.dragTarget.GetComponent<SpriteRenderer>();
		}
		else
		{
			m_render = transform.GetComponent<SpriteRenderer>();
		}

		// Requires a SpriteRenderer on the drag target or on this object; the sprite cached here
		// is restored on tween-back.
		m_default = m_render.sprite;

	}

    private int m_count;

	private bool m_isOver;

	private void OnTweenBackAction(SpriteDrag obj)
	{

		if (m_isOver && onComplete != null)
		{
			onComplete();
		}

		m_render.sprite = m_default;
	}

	public float triggerRadius = 0.5f;

	//当物体拖动时
	protected virtual void OnDragAction(SpriteDrag obj)
	{
		// Works in local position, so maxY is in the parent's space; only the upper bound is
		// enforced.
		Vector3 pos = obj.dragTarget.localPosition;

		if (pos.y > maxY)
			pos.y = maxY;

		obj.dragTarget.localPosition = pos;

		// triggerPos, when set, lets the wiping point differ from the dragged object's origin.
		Transform triggerTrans = obj.triggerPos ? obj.triggerPos : obj.dragTarget;

		// Foam keys are dropped at once while their shrink tween still plays, so the clean check
		// below can pass while foam is still visible.
		foamTool.RemoveFoam(triggerTrans.position, triggerRadius);

		//清理结束
		if (foamTool.IsCleanOver())
		{
			Over();

		}
	}

	protected void Over()
	{
		if (!string.IsNullOrEmpty(dragingToolSoundPath))
		{
			AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
		}
		m_drag.canDrag = false;

		m_isOver = true;

		m_drag.BackPosition();

		// Removes this object's Collider2D; Unity carries out the destruction after the current
		// update.
		Destroy(GetComponent<Collider2D>());




		if (dragParticle)
		{
			dragParticle.Stop();
		}


		if (tip) tip.SetActive(false);

		if (draggingTip)
			draggingTip.SetActive(false);

	}


	protected virtual void OnBeginDragAction(SpriteDrag drag)
	{
		if (used)
		{
			m_render.sprite = used;
		}

		if (tip) tip.SetActive(false);

		if (draggingTip)
			draggingTip.SetActive(true);
		if (dragParticle)
		{
			dragParticle.Play();
		}
		if (!String.IsNullOrEmpty(startDragSoundPath))
		{
			AudioManager.Instance.PlaySoundEffect(startDragSoundPath);
		}
		if (!string.IsNullOrEmpty(dragingToolSoundPath))
		{
			AudioManager.Instance.PlayMusic(dragingToolSoundPath, 1, true, false);
		}

		if (!string.IsNullOrEmpty(startDragSoundTipPath))
		{
			AudioManager.Instance.PlayMusic(startDragSoundTipPath, 1, false, false);
		}
	}

	private Sprite m_default;
	private SpriteRenderer m_render;

	protected virtual void OnEndDragAction(SpriteDrag drag)
	{
		if (!string.IsNullOrEmpty(dragingToolSoundPath))
		{
			AudioManager.Instance.StopMusicByPath(dragingToolSoundPath);
		}

		if (draggingTip)
			draggingTip.SetActive(false);

		if (dragParticle)
		{
			dragParticle.Stop();
		}

	}
}
