/*
 * Plays a countdown overlay: over a mask and with a countdown sound, each sprite in sprites is
 * shown in turn with a 0.3s scale-up and a 0.3s scale-back pulse, then everything is hidden and
 * OnAnimationEnd is raised.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Go321 : MonoBehaviour
{
    public Sprite[] sprites;
	public Transform mask;
    public Image numImage;

    public event Action OnAnimationEnd;

    // Use this for initialization
	void Start ()
	{

    }

    public void show321GO()
    {
        StartCoroutine(changeSprite());
    }

    IEnumerator changeSprite()
    {
		mask.gameObject.SetActive(true);
        numImage.color = new Color(1,1,1,1);
		AudioManager.Instance.PlaySoundEffect("Lv1/ShortCountdown");
        for (int i = 0; i < sprites.Length; i++)
        {
            numImage.sprite = sprites[i];
            numImage.SetNativeSize();
            transform.localScale = Vector3.one;
            Sequence seq = DOTween.Sequence();
            seq.Append(numImage.transform.DOScale(1.4f, 0.3f));
            seq.Append(numImage.transform.DOScale(1, 0.3f));
            seq.Play();
            // The 0.7s step leaves 0.1s of rest after the 0.6s pulse, so three sprites take 2.1s
            // before OnAnimationEnd is raised.
            yield return new WaitForSeconds(0.7f);
        }

        numImage.sprite = null;
        numImage.color = new Color(1,1,1,0);
		mask.gameObject.SetActive(false);

        if (OnAnimationEnd != null)
        {
            OnAnimationEnd();
        }
    }
}
