/*
 * Reveals four measurement images one at a time. ShowData queues a reveal for a type whose image
 * is still transparent and not already queued. DelayCallBack waits 1 s, fades the image in over
 * 0.5 s, spawns a particle and raises OnShowDataEnd. After the fourth reveal, OnSuccess is hooked
 * to OnCloseEnd and the view hides after 3 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// View, which shows the subject's data
/// </summary>
public class DataNoteView : PopView
{
    [SerializeField]
    Image dataBust;
    [SerializeField]
    Image dataWaist;
    [SerializeField]
    Image dataHips;
    [SerializeField]
    Image dataLength;

    public event Action OnShowDataEnd;
    public event Action OnSuccess;

	int finishedNum;
    /// <summary>
    /// Holds images whose reveal has started. During the 1 s delay their alpha is still 0, so this
    /// list is what stops a repeated call from starting a second coroutine.
    /// </summary>
    List<Image> m_showingData = new List<Image>();

    protected override void Start()
    {
        base.Start();

        dataBust.color = new Color(1, 1, 1, 0);
        dataWaist.color = new Color(1, 1, 1, 0);
        dataHips.color = new Color(1, 1, 1, 0);
        dataLength.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Shows the data.
    /// </summary>
    /// <param name="type">Type.</param>
    public void ShowData(Data type)
    {
		if (finishedNum >= 4) {
			return;
		}
        Image target = null;

        switch (type)
        {
            case Data.Bust: target = dataBust; break;
            case Data.Hips: target = dataHips; break;
            case Data.Waist: target = dataWaist; break;
            case Data.Length: target = dataLength; break;
        }

        if (target != null)
        {
            if (target.color.a == 0 && !m_showingData.Contains(target)) {
                m_showingData.Add(target);
                StartCoroutine (DelayCallBack (target));
            }
        }
    }

    IEnumerator DelayCallBack(Image img)
    {
        yield return new WaitForSeconds(1f);
        yield return img.DOFade(1, 0.5f).WaitForCompletion();

        GameObject particle = (GameObject)Instantiate(Resources.Load("18stepfinish"));
        particle.transform.SetParent(transform, false);
        particle.transform.position = img.transform.position;

        finishedNum++;
        if (OnShowDataEnd != null)
        {
            OnShowDataEnd();
        }
        if (finishedNum == 4) {
			// This adds OnSuccess's subscribers as they stand at this moment; handlers added later
			// are not part of what OnCloseEnd calls.
			OnCloseEnd+=OnSuccess;
            yield return new WaitForSeconds(3f);
            hide();
        }

    }

    public enum Data
    {
        Bust, Waist, Hips, Length
    }
}
