// Stand-in for the AMoAd Unity plugin and unity-webview: registered banners and interstitials that load, show and close.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AMoAdUnityPlugin
{
    public enum BannerSize { B320x50 }
    public enum HorizontalAlign { Center }
    public enum VerticalAlign { Bottom }
    public enum AdjustMode { Responsive }
    public enum RotateTransition { FlipFromLeft }
    public enum ClickTransition { Jump }
    public enum AndroidRotateTransition { None }
    public enum AndroidClickTransition { None }

    private static readonly HashSet<string> banners = new HashSet<string>();
    private static readonly HashSet<string> interstitials = new HashSet<string>();
    private static readonly HashSet<string> loading = new HashSet<string>();
    private static readonly HashSet<string> loaded = new HashSet<string>();

    public static void Register(string sid, BannerSize bannerSize, HorizontalAlign hAlign, VerticalAlign vAlign, AdjustMode adjustMode, RotateTransition rotateTrans, ClickTransition clickTrans, string imageName, int x, int y, AndroidRotateTransition androidRotateTrans, AndroidClickTransition androidClickTrans, int timeoutMillis)
    {
        banners.Add(sid);
        Debug.Log(string.Format("[AMoAd] banner {0} registered ({1}, {2}/{3})", sid, bannerSize, hAlign, vAlign));
    }

    public static void Show(string sid) { Debug.Log("[AMoAd] banner " + sid + (banners.Contains(sid) ? " shown" : " is not registered")); }
    public static void Hide(string sid) { Debug.Log("[AMoAd] banner " + sid + " hidden"); }
    public static void RegisterInterstitialAd(string sid, int timeoutMillis) { interstitials.Add(sid); }
    public static bool IsLoadedInterstitialAd(string sid) { return loaded.Contains(sid); }

    public static void LoadInterstitialAd(string sid)
    {
        if (!interstitials.Contains(sid))
        {
            Debug.Log("[AMoAd] interstitial " + sid + " is not registered");
            return;
        }
        loading.Add(sid);
        Host.Later(() =>
        {
            if (loading.Remove(sid))
            {
                loaded.Add(sid);
            }
        });
    }

    public static void ShowInterstitialAd(string sid, string gameObjectName)
    {
        bool shown = loaded.Remove(sid);
        Debug.Log(shown ? "[AMoAd] interstitial " + sid + " shown" : "[AMoAd] interstitial " + sid + " is not loaded");
        Host.Later(() =>
        {
            GameObject receiver = GameObject.Find(gameObjectName);
            if (receiver != null)
            {
                receiver.SendMessage("OnCloseInterstitial");
            }
        }, shown ? 3 : 1);
    }

    public static void CloseInterstitialAd(string sid)
    {
        loading.Remove(sid);
        loaded.Remove(sid);
    }
}

public class WebViewObject : MonoBehaviour
{
    /// <summary>
    /// Each WebViewObject method here only writes a log line. The unity-webview WebViewObject
    /// creates and drives a native web view, so this stub shows and loads nothing.
    /// </summary>
    public void Init(Action<string> cb, bool transparent) { Debug.Log("[WebView] init " + gameObject.name); }
    public void LoadURL(string url, string target) { Debug.Log(string.Format("[WebView] load {0} ({1})", url, target)); }
    public void SetVisibility(bool v) { Debug.Log("[WebView] visible " + v); }
    public void SetMargins(int left, int top, int right, int bottom) { Debug.Log(string.Format("[WebView] margins {0},{1},{2},{3}", left, top, right, bottom)); }
}
