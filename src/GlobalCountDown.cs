/*
 * Holds one shared countdown in static fields: StartCountDown records the UTC start and the
 * duration, and TimeLeft subtracts the elapsed UTC time from that duration, never going below
 * zero.
 */
using UnityEngine;
using System;

public static class GlobalCountDown
{
	private static DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static DateTime TimeStarted;
    public static TimeSpan TotalTime;
    public static void StartCountDown(TimeSpan totalTime)
    {
        TimeStarted = DateTime.UtcNow;
        TotalTime = totalTime;
    }

	public static long currentTimeMillis()
	{
	  return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
	}

    public static TimeSpan TimeLeft
    {
        get
        {
            TimeSpan timeLeft = TotalTime - (DateTime.UtcNow - TimeStarted);
            // For example, a 60-second countdown read 75 seconds after starting gives -15 seconds,
            // which is returned as zero.
            if (timeLeft.TotalSeconds <= 0)
            {
                return TimeSpan.Zero;
            }
            else
            {
                return timeLeft;
            }
        }
    }
}
