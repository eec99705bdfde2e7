// Stand-in for the PlayerPrefsX helper: longs and bools over PlayerPrefs' integers.
using UnityEngine;

public static class PlayerPrefsX
{
    public static long GetLong(string key)
    {
        uint low = (uint)PlayerPrefs.GetInt(key + "_low");
        return (long)PlayerPrefs.GetInt(key + "_high") << 32 | low;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetInt(key + "_low", (int)(value & 0xFFFFFFFF));
        PlayerPrefs.SetInt(key + "_high", (int)(value >> 32));
    }

    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }
}
