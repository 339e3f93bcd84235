/*
 * Drives the x or y scale of a bar from a progress value between 0 and 100.
 */
using UnityEngine;
using DG.Tweening;

public class Progressor : MonoBehaviour {

	public Transform progressBar;
    public ProgressorType progressorType;

    public void setProgress(float _progress) 
    {
        // The value is clamped to 0..100 and mapped to a scale of 0..1 over 0.5 seconds. For
        // example, 45 tweens to 0.45 and 150 tweens to 1.
        _progress = 0f > _progress ? 0f : _progress;
        _progress = 100 < _progress ? 100 : _progress;

        progressBar.transform.DOKill(false);

		if (progressorType == ProgressorType.Horizontal) {
            progressBar.transform.DOScaleX(_progress / 100, 0.5f);
        } else {
            progressBar.transform.DOScaleY(_progress / 100, 0.5f);
        }
	}

    public void reset()
    {
        // Stops any running tween, then snaps the bar empty without a tween.
        progressBar.transform.DOKill(false);
        if (progressorType == ProgressorType.Horizontal)
        {
            progressBar.transform.localScale = new Vector3(0, 1, 1);
        }
        else
        {
            progressBar.transform.localScale = new Vector3(1, 0, 1);
        }
    }

    public enum ProgressorType
    {
        Horizontal,
        Vertical
    }
}
