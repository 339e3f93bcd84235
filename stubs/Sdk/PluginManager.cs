// Stand-in for the ads, billing and analytics SDK (PluginManager): the store answers unpaid and no ad is ready;
// alerts, rate-us and analytics are recorded and logged. Only a test's own Raise* call answers as the store or an ad.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AdType { AdTypeRewardedAds, AdTypeInterstitialAds }

public enum SkuType { Managed }

public class PluginManager
{
    public static PluginManager Instance { get; } = new PluginManager();
    public static bool netAvailable = true;

    public InternalSDK internalSDk = new InternalSDK();
    public AnalyticsPlugin analyticsPlugin = new AnalyticsPlugin();
    public bool isIap;
    public bool IsAdRemovedByIAP;

    public event Action<string> OnPurchaseSuccessEvent;
    public event Action<string[]> OnRestoreQuerySuccessEvent;
    public event Action<string> OnRestoreSuccessEvent;
    public event Action OnStartIapEvent;
    public event Action OnEndIapEvent;
    public event Action<AdType> OnAdsShowHandler;
    public event Action<AdType> OnAdsRemoveHandler;
    public event Action<string, int, bool> OnAdsRewardHandler;

    // The store opens its dialog and closes it on a later frame; nothing is bought.
    public void PurchaseById(string iapId, SkuType type)
    {
        Debug.Log("PurchaseById " + iapId);
        OnStartIapEvent?.Invoke();
        new GameObject("[StoreDialog]").AddComponent<StoreDialog>();
    }

    class StoreDialog : MonoBehaviour
    {
        void Start()
        {
            Instance.OnEndIapEvent?.Invoke();
            Destroy(gameObject);
        }
    }

    // The store answers that nothing is owned.
    public void RestoreAllPurchases()
    {
        Debug.Log("RestoreAllPurchases");
        OnRestoreQuerySuccessEvent?.Invoke(new string[0]);
    }

    public bool CheckAdIsShowed(AdType type) => false;

    public bool ShowRewardAdOrShowCrossIfRewardNotReady(object placement) => false;

    // Test-facing: the store's or an ad network's answer, raised only by a test.
    public void RaisePurchaseSuccess(string iapId) => OnPurchaseSuccessEvent?.Invoke(iapId);
    public void RaiseRestoreAnswer(string[] ownedIds) => OnRestoreQuerySuccessEvent?.Invoke(ownedIds);
    public void RaiseAdReward(string item, int amount, bool skipped) => OnAdsRewardHandler?.Invoke(item, amount, skipped);
    public void RaiseAdShown(AdType type) => OnAdsShowHandler?.Invoke(type);
    public void RaiseAdRemoved(AdType type) => OnAdsRemoveHandler?.Invoke(type);
}

public class InternalSDK
{
    public readonly List<string> Alerts = new List<string>();
    public int RateUsCount;

    public void popAlertDialog(string msg) { Alerts.Add(msg); Debug.Log("Alert: " + msg); }
    public void rateUs() { RateUsCount++; Debug.Log("Rate us"); }
}

public class AnalyticsPlugin
{
    public void SetUserProperty(string name, string value) => Debug.Log($"User property {name} = {value}");
}
