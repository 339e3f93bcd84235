/*
 * Makes a draggable car piece that snaps onto one target collider: its image grows to 1.3× while
 * dragged and returns to the cached scale when the drag tween ends. When the hovered colliders
 * include the enabled fixTarget, that collider is disabled and dragging is locked. A tween
 * sequence then moves the piece onto the target, spins it once and rescales it, and finally raises
 * OnFixed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 可拖拽对Shadow
/// </summary>
public class FixPiece : CollisionTriggerTool
{
    public event System.Action<FixPiece> OnFixed;
    public Collider2D fixTarget;

    public string fixSoundPath = string.Empty;
    private Vector3 initLocalPosition;

    protected override void Start()
    {
        base.Start();
        OnToolTweenOver += (obj) => {
            tool_default_Image.transform.localScale = m_cacheToolScale;
        };
    }
    protected override void OnDragToolBegin(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragToolBegin(drag, eventData);
        tool_default_Image.transform.localScale = m_cacheToolScale*1.3f;
    }

    protected override void OnToolHover(Collider2D[] hoverObjs)
    {
        foreach (var collider2d in hoverObjs)
        {
            if (collider2d != null && collider2d.enabled && collider2d == fixTarget)
            {
                Fix(collider2d.transform.position);
               // Disabling the target right away stops later hover callbacks from starting a
               // second Fix.
               collider2d.enabled = false;
                break;
            }
        }

    }
    void Fix(Vector3 position)
    {
        if(!string.IsNullOrEmpty(fixSoundPath))
        {
            AudioManager.Instance.PlaySoundEffect(fixSoundPath);
        }

        SetDragEnable(false);
        m_drag.enabled = false;
        // The steps run in order: a 0.2 s move, a 0.5 s full turn and a 0.2 s rescale, so OnFixed
        // fires about 0.9 s after the snap. The rotation is set back to identity after the turn.
        Sequence seq = DOTween.Sequence();
        seq.Append(transform.DOMove(fixTarget.transform.position, 0.2f));
        seq.Append(transform.DOLocalRotate(new Vector3(0, 0, 360), 0.5f, RotateMode.FastBeyond360).OnComplete(() => {
            transform.localRotation = Quaternion.identity;
        }));
        seq.Append(tool_default_Image.transform.DOScale(m_cacheToolScale,0.2f).OnComplete(()=> {
            if (null != OnFixed)
            {
                OnFixed(this);
            }
            fixTarget.enabled = false;
        }));
        seq.Play();
    }

    IEnumerator FixAni()
    {
        yield return transform.DOLocalRotate(Vector3.zero, 0.5f, RotateMode.FastBeyond360).OnComplete(() =>
        {
            transform.localRotation = Quaternion.identity;
        }).WaitForCompletion();

        if (null != OnFixed)
        {
            OnFixed(this);
        }
        fixTarget.enabled = false;
    }
}
