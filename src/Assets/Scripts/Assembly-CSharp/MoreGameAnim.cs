/*
 * Plays a click sound and a short scale pulse when a single touch or mouse press hits this
 * object's 2D collider and not the UI.
 */
using UnityEngine;
using DG.Tweening;

public class MoreGameAnim : MonoBehaviour {

    public float changeScale = 0.07f;  //变化范围
    public float during = 0.4f;        // 动画持续时间 
    private float _baseScale = 0;

    private void Update()
    {
        if ((Input.touchCount < 2) && Input.GetMouseButtonDown(0) && !InputUtil.CheckMouseOnUI())
            if (IsInputHitMoregame())
            {
                AudioManager.Instance.PlaySoundEffect("UI/button_common", 1, 0);
                // The base scale is captured on the first tap only, so tapping during a pulse does
                // not grow the object further. For example, base 1 and changeScale 0.07 pulse to
                // 1.07 and back, and each half takes during / 2.
                if (_baseScale == 0)
                {
                    _baseScale = this.transform.localScale.x;
                }
                transform.DOKill(false);
                Sequence s = DOTween.Sequence();
                s.Append(transform.DOScale(_baseScale * (1 + changeScale), during / 2));
                s.Append(transform.DOScale(new Vector3(_baseScale, _baseScale, 1), during / 2));
                s.Play();
            }
    }

    private bool IsInputHitMoregame()
    {
        RaycastHit2D[] rth2D = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 0, LayerMask.NameToLayer("Everything"));


        for (int i = 0; i < rth2D.Length; i++)
        {
            // A RaycastHit2D counts as true only when it hit a collider.
            if (rth2D[i])
            {
                if (rth2D[i].collider.gameObject == this.gameObject)
                    return true;
            }
        }
        return false;
    }
}
