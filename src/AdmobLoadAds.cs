/*
 * Loads and shows Google Mobile Ads banner, interstitial and rewarded video units for AdsManager,
 * using unit IDs passed in through LoadConfig, so LoadConfig has to run before any request. Each
 * request builds an AdRequest that registers the listed test devices, then starts a load whose
 * outcome arrives through event handlers. AdsManager reads the public loaded and loading flags to
 * choose a network when showing. Banner and interstitial load failures hand off to the IronSource
 * loader, interstitial and rewarded closes call back into AdsManager, and showing an interstitial
 * records the time that AdsManager uses to space them out.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AdmobLoadAds : MonoBehaviour
{
    #region Unity Admob
    private string admob_bannerId = string.Empty;

    private string admob_interId = string.Empty;

    private string admob_RewardId = string.Empty;

    /// <summary>
    /// Set by HandleInterstitialLoaded and cleared on request, failure, close and show;
    /// AdsManager.ShowInter reads it together with a non-null ad_interstitial.
    /// </summary>
    public bool admodInterLoaded;

    public bool admobRewardLoaded;

    /// <summary>
    /// True while a rewarded load started from AdsManager.RewairdRequest is in flight; that method
    /// sets it after starting the load, and both load handlers clear it, which keeps a second
    /// request from overlapping.
    /// </summary>
    public bool admobRewardLoading;

    [SerializeField] private AdsManager adsManager;

    [SerializeField] private IronSourceLoadAds ironLoadAds;

    private BannerView ad_bannerView;

    [HideInInspector]
    public InterstitialAd ad_interstitial;

    [HideInInspector]
    public RewardBasedVideoAd ad_rewardBasedVideo;

    /// <summary>
    /// Set by the rewarded event during a show and read when the video closes, to choose between
    /// granting and dismissing the reward; RewardRecieved clears it for the next show.
    /// </summary>
    private bool isRewardWatched;

    string[] testDevices = { "0d923fcfc28fd31fa02438dca4bdea48" ,
        "e164fab1645013e897dcfeb3a4fe8ac8",
        "77C325110360A2940D5A74CB570483F8",
        "00640FCFD2AAE344A676B91BB3F1ED80",
        "F44E8457C26559D1F59F1D6D9ECD99EE",
        "E0A2C6572F7CB177F3309B4C792A4B6E",
        "136AFB8B02B65136337AFD640996C5B9",
        "23B75A08A4BDE42B620F4F354CF5B738"};


    /// <summary>
    /// Only stores the IDs; nothing loads here, and requests made before this call use the
    /// empty-string defaults.
    /// </summary>
    public void LoadConfig(string bannerId, string InterId, string RewardId)
    {
        admob_bannerId = bannerId;
        admob_interId = InterId;
        admob_RewardId = RewardId;
    }

    public void AdmobRequestBanner(bool showBannerAtBottom)
    {
        print("AdsLog: Start admob request banner");

        string adBannerUnitId = admob_bannerId;
        // Only the position differs between the two branches; both use the standard banner size.
        if (showBannerAtBottom == true)
        {
            ad_bannerView = new BannerView(adBannerUnitId, AdSize.Banner, AdPosition.Bottom);
        }
        else
        {
            ad_bannerView = new BannerView(adBannerUnitId, AdSize.Banner, AdPosition.Top);
        }

        AdRequest.Builder builder = new AdRequest.Builder().AddTestDevice("SIMULATOR");
        foreach (string device in testDevices)
        {
            builder.AddTestDevice(device);
        }
        AdRequest request = builder.Build();
        ad_bannerView.LoadAd(request);


        ad_bannerView.OnAdLoaded += HandleOnAdLoaded;
        ad_bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {

        print("AdsLog: Admob banner loaded");
    }

    /// <summary>
    /// A failed Admob banner falls through to an IronSource banner; Admob itself is not retried
    /// here.
    /// </summary>
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("AdsLog: Admob banner Failed to load: " + args.Message);
        // Handle the ad failed to load event.
        ironLoadAds.LoadBanner();
    }


    /// <summary>
    /// Builds a fresh InterstitialAd on every call, so the handlers attach to the new object and
    /// the previous one is destroyed.
    /// </summary>
    public void AdmobRequestInterstitial()
    {
        string adInterUnitId = admob_interId;
        // The old unit is destroyed before the field is replaced; on the first call the field is
        // null and this is skipped.
        if (ad_interstitial != null)
        {
            ad_interstitial.Destroy();
        }

        ad_interstitial = new InterstitialAd(adInterUnitId);

        // Called when an ad request has successfully loaded.
        ad_interstitial.OnAdLoaded += HandleInterstitialLoaded;
        // Called when an ad request failed to load.
        ad_interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        // Called when the ad is closed.
        ad_interstitial.OnAdClosed += HandleInterstitialClosed;
        ad_interstitial.OnAdOpening += HandleInterstitialOpening;

        AdRequest.Builder builder = new AdRequest.Builder().AddTestDevice("SIMULATOR");
        foreach (string device in testDevices)
        {
            builder.AddTestDevice(device);
        }
        AdRequest request = builder.Build();
        // Load the interstitial with the request.

        admodInterLoaded = false;
        print("AdsLog: Admob Interstitial start load");
        // The flag cleared just above keeps ShowInter from showing this new unit until
        // HandleInterstitialLoaded marks it ready.
        ad_interstitial.LoadAd(request);
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial loaded");
        admodInterLoaded = true;
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("AdsLog: Admob Interstitial Failed to load: " + args.Message);
        admodInterLoaded = false;
        // On failure the interstitial slot passes to IronSource, so a later ShowInter can still
        // find an ad through ironAds.interLoaded.
        ironLoadAds.LoadInter();
    }

    private void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial Closed");
        admodInterLoaded = false;
        // The next interstitial is requested through AdsManager, which picks the network from
        // adsCat, so the replacement may not be an Admob unit; the scene load then continues the
        // flow that ShowInter started.
        adsManager.InterRequest();
        adsManager.HandelAfterCloseInter();
    }

    private void HandleInterstitialOpening(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial Opening");
    }

    public void AdmobRequestRewardedVideo()
    {
        // RewardBasedVideoAd.Instance is a shared singleton, so handlers are attached only on the
        // first call; attaching them on every request would run each handler once per earlier
        // request.
        if (ad_rewardBasedVideo == null)
        {

            // Get singleton reward based video ad reference.
            ad_rewardBasedVideo = RewardBasedVideoAd.Instance;
            // Called when an ad request has successfully loaded.
            ad_rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            // Called when an ad request failed to load.
            ad_rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            // Called when an ad is shown.
            ad_rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            // Called when the ad starts to play.
            ad_rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            // Called when the user should be rewarded for watching a video.
            ad_rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            // Called when the ad is closed.
            ad_rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            // Called when the ad click caused the user to leave the application.
            ad_rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }

        string aID = admob_RewardId;
        AdRequest.Builder builder = new AdRequest.Builder();
        foreach (string device in testDevices)
        {
            builder.AddTestDevice(device);
        }
        AdRequest request = builder.Build();
        // The reward unit ID is supplied with each load here, since the singleton is obtained
        // without one.
        ad_rewardBasedVideo.LoadAd(request, aID);

    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        admobRewardLoaded = true;
        print("AdsLog: Admob HandleRewardBasedVideoLoaded event received");
        admobRewardLoading = false;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed load leaves both flags false with no fallback network, so the next
        // AdsManager.RewairdRequest call is free to try again.
        admobRewardLoaded = false;
        admobRewardLoading = false;
        print("AdsLog: Admob HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoClosed event received");
        // Example: the user watches to the end, HandleRewardBasedVideoRewarded sets the flag, and
        // closing grants the reward; closing early leaves it false and the reward is dismissed.
        if (isRewardWatched)
        {
            RewardRecieved();
        }
        else
        {
            DismissReward();
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;

        print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
        isRewardWatched = true;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    public void AdmobShowInterAds()
    {
        // Expects a loaded unit; AdsManager.ShowInter checks ad_interstitial and admodInterLoaded
        // before calling.
        ad_interstitial.Show();
        admodInterLoaded = false;
        // AdsManager.ShowInter subtracts this stored time from the current time to enforce the gap
        // between interstitials.
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
    }

    public void admodShowReward()
    {
        ad_rewardBasedVideo.Show();
        // Clearing the flag lets AdsManager.RewairdRequest start a fresh load, since it loads only
        // when neither loaded nor loading is set.
        admobRewardLoaded = false;
    }

    public void RewardRecieved()
    {
        // Reset before notifying AdsManager so the next rewarded show starts from not-watched.
        isRewardWatched = false;
        adsManager.RewardRecieved();
    }

    public void DismissReward()
    {
        adsManager.DismissReward();
    }
    #endregion Unity Admob
}
