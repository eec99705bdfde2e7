// The start: does the engine's part for the game. It loads scene 0 (which loads scene 1), runs
// frames at 60 a second of game time, turns each typed command into the tap or swipe a player
// makes, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Game
{
    // Each button command: the button's object, which must be on screen, and what pressing it does.
    static readonly Dictionary<string, (string button, Action<MainUI> press)> buttons = new Dictionary<string, (string, Action<MainUI>)>
    {
        // Keys are lower-case because Run lower-cases only the first word before the lookup. Most
        // presses call MainUI directly, but pause goes to Main and leaderboard to LeaderBoard.
        // Both are components on the same Main object, reached through MainUI.GetComponent.
        ["play"] = ("PlayButton", ui => ui.PressButtonPlay()),
        ["pause"] = ("PauseButton", ui => ui.GetComponent<Main>().PressPause()),
        ["continue"] = ("ContinueButton", ui => ui.PressContinueButton()),
        ["nothanks"] = ("NoThanksButton", ui => ui.PressNoThankButton()),
        ["retry"] = ("TryAgainButton", ui => ui.PressTryAgainDialog()),
        ["close"] = ("CloseButton", ui => ui.PressCloseDialog()),
        ["replay"] = ("ReplayButton", ui => ui.PressButtonReplay()),
        ["sound"] = ("SoundButton", ui => ui.PressButtonVolume()),
        ["vibrate"] = ("VibrateButton", ui => ui.PressButtonVibrate()),
        ["rate"] = ("RateButton", ui => ui.PressButtonRate()),
        ["leaderboard"] = ("LeaderboardButton", ui => ui.GetComponent<LeaderBoard>().ShowLeaderBoard()),
    };

    /// <summary>
    /// Computed once, when Game's static fields are initialised, so a later change in screen size
    /// is not seen. Every swipe and double tap starts from this point.
    /// </summary>
    static readonly Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);

    /// <summary>
    /// Printed at start and for any line Run cannot match. That includes a known word with bad
    /// arguments, such as "swipe 5" or "popup maybe".
    /// </summary>
    public const string Usage = "commands: play, swipe DX DY, doubletap, wait SECONDS, pause, continue, retry, close, nothanks, replay, sound, vibrate, rate, leaderboard, popup rate|no|later|dismiss, show, quit";

    public static void Main()
    {
        Console.WriteLine(Usage);
        Boot();
        string line;
        // All the work is in the condition. The loop stops at end of input, when ReadLine returns
        // null, or when Run returns false for quit.
        while ((line = Console.ReadLine()) != null && Run(line))
        {
        }
    }

    /// <summary>
    /// Starts the game as a launch does: scene 0, then scene 1 beside it, and their first frame.
    /// </summary>
    public static void Boot()
    {
        Engine.Reset();
        // The scene builders are registered before LoadScene asks for scene 0.
        Scenes.Register();
        SceneManager.LoadScene(0);
        Engine.Step();
        Engine.Step();
    }

    /// <summary>
    /// Carries out one typed command; false when it ends the program.
    /// </summary>
    public static bool Run(string line)
    {
        // Splits on single spaces and drops empty entries, so runs of spaces are fine, but tabs
        // are not separators. A blank line yields no words and is ignored.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        // Only the command word is lower-cased, so "PLAY" works. Popup answers are matched as
        // typed, so "popup Rate" gives the usage text.
        string command = words[0].ToLowerInvariant();
        if (buttons.TryGetValue(command, out var button))
        {
            // The press is handed to Engine.Step as its action. Press looks the button up only
            // when that action runs, so a button hidden by an earlier command is reported, not
            // pressed.
            Engine.Step(() => Press(command, button.button, button.press));
        }
        else if (command == "swipe" && words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx)
            && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dy))
        {
            Swipe(new Vector2(dx, dy));
        }
        else if (command == "doubletap")
        {
            // A double tap is one gesture at the centre, with start and end position equal.
            Engine.Step(() => EasyTouch.RaiseDoubleTap(new Gesture { position = centre, startPosition = centre }));
        }
        else if (command == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Wait(seconds);
        }
        else if (command == "popup" && words.Length == 2 && new[] { "rate", "no", "later", "dismiss" }.Contains(words[1]))
        {
            Engine.Step(() =>
            {
                // Current is read inside the step's action, not when the command is typed.
                if (MNRateUsPopup.Current == null)
                {
                    Engine.Write("no popup on screen");
                }
                else
                {
                    MNRateUsPopup.Current.Answer(words[1]);
                }
            });
        }
        else if (command == "show")
        {
            // show calls no Engine.Step: it only reads state and moves no game time.
            Engine.Output.WriteLine(Show());
        }
        else if (command == "quit")
        {
            return false;
        }
        else
        {
            Engine.Output.WriteLine(Usage);
        }
        return true;
    }

    static void Press(string command, string buttonName, Action<MainUI> press)
    {
        // As in Unity, Find matches only active objects, so a button inside a hidden panel counts
        // as not on screen.
        var button = GameObject.Find(buttonName);
        if (button == null)
        {
            Engine.Write("no " + command + " button on screen");
            return;
        }
        // Every button sits under Canvas, a child of Main, and Main carries MainUI, so the upward
        // search from the button reaches it.
        press(button.transform.GetComponentInParent<MainUI>());
    }

    public static void Wait(float seconds)
    {
        // Time is rounded to whole frames. At 1/60 s a frame, "wait 0.5" is 30 steps, "wait 0.005"
        // rounds to 0 steps, and a negative time runs none.
        for (int i = (int)Math.Round(seconds / Engine.FrameTime); i > 0; i--)
        {
            Engine.Step();
        }
    }

    /// <summary>
    /// A swipe from the screen's centre, delivered over ten frames as the finger moves.
    /// </summary>
    public static void Swipe(Vector2 delta)
    {
        // Frame k puts the finger at centre + delta * k/10 while startPosition stays at centre.
        // For example, "swipe 100 0" gives x offsets 10, 20, and so on up to 100.
        for (int k = 1; k <= 10; k++)
        {
            // Declared inside the loop, so each step's lambda captures its own gesture and not the
            // last one.
            var gesture = new Gesture { startPosition = centre, position = centre + delta * (k / 10f) };
            Engine.Step(() => EasyTouch.RaiseSwipe(gesture));
        }
    }

    /// <summary>
    /// What the screen shows: the active panels with their texts and fills, the craft, the active
    /// rockets, items and meteors, the background colour and the FPS label.
    /// </summary>
    public static string Show()
    {
        var main = GameObject.Find("Main");
        if (main == null)
        {
            return "(no game scene)";
        }
        var lines = new List<string>();
        // Child 9 of Main is Canvas, in the order Scenes.BuildGame adds children. Adding a child
        // ahead of it shifts this index.
        Describe(main.transform.GetChild(9), "", lines);
        var player = main.GetComponent<Main>().player;
        var boat = player.GetComponent<BoatPlayer>();
        lines.Add(string.Format(CultureInfo.InvariantCulture, "score {0}, health {1}, energy {2:0.00} of {3}, time scale {4}",
            main.GetComponent<Main>().score, boat.health, boat.energy, boat.maxEnergy, Time.timeScale));
        if (player.activeInHierarchy)
        {
            var f = player.transform.forward;
            // Compass heading: atan2(x, z) is 0° along +z and 90° along +x. Adding 360 before the
            // remainder turns -90° into 270°.
            double heading = (Math.Atan2(f.x, f.z) * 180 / Math.PI + 360) % 360;
            lines.Add(string.Format(CultureInfo.InvariantCulture, "craft at {0}, heading {1:0}°, speed {2:0.0}", player.transform.position, heading, boat.speed));
        }
        // Child 1 is Objects. Each object there, and each of its direct children, is listed when
        // active and carrying a collider. A meteor group has no collider, so only its meteors are
        // listed.
        foreach (Transform t in Children(main.transform.GetChild(1)))
        {
            foreach (var o in new[] { t }.Concat(Children(t)).Where(x => x.gameObject.activeInHierarchy && x.GetComponent<Collider>() != null))
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} at {1}, {2:0.0} away", o.gameObject.tag, o.position, Vector3.Distance(o.position, player.transform.position)));
            }
        }
        // Child 8 of Main is the Camera.
        var background = main.transform.GetChild(8).GetComponent<Camera>().backgroundColor;
        lines.Add(string.Format(CultureInfo.InvariantCulture, "background colour ({0:0.00}, {1:0.00}, {2:0.00})", background.r, background.g, background.b));
        lines.Add("fps label: " + GUI.LastLabel);
        return string.Join(Environment.NewLine, lines);
    }

    static IEnumerable<Transform> Children(Transform t)
    {
        // In index order, which is the order the scene builder parented them.
        return Enumerable.Range(0, t.childCount).Select(t.GetChild);
    }

    static void Describe(Transform t, string indent, List<string> lines)
    {
        // An inactive object stops the walk for its whole subtree, so hidden panels and their
        // widgets are left out.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        string line = indent + t.gameObject.name;
        var text = t.GetComponent<Text>();
        if (text != null && text.enabled)
        {
            // Newlines are escaped so each object stays on one output line.
            line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        }
        var image = t.GetComponent<Image>();
        if (image != null)
        {
            // An image with a sprite shows the sprite's name. One without shows its fill, such as
            // "fill 0.20" for the health bar as built.
            line += image.sprite != null ? " [" + image.sprite.name + "]" : string.Format(CultureInfo.InvariantCulture, " fill {0:0.00}", image.fillAmount);
        }
        lines.Add(line);
        foreach (var child in Children(t))
        {
            Describe(child, indent + "  ", lines);
        }
    }
}
