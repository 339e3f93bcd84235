/*
 * Two purchase pop-ups built on PurchaseController. MiniShopController is a small pop-up offering
 * the full pack, one category pack chosen by ShopType, a free unlock through a reward ad, and a
 * jump to the main shop. ShopController is the main shop, with full, tools, levels and ad-removal
 * packs plus restore. Both wire their buttons on pointer down in Init, register with PopUpManager
 * there and unregister in OnDestroy. Every buy handler first refuses while a reward view exists or
 * the plugin reports a rewarded or interstitial ad shown; it then either alerts that the pack is
 * owned or calls BuyByIapId. CheckIapId maps each product id to unlock flags and a Messenger event
 * that other screens, such as the scene lock, listen for.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small shop pop-up whose three events let the opener react to a free unlock, a successful
/// purchase, or closing.
/// </summary>
public class MiniShopController : PurchaseController
{
    public enum ShopType {
        Tools,
        Levels
    }

    public event System.Action OnGetFree;
    public event System.Action OnPurchaseSuccessAction;
    public event System.Action OnClose;

    public GameObject btnClose;
    public GameObject btnFull;
    public GameObject btnMainShop;
    public GameObject btnDecorations;
    public GameObject btnLevels;
    public GameObject btnGetFree;

    public GameObject imgDecorations;
    public GameObject imgLevels;

    /// <summary>
    /// Can only be written, through shopType; ShowMiniShop sets it right after instantiation, and
    /// Init reads it to pick which category button to wire.
    /// </summary>
    ShopType m_shopType;

    public ShopType shopType
    {
        set
        {
            m_shopType = value;
        }
    }



    /// <summary>
    /// Loads the "MiniShopPopUp" prefab under the given parent and returns its controller so the
    /// caller can subscribe to its events.
    /// </summary>
    public static MiniShopController ShowMiniShop(Transform parent, ShopType shopType)
    {
        GameObject v = Instantiate(Resources.Load<GameObject>("MiniShopPopUp"));
        v.transform.SetParent(parent, false);
        MiniShopController c = v.transform.GetComponent<MiniShopController>();
        c.shopType = shopType;

        return c;
    }


    protected override void Init()
    {
        base.Init();

        EventTriggerListener.Get(btnClose).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickClose();
        };
        EventTriggerListener.Get(btnFull).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickBuyFull();
        };
        EventTriggerListener.Get(btnMainShop).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickMainShop();
        };

        EventTriggerListener.Get(btnGetFree).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickGetFree();
        };

        // Only the category chosen by m_shopType has its image shown and its button wired; the
        // other category button gets no handler.
        if (m_shopType == ShopType.Tools)
        {
            imgDecorations.SetActive(true);
            EventTriggerListener.Get(btnDecorations).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
            {
                OnClickBuyTools();
            };
        }
        else
        {
            imgLevels.SetActive(true);
            EventTriggerListener.Get(btnLevels).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
            {
                OnClickBuyLevels();
            };
        }

        StartCoroutine(showEffects());
        playOpenSound();

        // Added to the pop-up manager here and removed in OnDestroy, so the two stay paired over
        // the pop-up's life.
        PopUpManager.Instance.addView(this.transform);
    }

    /// <summary>
    /// For any product, after the base handling, the opener is told of the purchase and the pop-up
    /// closes.
    /// </summary>
    protected override void OnPurchaseSuccess(string iapId)
    {
        base.OnPurchaseSuccess(iapId);
        if(OnPurchaseSuccessAction != null)
        {
            OnPurchaseSuccessAction();
        }
        OnClickClose();
    }

    void OnDestroy()
    {
        PopUpManager.Instance.removeView(this.transform);
    }

    System.Collections.IEnumerator showEffects()
    {
        // Waits half a second before starting the child ScaleEffects, so they play after the
        // pop-up appears.
        yield return new WaitForSeconds(0.5f);
        var effects = this.transform.GetComponentsInChildren<ScaleEffect>();
        foreach (var effect in effects)
        {
            effect.show();
        }
    }
    void OnClickBuyFull()
    {
        // Purchases are blocked while a RewardAds view is alive or an ad is showing, so a store
        // dialog cannot open over an ad.
        if (RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
        {
            return;
        }
        // The full pack counts as owned when bought directly, or when tools, levels and ads have
        // all been unlocked separately.
        if (UnlockManager.instance.isFullUnlocked || (UnlockManager.instance.isToolsUnlocked && UnlockManager.instance.isLevelsUnlocked && UnlockManager.instance.isAdsUnlocked))
        {
            Debug.Log("you have already buy it");
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
        }
        else
        {
            BuyByIapId(AppConfigs.Iapid_Full);
        }
    }

    void OnClickBuyTools()
    {
        if (RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
        {
            return;
        }
        if (UnlockManager.instance.isFullUnlocked || UnlockManager.instance.isToolsUnlocked)
        {
            Debug.Log("you have already buy it");
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
        }
        else
        {
            BuyByIapId(AppConfigs.Iapid_Tools);
        }
    }

    void OnClickBuyLevels()
    {
        if (RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
        {
            return;
        }
        if (UnlockManager.instance.isFullUnlocked || UnlockManager.instance.isLevelsUnlocked)
        {
            Debug.Log("you have already buy it");
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
        }
        else
        {
            BuyByIapId(AppConfigs.Iapid_Levels);
        }
    }

    void OnClickMainShop()
    {
        doClose();
        ShopController.ShowShop(GameObject.Find("TopCanvas").transform);
    }

    /// <summary>
    /// Same ad guard as the buy handlers. If the "RewardAds" prefab does not load, nothing happens.
    /// </summary>
    void OnClickGetFree()
    {
        if (RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
        {
            return;
        }
        RectTransform viewPre = Resources.Load<RectTransform>("RewardAds");
        if (viewPre)
        {
            // RewardAds shows its ad by itself in Start, so only the reward callback needs hooking
            // here.
            Transform v = Instantiate(viewPre);
            RewardAds c = v.GetComponent<RewardAds>();
            c.OnReward += getFreeSuccess;
            v.SetParent(GameObject.Find("TopCanvas").transform, false);
        }
    }

    /// <summary>
    /// A skipped ad still closes the shop but does not raise OnGetFree, so the scene lock unlocks
    /// only after a completed view.
    /// </summary>
    void getFreeSuccess(string itemName, int amount, bool isSkipped)
    {
        if (!isSkipped && OnGetFree != null)
        {
            OnGetFree();
        }
        doClose();
    }

    /// <summary>
    /// A disabled controller ignores close clicks.
    /// </summary>
    void OnClickClose()
    {
        if (this.enabled)
            doClose();
    }

    /// <summary>
    /// Plays the close sound, starts the base class's disappear effect, then raises OnClose.
    /// </summary>
    void doClose()
    {
        playCloseSound();

        viewEffect.disAppear();
        if (OnClose != null)
        {
            OnClose();
        }
    }

    /// <summary>
    /// The mini shop handles the full, tools and levels ids; any other id changes nothing.
    /// </summary>
    protected override void CheckIapId(string iapId)
    {
        if (iapId == AppConfigs.Iapid_Full)
        {
            PluginManager.Instance.IsAdRemovedByIAP = true;
            UnlockManager.instance.isFullUnlocked = true;
            // The full pack also sets IsAdRemovedByIAP, and this broadcast removes any open scene
            // lock.
            Messenger.DispatchEvent("event_unlock_full");
        }
        else if (iapId == AppConfigs.Iapid_Tools)
        {
            UnlockManager.instance.isToolsUnlocked = true;
            Messenger.DispatchEvent("event_unlock_tools");
        }
        else if (iapId == AppConfigs.Iapid_Levels)
        {
            UnlockManager.instance.isLevelsUnlocked = true;
            Messenger.DispatchEvent("event_unlock_levels");
        }
    }
}


//------------

public class ShopController : PurchaseController
{
    /// <summary>
    /// The main shop; unlike the mini shop it raises no events of its own.
    /// </summary>
    public GameObject btnClose;
    public GameObject btnFull;
    public GameObject btnTools;
    public GameObject btnLevels;
    public GameObject btnAds;
    public GameObject btnRestore;

    /// <summary>
    /// Loads "ShopPopUp" under the parent; the controller is not returned, so callers cannot
    /// subscribe to it.
    /// </summary>
    public static void ShowShop(Transform parent)
    {
        GameObject v = Instantiate(Resources.Load<GameObject>("ShopPopUp"));
        v.transform.SetParent(parent, false);
    }


    protected override void Init()
    {
        base.Init();

        EventTriggerListener.Get(btnClose).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickClose();
        };
        EventTriggerListener.Get(btnFull).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickBuyFull();
        };
        EventTriggerListener.Get(btnTools).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickBuyTools();
        };
        EventTriggerListener.Get(btnLevels).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickBuyLevels();
        };
        EventTriggerListener.Get(btnAds).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickBuyAds();
        };
        EventTriggerListener.Get(btnRestore).OnDown += (GameObject go, UnityEngine.EventSystems.PointerEventData eventData) =>
        {
            OnClickShopRestore();
        };

        StartCoroutine(showEffects());
        playOpenSound();

        PopUpManager.Instance.addView(this.transform);
    }

    /// <summary>
    /// Only the full pack closes the main shop after purchase; buying a single pack leaves it open.
    /// </summary>
    protected override void OnPurchaseSuccess(string iapId)
    {
        base.OnPurchaseSuccess(iapId);

        if(iapId == AppConfigs.Iapid_Full)
        {
            OnClickClose();
        }
    }

    void OnDestroy()
    {
        PopUpManager.Instance.removeView(this.transform);
    }

    System.Collections.IEnumerator showEffects()
    {
        yield return new WaitForSeconds(0.5f);
        var effects = this.transform.GetComponentsInChildren<ScaleEffect>();
        foreach (var effect in effects)
        {
            effect.show();
        }
    }
    void OnClickBuyFull()
    {
        if (RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) ||  PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
        {
            return;
        }
        if(UnlockManager.instance.isFullUnlocked || (UnlockManager.instance.isToolsUnlocked && UnlockManager.instance.isLevelsUnlocked && UnlockManager.instance.isAdsUnlocked))
        {
            Debug.Log("you have already buy it");
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
        }else
        {
            BuyByIapId(AppConfigs.Iapid_Full);
        }
    }

    void OnClickBuyTools()
    {
        if (RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
        {
            return;
        }
        if(UnlockManager.instance.isFullUnlocked ||  UnlockManager.instance.isToolsUnlocked)
        {
            Debug.Log("you have already buy it");
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
        }else{
            BuyByIapId(AppConfigs.Iapid_Tools);
        }
    }

    void OnClickBuyLevels()
    {
        if (RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
        {
            return;
        }
        if(UnlockManager.instance.isFullUnlocked ||  UnlockManager.instance.isLevelsUnlocked)
        {
            Debug.Log("you have already buy it");
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
        }else{
            BuyByIapId(AppConfigs.Iapid_Levels);
        }
    }

    void OnClickBuyAds()
    {
        if (RewardAds.instance != null || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeRewardedAds) || PluginManager.Instance.CheckAdIsShowed(AdType.AdTypeInterstitialAds))
        {
            return;
        }
        // The ads pack counts as owned when bought directly or as part of the full pack.
        if(UnlockManager.instance.isFullUnlocked ||  UnlockManager.instance.isAdsUnlocked)
        {
            Debug.Log("you have already buy it");
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package!");
        }else{
            BuyByIapId(AppConfigs.Iapid_Ads);
        }
    }

    /// <summary>
    /// Restore is reachable without the ad guard that the buy handlers check.
    /// </summary>
    void OnClickShopRestore()
    {
        Restore();
    }

    void OnClickClose()
    {
        if(this.enabled)
            doClose();
    }

    /// <summary>
    /// Unlike the mini shop's doClose, this raises no close event.
    /// </summary>
    void doClose()
    {
        playCloseSound();
        viewEffect.disAppear();
    }

    /// <summary>
    /// Same mapping as the mini shop, plus the ads pack, which sets IsAdRemovedByIAP like the full
    /// pack but dispatches its own event.
    /// </summary>
    protected override void CheckIapId(string iapId)
    {
        if (iapId == AppConfigs.Iapid_Full)
        {
            PluginManager.Instance.IsAdRemovedByIAP = true;
            UnlockManager.instance.isFullUnlocked = true;
            Messenger.DispatchEvent("event_unlock_full");
        }
        else if (iapId == AppConfigs.Iapid_Tools)
        {
            UnlockManager.instance.isToolsUnlocked = true;
            Messenger.DispatchEvent("event_unlock_tools");
        }
        else if (iapId == AppConfigs.Iapid_Levels)
        {
            UnlockManager.instance.isLevelsUnlocked = true;
            Messenger.DispatchEvent("event_unlock_levels");
        }
        else if (iapId == AppConfigs.Iapid_Ads)
        {
            PluginManager.Instance.IsAdRemovedByIAP = true;
            UnlockManager.instance.isAdsUnlocked = true;
            Messenger.DispatchEvent("event_unlock_ads");
        }
    }
}
