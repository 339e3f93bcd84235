/*
 * Shows a rewarded ad as soon as this object starts, passes the plugin's reward callback on to its
 * own OnReward subscribers, and freezes game time while an interstitial or rewarded ad is on
 * screen. The static instance is set only between Start and the self-destruct in removeAdsView, so
 * other screens can tell an ad is still pending. In the editor no ad is shown: a fake unskipped
 * reward of one is reported and the object is removed at once.
 */
using System;
using UnityEngine;

public class RewardAds : MonoBehaviour {
    public event Action<string, int ,bool> OnReward;
    public event Action<AdType> OnFailed;

    public static RewardAds instance = null;

    void Awake()
    {
    }

    void Start()
    {
        // Set before showAds, because removeAdsView may clear it again within that same call.
        instance = this;
        showAds ();
    }

    private void showAds()
    {

        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            OnAdsRewardHandler("itemName", 1, false);
            removeAdsView ();
            return;
        }
        // When this returns false nothing will call back, so the view is removed here to avoid
        // leaving instance set.
        bool success = PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady (null);
        if (success)
        {

        } else
        {
            removeAdsView();
        }
    }

    void OnEnable()
    {
        PluginManager.Instance.OnAdsRewardHandler += OnAdsRewardHandler;
        PluginManager.Instance.OnAdsShowHandler += OnAdsShow;
        PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemove;
    }

    void OnDisable()
    {
        PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
        PluginManager.Instance.OnAdsShowHandler -= OnAdsShow;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemove;
    }
    

    void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        if(OnReward != null){
            OnReward(itemName, amount,isSkipped);
        }
        // Subscribers run first; then time scale goes back to 1 and this object destroys itself.
        resumeGame ();
        removeAdsView ();
    }

    void OnAdsFailedHandler(AdType adType)
    {
        if(OnFailed != null){
            OnFailed(adType);
        }
        if (adType == AdType.AdTypeRewardedAds)
        {
            resumeGame();
            removeAdsView();
        }
    }

    void OnAdsShow(AdType adType){
        if (adType == AdType.AdTypeInterstitialAds || adType == AdType.AdTypeRewardedAds)
        {
            pauseGame();
        }
    }

    void OnAdsRemove(AdType adType){
        if (adType == AdType.AdTypeInterstitialAds || adType == AdType.AdTypeRewardedAds)
        {
            resumeGame();
        }
    }

    private void pauseGame()
    {
        // A zero time scale halts time-based updates until resumeGame sets it back to 1.
        Time.timeScale = 0;
    }

    private void resumeGame()
    {
        Time.timeScale = 1;
    }

    private void removeAdsView()
    {
        instance = null;
        Destroy(gameObject);
    }
}
