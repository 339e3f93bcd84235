/*
 * Slides a tool tray in from 200 units left of its layout position and back out again, with the
 * rope sound, and loads tray contents from a Resources prefab. popTools waits 1 s, eases in over 1
 * s and then raises OnPopTools. hideTools slides out after the given delay, optionally destroys
 * child 0, and raises OnHideTools.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SecondTools : MonoBehaviour
{
    public event Action OnPopTools;
    public event Action OnHideTools;

    // Use this for initialization
    void Start()
    {
        // Starting at -200 puts the tray where hideTools leaves it, so popTools' move to local x 0
        // always travels the same distance.
        transform.localPosition += new Vector3(-200, 0, 0);

    }

    public void popTools()
    {
        transform.DOLocalMoveX(0, 1).SetEase(Ease.OutBack).SetDelay(1).OnComplete(() =>
        {
            if (OnPopTools != null)
            {
                OnPopTools();
            }
        });

        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_RopeSwing, 1, 0.5f);
    }

    public void hideTools(float delay, bool destroy = true)
    {
        transform.DOLocalMoveX(-200, 1).SetDelay(delay).OnComplete(() =>
        {
            if (destroy)
            {
                if (transform.childCount > 0)
                {
                    DestroyImmediate(transform.GetChild(0).gameObject);
                }
            }
            if (OnHideTools != null)
            {
                OnHideTools();
            }
        });

        AudioManager.Instance.PlaySoundEffect(SoundConfig.Sound_RopeSwing, 1, delay);
    }

    public Transform loadSecondTools(string url)
    {
        Transform g = Resources.Load<Transform>(url);
        Transform go = Instantiate<Transform>(g);
        go.SetParent(transform, false);

        return go;
    }
}
