/*
 * Scales its object in, pulses it forever, or does both, depending on scaleType; None leaves the
 * object at zero scale.
 */
using UnityEngine;
using DG.Tweening;

public class ScaleEffect : Effect
{
    public ScaleType scaleType;
    public float scaleFrom = 0;
    public float tweenTime = .5f;
    public float scaleTo = 1;
    protected override void Start()
    {
        // Starts at zero scale, so the object stays invisible until show runs.
        transform.localScale = Vector3.zero;
        if (autoShow)
        {
            delayShow(delay);
        }
    }

    public override void show()
    {
        if (scaleType == ScaleType.Enter)
        {
            ScaleEnter();
        }
        else if (scaleType == ScaleType.Loop)
        {
            ScaleLoop();
        }
        else if (scaleType == ScaleType.EnterAndLoop)
        {
            ScaleEnterAndLoop();
        }
    }

    private void ScaleEnter()
    {
        transform.localScale = Vector3.one * scaleFrom;
        transform.DOScale(Vector3.one * scaleTo, tweenTime);
    }

    private void ScaleLoop()
    {
        transform.localScale = Vector3.one * scaleFrom;
        // Yoyo with -1 loops swings the scale between scaleFrom and scaleTo without end.
        transform.DOScale(Vector3.one * scaleTo, tweenTime).SetLoops(-1, LoopType.Yoyo);
    }

    private void ScaleEnterAndLoop()
    {
        // Grows from the current scale, which is zero after Start, to scaleFrom, then pulses
        // between scaleFrom and scaleTo.
        transform.DOScale(Vector3.one * scaleFrom, tweenTime).OnComplete(() => {
            transform.DOScale(Vector3.one * scaleTo, tweenTime).SetLoops(-1, LoopType.Yoyo);
        });
    }

    public enum ScaleType
    {
        None,
        Enter,
        Loop,
        EnterAndLoop
    }
}
