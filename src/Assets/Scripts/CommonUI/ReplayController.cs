/*
 * A replay button. When pressed while active, it raises OnClickReplay, plays a sound and hides
 * itself. showReplayBtn brings it back by sliding it up from the screen bottom to local y 0 and
 * then pulsing it in an endless loop.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ReplayController : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        EventTriggerListener.Get(gameObject).OnDown += delegate (GameObject go, UnityEngine.EventSystems.PointerEventData eventData)
        {
            replay();
        };
    }

    public event System.Action OnClickReplay;

    Sequence m_loopSeq;

    public void replay()
    {
        if (gameObject.activeSelf)
        {
            if (OnClickReplay != null)
            {
                OnClickReplay.Invoke();
            }
            AudioManager.Instance.PlaySoundEffect("UI/button36");
            gameObject.SetActive(false);
        }
	}

    public void showReplayBtn()
    {
        gameObject.SetActive(true);
        // Stops the old slide and pulse so a repeat call does not stack tweens on the transform.
        transform.DOKill();
        m_loopSeq.Kill();

        var pos = transform.position;
        pos.y = Native2dScreenUtil.GetScreenBottomCenter().y;
        transform.position = pos;
        transform.DOLocalMoveY(0, 0.5f).OnComplete(delegate
        {
            var seq = m_loopSeq = DOTween.Sequence();
            var a1 = transform.DOScale(Vector3.one * 1.1f, 0.3f);
            var a2 = transform.DOScale(Vector3.one, 0.3f);
            seq.Append(a1);
            seq.Append(a2);
            seq.SetLoops(-1);
        });
    }
}
