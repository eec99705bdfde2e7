/*
 * Holds the PlayerPrefs key names for best score and audio setting.
 */
using UnityEngine;

public class KeyMaster
{
    //PlayerPrefs keys
    public const string BestScore = "com.nornerio.orbitplane.bestscore";
    public const string AudioEnable = "com.nornerio.orbitplane.audioenable";
}
