/*
 * Plays one-shot action animations on a Spine skeleton and puts it back on the looping daiji idle
 * whenever any other animation completes. Each switch resets the skeleton to its setup pose and
 * clears the tracks first, so bones keyed by the previous animation do not keep that pose.
 */
using Spine;
using UnityEngine;

public class JumpCharacter: MonoBehaviour
{
    #region  变量

    public event System.Action OnJumpEnd;
    public const string StandbyAnimationName = "daiji";
    public const string JumpAnimationName1 = "dongzuo1";
    public const string JumpAnimationName2 = "dongzuo2";
    public const string JumpAnimationName3 = "dongzuo3";

    [SerializeField]
    private Spine.Unity.SkeletonAnimation m_skeletonAnimation;
    private bool m_jumpEnable;

    public bool jumpEnable
    {
        set { m_jumpEnable = value; }
    }

    #endregion

    // Use this for initialization
    void Start ()
	{
        // Complete also fires at the end of each daiji loop; the name check stops the idle from
        // resetting and restarting itself.
        m_skeletonAnimation.state.Complete += trackEntry =>
        {
            if (!trackEntry.Animation.Name.Equals(StandbyAnimationName))
            {
                characterStandby();
            }
        };

    }


    public void Jump(string actionName)
	{
		characterJump(actionName);
	}

    public void StopJump()
    {
        characterStandby();
    }

    #region spine
    /// <summary>
    /// Plays the action once on track 0, and the Complete handler then returns the skeleton to
    /// idle.
    /// </summary>
    private void characterJump(string actionName)
    {
        m_skeletonAnimation.skeleton.SetToSetupPose();
        m_skeletonAnimation.state.ClearTracks();
        m_skeletonAnimation.state.SetAnimation(0, actionName, false); 
    }

    private void characterStandby()
    {
        m_skeletonAnimation.skeleton.SetToSetupPose();
        m_skeletonAnimation.state.ClearTracks();
        m_skeletonAnimation.state.SetAnimation(0, StandbyAnimationName, true);
    }

    #endregion


}
