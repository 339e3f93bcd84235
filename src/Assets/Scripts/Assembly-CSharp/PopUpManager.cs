using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Lazily created, non-MonoBehaviour registry of open popup transforms. It only holds references
/// and never destroys views.
/// </summary>
public class PopUpManager
{
    #region Singleton
    private static PopUpManager m_instance = null;

    public static PopUpManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PopUpManager();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PopUpManager"/> class.
    /// </summary>
    private PopUpManager()
    {
    }
    #endregion

    public event Action<Transform> OnRemoved;

    public event Action<Transform> OnAdded;

    List<Transform> viewList = new List<Transform>();

    /// <summary>
    /// Removes all.
    /// </summary>
    public void removeAll()
    {
        // Clears the list without raising OnRemoved.
        viewList.Clear();
    }

    /// <summary>
    /// Removes the view.
    /// </summary>
    /// <param name="view">View.</param>
    public void removeView(Transform view)
    {
        // Only the first matching entry is removed. OnRemoved fires only when the view was
        // actually in the list.
        for(int i = 0; i < viewList.Count; ++i)
        {
            if (viewList[i] == view)
            {
                viewList.Remove(view);
                if (OnRemoved != null)
                    OnRemoved(view);
                break;
            }
        }
    }

    /// <summary>
    /// Adds the view.
    /// </summary>
    /// <param name="view">View.</param>
    public void addView(Transform view)
    {
        // Duplicates are allowed, so a view added twice needs two removeView calls.
        viewList.Add(view);
        if (OnAdded != null)
            OnAdded(view);
    }

    /// <summary>
    /// Gets the view count.
    /// </summary>
    /// <returns>The view count.</returns>
    public int getViewCount()
    {
        return viewList.Count;
    }
}
