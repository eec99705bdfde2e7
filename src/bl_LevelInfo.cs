/*
 * Serializable record with three fields: Name, PoinNeeded and SpeedIncrement.
 */
using UnityEngine;

[System.Serializable]
public class bl_LevelInfo
{
    public string Name;
    public int PoinNeeded;
    public float SpeedIncrement;
}
