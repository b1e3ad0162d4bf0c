// Stand-in for the IGAWorks (Adbrix) Unity plugin for Android: logs the sessions and events it is asked to report.
using UnityEngine;

namespace IgaworksUnityAOS
{
    public static class IgaworksUnityPluginAOS
    {
        public static void InitPlugin() { Debug.Log("[IGAWorks] init plugin"); }

        public static class Common
        {
            public static void startApplication() { Debug.Log("[IGAWorks] start application"); }
            public static void startSession() { Debug.Log("[IGAWorks] start session"); }
            public static void endSession() { Debug.Log("[IGAWorks] end session"); }
        }

        public static class Adbrix
        {
            public static void firstTimeExperience(string activityName) { Debug.Log("[IGAWorks] first time experience " + activityName); }
            public static void retention(string activityName) { Debug.Log("[IGAWorks] retention " + activityName); }
            public static void buy(string activityName) { Debug.Log("[IGAWorks] buy " + activityName); }
        }
    }
}
