// Stand-in for Unity's runtime services that the scripts call: Time, Debug, Application,
// PlayerPrefs (kept in a text file), Resources, Handheld, Screen, GUI, the yield instructions and
// the Inspector attributes. Device calls print what they would have done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, realNow;
        static float scale = 1f, delta;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        // Fixed for the frame: 1/60 of a second times the time scale at the frame's start.
        public static float deltaTime
        {
            get { return delta; }
        }

        public static float time
        {
            get { return (float)now; }
        }

        internal static void Advance()
        {
            delta = Engine.FrameTime * scale;
            now += delta;
            realNow += Engine.FrameTime;
        }

        internal static void Reset()
        {
            now = realNow = 0;
            scale = 1f;
            delta = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Write(Convert.ToString(message));
        }

        public static void LogError(object message)
        {
            Engine.Errors.Add(Convert.ToString(message));
            Engine.Write("Error: " + message);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer
    }

    public static class Application
    {
        // IPhonePlayer when the environment variable RUNTIME_PLATFORM is IPhonePlayer, else Android.
        public static RuntimePlatform platform
        {
            get { return Environment.GetEnvironmentVariable("RUNTIME_PLATFORM") == "IPhonePlayer" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static int targetFrameRate { get; set; }

        // NotReachable when the environment variable OFFLINE is 1.
        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string url)
        {
            Engine.Write("opens URL " + url);
        }
    }

    /// <summary>
    /// Integers by key, kept in a text file of "key=value" lines: the path in PLAYERPREFS, else
    /// playerprefs.txt in the working directory. It is read again whenever that path changes.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedPath;

        static string Path
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "playerprefs.txt"; }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedPath != Path)
                {
                    loadedPath = Path;
                    values = new Dictionary<string, int>();
                    if (File.Exists(loadedPath))
                    {
                        foreach (var line in File.ReadAllLines(loadedPath))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int value))
                            {
                                values[line.Substring(0, eq)] = value;
                            }
                        }
                    }
                }
                return values;
            }
        }

        // A new launch reads the file again.
        internal static void Forget()
        {
            values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(loadedPath, values.Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Engine.Write("vibrates");
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public enum TextAnchor
    {
        UpperLeft
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>
        /// The last label drawn, for the host to print.
        /// </summary>
        public static string LastLabel { get; internal set; }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            LastLabel = text;
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
