/*
 * An overlay that blocks a locked scene until it is unlocked. Show instantiates the "SceneLocked"
 * prefab under Level/CanvasUI, but only while no other instance exists, and stores the scene id
 * and both callbacks. Start then animates the dim mask and lock button in, enables the button, and
 * opens the levels mini shop. An unlock comes either from a free reward in that shop or from the
 * unlock messages. Both paths go through Remove, which plays an effect, fades out, calls Removed,
 * destroys the object and clears Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SceneLockedController : MonoBehaviour {

    /// <summary>
    /// Guards against a second overlay; set in Show and cleared only after the fade-out in Remove
    /// has finished.
    /// </summary>
    public static SceneLockedController Instance;

    /// <summary>
    /// Pulsing tween on the lock button; it is non-null only from the end of the intro until
    /// Remove, so OnClickLock ignores clicks outside that window.
    /// </summary>
    Tween m_yoyoTween;

    public Image mask;
    public Transform btnLock;
    [HideInInspector]
    public string unlockId;
    /// <summary>
    /// The lock button's scale from the prefab, saved before it is zeroed so the intro can grow
    /// back to it.
    /// </summary>
    Vector3 m_LockSc;

    MiniShopController miniShop;

    event System.Action OnQuit;
    event System.Action Removed;

    private void OnEnable()
    {
        // These two messages apply from enable; the level-specific message is subscribed later, at
        // the end of Start's intro.
        Messenger.AddListener("event_unlock_levels", Remove);
        Messenger.AddListener("event_unlock_full", Remove);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("event_unlock_levels", Remove);
        Messenger.RemoveListener("event_unlock_full", Remove);
        Messenger.RemoveListener("event_unlock_level", Remove);
    }

    public static void Show(string sceneId, System.Action OnQuit, System.Action Removed)
    {
        // A second Show while an overlay is up does nothing, and its callbacks are dropped.
        if (Instance != null)
        {
            return;
        }
        Transform sceneLockedPre = Resources.Load<Transform>("SceneLocked");
        Transform sceneLocked = Object.Instantiate(sceneLockedPre);
        SceneLockedController c = sceneLocked.GetComponent<SceneLockedController>();
        c.unlockId = sceneId;
        c.Removed = Removed;
        c.OnQuit = OnQuit;
        Transform parent = GameObject.Find("Level/CanvasUI").transform;
        sceneLocked.SetParent(parent, false);
        sceneLocked.SetAsLastSibling();
        sceneLocked.localScale = Vector3.one;
        Instance = c;
    }

    IEnumerator Start()
    {
        //拉伸画布
        (this.transform as RectTransform).offsetMin = new Vector2(0, 0);
        (this.transform as RectTransform).offsetMax = new Vector2(0, 0);

        m_LockSc = btnLock.localScale;
        mask.color = new Color(0, 0, 0, 0);
        btnLock.localScale = Vector3.zero;
        // The button stays disabled through the fade and pop-in, so a click cannot open the shop
        // before the pulse tween exists.
        btnLock.GetComponent<Button>().enabled = false;

        yield return mask.DOFade(.7f,0.25f).WaitForCompletion();
        yield return btnLock.DOScale(m_LockSc,.5f).SetEase(Ease.OutBack).WaitForCompletion();
        // Loops forever between the saved scale and 1.1 times it, taking one second each way.
        m_yoyoTween = btnLock.DOScale(m_LockSc * 1.1f,1).SetLoops(-1, LoopType.Yoyo);
        yield return new WaitForSeconds(.25f);
        btnLock.GetComponent<Button>().enabled = true;
        Messenger.AddListener("event_unlock_level", Remove);

        yield return new WaitForSeconds(.5f);
        ShowVideoAlert();
    }
 
    void ShowVideoAlert() {
        // Only one mini shop at a time; its OnClose handler clears the field so the lock button
        // can open it again.
        if (miniShop != null)
        {
            return;
        }
        miniShop = MiniShopController.ShowMiniShop(GameObject.Find("TopCanvas").transform, MiniShopController.ShopType.Levels);
        miniShop.OnGetFree += OnUnlock;
        miniShop.OnClose += delegate()
        {
            miniShop = null;
        };
    }

    void OnUnlock()
    {
        // Saves the unlock as time-limited for this scene id, then removes the overlay.
        UnlockManager.instance.SaveUnlock(UnlockManager.UnLockTime.UnLockInTime, unlockId);
        Remove();
    }

    public void OnClickMap()
    {
        if (OnQuit != null)
        {
            OnQuit();
        }
    }
    public void OnClickLock()
    {
        if (this.enabled && m_yoyoTween != null)
        {
            AudioManager.Instance.PlaySoundEffect("UI/button", 1f, 0f);
            ShowVideoAlert();
        }
    }

    public void Remove()
    {
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock", 1f, 0f);
        GameObject unlockBoom = Instantiate(Resources.Load("17unlock")) as GameObject;
        unlockBoom.transform.position = btnLock.position;
        // Disabling the component and clearing the tween turn further lock clicks into no-ops
        // during the fade-out.
        this.enabled = false;
        m_yoyoTween.Kill(false);
        m_yoyoTween = null;
        btnLock.GetComponent<Button>().interactable = false;
        btnLock.DOScale(0f,.4f).SetEase(Ease.InBack);
        mask.DOFade(0f,0.25f).SetDelay(0.3f).OnComplete(delegate ()
        {
            if (Removed != null)
            {
                Removed();
            }
            // Instance is cleared only when the fade finishes, about 0.55 s after Remove starts,
            // so Show stays blocked until then.
            Destroy(this.gameObject);
            SceneLockedController.Instance = null;
        });
    }
}
