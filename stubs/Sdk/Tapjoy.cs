// Stand-in for the Tapjoy SDK and its TapjoyLib wrapper: logs what it is asked.
using UnityEngine;

namespace Tapjoy
{
    /// <summary>The SDK's namespace, which the game imports.</summary>
    public static class Tapjoy { }
}

public class TapjoyLib
{
    public static TapjoyLib instance = new TapjoyLib();

    public void GetTapPoints() { Debug.Log("[Tapjoy] get tap points"); }
    public void GetShowOffers() { Debug.Log("[Tapjoy] show offers"); }
    public void NotifyPid(string pid) { Debug.Log("[Tapjoy] notify pid " + pid); }
}
