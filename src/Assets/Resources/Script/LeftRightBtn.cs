/*
 * Runs an alternating two-button tapping game in which only the expected button is interactable at
 * a time. Pressing it raises Step(true), spawns a star effect and flips to the other button.
 * Pressing the other button, or letting intervalTime pass without a correct press, raises
 * Step(false). A finger hint points at the expected button for the first three flips.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LeftRightBtn : MonoBehaviour {
    [SerializeField] private float intervalTime = 0.5f;//交换时间
    [SerializeField] private Button btnLeft;
    [SerializeField] private Button btnRight;
    public event System.Action<bool> Step;
    /// <summary>
    /// True means the right button is expected. It starts true, so the ChangeTrigger call in
    /// InitLeftRightBtn flips it and the left button is expected first.
    /// </summary>
    private bool trigger = true;
    /// <summary>
    /// Seconds left before a miss is reported; reset to intervalTime on each flip.
    /// </summary>
    private float curTime;
    /// <summary>
    /// Set before each press effect. The right button uses x = -1, so its pulse keeps its mirrored
    /// scale.
    /// </summary>
    private Vector3 m_originalScale = Vector3.zero;
    /// <summary>
    /// True while the timer counts down. A miss or a timeout clears it, so Step(false) is raised at
    /// most once per flip.
    /// </summary>
    private bool update;
    private FingerTips m_finger;
    private const int IndicatedCount = 3;
    private int curIndicatedNum;

    void Start()
    {
        btnLeft.onClick.AddListener(() =>
        {
            m_originalScale = Vector3.one;
            ShowBtnEff(btnLeft.transform);
            if (trigger)
            {
                update = false;
                if (Step != null)
                {
                    Step(false);
                }
            }
            else
            {
                if (m_finger != null)
                {
                    Destroy(m_finger.gameObject);
                    m_finger = null;
                }
                if (Step != null)
                {
                    Step(true);
                }
                // Spawns a star effect at the pressed button on each correct press.
                GameObject feed = Instantiate(Resources.Load<GameObject>("8star"));
                feed.transform.position = btnLeft.transform.position;
                ChangeTrigger();
            }
        });
        btnRight.onClick.AddListener(() =>
        {
            m_originalScale = new Vector3(-1,1,1);
            ShowBtnEff(btnRight.transform);
            if (!trigger)
            {
                update = false;
                if (Step != null)
                {
                    Step(false);
                }
            }
            else
            {
                if (m_finger != null)
                {
                    Destroy(m_finger.gameObject);
                    m_finger = null;
                }
                if (Step != null)
                {
                    Step(true);
                }
                GameObject feed = Instantiate(Resources.Load<GameObject>("8star"));
                feed.transform.position = btnRight.transform.position;
                ChangeTrigger();
            }
        });

    }

    /// <summary>
    /// Kills running tweens, then squashes x while stretching y in the opposite phase. For the
    /// right button, x goes -0.7, -1.25, -0.9, -1 while y goes 1.25, 0.7, 1.1, 1.
    /// </summary>
    private void ShowBtnEff(Transform btn)
    {
        btn.transform.DOKill();

        //选择特效
        AudioManager.Instance.PlaySoundEffect("UI/button");
        Sequence seqX = DOTween.Sequence();
        seqX.Append(btn.DOScaleX(m_originalScale.x * 0.7f, 0.1f));
        seqX.Append(btn.DOScaleX(m_originalScale.x * 1.25f, 0.1f));
        seqX.Append(btn.DOScaleX(m_originalScale.x * 0.9f, 0.1f));
        seqX.Append(btn.DOScaleX(m_originalScale.x * 1, 0.05f));
        seqX.Append(btn.DOScaleX(m_originalScale.x * 1, 0.3f)); //保持恢复状态0.3s

        seqX.Play();

        Sequence seqY = DOTween.Sequence();
        seqY.Append(btn.DOScaleY(m_originalScale.y * 1.25f, 0.1f));
        seqY.Append(btn.DOScaleY(m_originalScale.y * 0.7f, 0.1f));
        seqY.Append(btn.DOScaleY(m_originalScale.y * 1.1f, 0.1f));
        seqY.Append(btn.DOScaleY(m_originalScale.y * 1, 0.05f));
        seqY.Play();
    }

    /// <summary>
    /// Adds the caller's handler to any existing Step subscribers, resets the hint count and flips
    /// to the first expected button.
    /// </summary>
    public void InitLeftRightBtn(System.Action<bool> step)
    {
        curIndicatedNum = 0;
        Step += step;
        ChangeTrigger();
    }

    void ChangeTrigger()
    {
        trigger = !trigger;
        btnLeft.interactable = !trigger;
        btnRight.interactable = trigger;

        update = true;
        curTime = intervalTime;

        // The hint shows on flips until IndicatedCount is reached, and a correct press destroys it
        // before the next flip.
        if (curIndicatedNum < IndicatedCount)
        {
            Transform target = trigger ? btnRight.transform : btnLeft.transform;
            if (m_finger == null)
            {
                m_finger = FingerTips.Create(target);
            }
            m_finger.showScale(target.position, Vector3.one, Vector3.one * 0.7f, 0.3f);
            curIndicatedNum++;
        }
    }

    /// <summary>
    /// After a flip, counts intervalTime down. With 0.5s, if the expected button is not pressed in
    /// about 0.5s, Step(false) fires once and timing stops until the next correct press.
    /// </summary>
    void Update ()
	{
	    if (update && curTime < 0)
	    {
            if (Step != null)
            {
                Step(false);
            }
	        update = false;
        }
        else if (update)
	    {
	        curTime -= Time.deltaTime;
	    }
	}
}
