/*
 * Puts a lock overlay on a UI icon and removes it when the player taps the icon or when an unlock
 * message arrives. A tap opens a mini shop for the Levels shop type, or a rewarded ad for any
 * other type. Every unlock path ends in SetUnlocked, which saves the unlock, removes the overlay,
 * re-enables the attached Toggle and raises UnlockedAction. Listeners exist only between OnEnable
 * and OnDisable, so a disabled icon misses these broadcasts.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LockIcon : MonoBehaviour, IPointerClickHandler
{
    [Header("Unlock Settting")]
    public string id;
	public Sprite lockSprite;
    /// <summary>
    /// lockImgScale and lockImgPos are applied to the overlay after SetLocked parents it under this
    /// icon.
    /// </summary>
    public float lockImgScale = 1;
	public UnlockManager.UnLockTime unlockTime;
    public Vector2 lockImgPos = new Vector2();
    public int unlockCoins = 200;
    public string clothImagePath = string.Empty;

    protected Image m_lockImg;
    private bool m_isLocked = false;
    protected MiniShopController.ShopType m_shopType;
    private Toggle m_tg;
    private bool m_tg_default = false;

    /// <summary>
    /// Raised last in SetUnlocked, with this icon, after the unlock is saved and the overlay is
    /// gone.
    /// </summary>
    public event Action<LockIcon> UnlockedAction;

    public Image lockImg
    {
        get { return m_lockImg; }
        set { m_lockImg = value; }
    }

    public bool isLocked
    {
        get { return m_isLocked; }
        set { m_isLocked = value; }
    }

    public MiniShopController.ShopType shopType
    {
        get { return m_shopType; }
        set { m_shopType = value; }
    }
    
    void OnEnable()
    {
        // The levels and tools messages unlock only icons of the matching shop type, while the
        // full message unlocks every listening icon.
        Messenger.AddListener("event_unlock_levels", UnLockLevels);
        Messenger.AddListener("event_unlock_tools", UnLockTools);
        Messenger.AddListener("event_unlock_full", UnLockFull);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("event_unlock_levels", UnLockLevels);
        Messenger.RemoveListener("event_unlock_tools", UnLockTools);
        Messenger.RemoveListener("event_unlock_full", UnLockFull);
    }


    // Use this for initialization
    void Start()
    {
        // The Toggle is fetched before SetLocked so that step can make it non-interactable;
        // isLocked must already be true here or no overlay appears.
        m_tg = GetComponent<Toggle>();

        if (m_isLocked) 
        {
            SetLocked();
        }
    }

    #region IPointerClickHandler implementation

    public void OnPointerClick(PointerEventData eventData)
    {
        if (m_isLocked) 
        {
            // Counts a plain tap as a click, and also a drag small enough to be a tap: a frame
            // delta under 1.1 and under 12 pixels from the press point.
            if(!eventData.dragging || (eventData.delta.magnitude < 1.1f && Vector2.Distance(eventData.pressPosition, eventData.position) < 12))
            {
                // The mini shop goes under TopCanvas when it exists, otherwise under the level's
                // CanvasUI.
                GameObject canvasObj = GameObject.Find("/TopCanvas");
                if(canvasObj == null)
                    canvasObj = GameObject.Find("Level/CanvasUI");

                if(m_shopType == MiniShopController.ShopType.Levels)
                {
                    MiniShopController msc = MiniShopController.ShowMiniShop(canvasObj.transform, m_shopType);
                    msc.OnGetFree += ()=>{this.SetUnlocked();};
                }
                else
                {
                    // The tap is ignored while a RewardAds instance already exists or an ad is on
                    // screen.
                    if(RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
                        return;

                    RectTransform rewardAdsPb = Resources.Load<RectTransform>("RewardAds");
                    if(rewardAdsPb)
                    {
                        var rewardAdsObj = Instantiate(rewardAdsPb) as RectTransform;
                        RewardAds source = rewardAdsObj.GetComponent<RewardAds>();
                        source.OnReward += (string itemName, int amount, bool isSkipped)=>
                        {
                            if(!isSkipped)
                                this.SetUnlocked();
                        };
                        // worldPositionStays is false, so the prefab keeps its own layout values
                        // under TopCanvas.
                        rewardAdsObj.SetParent(GameObject.Find("TopCanvas").transform, false);
                    }
                }


            }
        }
    }

    #endregion

    //按等级解锁
    private void UnLockLevels()
    {
        if (this.m_shopType == MiniShopController.ShopType.Levels)
        {
            this.SetUnlocked();
        }
    }

    //按表情解锁
    private void UnLockTools()
    {
        if (this.m_shopType == MiniShopController.ShopType.Tools)
        {
            this.SetUnlocked();
        }
    }

    //全部解锁
    private void UnLockFull()
    {
        this.SetUnlocked();
    }

    private void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        if(!isSkipped)
        {
            this.SetUnlocked();
        }
    }

    public void SetUnlocked(bool showParticle = true)
    {
        AudioManager.Instance.PlaySoundEffect("UI/KeyUnlock",1,0);
        // The unlock is saved first, then the Toggle, overlay and flag are reset. Nothing checks
        // isLocked, so each call repeats the sound, the save and the effect.
        UnlockManager.instance.SaveUnlock(unlockTime, id);

        if (m_tg)
        {
            m_tg.interactable = true;
        }

        if (m_lockImg)
        {
            Destroy(m_lockImg.gameObject);
            m_lockImg = null;
        }

        m_isLocked = false;

        GameObject unlockEffect = (Instantiate(Resources.Load("17unlock")) as GameObject);
        unlockEffect.transform.position = transform.position;

        if (UnlockedAction != null) {
            UnlockedAction(this);
        }
    }

    public void SetLocked()
    {
		// The overlay is built only if none exists and a sprite is set, so repeat calls add
		// nothing. With no lockSprite the Toggle stays interactable. isLocked itself is not
		// changed here.
		if (m_lockImg == null && lockSprite != null)
        {
            GameObject go = new GameObject("lockImg");
            m_lockImg = go.AddComponent<Image>();
            // The overlay ignores raycasts, so taps still reach this icon's OnPointerClick.
            m_lockImg.raycastTarget = false;
            m_lockImg.sprite = lockSprite;
            m_lockImg.rectTransform.SetParent(transform);
            m_lockImg.transform.localPosition = lockImgPos;
            m_lockImg.transform.localScale = Vector3.one * lockImgScale;
            // SetNativeSize sizes the overlay to the sprite's pixels, and lockImgScale then
            // multiplies that size through localScale.
            m_lockImg.SetNativeSize();

            if (m_tg)
            {
                m_tg.interactable = false;
            }
        }
    }
}
