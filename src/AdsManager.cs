/*
 * Chooses, loads and shows ads across three loader components on the same GameObject, driven by
 * settings from Firebase Remote Config. On Start it fetches the "ads" JSON value and, on a
 * successful fetch, parses the section for the current platform and passes IDs to each loader; two
 * seconds after the fetch starts it requests banner, interstitial and rewarded ads according to
 * the enable flags. Interstitials load from the network named by adsCat and show from whichever
 * network has one ready, at most once per configured interval, and each interstitial path here
 * ends by loading the next scene. Reward outcomes come back from the loaders and are forwarded as
 * coroutines on MainUI.
 */
using GoogleMobileAds.Api;
using System.Collections;
using System.Collections.Generic;
using Firebase.RemoteConfig;
using LitJson;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    private string admob_bannerID = string.Empty;
    private string admob_interID = string.Empty;
    private string admob_rewardID = string.Empty;
    /// <summary>
    /// Enable flags and adsCat are compared as exact strings, so only a lowercase "true" enables a
    /// kind of ad; they stay "false" until remote config is parsed.
    /// </summary>
    private string enable_banner = "false";
    private string enable_inter = "false";
    private string enable_reward = "false";

    private string adsCat = "fb";

    private string fb_bannerID = string.Empty;
    private string fb_interID = string.Empty;
    private string fb_rewardID = string.Empty;
    private string ir_app_key = string.Empty;
    /// <summary>
    /// Minimum gap in milliseconds between interstitials; it is 0 until remote config is parsed, so
    /// before that any positive elapsed time passes the check in ShowInter.
    /// </summary>
    private long time_show_ads;
    public bool showBannerAtBottom;
    [HideInInspector]
    public AdmobLoadAds admobAds;
    private FacebookLoadAds fbAds;
    private IronSourceLoadAds ironAds;
    private MainUI mainUIScript;

    string json = "{\n  \"android\": {\n    \"admob_bannerID\": \"\",\n    \"fb_bannerID\": \"\",\n    \"admob_interID\": \"YOUR_ADMOB_INTER_ID\",\n    \"fb_interID\": \"YOUR_FB_ANDROID_INTER_ID\",\n    \"admob_rewardID\": \"YOUR_ADMOB_REWARD_ID\",\n    \"fb_rewardID\": \"\",\n    \"ir_app_key\": \"YOUR_IRONSOURCE_APP_KEY\",\n    \"time_show_ads\": \"60000\",\n    \"enable_banner\": \"false\",\n    \"enable_inter\": \"true\",\n    \"enable_reward\": \"false\",\n    \"adsCat\": \"fb\"\n  },\n  \"ios\": {\n    \"admob_bannerID\": \"\",\n    \"fb_bannerID\": \"\",\n    \"admob_interID\": \"YOUR_ADMOB_INTER_ID\",\n    \"fb_interID\": \"YOUR_FB_IOS_INTER_ID\",\n    \"admob_rewardID\": \"YOUR_ADMOB_REWARD_ID\",\n    \"fb_rewardID\": \"\",\n    \"ir_app_key\": \"YOUR_IRONSOURCE_APP_KEY\",\n    \"time_show_ads\": \"60000\",\n    \"enable_banner\": \"false\",\n    \"enable_inter\": \"true\",\n    \"enable_reward\": \"false\",\n    \"adsCat\": \"fb\"\n  }\n}";

    private bool isConfigLoaded = false;

    private void Awake()
    {
        InitField();
    }

    void InitField()
    {
        admobAds = GetComponent<AdmobLoadAds>();
        fbAds = GetComponent<FacebookLoadAds>();
        ironAds = GetComponent<IronSourceLoadAds>();
        // SecondOpen counts launches up to a cap: 0 becomes 1 on the first launch, 1 becomes 2 on
        // the second, and from then on it stays at 2.
        if (PlayerPrefs.GetInt("SecondOpen", 0) < 2)
        {
            PlayerPrefs.SetInt("SecondOpen", PlayerPrefs.GetInt("SecondOpen", 0) + 1);
        }
    }

    private void Start()
    {
        LoadConfig();
    }

    public void LoadConfig()
    {
        // The flag is set only when the device has a network connection, so a call made offline
        // does nothing and a later call can still start the fetch.
        if (!isConfigLoaded && Application.internetReachability != NetworkReachability.NotReachable)
        {
            isConfigLoaded = true;
            // Clearing the loading flag first keeps a stale in-flight state from blocking the
            // rewarded request in LoadALlADs.
            admobAds.admobRewardLoading = false;
            FetchData();
            // The ad requests run two seconds later and read whatever settings are present then;
            // if the fetch has not finished and been parsed by that point, the enable flags are
            // still "false" and nothing is requested.
            StartCoroutine(LoadAllAds(2));
        }
    }

    public void BannerRequest()
    {
        if (enable_banner.Equals("true"))
        {
            AdmobRequestBanner();
        }
    }

    public void InterRequest()
    {
        if (enable_inter.Equals("true"))
        {
            // Only the network named by adsCat is asked here; the Facebook and Admob loaders pass
            // failures on to other networks, and any other adsCat value requests nothing.
            if (adsCat.Equals("fb"))
            {
                FbLoadInterstitial();
            }
            else if (adsCat.Equals("admob"))
            {
                AdmobRequestInterstitial();
            }
            else if (adsCat.Equals("iron"))
            {
                IronLoadInterstitial();
            }
        }
    }

    public void RewairdRequest()
    {
        print("AdsLog: Load Reward, enable reward =" + enable_reward);
        if (enable_reward.Equals("true"))
        {
            // Only Admob rewarded videos are requested from here; the two flags stop a second load
            // while one is pending or already ready.
            if (!admobAds.admobRewardLoading && !admobAds.admobRewardLoaded)
            {
                AdmobRequestRewardedVideo();
                admobAds.admobRewardLoading = true;
            }
        }
    }


    public void ShowInter()
    {
        // Example: with time_show_ads at 60000 and the last show stored at 1,000,000 ms, a call at
        // 1,050,000 ms gives 50,000, which is not greater, so no ad is shown and the scene loads
        // directly; at 1,070,000 ms the ad path runs.
        if (GlobalCountDown.currentTimeMillis() - PlayerPrefsX.GetLong("time_show_ads") > time_show_ads)
        {
            // Ready networks are tried in a fixed order, Facebook, then Admob, then IronSource,
            // regardless of adsCat.
            if (fbAds.fbInterstitialAd != null && fbAds.fbInterLoaded)
            {
                fbAds.FbShowInterstitial();
            }
            else if (admobAds.ad_interstitial != null && admobAds.admodInterLoaded)
            {
                admobAds.AdmobShowInterAds();
            }
            else
            {
                if (ironAds.interLoaded)
                {
                    ironAds.ShowInter();
                }
                else
                {
                    print("AdsLog: No ads loaded");
                    // With nothing ready the game still moves on, and a new interstitial is
                    // requested for next time.
                    HandelAfterCloseInter();
                    InterRequest();
                }
            }
        }
        else
        {
            HandelAfterCloseInter();
        }
    }

    public void ShowReward()
    {
        // Same fixed order as ShowInter but with no time-gap check; if nothing is ready a fresh
        // Admob rewarded load starts and no reward callback fires.
        if (fbAds.fbrewardIsLoaded)
        {
            fbAds.FbShowRewardedVideo();
            print("AdsLog: Show Reward fb");
        }
        else
        {
            if (admobAds.admobRewardLoaded)
            {
                admobAds.admodShowReward();
                print("AdsLog: Show Reward ads");
            }
            else
            {
                if (ironAds.isRewadLoaded)
                {
                    ironAds.ShowReward();
                }
                else
                {
                    print("AdsLog: No rewardLoaded");
                    RewairdRequest();
                }
            }
        }
    }

    public void AdmobRequestBanner()
    {
        admobAds.AdmobRequestBanner(showBannerAtBottom);
    }

    public void FbBannerRequest()
    {
        fbAds.FbBannerRequest(showBannerAtBottom);
    }

    public void FbLoadInterstitial()
    {
        fbAds.FbLoadInterstitial();
    }

    public void AdmobRequestInterstitial()
    {
        admobAds.AdmobRequestInterstitial();
    }

    private void AdmobRequestRewardedVideo()
    {
        admobAds.AdmobRequestRewardedVideo();
    }

    private void IronRequestBanner()
    {
        ironAds.LoadBanner();
    }

    private void IronLoadInterstitial()
    {
        ironAds.LoadInter();
    }

    public void FetchData()
    {
        var configSettings = new ConfigSettings();
        configSettings.IsDeveloperMode = false;

        Debug.Log("Fetching data...");
        System.Threading.Tasks.Task fetchTask = null;

        if (configSettings.IsDeveloperMode)
        {
            fetchTask = FirebaseRemoteConfig.FetchAsync(System.TimeSpan.Zero);
        }
        else
        {
            // Cached values younger than an hour are reused instead of fetched.
            fetchTask = FirebaseRemoteConfig.FetchAsync(
                System.TimeSpan.FromTicks(
                    System.TimeSpan.TicksPerHour
                ));
        }
        // FetchComplete runs as a continuation when the fetch task ends, whether it succeeded,
        // failed or was canceled, and it decides from Info.LastFetchStatus rather than from the
        // task outcome.
        fetchTask.ContinueWith(FetchComplete);
    }

    void FetchComplete(System.Threading.Tasks.Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }
        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Fetched values become visible to GetValue only after activation, so this must
                // come before reading the "ads" key.
                FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(string.Format("Remote data loaded and ready (last fetch time {0}).",
                    info.FetchTime));

                json = FirebaseRemoteConfig.GetValue("ads").StringValue;
                LoadDataFromFireBase(json);
                break;
            case LastFetchStatus.Failure:
                // On failure or pending status the current settings are left unchanged, so the
                // enable flags keep their earlier values.
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }

    private void LoadDataFromFireBase(string json)
    {
        AdsObject obj = JsonMapper.ToObject<AdsObject>(json);
        // The iOS section is used only on the iPhone player; every other platform, the editor
        // included, reads the android section.
        AdsObject.AdsField ads = Application.platform == RuntimePlatform.IPhonePlayer ? obj.ios : obj.android;

        admob_bannerID = ads.admob_bannerID;
        admob_interID = ads.admob_interID;
        admob_rewardID = ads.admob_rewardID;
        fb_bannerID = ads.fb_bannerID;
        fb_interID = ads.fb_interID;
        fb_rewardID = ads.fb_rewardID;
        ir_app_key = ads.ir_app_key;
        enable_banner = ads.enable_banner;
        enable_inter = ads.enable_inter;
        enable_reward = ads.enable_reward;
        // long.Parse throws if time_show_ads is missing or not an integer string, and then the
        // remaining assignments and the LoadConfig calls to the loaders are skipped.
        time_show_ads = long.Parse(ads.time_show_ads);
        adsCat = ads.adsCat;
        // The loaders only store these IDs; the loads themselves start from LoadALlADs.
        admobAds.LoadConfig(admob_bannerID, admob_interID, admob_rewardID);
        fbAds.LoadConfig(fb_bannerID, fb_interID, fb_rewardID);
        ironAds.LoadConfig(ir_app_key);
        
        print("AdsLog: " + "fbbannerId " + fb_bannerID + ",adMobBannerId " + admob_bannerID);
        print("AdsLog: " + "fbInterID " + fb_interID + ",adMobInterID " + admob_interID);
        print("AdsLog: " + "fbRewadID " + fb_rewardID + ",adMobRewardID " + admob_rewardID);
        print("AdsLog: " + "Iron App Key " + ir_app_key);
    }

    IEnumerator LoadAllAds(float t)
    {
        yield return new WaitForSeconds(t);
        LoadALlADs();
    }

    public void LoadALlADs()
    {
        BannerRequest();
        InterRequest();
        RewairdRequest();
    }

    public void buttonInterClick()
    {
        ShowInter();
    }

    public void buttonRewardCLick()
    {
        ShowReward();
    }

    public void RewardRecieved()
    {
        InitGameObjectMainUI();
        print("alex reward receive");
        // The MainUI lookup is cached on first use, and CompleteReward and DismissReward run as
        // coroutines on this component.
        StartCoroutine(mainUIScript.CompleteReward());
    }

    public void DismissReward()
    {
        InitGameObjectMainUI();
        print("alex reward dismiss");
        StartCoroutine(mainUIScript.DismissReward());
    }

    public void HandelAfterCloseInter()
    {
        // Called after Facebook and Admob interstitials close and whenever ShowInter shows
        // nothing; the scene change goes through a GameObject named "Main" carrying a Main
        // component.
        GameObject.Find("Main").GetComponent<Main>().LoadScene();
    }

    private void InitGameObjectMainUI()
    {
        if (mainUIScript == null)
        {
            mainUIScript = GameObject.Find("Main").GetComponent<MainUI>();
        }
    }

    /// <summary>
    /// LitJson maps the remote "ads" JSON onto this shape: one settings block per platform, with
    /// every value, time_show_ads included, held as a string.
    /// </summary>
    public class AdsObject
    {
        public AdsField android { get; set; }
        public AdsField ios { get; set; }

        public class AdsField
        {
            public string admob_bannerID { get; set; }
            public string admob_interID { get; set; }
            public string admob_rewardID { get; set; }
            public string fb_bannerID { get; set; }
            public string fb_interID { get; set; }
            public string fb_rewardID { get; set; }
            public string ir_app_key { get; set; }
            public string time_show_ads { get; set; }
            public string enable_banner { get; set; }
            public string enable_inter { get; set; }
            public string enable_reward { get; set; }
            public string adsCat { get; set; }
        }
    }
}
