// Stand-in for Firebase Analytics: an event prints instead of being sent.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Engine.Write("analytics: " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
