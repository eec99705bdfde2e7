using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as a new launch would, with its own PlayerPrefs file, the shipped
/// remote config and the network on, and runs it through the host's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        Environment.SetEnvironmentVariable("REMOTE_CONFIG", null);
        Environment.SetEnvironmentVariable("OFFLINE", null);
        Environment.SetEnvironmentVariable("RUNTIME_PLATFORM", null);
        Engine.Output = TextWriter.Null;
    }

    /// <summary>
    /// A launch: the game's static flags start as in a new process.
    /// </summary>
    protected void Launch()
    {
        Main.isPlay = false;
        Main.isAlive = false;
        Main.isFirstTimePlay = true;
        Game.Boot();
    }

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Game.Run(command);
        }
    }

    protected static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    protected static T Find<T>(string name)
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    protected static GameObject Player
    {
        get { return Find<Main>("Main").player; }
    }

    protected static BoatPlayer Boat
    {
        get { return Player.GetComponent<BoatPlayer>(); }
    }

    protected static bool Logged(string line)
    {
        return Engine.Log.Any(l => l.Contains(line));
    }

    protected static int Count(string line)
    {
        return Engine.Log.Count(l => l.Contains(line));
    }

    /// <summary>
    /// Puts a free rocket from the pool where the test wants it, as the spawner would.
    /// </summary>
    protected static GameObject SpawnRocket(Vector3 position)
    {
        var rocket = Find<Main>("Main").gameManager.poolScript.GetRocket();
        rocket.transform.position = position;
        rocket.SetActive(true);
        return rocket;
    }

    /// <summary>
    /// Moves a small rocket in flight there, leaving the pool's counts as they are.
    /// </summary>
    protected static GameObject MoveRocket(Vector3 position, int index = 0)
    {
        var rocket = Find<Main>("Main").gameManager.poolScript.listUsedSmallRocket.Where(r => r.activeSelf).ElementAt(index);
        rocket.transform.position = position;
        return rocket;
    }

    protected static void LoseLastLife()
    {
        MoveRocket(Player.transform.position);
        Run("wait 0.1");
    }

    protected static void GameOver()
    {
        LoseLastLife();
        Run("nothanks", "wait 0.5");
    }

    protected static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
    }

    protected static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// Runs frames until the condition holds; false if it does not within the time.
    /// </summary>
    protected static bool Within(float seconds, Func<bool> condition)
    {
        for (int i = (int)Math.Round(seconds / Engine.FrameTime); i > 0; i--)
        {
            Engine.Step();
            if (condition())
            {
                return true;
            }
        }
        return false;
    }

    protected static GameObject[] Active(string parent)
    {
        var t = Find(parent).transform;
        return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).gameObject).Where(o => o.activeInHierarchy).ToArray();
    }

    protected static void WriteConfig(string path, string adsJson)
    {
        File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(new System.Collections.Generic.Dictionary<string, string> { ["ads"] = adsJson }));
    }

    public virtual void Dispose()
    {
        Assert.Empty(Engine.Errors);
        File.Delete(prefs);
    }
}
