/*
 * Tests of the ad flow drive the game through the GameTest helpers. They set environment variables
 * that the runtime reads: REMOTE_CONFIG points at a JSON file written per test, RUNTIME_PLATFORM
 * picks iOS and OFFLINE cuts the network. Each test then launches, advances simulated time with
 * Run commands and checks the engine log, the AdsManager's fields and the scene objects. Config
 * must be called before Launch to take effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Remote config, the three ad networks, the interstitial on replay and continue by rewarded video.
/// </summary>
public class AdsTests : GameTest
{
    /// <summary>
    /// A fresh file name for each test instance, so no test reads another's config; Dispose deletes
    /// it.
    /// </summary>
    readonly string config = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid() + ".json");

    /// <summary>
    /// The shipped config with some values changed.
    /// </summary>
    void Config(params (string key, string value)[] changes)
    {
        // The same dictionary fills both the android and the ios sections, so a change reaches
        // both platforms. Each change overrides its key, or adds it if new; for example,
        // Config(("adsCat", "iron")) leaves the other eleven values as listed.
        var values = new Dictionary<string, string>
        {
            ["admob_bannerID"] = "", ["fb_bannerID"] = "", ["admob_interID"] = "YOUR_ADMOB_INTER_ID",
            ["fb_interID"] = "YOUR_FB_ANDROID_INTER_ID", ["admob_rewardID"] = "YOUR_ADMOB_REWARD_ID", ["fb_rewardID"] = "",
            ["ir_app_key"] = "YOUR_IRONSOURCE_APP_KEY", ["time_show_ads"] = "60000", ["enable_banner"] = "true",
            ["enable_inter"] = "true", ["enable_reward"] = "true", ["adsCat"] = "fb",
        };
        foreach (var (key, value) in changes)
        {
            values[key] = value;
        }
        // The result is {"android": {...}, "ios": {...}} with every value a string, numbers and
        // switches included.
        WriteConfig(config, System.Text.Json.JsonSerializer.Serialize(new { android = values, ios = values }));
        Environment.SetEnvironmentVariable("REMOTE_CONFIG", config);
    }

    /// <summary>
    /// Looked up on each access rather than kept, so after a relaunch it gives the new manager.
    /// </summary>
    static AdsManager Ads
    {
        get { return Find<AdsManager>("AdsManager"); }
    }

    [Fact]
    public void RemoteConfigHandsOutIdsAndTheAdsComeTwoSecondsLater()
    {
        Launch();
        Assert.True(Logged("AdsLog: fbInterID YOUR_FB_ANDROID_INTER_ID,adMobInterID YOUR_ADMOB_INTER_ID"));
        Assert.True(Logged("AdsLog: Iron App Key YOUR_IRONSOURCE_APP_KEY"));
        // The banner and video requests start between 1.9 and 2.1 seconds after launch: they are
        // absent after 1.9 seconds and logged after a further 0.2.
        Run("wait 1.9");
        Assert.False(Logged("AdsLog: Start admob request banner"));
        Run("wait 0.2");
        Assert.True(Logged("AdsLog: Start admob request banner"));
        Assert.True(Logged("AdsLog: FB Interstitial ad loaded."));
        Assert.True(Logged("AdsLog: Admob HandleRewardBasedVideoLoaded event received"));
        Assert.True(Logged("AdsLog: Admob banner Failed to load: banner ad unit id is empty"));
        Assert.True(Logged("AdsLog: IronSource banner loaded"));

        // With this variable Application.platform reports IPhonePlayer, so the second launch must
        // log the iOS interstitial id.
        Environment.SetEnvironmentVariable("RUNTIME_PLATFORM", "IPhonePlayer");
        Launch();
        Assert.True(Logged("AdsLog: fbInterID YOUR_FB_IOS_INTER_ID,adMobInterID YOUR_ADMOB_INTER_ID"));
    }

    [Fact]
    public void AMissingConfigLeavesEveryAdOff()
    {
        Environment.SetEnvironmentVariable("REMOTE_CONFIG", "/nonexistent/remote-config.json");
        Launch();
        Run("wait 2.5");
        Assert.True(Logged("Fetch encountered an error."));
        Assert.True(Logged("Fetch failed for unknown reason"));
        Assert.True(Logged("AdsLog: Load Reward, enable reward =false"));
        // By operator precedence this reads banner OR Interstitial OR (Reward AND NOT Load
        // Reward), so the disabled-reward line itself is allowed.
        Assert.DoesNotContain(Engine.Log, l => l.Contains("banner") || l.Contains("Interstitial") || l.Contains("Reward") && !l.Contains("Load Reward"));
    }

    [Fact]
    public void SwitchesMustSayExactlyTrue()
    {
        // Only an exact lowercase "true" switches a network on; "True", "TRUE" and "yes" leave the
        // banner, the interstitial and the rewarded video all off.
        Config(("enable_banner", "True"), ("enable_inter", "TRUE"), ("enable_reward", "yes"));
        Launch();
        Run("wait 2.5");
        Assert.False(Logged("AdsLog: Start admob request banner"));
        Assert.False(Logged("Interstitial"));
        Assert.False(Ads.admobAds.admobRewardLoaded);
    }

    [Theory]
    [InlineData("fb", "YOUR_FB", "YOUR_ADMOB", "Audience Network: shows interstitial")]
    [InlineData("admob", "YOUR_FB", "YOUR_ADMOB", "Google Mobile Ads: shows interstitial")]
    [InlineData("iron", "YOUR_FB", "YOUR_ADMOB", "ironSource: shows interstitial")]
    [InlineData("fb", "", "YOUR_ADMOB", "Google Mobile Ads: shows interstitial")]
    [InlineData("fb", "", "", "ironSource: shows interstitial")]
    [InlineData("other", "YOUR_FB", "YOUR_ADMOB", "AdsLog: No ads loaded")]
    public void TheInterstitialChainFallsBackOnEmptyIds(string adsCat, string fbId, string admobId, string shown)
    {
        // adsCat picks the network tried first. An empty FB id falls back to AdMob, and empty FB
        // and AdMob ids fall back to ironSource. An unknown adsCat shows nothing.
        Config(("adsCat", adsCat), ("fb_interID", fbId), ("admob_interID", admobId));
        Launch();
        Run("wait 2.5");
        var old = Find("Main");
        Engine.Step(Ads.ShowInter);
        Assert.True(Logged(shown));
        Assert.Equal(1, Engine.Log.Count(l => l.Contains("shows interstitial") || l.Contains("No ads loaded")));
        // The show time is stored as a positive value only when some network was chosen.
        Assert.Equal(adsCat != "other", PlayerPrefsX.GetLong("time_show_ads") > 0);
        // In every row, including "other", the old Main object must be gone within a second, so
        // the scene reloads whether or not an ad was shown.
        Assert.True(Within(1f, () => !old));
    }

    [Fact]
    public void ReplayShowsAnInterstitialThenReloadsWithinTheGapAtOnce()
    {
        Launch();
        Run("wait 2.1", "play");
        GameOver();
        var old = Find("Main");
        long before = GlobalCountDown.currentTimeMillis();
        Run("replay");
        Assert.True(Logged("Audience Network: shows interstitial"));
        // The stored show time must fall between the clock readings taken before and after the
        // replay.
        Assert.InRange(PlayerPrefsX.GetLong("time_show_ads"), before, GlobalCountDown.currentTimeMillis());
        // Right after the show the old scene still lives; it goes within a second, and the next
        // step logs the interstitial's close.
        Assert.True(old);
        Assert.True(Within(1f, () => !old));
        Engine.Step();
        Assert.True(Logged("AdsLog: fbInter ads Close"));
        Assert.True(Player.activeSelf);

        // This second replay comes inside the 60000 ms gap, so it reloads at once (gone after 0.1
        // s) and no second interstitial is shown.
        GameOver();
        old = Find("Main");
        Run("replay", "wait 0.1");
        Assert.False(old);
        Assert.Equal(1, Count("shows interstitial"));

        // The stamp is moved 61000 ms back, past the 60000 ms gap, so this replay asks for an ad
        // again; the test expects "No ads loaded", two FB load lines so far and the player still
        // active.
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis() - 61000);
        GameOver();
        Run("replay", "wait 0.1");
        Assert.True(Logged("AdsLog: No ads loaded"));
        Assert.Equal(2, Count("AdsLog: FB Interstitial ad loaded."));
        Assert.True(Player.activeSelf);
    }

    [Fact]
    public void ContinueShowsARewardedVideoAndRevivesTheCraft()
    {
        Launch();
        Run("wait 2.1", "play");
        LoseLastLife();
        Run("continue");
        Assert.True(Find("NetworkDialog").activeSelf);
        Assert.True(Within(1f, () => Logged("Google Mobile Ads: shows rewarded video")));
        // The countdown shows 2 within a second of the video and then 1 about a second later; play
        // resumes at time scale 1 with one life.
        Assert.True(Within(1f, () => Find("CountDown") != null && Find<Text>("CountDownText").text == "2"));
        Assert.True(Within(1.1f, () => Find<Text>("CountDownText").text == "1"));
        Assert.True(Within(1.1f, () => Time.timeScale == 1f));
        Assert.Equal(1, Boat.health);
        Assert.False(Find("Continue") || Find("NetworkDialog") || Find("CountDown"));
        // The revived craft's collider stays off at first and is on again 1.6 seconds later.
        Assert.False(Player.GetComponent<BoxCollider>().enabled);
        Run("wait 1.6");
        Assert.True(Player.GetComponent<BoxCollider>().enabled);

        // A second loss in the same run deactivates the player at once, and the replay reloads
        // with no interstitial.
        LoseLastLife();
        Assert.False(Player.activeSelf);
        var old = Find("Main");
        Run("wait 0.5", "replay");
        Assert.False(old);
        Assert.Equal(0, Count("shows interstitial"));
    }

    [Fact]
    public void WithNoVideoTheDialogWaitsAndRetriesThreeTimes()
    {
        Config(("enable_reward", "false"));
        Launch();
        Run("wait 2.1", "play");
        LoseLastLife();
        Run("continue");
        var notify = Find<Text>("Notify");
        Assert.Equal("LOADING VIDEO ADS", notify.text);
        // The notice gains a dot as it waits: one dot after 0.3 s.
        Run("wait 0.3");
        Assert.Equal("LOADING VIDEO ADS.", notify.text);
        // After 5.8 s it is still loading; by 6.8 s it gives up and offers TryAgainButton while
        // the player stays active.
        Run("wait 5.5");
        Assert.StartsWith("LOADING VIDEO ADS", notify.text);
        Assert.Null(Find("TryAgainButton"));
        Run("wait 1");
        Assert.Equal("VIDEO ADS NOT AVAILABLE NOW, \nPLEASE RETRY LATER!", notify.text);
        Assert.NotNull(Find("TryAgainButton"));
        Assert.True(Player.activeSelf);

        // Each of the first two retries is followed by a full 7 s wait; the notice reads the final
        // message right after the third retry and the button is gone.
        Run("retry", "wait 7", "retry", "wait 7", "retry");
        Assert.Equal("OOPS! \nNO VIDEO ADS ARE AVAILABLE!", notify.text);
        Assert.Null(Find("TryAgainButton"));
        Run("close");
        Assert.False(Player.activeSelf);
        Assert.True(Find("GameOver").activeSelf);
    }

    [Fact]
    public void OfflineTheDialogAsksToCheckTheNetwork()
    {
        // OFFLINE=1 makes internetReachability NotReachable, so no fetch is logged and the dialog
        // asks the player to check the network.
        Environment.SetEnvironmentVariable("OFFLINE", "1");
        Launch();
        Run("wait 2.1", "play");
        Assert.False(Logged("Fetching data..."));
        LoseLastLife();
        Run("continue");
        Assert.Equal("NO CONNECTIONS ARE AVAILABLE \nCHECK YOUR NETWORK CONNECTION AND TRY AGAIN!", Find<Text>("Notify").text);
    }

    [Fact]
    public void AGoogleVideoClosedBeforeItsRewardEndsTheRun()
    {
        Config(("enable_reward", "false"));
        Launch();
        Run("wait 2.1", "play");
        LoseLastLife();
        // The AdMob close handler is called directly while no reward was earned, and the run must
        // end within 0.6 s.
        Engine.Step(() => Ads.admobAds.HandleRewardBasedVideoClosed(null, EventArgs.Empty));
        Assert.True(Within(0.6f, () => !Player.activeSelf));
        Assert.True(Find("GameOver").activeSelf);
    }

    [Fact]
    public void AnIronSourceVideoAloneIsShownAndItsCloseRewards()
    {
        Config(("enable_reward", "false"));
        Launch();
        Run("wait 2.1", "play");
        LoseLastLife();
        // With the rewarded video off in the config, ShowReward turns to ironSource, whose close
        // gives the reward: time scale 1 within 4 s and one life.
        Engine.Step(Ads.ShowReward);
        Assert.True(Logged("ironSource: shows rewarded video"));
        Assert.True(Within(4f, () => Time.timeScale == 1f));
        Assert.True(Logged("Adslog: Close Reward"));
        Assert.Equal(1, Boat.health);
        Assert.True(Player.activeSelf);

        Launch();
        Run("wait 2.1", "play");
        LoseLastLife();
        // Calling the private close handler through reflection, with no video shown first, must
        // end the run instead.
        Engine.Step(() => typeof(IronSourceLoadAds).GetMethod("RewardedVideoAdClosedEvent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Ads.GetComponent<IronSourceLoadAds>(), null));
        Assert.True(Within(0.6f, () => !Player.activeSelf));
        Assert.True(Find("GameOver").activeSelf);
    }

    [Fact]
    public void OnlyOneRewardedRequestRunsAtATime()
    {
        Launch();
        // This stops just short of the request scheduled at two seconds. Two calls in one step,
        // that scheduled request and a further call later together must still produce a single
        // loaded event.
        Run("wait 1.99");
        Engine.Step(() =>
        {
            Ads.RewairdRequest();
            Ads.RewairdRequest();
        });
        Run("wait 0.5");
        Ads.RewairdRequest();
        Run("wait 0.5");
        Assert.Equal(1, Count("AdsLog: Admob HandleRewardBasedVideoLoaded event received"));
    }

    public override void Dispose()
    {
        // File.Delete does nothing when no config was written, so tests without Config need no
        // check here.
        File.Delete(config);
        base.Dispose();
    }
}
