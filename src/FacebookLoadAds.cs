/*
 * Loads and shows Audience Network banner, interstitial and rewarded video ads using IDs stored by
 * LoadConfig, reporting readiness through public flags that AdsManager checks. Each load creates a
 * new ad object, registers it with this GameObject and wires delegates before starting the load.
 * Banner and interstitial failures fall back to the Admob loader through AdsManager, an
 * interstitial close continues to the next scene, and showing an interstitial records the time
 * used to space them out.
 */
using AudienceNetwork;
using UnityEngine;

public class FacebookLoadAds : MonoBehaviour
{
    [SerializeField] private AdsManager adsManager;

    private AdView Fbbanner;
    public InterstitialAd fbInterstitialAd;

    private RewardedVideoAd fbrewardedVideoAd;


    /// <summary>
    /// Counts banner load failures across all instances for the log; nothing resets it.
    /// </summary>
    private static int ntry;

    string[] testDevicesFB = { "2cf9e1a63bf4786675b7383d9cfc2564", "ea46de0a-1ca8-4a3d-a06d-6ef0649de898" };

    private string fb_bannerId = string.Empty;

    private string fb_interId = string.Empty;

    private string fb_rewardId = string.Empty;
    public bool fbInterLoaded;

    public bool fbrewardIsLoaded;


    public void LoadConfig(string bannerId, string InterId, string RewardId)
    {
        fb_bannerId = bannerId;
        fb_interId = InterId;
        fb_rewardId = RewardId;
    }


    public void FbBannerRequest(bool showBannerAtBottom)
    {
        Fbbanner = new AdView(fb_bannerId, AdSize.BANNER_HEIGHT_50);
        foreach (string device in testDevicesFB)
        {
            AdSettings.AddTestDevice(device);
        }

        Fbbanner.Register(gameObject);
        // Set delegates to get notified on changes or when the user interacts with the ad.
        Fbbanner.AdViewDidLoad = (delegate()
        {
            print("AdsLog: FB banner loaded");

            // The position is applied only once the banner has loaded, using the value captured
            // when the request was made.
            if (showBannerAtBottom)
            {
                Fbbanner.Show(AdPosition.BOTTOM);
            }
            else
            {
                Fbbanner.Show(AdPosition.TOP);
            }
        });
        Fbbanner.AdViewDidFailWithError = (delegate(string error)
        {
            ntry++;
            print("AdsLog: FB banner load error " + ntry);
            // The failed view is disposed and the banner slot passed to Admob, whose own failure
            // in turn goes to IronSource.
            Fbbanner.Dispose();
            adsManager.AdmobRequestBanner();
        });
        Fbbanner.LoadAd();
    }

    public void FbLoadInterstitial()
    {
        // The previous interstitial is disposed before replacement; on the first call the field is
        // null.
        if (fbInterstitialAd != null)
        {
            fbInterstitialAd.Dispose();
        }
        // Create the interstitial unit with a placement ID (generate your own on the Facebook app settings).

        fbInterstitialAd = new InterstitialAd(fb_interId);

        // Set delegates to get notified on changes or when the user interacts with the ad.

        fbInterstitialAd.Register(gameObject);

        fbInterstitialAd.InterstitialAdDidLoad = (delegate()
        {
            print("AdsLog: FB Interstitial ad loaded.");
            fbInterLoaded = true;
        });
        fbInterstitialAd.InterstitialAdDidFailWithError = (delegate(string error)
        {
            print("AdsLog: FB Interstitial failed to load with error: " + error);
            // Failure passes the interstitial slot to Admob, leaving fbInterLoaded false so
            // ShowInter skips Facebook.
            adsManager.AdmobRequestInterstitial();
        });
        fbInterstitialAd.InterstitialAdWillLogImpression = (delegate()
        {
            print("AdsLog: FB Interstitial logged impression.");
        });

        fbInterstitialAd.InterstitialAdDidClose = (delegate()
        {
            print("AdsLog: fbInter ads Close");
            // Closing continues the scene flow; no new interstitial is requested from here.
            adsManager.HandelAfterCloseInter();
        });
        // Cleared before loading so ShowInter never shows the new unit before it has loaded.
        fbInterLoaded = false;
        fbInterstitialAd.LoadAd();
    }

    public void FBLoadRewardedVideo()
    {
        fbrewardedVideoAd = new RewardedVideoAd(fb_rewardId);
        // Set delegates to get notified on changes or when the user interacts with the ad.

        fbrewardedVideoAd.Register(gameObject);
        fbrewardedVideoAd.RewardedVideoAdDidLoad = (delegate()
        {
            Debug.Log("RewardedVideo ad loaded.");
            // Only success changes the flag; a failed load just logs and leaves fbrewardIsLoaded
            // as it was.
            fbrewardIsLoaded = true;
        });
        fbrewardedVideoAd.RewardedVideoAdDidFailWithError = (delegate(string error)
        {
            Debug.Log("RewardedVideo ad failed to load with error: " + error);
        });
        fbrewardedVideoAd.RewardedVideoAdWillLogImpression = (delegate()
        {
            Debug.Log("RewardedVideo ad logged impression.");
        });
        fbrewardedVideoAd.RewardedVideoAdDidClick = (delegate()
        {
            Debug.Log("RewardedVideo ad clicked.");
        });

        // Initiate the request to load the ad.
        fbrewardedVideoAd.LoadAd();
    }

    public void FbShowInterstitial()
    {
        fbInterstitialAd.Show();
        fbInterLoaded = false;
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
    }

    public void FbShowRewardedVideo()
    {
        fbrewardedVideoAd.Show();
        // Clearing the flag makes AdsManager.ShowReward skip Facebook until another rewarded load
        // succeeds.
        fbrewardIsLoaded = false;
    }
}
