/*
 * Checks the leaderboard sign-in and score reporting, the rating popup and its answers, the
 * count-down clock, the singleton base class and the store handler. Most tests launch the game,
 * play to a set score through GameOverWith and read the log. The environment variables OFFLINE and
 * REMOTE_CONFIG are set before Launch to choose each path. Tests that stay on the ads path avoid
 * replay; the others point REMOTE_CONFIG at a path that does not exist first.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Leaderboard, rating popup, count-down, singleton and the store handler.
/// </summary>
public class ServicesTests : GameTest
{
    /// <summary>
    /// Needs a prior Launch; plays, adds the score and refuses the continue, so the game-over
    /// screen shows.
    /// </summary>
    static void GameOverWith(int score)
    {
        Run("play", "wait 0.1");
        Find<Main>("Main").AddScore(score);
        GameOver();
    }

    [Fact]
    public void TheLeaderboardSignsInFirstThenShowsTheReportedScores()
    {
        Launch();
        GameOverWith(9);
        // A score from before sign-in is never reported.
        Assert.False(Logged("Reporting score"));

        // The first press only signs in and makes Play Games the active social platform; the
        // second shows the board, still with no scores.
        Run("leaderboard");
        Assert.True(Logged("Log in success"));
        Assert.True(Logged("Play Games is the active social platform"));
        Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
        Assert.False(Logged("leaderboard:"));

        Run("leaderboard");
        Assert.True(Logged("leaderboard: no scores"));

        Environment.SetEnvironmentVariable("REMOTE_CONFIG", "/nonexistent/remote-config.json");
        Run("replay", "wait 0.1");
        Find<Main>("Main").AddScore(12);
        GameOver();
        Run("leaderboard");
        // After sign-in, a later game-over reports 12 and the board then lists it.
        Assert.True(Logged("Reporting score 12 on leaderboard YOUR_LEADERBOARD_ID"));
        Assert.True(Logged("Reported score successfully"));
        Assert.True(Logged("leaderboard: YOUR_LEADERBOARD_ID 12"));
    }

    [Fact]
    public void ASecondNewBestAboveHundredAsksForARating()
    {
        // With SecondOpen already at 2, a second new best above 100 (101 and then 150) asks for a
        // rating; the first game-over does not.
        File.WriteAllText(prefs, "SecondOpen=2\n");
        Environment.SetEnvironmentVariable("REMOTE_CONFIG", "/nonexistent/remote-config.json");
        Launch();
        GameOverWith(101);
        Assert.False(Logged("popup"));
        Run("replay", "wait 0.1");
        Find<Main>("Main").AddScore(150);
        GameOver();
        Assert.True(Logged("popup \"Like our game?\""));

        // From empty prefs the launch sets SecondOpen to 1, and the same scores bring no popup.
        File.WriteAllText(prefs, string.Empty);
        Launch();
        Assert.Equal(1, PlayerPrefs.GetInt("SecondOpen"));
        GameOverWith(101);
        Run("replay", "wait 0.1");
        Find<Main>("Main").AddScore(150);
        GameOver();
        Assert.False(Logged("popup"));
    }

    [Theory]
    [InlineData("no", null, true, "analytics: never_click")]
    [InlineData("later", null, false, "analytics: later_click")]
    [InlineData("rate", null, true, "analytics: Rate_box_clicked")]
    [InlineData("rate", "1", false, "rate us!!!")]
    [InlineData("dismiss", null, false, "rate us dialog dismissed")]
    public void ThePopupsAnswersAreLoggedAndAFinalOneIsKept(string answer, string offline, bool kept, string logged)
    {
        Environment.SetEnvironmentVariable("OFFLINE", offline);
        Launch();
        var rate = Find<RateMeNow>("RateMeNow");
        // The first call shows nothing; the second opens the popup.
        rate.ActiveRate();
        Assert.Null(MNRateUsPopup.Current);
        rate.ActiveRate();
        Assert.NotNull(MNRateUsPopup.Current);
        Run("popup " + answer);
        Assert.True(Logged(logged));
        // Only answers whose log starts with analytics write an analytics line. rated is saved for
        // never and for rate while online. The store opens for each rate answer, offline too.
        Assert.Equal(logged.StartsWith("analytics") ? 1 : 0, Count("analytics:"));
        Assert.Equal(kept, PlayerPrefsX.GetBool("rated"));
        Assert.Equal(answer == "rate", Logged("opens URL https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID"));

        Launch();
        rate = Find<RateMeNow>("RateMeNow");
        rate.ActiveRate();
        rate.ActiveRate();
        // After a relaunch a saved answer stops the popup; without one it opens again on the
        // second call.
        Assert.Equal(kept, MNRateUsPopup.Current == null);
    }

    [Fact]
    public void TheCountDownNeverGoesBelowZero()
    {
        GlobalCountDown.TimeStarted = default(DateTime);
        GlobalCountDown.TotalTime = default(TimeSpan);
        // With default start and length, the time left is zero.
        Assert.Equal(TimeSpan.Zero, GlobalCountDown.TimeLeft);

        GlobalCountDown.StartCountDown(TimeSpan.FromSeconds(2));
        Assert.InRange(GlobalCountDown.TimeLeft.TotalSeconds, 1.5, 2);
        GlobalCountDown.StartCountDown(TimeSpan.FromMilliseconds(30));
        // A 30 ms count-down checked after 60 ms gives zero rather than a negative span.
        Thread.Sleep(60);
        Assert.Equal(TimeSpan.Zero, GlobalCountDown.TimeLeft);

        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // currentTimeMillis is Unix time in milliseconds, within 50 ms of the clock.
        Assert.InRange(GlobalCountDown.currentTimeMillis(), now - 50, now + 50);
    }

    /// <summary>
    /// Each subclass is its own closed Singleton&lt;T&gt; type, so each has separate static state;
    /// Instance casts the base's mInstance.
    /// </summary>
    class NoneInScene : Singleton<NoneInScene>
    {
        public static NoneInScene Instance => (NoneInScene)mInstance;
    }

    class OneInScene : Singleton<OneInScene>
    {
        public static OneInScene Instance => (OneInScene)mInstance;
    }

    class TwoInScene : Singleton<TwoInScene>
    {
        public static TwoInScene Instance => (TwoInScene)mInstance;
    }

    [Fact]
    public void TheSingletonFindsMakesOrRefusesItsInstance()
    {
        Launch();
        // With none in the scene, a new object named after the type is made and then reused.
        var made = NoneInScene.Instance;
        Assert.Equal("NoneInScene", made.gameObject.name);
        Assert.Same(made, NoneInScene.Instance);

        var one = new GameObject("one").AddComponent<OneInScene>();
        Assert.Same(one, OneInScene.Instance);

        var first = new GameObject("first").AddComponent<TwoInScene>();
        var second = new GameObject("second").AddComponent<TwoInScene>();
        // Two in the scene give null and an error, and both objects are destroyed. The error list
        // is cleared because Dispose requires it to be empty.
        Assert.Null(TwoInScene.Instance);
        Assert.Contains("You have more than one TwoInScene in the scene. You only need 1, it's a singleton!", Engine.Errors);
        Assert.False(first.gameObject);
        Assert.False(second.gameObject);
        Engine.Errors.Clear();
    }

    [Fact]
    public void TheStoreHandlerDoesNothingOnADeviceAndLogsAClose()
    {
        Launch();
        var store = Find<AppstoreHandler>("AppstoreHandler");
        store.openAppInStore("YOUR_ANDROID_APP_ID");
        // openAppInStore logs nothing here; appstoreClosed logs a close line.
        Assert.False(Logged("AppstoreHandler::"));
        store.appstoreClosed();
        Assert.True(Logged("AppstoreHandler:: Appstore closed."));
    }
}
