/*
 * Wraps the IronSource SDK for a Unity scene and reports results to an AdsManager. LoadConfig
 * stores the app key, starts the SDK for rewarded video, interstitial, offerwall and banner units,
 * then attaches this component's handlers to the SDK's static events. Interstitial state moves
 * through two flags: LoadInter requests only when neither is set, the ready and failed callbacks
 * clear the loading flag, and a close clears the loaded flag and asks AdsManager for a new
 * request. Rewarded availability is mirrored from the SDK, and a flag set by the rewarded callback
 * decides at close whether AdsManager grants or dismisses the reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class IronSourceLoadAds : MonoBehaviour
{
    [SerializeField] AdsManager adsManager;
    /// <summary>
    /// Empty until LoadConfig supplies the key passed to the SDK init.
    /// </summary>
    string AppKey = string.Empty;
    public bool interLoaded;
    /// <summary>
    /// Blocks a second interstitial request while one is pending, and is cleared by either the
    /// ready or the failed callback.
    /// </summary>
    bool interLoading;

    public bool isRewadLoaded;
    /// <summary>
    /// Set by the rewarded callback and read once when the video closes.
    /// </summary>
    bool isRewardWatched;

    /// <summary>
    /// Handlers are attached only here, and += on the static events adds another subscription each
    /// time, so a second call would run every handler twice per event.
    /// </summary>
    public void LoadConfig(string key)
    {
        AppKey = key;
        InitIronSource();
        BannerEvent();
        InterEvent();
        RewardEvent();
    }

    void InitIronSource()
    {
        // Initializes the SDK with the four ad units this component works with.
        IronSource.Agent.init(AppKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.OFFERWALL, IronSourceAdUnits.BANNER);
    }

    //====================================Banner============================================

    public void LoadBanner()
    {
        // Results arrive through BannerAdLoadedEvent or BannerAdLoadFailedEvent, which only log.
        IronSource.Agent.loadBanner(IronSourceBannerSize.SMART, IronSourceBannerPosition.BOTTOM);
    }
    void BannerEvent()
    {
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;
    }
    void BannerAdLoadedEvent()
    {
        print("AdsLog: IronSource banner loaded");
    }
    void BannerAdLoadFailedEvent(IronSourceError error)
    {
        print("AdsLog: Fail to load banner " + error.getErrorCode() + " " + error.getDescription());
    }
    void BannerAdClickedEvent()
    {

    }
    void BannerAdScreenPresentedEvent()
    {

    }
    void BannerAdScreenDismissedEvent()
    {

    }
    void BannerAdLeftApplicationEvent()
    { }

    //=======================================Inter==========================================

    void InterEvent()
    {
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }

    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        print("AdsLog:Fail to load inter " + error.getErrorCode() + " " + error.getDescription()); 
        // Both flags are cleared so the next LoadInter call can send a fresh request.
        interLoaded = false;
        interLoading = false;
    }

    void InterstitialAdShowSucceededEvent()
    { }
    void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        print("Adslog: fail to show Iron inter " + error.getErrorCode() + " " + error.getDescription());
    }
    void InterstitialAdClickedEvent()
    { }
    void InterstitialAdClosedEvent()
    {
        // The loaded flag is cleared before InterRequest, so a LoadInter reached through that
        // request is not blocked by the shown ad; interLoading is already false from the ready
        // callback.
        interLoaded = false;
        adsManager.InterRequest();
        adsManager.HandelAfterCloseInter();
    }
    void InterstitialAdReadyEvent()
    {
        print("AdsLog: IronSource Inter Loaded");
        interLoaded = true;
        interLoading = false;
    }
    void InterstitialAdOpenedEvent()
    { }
    public void LoadInter()
    {
        print("AdsLog: Load inter IronSource");
        // After InterstitialAdReadyEvent sets interLoaded to true, every call here only logs until
        // the ad is closed or a load fails.
        if (!interLoaded && !interLoading)
        {
            IronSource.Agent.loadInterstitial();
            interLoading = true;
        }
 
    }
    public void ShowInter()
    {
        IronSource.Agent.showInterstitial();
        // Stores the current time in milliseconds under "time_show_ads" right after the show call.
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
    }

    //==========================================Reward====================================
    void RewardEvent()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }

    void RewardedVideoAdOpenedEvent()
    { }
    void RewardedVideoAdClosedEvent()
    {
        print("Adslog: Close Reward");
        // The ad manager is notified when the rewarded video closes: the reward is granted only
        // if the rewarded event below came first; otherwise it is dismissed.
        if (isRewardWatched)
        {
            isRewardWatched = false;
            adsManager.RewardRecieved();
        }
        else
        {
            adsManager.DismissReward();
        }
    }
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        // The SDK pushes availability changes, so this field tracks readiness without a load call
        // from this component.
        isRewadLoaded = available;
    }
    void RewardedVideoAdStartedEvent()
    {
        print("AdsLog: Iron source Start play video");
    }
    void RewardedVideoAdEndedEvent()
    {
        print("AdsLog: Iron source Play video ended");
    }
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        // Only the flag is recorded; the placement is ignored, and the reward is delivered when
        // the video closes.
        isRewardWatched = true;
    }
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        print("AdsLog: Fail to show Reward " + error.getErrorCode() + " " + error.getDescription());
    }

    public void ShowReward()
    {
        IronSource.Agent.showRewardedVideo();
    }
    void OnApplicationPause(bool isPaused)
    {
        // Forwards Unity's pause and resume state to the SDK.
        IronSource.Agent.onApplicationPause(isPaused);
    }
}
