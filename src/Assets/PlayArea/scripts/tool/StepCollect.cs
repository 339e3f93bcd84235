/*
 * Shows one GameObject from steps at a time and steps forward or back through them. Without
 * isRecycle it stops at the ends; with it, it wraps around. Start takes the first step that is
 * already active as the current one.
 */
using UnityEngine;

public class StepCollect : MonoBehaviour {

	public GameObject[] steps;
    public bool isRecycle;

    private GameObject m_active;

    public GameObject active { get { return m_active; } }

    private int m_stepIndex;
    public int stepIndex { get { return m_stepIndex; } }

    // Use this for initialization
    void Start () {
		for(int i = 0; i < steps.Length; i++)
        {
            if (steps[i].activeSelf)
            {
                m_active = steps[i];
                m_stepIndex = i;
                break;
            } 
        }
    }

    public void NextStep()
    {
        m_stepIndex++;
        if (isRecycle)
        {
            if (m_stepIndex >= steps.Length)
            {
                m_stepIndex = 0;
            }
        }
        else
        {
            // Without wrapping, the index is put back, so at the last step nothing changes.
            if (m_stepIndex >= steps.Length)
                { m_stepIndex--; return; }
        }

        GameObject active_new = steps[m_stepIndex];
        active_new.SetActive(true);
        // If no step was active at Start, m_active is null and the index is 0, so the first
        // NextStep shows step 1.
        if(m_active)
            m_active.SetActive(false);

        m_active = active_new;
    }

    public void PrevStep()
    {
        m_stepIndex--;
        if (isRecycle)
        {
            if (m_stepIndex < 0)
            {
                m_stepIndex = steps.Length - 1;
            }
        }
        else
        {
            if (m_stepIndex < 0)
                { m_stepIndex++; return; }
        }

        GameObject active_new = steps[m_stepIndex];
        active_new.SetActive(true);
        if (m_active)
            m_active.SetActive(false);

        m_active = active_new;
    }

    public bool IsOver()
    {
        // This is true at the last step: for index 2 of 3 steps, 3 >= 3. Index 0 of a single step
        // is also over.
        return m_stepIndex + 1 >= steps.Length || m_stepIndex < 0;
    }
}
