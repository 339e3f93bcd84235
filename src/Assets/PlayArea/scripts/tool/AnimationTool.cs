/*
 * Once the tool is dropped in place, it snaps itself onto the collider and starts a Spine
 * animation on a separate object aligned to the same point. While the pointer stays close, it
 * keeps the drag target pinned there. Leaving the place hides the animation. Finishing the tool
 * removes indicators, hides the animation, sends the tool back and locks input before calling
 * finishTool, and input comes back only when the return tween ends.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class AnimationTool : StayTool
{
    public Transform animationTrans;
    public Transform animFixPosition;
    public string animationName;
    public bool loop;

    public float stayOffset = 0.3f;
    private Vector3 toolStayPos;

    protected override void OnDragTool(UGUIDrag drag, PointerEventData eventData)
    {
        base.OnDragTool(drag, eventData);

        // While in place, pointer moves shorter than stayOffset (0.3 by default) are cancelled by
        // resetting the drag target to the saved stay position, so the tool holds still.
        if(isToolInPlace && Vector2.Distance(m_drag.dragTarget.position, m_drag.dragTargetWorldPos) < stayOffset)
        {
            m_drag.dragTargetWorldPos = toolStayPos;
        }
    }

    protected override void toolInPlace(Vector3 colliderPos)
    {
        base.toolInPlace(colliderPos);

        showAnimation(colliderPos);

        // Shifting by the gap between the collider and the trigger point lands the trigger on the
        // collider; z is left unchanged.
        Vector3 disV = colliderPos - m_drag.triggerPos.position;
        transform.position = new Vector3(transform.position.x + disV.x, transform.position.y + disV.y, transform.position.z);

        toolStayPos = m_drag.dragTarget.position;
    }

    protected override void toolLeavePlace()
    {
        base.toolLeavePlace();
        hideAnimation();
    }

    private void showAnimation(Vector3 colliderPos)
    {
        animationTrans.gameObject.SetActive(true);
        SkeletonAnimation anim = animationTrans.GetComponent<SkeletonAnimation>();
        // Resetting the pose and clearing the tracks first makes a replay start from the setup
        // pose rather than from wherever the last run stopped.
        anim.skeleton.SetToSetupPose();
        anim.state.ClearTracks();
        anim.state.SetAnimation(0, animationName, loop);

        Vector3 disV = colliderPos - animFixPosition.position;
        animationTrans.position = new Vector3(animationTrans.position.x + disV.x, animationTrans.position.y + disV.y, animationTrans.position.z);

    }

    private void hideAnimation()
    {
        animationTrans.gameObject.SetActive(false);
    }

	protected override void toolDone()
	{
		base.toolDone();
		removeIndicators();
		toolLeavePlace();
		SetDragEnable(false);
		SetTouchEnable(false);
		m_drag.BackPosition();
        finishTool();
    }

    protected override void OnDragToolTweenOver(UGUIDrag drag)
    {
        base.OnDragToolTweenOver(drag);
        SetDragEnable(true);
        SetTouchEnable(true);
    }
}
