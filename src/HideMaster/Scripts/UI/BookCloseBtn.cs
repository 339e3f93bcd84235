/*
 * Close button on a level book that plays a squash-and-stretch scale animation when clicked and
 * then asks the book to close.
 */
using UnityEngine;
using DG.Tweening;

public class BookCloseBtn : MonoBehaviour {

    public LevelBook levelBook;
    /// <summary>
    /// Cleared on the first click and never reset here, so only one close is triggered.
    /// </summary>
    private bool m_clickEnable = true;
    private Vector3 m_originalScale = Vector3.zero;

    void Start () {	
	}
	
	void OnMouseDown()
    {
        if (m_clickEnable == false)
        {
            return;
        }

        m_clickEnable = false;

        // Zero marks the scale as not yet captured; it is read once so the tween is relative to
        // the resting size.
        if(m_originalScale == Vector3.zero)
            m_originalScale = transform.localScale;

        Sequence mySequence = DOTween.Sequence();
        mySequence.Append(transform.DOScaleX(m_originalScale.x * 0.7f,0.1f));
        mySequence.Append(transform.DOScaleX(m_originalScale.x * 1.25f,0.1f));
        mySequence.Append(transform.DOScaleX(m_originalScale.x * 0.9f,0.1f));
        mySequence.Append(transform.DOScaleX(m_originalScale.x * 1.0f, 0.05f));
        // A 0.3 second hold at 1.0 delays OnClickClose until 0.65 seconds after the click, while
        // the Y sequence runs in parallel for 0.35 seconds.
        mySequence.Append(transform.DOScaleX(m_originalScale.x * 1.0f, 0.3f));
        mySequence.Play().OnComplete(() => {
            levelBook.OnClickClose();
        });

        Sequence mySequence2 = DOTween.Sequence();
        mySequence2.Append(transform.DOScaleY(m_originalScale.y * 1.25f, 0.1f));
        mySequence2.Append(transform.DOScaleY(m_originalScale.y * 0.7f, 0.1f));
        mySequence2.Append(transform.DOScaleY(m_originalScale.y * 1.1f, 0.1f));
        mySequence2.Append(transform.DOScaleY(m_originalScale.y * 1.0f, 0.05f));
        mySequence2.Play();
    } 
}
