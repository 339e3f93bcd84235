/*
 * Moves an icon along a path of key points one point at a time, with a linear tween per segment,
 * until it reaches the requested index, then raises OnMoveEnd. keyPoints must be set before
 * moveToIndex is called. An immediate move jumps straight to the point and raises no event.
 */
using UnityEngine;
using DG.Tweening;

public class CharacterIcon : MonoBehaviour {

    private Vector3[] m_keyPoints;

    public Vector3[] keyPoints
    {
        set
        {
            m_keyPoints = value;
        }
    }

    private bool m_moving = false;
    public bool Moving
    {
        get
        {
            return m_moving;
        }
    }

    /// <summary>
    /// -1 means the icon is on no point yet. An animated move from -1 first walks to point 0.
    /// </summary>
    private int m_currentIndex = -1;
    public int CurrentIndex
    {
        get
        {
            return m_currentIndex;
        }
    }


    public event System.Action OnMoveEnd;

	void Start () {
		
	}

    /// <summary>
    /// A null path or an out-of-range index is ignored, and Moving is left unchanged.
    /// </summary>
    public void moveToIndex(int index, bool immediate)
    {
        if(m_keyPoints==null || index<0 || index>=m_keyPoints.Length)
        {
            return;
        }
        if (immediate)
        {
            doMoveImmediately(index);
        }
        else
        {
            m_moving = true;
            doMove(index);
        }
    }

    /// <summary>
    /// Each tween's completion advances m_currentIndex by one and calls this method again, so the
    /// icon passes every point in between. A segment takes 0.2 s per unit of XY distance, so 10
    /// units takes 2 s. Z is ignored when measuring.
    /// </summary>
    private void doMove(int index)
    {
        int nextIndex = m_currentIndex;
        if (m_currentIndex < index)
        {
            nextIndex = m_currentIndex + 1;
        }
        else if (m_currentIndex > index)
        {
            nextIndex = m_currentIndex - 1;
        }
        if (nextIndex != m_currentIndex)
        {
            Vector3 w2n = m_keyPoints[nextIndex] - this.transform.position;
            float dis = Mathf.Sqrt(w2n.x * w2n.x + w2n.y * w2n.y);
            float ct = dis * 0.2f;
            transform.DOMove(m_keyPoints[nextIndex],ct).SetEase(Ease.Linear).OnComplete(()=>
            {
                m_currentIndex = nextIndex;
                doMove(index);
            });
        }
        else
        {
            m_moving = false;
            if(OnMoveEnd!=null)
            {
                OnMoveEnd();
            }
        }
    }

    private void doMoveImmediately(int index)
    {
        this.transform.position = m_keyPoints[index];
        m_currentIndex = index;
    }
}
