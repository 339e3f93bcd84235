/*
 * Drives one served ball or bomb that drifts in a straight line, spins, and reacts to a mouse or
 * single-touch press on its own 2D collider. The owner calls Serve once with direction, speed,
 * lifetime, an optional fly-to target and two callbacks. Update then moves the ball, counts down
 * its life and hit-tests presses. A press runs Click, which either flies and shrinks a scoring
 * ball or explodes a bomb. Each removal goes through DestroySelf, so the owner's destroy callback
 * runs before the object is destroyed.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SoccerBall : MonoBehaviour
{
    public bool pauseState
    {
        get { return m_pauseState; }
        set
        {
            // Pausing affects only tweens whose target is transBall, such as the endless spin
            // started in Serve; the move and scale tweens in Click target the root transform.
            m_pauseState = value;
            if (transBall != null)
            {
                if (m_pauseState)
                {
                    transBall.DOPause();
                }
                else
                {
                    transBall.DOPlay();
                }
            }
        }
    }

    [Tooltip("射线检测的Layer")]
    public LayerMask dragRayCastMask = ~0;

    [Tooltip("如果为null，则使用mainCamera.")]
    public Camera rayCastCamera;

    [Tooltip("射线检测的深度(-raycastDepth,raycastDepth)")]
    public float raycastDepth = 100f;

    /// <summary>
    /// Set per prefab: true makes a click score and fly off, false makes the ball explode as a
    /// bomb.
    /// </summary>
    [SerializeField] private bool addScore;

    [SerializeField] private Transform transBall;

    private event Action<SoccerBall, bool> OnClick;

    private event Action<SoccerBall> OnDestroy;

    private bool m_pauseState;

    private Vector3 m_direction = Vector3.zero;

    private float m_lifeTime;

    private bool m_isDown;

    private Transform target;

    public void Serve(Vector2 direction, float speed, float lifeTime, Transform target, Action<SoccerBall, bool> onClick,
        Action<SoccerBall> onDestroy)
    {
        if (!rayCastCamera)
        {
            rayCastCamera = Camera.main;
        }

        m_lifeTime = lifeTime;
        // Direction is normalized before scaling, so speed alone sets units per second: (-1, 1) at
        // speed 5 gives about (-3.54, 3.54, 0). A zero direction stays zero and the ball does not
        // move.
        m_direction = new Vector3(direction.x, direction.y).normalized * speed;
        m_pauseState = false;
        m_isDown = false;
        OnClick += onClick;
        OnDestroy += onDestroy;
        this.target = target;
        if (transBall != null)
        {
            // Spins the inner ball one full turn per second forever; FastBeyond360 makes the
            // 360-degree target a real turn instead of no change.
            transBall.DOLocalRotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear)
                .SetLoops(-1);
        }

        AudioManager.Instance.PlaySoundEffect("Lv2/football");
    }

    private void Update()
    {
        if (!m_pauseState)
        {
            m_lifeTime -= Time.deltaTime;
            // Destroy takes effect at the end of the frame, so the rest of this Update still runs
            // once after expiry.
            if (m_lifeTime < 0)
            {
                DestroySelf();
            }

            // Once clicked, straight-line movement stops so the Click tweens alone control
            // position.
            if (!m_isDown)
            {
                transform.position = transform.position + m_direction * Time.deltaTime;
            }

            //PC上模拟
            if (Input.touchCount < 2 && !m_isDown && Input.GetMouseButtonDown(0))
            {
                // Presses over UI are ignored so a button press does not also hit a ball.
                if (InputUtil.CheckMouseOnUI())
                {
                    return;
                }

                //屏幕空间坐标
                var screenPos = Input.mousePosition;
                var pos = rayCastCamera.ScreenToWorldPoint(screenPos);

                // A zero-direction, zero-distance RaycastAll acts as a point test at the pressed
                // world position. Every ball runs this check, and only the one whose own collider
                // is among the hits reacts.
                RaycastHit2D[] hits = Physics2D.RaycastAll(pos, Vector2.zero, 0f, dragRayCastMask);
                if (hits != null && hits.Length > 0)
                {
                    for (int i = 0, imax = hits.Length; i < imax; i++)
                    {
                        if (hits[i].collider.gameObject == gameObject)
                        {
                            m_isDown = true;
                            Click();
                            break;
                        }
                    }
                }
            }
        }
    }

    private void DestroySelf()
    {
        if (OnDestroy != null)
        {
            OnDestroy(this);
        }

        Destroy(gameObject);
    }

    private void Click()
    {
        if (addScore)
        {
            if (target != null)
            {
                transform.DOMove(target.position, 0.5f).SetEase(Ease.Linear);
            }

            // Shrinks to 30% over 0.5 s, the same time as the move, and removes the ball when the
            // shrink finishes.
            transform.DOScale(Vector3.one * 0.3f, 0.5f).SetEase(Ease.Linear)
                .OnComplete(DestroySelf);
            AudioManager.Instance.PlaySoundEffect("Lv2/football");
        }
        else
        {
            AudioManager.Instance.PlaySoundEffect("Lv2/bomb");
            var go = Instantiate(Resources.Load("Particle/FireballExplosion")) as GameObject;
            go.transform.position = transform.position;
            // Bombs are removed at once; OnClick below still fires because Destroy only takes
            // effect at frame end.
            DestroySelf();
        }

        if (OnClick != null)
        {
            OnClick(this, addScore);
        }
    }
}
