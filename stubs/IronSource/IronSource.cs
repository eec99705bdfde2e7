// Stand-in for the ironSource SDK (global namespace): no network. Loads succeed once init was
// given a non-empty app key and fail otherwise, on a later frame; a rewarded video is available
// once initialised with REWARDED_VIDEO and unavailable while one is shown. Events come through
// IronSourceEvents on later frames.
using System;
using System.Linq;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedVideo";
    public const string INTERSTITIAL = "interstitial";
    public const string OFFERWALL = "offerwall";
    public const string BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize SMART = new IronSourceBannerSize();
}

public enum IronSourceBannerPosition
{
    TOP,
    BOTTOM
}

public class IronSourceError
{
    readonly int code;
    readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public int getErrorCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }
}

public class IronSourcePlacement
{
    public readonly string rewardName;
    public readonly int rewardAmount;

    public IronSourcePlacement(string rewardName, int rewardAmount)
    {
        this.rewardName = rewardName;
        this.rewardAmount = rewardAmount;
    }
}

public class IronSource
{
    static IronSource agent;
    string appKey = string.Empty;
    bool interstitialReady;
    bool videoAvailable;

    public static IronSource Agent
    {
        get { return agent ?? (agent = new IronSource()); }
    }

    internal static void Forget()
    {
        agent = null;
    }

    IronSourceError KeyMissing
    {
        get { return string.IsNullOrEmpty(appKey) ? new IronSourceError(508, "init was given an empty app key") : null; }
    }

    public void init(string appKey, params string[] adUnits)
    {
        this.appKey = appKey ?? string.Empty;
        Engine.Write("ironSource: init with app key " + appKey);
        if (KeyMissing == null && adUnits.Contains(IronSourceAdUnits.REWARDED_VIDEO))
        {
            Engine.Later(() => SetVideoAvailable(true));
        }
    }

    void SetVideoAvailable(bool available)
    {
        videoAvailable = available;
        IronSourceEvents.RewardedVideoAvailabilityChanged(available);
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        var error = KeyMissing;
        Engine.Later(() =>
        {
            if (error != null)
            {
                IronSourceEvents.BannerAdLoadFailed(error);
            }
            else
            {
                Engine.Write("ironSource: banner shows at the " + position);
                IronSourceEvents.BannerAdLoaded();
            }
        });
    }

    public void loadInterstitial()
    {
        var error = KeyMissing;
        Engine.Later(() =>
        {
            interstitialReady = error == null;
            if (error != null)
            {
                IronSourceEvents.InterstitialAdLoadFailed(error);
            }
            else
            {
                IronSourceEvents.InterstitialAdReady();
            }
        });
    }

    public void showInterstitial()
    {
        if (!interstitialReady)
        {
            Engine.Later(() => IronSourceEvents.InterstitialAdShowFailed(new IronSourceError(509, "no interstitial is loaded")));
            return;
        }
        interstitialReady = false;
        Engine.Write("ironSource: shows interstitial");
        Engine.Later(IronSourceEvents.InterstitialAdOpened);
        Engine.Later(IronSourceEvents.InterstitialAdClosed, 30);
    }

    public void showRewardedVideo()
    {
        if (!videoAvailable)
        {
            Engine.Later(() => IronSourceEvents.RewardedVideoAdShowFailed(new IronSourceError(509, "no rewarded video is available")));
            return;
        }
        Engine.Write("ironSource: shows rewarded video");
        Engine.Later(() =>
        {
            IronSourceEvents.RewardedVideoAdOpened();
            SetVideoAvailable(false);
            IronSourceEvents.RewardedVideoAdStarted();
        });
        Engine.Later(() =>
        {
            IronSourceEvents.RewardedVideoAdEnded();
            IronSourceEvents.RewardedVideoAdRewarded(new IronSourcePlacement("continue", 1));
            IronSourceEvents.RewardedVideoAdClosed();
            SetVideoAvailable(true);
        }, 30);
    }

    public void onApplicationPause(bool isPaused)
    {
    }
}

public static class IronSourceEvents
{
    public static event Action onBannerAdLoadedEvent;
    public static event Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static event Action onBannerAdClickedEvent;
    public static event Action onBannerAdScreenPresentedEvent;
    public static event Action onBannerAdScreenDismissedEvent;
    public static event Action onBannerAdLeftApplicationEvent;
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onInterstitialAdClickedEvent;
    public static event Action onInterstitialAdOpenedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void BannerAdLoaded() { onBannerAdLoadedEvent?.Invoke(); }
    internal static void BannerAdLoadFailed(IronSourceError e) { onBannerAdLoadFailedEvent?.Invoke(e); }
    internal static void InterstitialAdReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialAdLoadFailed(IronSourceError e) { onInterstitialAdLoadFailedEvent?.Invoke(e); }
    internal static void InterstitialAdShowFailed(IronSourceError e) { onInterstitialAdShowFailedEvent?.Invoke(e); }
    internal static void InterstitialAdClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoAdOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void RewardedVideoAdClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedVideoAvailabilityChanged(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void RewardedVideoAdStarted() { onRewardedVideoAdStartedEvent?.Invoke(); }
    internal static void RewardedVideoAdEnded() { onRewardedVideoAdEndedEvent?.Invoke(); }
    internal static void RewardedVideoAdRewarded(IronSourcePlacement p) { onRewardedVideoAdRewardedEvent?.Invoke(p); }
    internal static void RewardedVideoAdShowFailed(IronSourceError e) { onRewardedVideoAdShowFailedEvent?.Invoke(e); }

    internal static void InterstitialAdOpened()
    {
        onInterstitialAdOpenedEvent?.Invoke();
        onInterstitialAdShowSucceededEvent?.Invoke();
    }

    internal static void Forget()
    {
        onBannerAdLoadedEvent = null;
        onBannerAdLoadFailedEvent = null;
        onBannerAdClickedEvent = null;
        onBannerAdScreenPresentedEvent = null;
        onBannerAdScreenDismissedEvent = null;
        onBannerAdLeftApplicationEvent = null;
        onInterstitialAdReadyEvent = null;
        onInterstitialAdLoadFailedEvent = null;
        onInterstitialAdShowSucceededEvent = null;
        onInterstitialAdShowFailedEvent = null;
        onInterstitialAdClickedEvent = null;
        onInterstitialAdOpenedEvent = null;
        onInterstitialAdClosedEvent = null;
        onRewardedVideoAdOpenedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdStartedEvent = null;
        onRewardedVideoAdEndedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdShowFailedEvent = null;
    }
}
