// Stand-in for the app analytics service: logs the events it is asked to count.
using UnityEngine;

public class AppAnalyticsManager
{
    public static AppAnalyticsManager instance = new AppAnalyticsManager();

    public void Count(string eventName, string category) { Debug.Log("[Analytics] count " + category + "/" + eventName); }
}
