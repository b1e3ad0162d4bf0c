// Stand-in for the AdStir Unity plugins (banner, interstitial, video reward): logs what they are asked.
using UnityEngine;

public class AdstirPlugin
{
    public static AdstirPlugin instance = new AdstirPlugin();

    /// <summary>
    /// Only logs: no banner appears and no callback follows.
    /// </summary>
    public void Show(string key) { Debug.Log("[AdStir] banner " + key + " shown"); }
    public void HideAd() { Debug.Log("[AdStir] banner hidden"); }
}

public class AdstirInterstitialPlugin
{
    public static AdstirInterstitialPlugin instance = new AdstirInterstitialPlugin();

    public void Show(string key) { Debug.Log("[AdStir] interstitial " + key + " shown"); }
}

public class AdstirVideoReward
{
    public static AdstirVideoReward instance = new AdstirVideoReward();

    public void Init(string key) { Debug.Log("[AdStir] video reward init " + key); }
    public void Load(int point) { Debug.Log("[AdStir] video reward load for " + point + " points"); }
}
