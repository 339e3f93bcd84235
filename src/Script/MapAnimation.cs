/*
 * Loops a default Spine animation and plays a one-shot click animation when the object is clicked.
 * Whenever any animation completes, the default is restarted.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class MapAnimation : MonoBehaviour {

    private bool isClick = false;

    private SkeletonAnimation skeletonAnimation;
    public string defaultAnimation = "default";
    public string clickAnimation = "click";

    public bool clickEnable = true;

	void Start () {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        // Complete also fires at the end of each loop of the default, which simply restarts it.
        // isClick is cleared only when the click clip finishes, so clicks are ignored until then.
        skeletonAnimation.state.Complete += (TrackEntry trackEntry) =>
        {
            if (trackEntry.Animation.name.Equals(clickAnimation))
            {
                playAnimation(defaultAnimation, true);
                isClick = false;
            }
            else
            {
                playAnimation(defaultAnimation, true);
            }
        };
        playAnimation(defaultAnimation, true);
	}

    /// <summary>
    /// Unity sends OnMouseDown only when the object has a collider.
    /// </summary>
    private void OnMouseDown()
    {
        if(clickEnable && !isClick)
        {
            isClick = true;
            playAnimation(clickAnimation, false);
        }
    }

    private void playAnimation(string animationName ,bool loop)
    {
        skeletonAnimation.state.ClearTracks();
        skeletonAnimation.state.SetAnimation(0, animationName, loop);
    }
}
