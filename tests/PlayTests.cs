/*
 * Checks launch, the opening wave, steering, camera and sea, pause, the sound and vibration
 * settings, the rate button, the FPS label and buttons that are off screen. Tests run the game
 * through Launch and host commands and read the scene back through Find. Rockets come from the
 * Objects group and heading comes from the craft's forward vector. Settings tests relaunch within
 * one test, so the shared prefs file shows what was saved.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Launch, play, steering, pause, settings, rate button and FPS counter.
/// </summary>
public class PlayTests : GameTest
{
    /// <summary>
    /// Active children of Objects that carry an Enemy component; pooled rockets that are inactive
    /// are left out.
    /// </summary>
    static GameObject[] ActiveRockets()
    {
        var objects = Find("Objects").transform;
        return Enumerable.Range(0, objects.childCount).Select(i => objects.GetChild(i).gameObject)
            .Where(o => o.activeInHierarchy && o.GetComponent<Enemy>() != null).ToArray();
    }

    /// <summary>
    /// Atan2(x, z) in degrees: 0 means heading +z and 90 means +x.
    /// </summary>
    static float Heading()
    {
        var f = Player.transform.forward;
        return Mathf.Atan2(f.x, f.z) / Mathf.Deg2Rad;
    }

    [Fact]
    public void LaunchShowsBestScoreUsesColourThreeCountsOpensAndFetchesConfig()
    {
        File.WriteAllText(prefs, "BestScore=42\n");
        Launch();
        Assert.Equal("BEST SCORE: 42", Find<Text>("BestScore").text);
        Assert.Equal(0.7f, Find<Camera>("Camera").backgroundColor.b);
        // SecondOpen is 1 after the first launch, and three launches leave it at 2, not 3.
        Assert.Equal(1, PlayerPrefs.GetInt("SecondOpen"));
        Assert.True(Logged("Fetching data..."));
        Assert.True(Logged("Fetch completed successfully!"));

        Launch();
        Launch();
        Assert.Equal(2, PlayerPrefs.GetInt("SecondOpen"));
    }

    [Fact]
    public void PlayFliesForwardAndSendsTheOpeningWave()
    {
        Launch();
        Run("play");
        Assert.True(Find("GamePlay").activeSelf);
        Assert.False(Find("Canvas").transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("0", Find<Text>("Score").text);
        // Play sends a single rocket that starts 21 units behind the craft.
        var first = Assert.Single(ActiveRockets());
        Assert.Equal(-21f, first.transform.position.z - Player.transform.position.z, 2);

        for (int second = 1; second <= 3; second++)
        {
            Game.Wait(1);
            // The craft moves 22 units along z per second, and each second some rocket sits
            // exactly 30 units from it.
            Assert.Equal(22f * second, Player.transform.position.z, 1);
            Assert.Contains(ActiveRockets(), r => System.Math.Abs(Vector3.Distance(r.transform.position, Player.transform.position) - 30f) < 0.01f);
        }
    }

    [Fact]
    public void SwipesTurnTheCraftTheCameraFollowsAndTheSeaMovesAhead()
    {
        Launch();
        Run("play", "swipe 200 0");
        // A long horizontal swipe turns the craft to between 80 and 90 degrees. A short, mostly
        // vertical swipe leaves the heading unchanged, and a long upward one turns it back toward
        // +z.
        Assert.InRange(Heading(), 80f, 90f);
        Run("swipe 10 0");
        float before = Heading();
        Run("swipe 3 -10");
        Assert.Equal(before, Heading(), 3);
        Run("swipe 0 300");
        Assert.InRange(Heading(), 0f, 15f);

        Run("wait 3.5");
        Assert.True(Player.transform.position.z > 67f);
        var sea = Find("Sea").transform;
        // After 3.5 seconds the sea still has 9 tiles, the furthest at z 134, and the camera
        // trails 10 to 12 units behind.
        Assert.Equal(134f, Enumerable.Range(0, sea.childCount).Max(i => sea.GetChild(i).position.z));
        Assert.Equal(9, sea.childCount);
        var camera = Find("Camera").transform.position;
        Assert.InRange(camera.z - Player.transform.position.z, -12f, -10f);
    }

    [Fact]
    public void PauseStopsTimeAndResumesIt()
    {
        Launch();
        Run("play", "wait 1", "pause");
        var z = Player.transform.position.z;
        Run("wait 1");
        // While paused the time scale is 0 and the craft does not move; a second pause resumes
        // flight at over 20 units a second.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(z, Player.transform.position.z);
        Run("pause", "wait 1");
        Assert.True(Player.transform.position.z > z + 20f);
    }

    [Fact]
    public void SoundSettingFlipsIsSavedAndSilencesHits()
    {
        Launch();
        Run("sound");
        // Audio defaults to 1; one tap saves 0, hides the sound group and switches the button
        // sprite.
        Assert.Equal(0, PlayerPrefs.GetInt("Audio", 1));
        Assert.False(Find("Audio").transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("SoundOff", Find<Image>("SoundButton").sprite.name);

        Launch();
        Assert.False(Find("Audio").transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("SoundOff", Find<Image>("SoundButton").sprite.name);
        Run("play");
        // Placed 21.2 units behind, next to the opening rocket at 21, so the two collide: score 2,
        // with no sound while muted.
        SpawnRocket(Player.transform.position + new Vector3(0, 0, -21.2f));
        Run("wait 0.1");
        Assert.Equal(2, Find<Main>("Main").score);
        Assert.False(Logged("plays sound"));

        Launch();
        Run("sound");
        Assert.True(Find("Audio").transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("SoundOn", Find<Image>("SoundButton").sprite.name);
        Run("play");
        SpawnRocket(Player.transform.position + new Vector3(0, 0, -21.2f));
        Run("wait 0.1");
        // With sound turned back on, the same collision plays the hit sound twice.
        Assert.Equal(2, Count("plays sound audioHit"));
    }

    [Fact]
    public void VibrationSettingFlipsIsSavedAndSilencesHits()
    {
        Launch();
        Run("vibrate");
        Assert.Equal(0, PlayerPrefs.GetInt("Vibrate", 1));
        Assert.Equal("VibrateOff", Find<Image>("VibrateButton").sprite.name);
        // Turning vibration off gives no vibration.
        Assert.False(Logged("vibrates"));

        Launch();
        Assert.Equal("VibrateOff", Find<Image>("VibrateButton").sprite.name);
        Run("play");
        SpawnRocket(Player.transform.position + new Vector3(0, 0, 1));
        Run("wait 0.1");
        // A rocket 1 unit ahead hits the craft at its single starting life.
        Assert.Equal(0, Boat.health);
        Assert.False(Logged("vibrates"));

        Launch();
        Run("vibrate");
        // Turning vibration on vibrates once, and the hit then adds exactly one more.
        Assert.Equal(1, Count("vibrates"));
        Assert.Equal("VibrateOn", Find<Image>("VibrateButton").sprite.name);
        Run("play");
        SpawnRocket(Player.transform.position + new Vector3(0, 0, 1));
        Run("wait 0.1");
        Assert.Equal(2, Count("vibrates"));
    }

    [Fact]
    public void RateButtonOpensTheStorePage()
    {
        Launch();
        Run("rate");
        Assert.True(Logged("opens URL https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID"));
    }

    [Fact]
    public void ShowPrintsTheFpsLabel()
    {
        Launch();
        Run("wait 2");
        // At 60 frames a second the label shows 1000/60 rounded to 16.7 ms.
        Assert.Contains("fps label: 16.7 ms (60 fps)", Game.Show());
    }

    [Fact]
    public void ButtonsOffScreenDoNothing()
    {
        Launch();
        // Before play, pause, replay and continue are off screen: each logs a line and time stays
        // at 1. During play the sound button is off screen too, so Audio stays 1.
        Run("pause", "replay", "continue");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(3, Count("button on screen"));
        Run("play", "sound");
        Assert.Equal(1, PlayerPrefs.GetInt("Audio", 1));
    }
}
