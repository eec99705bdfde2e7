/*
 * Drives the game through Launch and host commands and checks combat rules: rocket homing, rocket
 * and meteor kills, kill-count escalation, meteor and item spawning, each pickup, hits with grace
 * time and the continue offer, the energy blast, game over, replay and scene reloads. Tests place
 * pooled objects by hand and then advance frames. SpawnRocket takes a free rocket, while
 * MoveRocket and Ahead move objects already in use. Frames advance through Engine.Step, Run("wait
 * ...") or Within, which steps until a condition holds. Private state is read and forced by
 * reflection through Field and SetField. Every test calls Launch before touching Main.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rockets, meteors, items, hits, the energy blast, game over and replay.
/// </summary>
public class CombatTests : GameTest
{
    /// <summary>
    /// Looked up by name on every access, so after a replay or reload it returns the new scene's
    /// Main rather than a destroyed one.
    /// </summary>
    static Main Main
    {
        get { return Find<Main>("Main"); }
    }

    /// <summary>
    /// Goes through Main, so it also follows a reload; the pool's used lists are what the tests
    /// count and pick rockets from.
    /// </summary>
    static Pool Pool
    {
        get { return Main.gameManager.poolScript; }
    }

    /// <summary>
    /// Puts an object distance units along the craft's current forward and activates it, so a
    /// pickup 2 units ahead is reached within a few frames at the craft's speed of about 22 units
    /// per second.
    /// </summary>
    static GameObject Ahead(GameObject item, float distance)
    {
        item.transform.position = Player.transform.position + Player.transform.forward * distance;
        item.SetActive(true);
        return item;
    }

    // Keeps stray rockets from ending a long test: nothing touches the craft until a pickup.
    static void Untouchable()
    {
        // Only the craft in the current scene is affected; the collider is what the hit and
        // invisibility tests look at.
        Player.GetComponent<BoxCollider>().enabled = false;
    }

    /// <summary>
    /// Takes the dot product over both magnitudes, clamps it to [-1, 1] so rounding cannot push
    /// Acos out of its domain, and divides radians by Deg2Rad to get degrees. For (0,0,1) and
    /// (-40,0,0), cos is 0 and the result is 90. A zero-length vector divides by zero, so callers
    /// pass non-zero vectors.
    /// </summary>
    static float Angle(Vector3 a, Vector3 b)
    {
        float cos = (a.x * b.x + a.y * b.y + a.z * b.z) / (a.magnitude * b.magnitude);
        return (float)System.Math.Acos(System.Math.Clamp(cos, -1f, 1f)) / Mathf.Deg2Rad;
    }

    [Fact]
    public void RocketsHomeInCollideScoreAndComeBack()
    {
        Launch();
        Run("play", "wait 0.1");
        var first = Pool.listUsedSmallRocket.Single();
        // A free rocket 40 units to the craft's side and facing +z sits roughly 90 degrees off its
        // target, which makes the turn easy to measure.
        var side = SpawnRocket(Player.transform.position + new Vector3(40, 0, 0));
        side.transform.localRotation = Quaternion.identity;
        Engine.Step();
        var velocity = side.GetComponent<Rigidbody>().velocity;
        // After one frame the rocket already flies at 17 units per second, the homing speed,
        // whatever its start.
        Assert.Equal(17f, velocity.magnitude, 3);
        float before = Angle(new Vector3(0, 0, 1), Player.transform.position - side.transform.position);
        // In one 1/60 s frame the heading turns about 1.9/60 of the gap to the craft; with a gap
        // near 90 degrees that is about 2.85 degrees.
        Assert.Equal(before * 1.9f / 60f, Angle(new Vector3(0, 0, 1), side.transform.forward), 1);

        // Spawned 0.3 units from the opening rocket so the two overlap on the next frame; one
        // collision scores 2 and disables both.
        var second = SpawnRocket(first.transform.position + new Vector3(0.3f, 0, 0));
        Engine.Step();
        Assert.Equal(2, Main.score);
        Assert.False(first.activeSelf);
        Assert.False(second.activeSelf);
        Assert.True(Main.gameManager.effect.transform.GetChild(0).gameObject.activeSelf);
        // The destroyed rockets go back to the pool and come out again as new spawns, so both
        // become active once more.
        Assert.True(Within(1.05f, () => first.activeSelf && second.activeSelf) || Within(0.05f, () => first.activeSelf && second.activeSelf));
    }

    [Fact]
    public void KillCountsStartBiggerRocketsAndSlowTheCraft()
    {
        Launch();
        Run("play", "wait 0.1");
        // The kill counter is forced to one below a threshold; a single AddScore then reaches 30
        // and a medium rocket joins within about a second.
        SetField(Main, "amountKillEnemy", 29);
        Main.AddScore(1);
        Assert.True(Within(1.1f, () => Pool.listUsedMediumRocket.Count == 1));

        // 99 plus one kill reaches 100, which starts a big rocket in the same way.
        SetField(Main, "amountKillEnemy", 99);
        Main.AddScore(1);
        Assert.True(Within(1.1f, () => Pool.listUsedBigRocket.Count == 1));

        // From 118, two kills reach 120 and the speed drops from 22 to 21.9. A third kill to 121
        // leaves it at 21.9, so the slowdown is not applied again on each kill.
        SetField(Main, "amountKillEnemy", 118);
        Main.AddScore(1);
        Main.AddScore(1);
        Run("wait 0.1");
        Assert.Equal(21.9f, Boat.speed, 4);
        Main.AddScore(1);
        Run("wait 0.1");
        Assert.Equal(21.9f, Boat.speed, 4);
    }

    [Fact]
    public void MeteorsShowAheadAgainAndAgainAndRocketsBreakThem()
    {
        Launch();
        Run("play");
        Untouchable();
        float start = Time.time;
        // Meteors first show between 11 and 18.8 seconds after play; the craft is untouchable so
        // that stray rockets cannot end the run before then.
        Assert.True(Within(19f, () => Pool.meteors.transform.GetChild(0).gameObject.activeSelf));
        Assert.InRange(Time.time - start, 11f, 18.8f);
        // The meteor group is placed 94 units along the craft's forward.
        var expected = Player.transform.position + Player.transform.forward * 94;
        Assert.Equal(0f, Vector3.Distance(expected, Pool.meteors.transform.position), 3);

        // Child 2 of the group is one meteor; a rocket moved onto it breaks both and scores one
        // point.
        var meteor = Pool.meteors.transform.GetChild(2).gameObject;
        var rocket = MoveRocket(meteor.transform.position);
        int score = Main.score;
        Engine.Step();
        Assert.False(meteor.activeSelf);
        Assert.False(rocket.activeSelf);
        Assert.Equal(score + 1, Main.score);

        // Moving the craft far to the side shows that the broken meteor comes back again at a new
        // spot ahead, 11 to 16.6 seconds later.
        Player.transform.position += new Vector3(200, 0, 0);
        float first = Time.time;
        Assert.True(Within(17f, () => meteor.activeSelf));
        Assert.InRange(Time.time - first, 11f, 16.6f);
    }

    [Fact]
    public void AnItemShowsAheadInTimeAndEachPickupWorks()
    {
        Launch();
        // Pushing the meteor timer far out keeps meteors out of a test that waits over 20 seconds
        // for an item.
        Main.gameManager.timeSpawnMeteor = 1000;
        Run("play");
        Untouchable();
        var items = new[] { Pool.itemHealth, Pool.itemMaxEnergy, Pool.itemSpeed, Pool.itemTangHinh, Pool.itemRandom };
        float start = Time.time;
        // Exactly one of the five items shows between 16.8 and 21.1 seconds after play, 30 units
        // from the craft, and it spins, since its y rotation changes within 0.2 seconds.
        Assert.True(Within(21.1f, () => items.Any(i => i.activeSelf)));
        Assert.InRange(Time.time - start, 16.8f, 21.1f);
        var shown = items.Single(i => i.activeSelf);
        Assert.Equal(30f, Vector3.Distance(shown.transform.position, Player.transform.position), 1);
        var turned = shown.transform.rotation;
        Run("wait 0.2");
        Assert.NotEqual(turned.y, shown.transform.rotation.y);

        // A second launch gives a fresh craft for the pickups, each placed 2 units ahead and
        // reached within 0.2 seconds.
        Launch();
        Run("play", "wait 0.1");
        Ahead(Pool.itemHealth, 2);
        Run("wait 0.2");
        // Health starts at 1 and the pickup raises it to 2; the bar then shows 0.4. The pickup
        // also plays a sound, vibrates once and shows effect child 6.
        Assert.Equal(2, Boat.health);
        Assert.Equal(0.4f, Find<Image>("Health").fillAmount, 4);
        Assert.True(Logged("plays sound audioGetItem"));
        Assert.Equal(1, Count("vibrates"));
        Assert.True(Main.gameManager.effect.transform.GetChild(6).gameObject.activeSelf);

        Ahead(Pool.itemMaxEnergy, 2);
        Run("wait 0.2");
        Assert.Equal(5f, Boat.energy);

        Ahead(Pool.itemSpeed, 2);
        Run("wait 0.2");
        // The speed pickup lifts 22 to 29 for about 6 seconds.
        Assert.Equal(29f, Boat.speed);
        Run("wait 6");
        Assert.Equal(22f, Boat.speed);

        // Invisibility turns the collider off and swaps in the transparent material for 5 seconds,
        // then brings both back.
        Ahead(Pool.itemTangHinh, 2);
        Run("wait 0.2");
        Assert.False(Player.GetComponent<BoxCollider>().enabled);
        Assert.Equal("Transparent", Player.GetComponentInChildren<MeshRenderer>().material.name);
        Run("wait 5");
        Assert.True(Player.GetComponent<BoxCollider>().enabled);
        Assert.Equal("Mobile", Player.GetComponentInChildren<MeshRenderer>().material.name);

        // Energy is zeroed so that the max-energy outcome can be told apart. The earlier speed and
        // invisibility effects have run out, so exactly one of the four checks changes after the
        // random pickup.
        Boat.energy = 0;
        Ahead(Pool.itemRandom, 2);
        Run("wait 0.2");
        Assert.Equal(1, new[] { Boat.health == 3, Boat.energy == 5, Boat.speed == 29, !Player.GetComponent<BoxCollider>().enabled }.Count(b => b));
    }

    [Fact]
    public void HitsCostALifeOfferOneContinueThenKill()
    {
        Launch();
        Run("play", "wait 0.1");
        // With two lives, a hit costs one and turns the collider off for a grace period.
        Boat.health = 2;
        MoveRocket(Player.transform.position);
        Engine.Step();
        Assert.Equal(1, Boat.health);
        Assert.False(Player.GetComponent<BoxCollider>().enabled);
        // A rocket placed just ahead during the grace period passes through without a hit; the
        // collider is back after about 3.1 seconds.
        MoveRocket(Player.transform.position + Player.transform.forward);
        Run("wait 0.5");
        Assert.Equal(1, Boat.health);
        Run("wait 2.6");
        Assert.True(Player.GetComponent<BoxCollider>().enabled);

        // A hit on the last life offers a continue and freezes time at scale 0. The ring fills to
        // half in 2.5 seconds, and after about 5 seconds the game ends without an answer.
        MoveRocket(Player.transform.position + Player.transform.forward);
        Engine.Step();
        Assert.Equal(0, Boat.health);
        Assert.True(Find("Continue").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Run("wait 2.5");
        Assert.Equal(0.5f, Find<Image>("ContinueRing").fillAmount, 1);
        Run("wait 2.6");
        Assert.False(Player.activeSelf);
        Assert.True(Find("GameOver").activeSelf);

        Launch();
        Run("play", "wait 0.1");
        // GameOver refuses the continue. Time then stays at scale 0.5 for at least 6 seconds,
        // which Within proves by never seeing another value.
        GameOver();
        Assert.False(Player.activeSelf);
        Assert.False(Main.isAlive);
        Assert.False(Within(6f, () => Time.timeScale != 0.5f));
    }

    [Fact]
    public void RocketsNearChargeEnergyAndTheBlastClearsThem()
    {
        Launch();
        // The rocket is moved 2.5 units behind the craft. In 0.1 seconds of near passes it charges
        // energy to between 0.05 and 0.13 and fills the power bar.
        Run("play", "wait 3.1");
        Untouchable();
        MoveRocket(Player.transform.position - Player.transform.forward * 2.5f);
        Run("wait 0.1");
        Assert.InRange(Boat.energy, 0.05f, 0.13f);
        Assert.True(Find<Image>("PowerBar").fillAmount > 0);

        // A double tap with so little energy does not start the blast, since the ring's collider
        // stays off.
        Run("doubletap");
        Assert.False(Find("Ring").GetComponent<SphereCollider>().enabled);

        // At full energy the charge particles play and the double-tap hint shows.
        Boat.energy = 5;
        Engine.Step();
        Assert.True(Player.transform.GetChild(2).GetComponent<ParticleSystem>().isPlaying);
        Assert.True(Find("DoubleTapHint").activeSelf);

        int score = Main.score;
        // Index 1 picks the second active small rocket, placed 8 units to the side, inside the
        // blast.
        var near = MoveRocket(Player.transform.position + new Vector3(8, 0, 0), 1);
        Run("doubletap");
        // GameObject.Find returns null for inactive objects, so the blast hides the hint.
        Assert.False(Find("DoubleTapHint") != null);
        Assert.True(Find("Ring").GetComponent<SphereCollider>().enabled);
        // During the blast the spawn range is 160. Within 0.7 seconds the rocket nearby is gone or
        // respawned over 15 units away, and the score has risen.
        Assert.Equal(160, Field<int>(Main.gameManager, "rangeSpawn"));
        // Gone, or already back from the pool at a new spawn point behind the craft.
        Assert.True(Within(0.7f, () => !near.activeSelf || Vector3.Distance(near.transform.position, Player.transform.position) > 15));
        Assert.True(Main.score > score);
        Run("wait 1.3");
        // About 1.3 seconds into the blast the ring has grown to a scale of about 5.4.
        Assert.Equal(5.4f, Find("Ring").transform.localScale.x, 1);

        // The spawn range returns to 100 between 8 and 10.5 seconds of game time, and the ring's
        // collider is off again.
        Assert.True(Within(7f, () => Field<int>(Main.gameManager, "rangeSpawn") == 100));
        Assert.InRange(Time.time, 8f, 10.5f);
        Assert.False(Find("Ring").GetComponent<SphereCollider>().enabled);
    }

    [Fact]
    public void TheDoubleTapHintShowsThreeTimesAtMost()
    {
        Launch();
        var ui = Find<MainUI>("Main");
        var hint = Field<GameObject>(ui, "introDoubleTap");
        // Four rounds: the hint shows in the first three only. The count in timeDoubleTap rises by
        // exactly one per round and stops at 3, and a false call always hides the hint.
        for (int i = 0; i < 4; i++)
        {
            ui.DisplayIntroDoubleTap(true);
            Assert.Equal(i < 3, hint.activeSelf);
            ui.DisplayIntroDoubleTap(true);
            Assert.Equal(System.Math.Min(i + 1, 3), PlayerPrefs.GetInt("timeDoubleTap"));
            ui.DisplayIntroDoubleTap(false);
            Assert.False(hint.activeSelf);
        }
    }

    [Fact]
    public void GameOverShowsScoreSavesBestAndSlowsDown()
    {
        // The prefs file holds key=value lines; a best of 5 is beaten by 7, which is saved, shown
        // and marked with effect child 5.
        System.IO.File.WriteAllText(prefs, "BestScore=5\n");
        Launch();
        Run("play", "wait 0.1");
        Main.AddScore(7);
        GameOver();
        Assert.True(Main.gameManager.effect.transform.GetChild(5).gameObject.activeSelf);
        Assert.True(Find("GameOver").activeSelf);
        Assert.Equal("7", Find<Text>("YourScore").text);
        Assert.Equal("BEST SCORE: 7", Find<Text>("NewBestScore").text);
        Assert.Equal(7, PlayerPrefs.GetInt("BestScore"));
        Run("wait 0.2");
        Assert.Equal(0.5f, Time.timeScale);

        // The prefs file stays the same for the whole test, so the second run's score of 3 leaves
        // the best at 7.
        Launch();
        Run("play", "wait 0.1");
        Main.AddScore(3);
        GameOver();
        Assert.Equal("3", Find<Text>("YourScore").text);
        Assert.Equal("BEST SCORE: 7", Find<Text>("NewBestScore").text);
    }

    [Fact]
    public void ReplayReloadsTheGameAndPlaysAtOnce()
    {
        // A remote config path that does not exist leaves no ads loaded, so replay reloads at
        // once.
        Environment("REMOTE_CONFIG", "/nonexistent/remote-config.json");
        Launch();
        Run("play", "wait 0.1");
        Main.AddScore(4);
        GameOver();
        Run("wait 0.5");
        var old = Find("Main");
        Run("replay");
        Assert.True(Logged("AdsLog: No ads loaded"));
        Engine.Step();
        // Unity's equality makes a destroyed object compare as false, so the old Main is gone. The
        // new scene starts playing at once at normal time scale, and two scenes stay loaded.
        Assert.False(old);
        Assert.NotNull(Find("Main"));
        Assert.True(Find("GamePlay").activeSelf);
        Assert.True(Player.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(4, PlayerPrefs.GetInt("BestScore"));
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
    }

    [Fact]
    public void TwoReloadsInOneFrameRestartFromSceneZero()
    {
        Launch();
        var ads = Find("AdsManager");
        // Two reloads in one frame briefly give three loaded scenes; a frame later two remain,
        // with a new AdsManager and a single Main.
        Engine.Step(() =>
        {
            Main.LoadScene();
            Main.LoadScene();
        });
        Assert.Equal(3, UnityEngine.SceneManagement.SceneManager.sceneCount);
        Run("wait 0.1");
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.sceneCount);
        Assert.False(ads);
        Assert.NotNull(Find("AdsManager"));
        Assert.Single(Object.FindObjectsOfType(typeof(Main)));
    }

    /// <summary>
    /// Sets a process-wide variable; the GameTest constructor clears REMOTE_CONFIG again before the
    /// next test.
    /// </summary>
    static void Environment(string name, string value)
    {
        System.Environment.SetEnvironmentVariable(name, value);
    }
}
