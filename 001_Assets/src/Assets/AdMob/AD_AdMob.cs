/*
 * Wraps Google Mobile Ads for a hidden-by-default banner, interstitials per ad type, rewarded
 * video, and ADX banner and interstitial loaded from a caller-supplied key. Init waits for the
 * server and the "admob_banner" bind, builds the interstitial ID table and the timeout, requests
 * the banner and hooks the rewarded-video events. When interstitials are enabled, Init ends by
 * running IUpdate, which keeps going for the life of the object. ShowInterstitial only requests an
 * ad and raises isInterstitialShow. IUpdate then shows the indicator, counts the timeout in
 * one-second steps and either shows the ad or calls Interruption, which tears it down and calls
 * AdManager's DelayInterCallback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using System.Globalization;

public class AD_AdMob : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Start; any later copy destroys its own GameObject.
    /// </summary>
    public static AD_AdMob ins = null;
    /// <summary>
    /// Keys have the form "&lt;type&gt;_inter", filled in Init and matched against AdManager's
    /// interstitial_type.
    /// </summary>
    public Dictionary<string, string> interstitialID;
    public bool isBannerShow;
    /// <summary>
    /// Raised by ShowInterstitial; lowered when IUpdate shows the ad, by Interruption, or by
    /// HideInterstitial.
    /// </summary>
    public bool isInterstitialShow;
    public bool isInited;

    public string bannerID = string.Empty;
    public string rewardVideoID = string.Empty;

    private BannerView bannerView;
    /// <summary>
    /// One ad per type key; each RequestInterStitial replaces the stored entry.
    /// </summary>
    private Dictionary<string, InterstitialAd> interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// -1 while idle; while positive, the whole seconds left before IUpdate gives up.
    /// </summary>
    private float timeoutTimer = -1;

    private BannerView bannerADX;
    private InterstitialAd interADX;
    /// <summary>
    /// Read by TimeoutInterADX to tell a load that finished from one that did not.
    /// </summary>
    private bool isLoadedInterADX;
    /// <summary>
    /// Seconds from the "interstitial_timeout" bind, or 3 when it does not parse; unlike the AMoAd
    /// timeout, zero or negative values are kept.
    /// </summary>
    private float timeout;

    public IEnumerator ShowBanner()
    {
        while (!isInited)
        {
            yield return null;
        }

        if (bannerView == null)
        {
            yield break;
        }

        isBannerShow = true;
        bannerView.Show();
    }

    public IEnumerator ShowInterstitial()
    {
        if (VelriNex.Server.GetBind("admode_inter") == "0")
        {
            yield break;
        }

        while (!isInited)
        {
            yield return null;
        }

        // An unknown type makes RequestInterStitial return without storing an ad; the flag is
        // still raised, and IUpdate then finds no entry and calls Interruption.
        RequestInterStitial(AdManager.instance.interstitial_type);
        isInterstitialShow = true;
    }

    public IEnumerator ShowRewardVideo()
    {
        while (!isInited)
        {
            yield return null;
        }

        rewardBasedVideo.LoadAd(createAdRequest(), rewardVideoID);
        // The same concatenated key is hidden by the failed and closed handlers, and LockNoAD is
        // undone there by UnlockNoAD.
        IndicatorManager.instance.Show(gameObject + "_ShowRewardVideo");
        AdManager.LockNoAD(this.gameObject.name);
    }

    public void ShowBannerADX(string key)
    {
        bannerADX = new BannerView(key, AdSize.SmartBanner, AdPosition.Bottom);
        // The ADX banner is shown as soon as it loads, with no hide-first step.
        bannerADX.OnAdLoaded += delegate (object sender, EventArgs args)
        {
            bannerADX.Show();
        };
        bannerADX.OnAdFailedToLoad += delegate (object sender, AdFailedToLoadEventArgs args)
        {
        };
        bannerADX.OnAdClosed += delegate (object sender, EventArgs args)
        {
        };
        bannerADX.OnAdLeavingApplication += delegate (object sender, EventArgs args)
        {
        };
        bannerADX.LoadAd(createAdRequest());
    }

    public void ShowInterstitialADX(string key)
    {
        // The local is captured by the handlers so that they act on this ad even if a later call
        // replaces interADX.
        InterstitialAd loadingInterADX = new InterstitialAd(key);
        interADX = loadingInterADX;
        isLoadedInterADX = false;
        loadingInterADX.OnAdLoaded += delegate (object sender, EventArgs args)
        {
            isLoadedInterADX = true;
            IndicatorManager.instance.Hide(gameObject);
            loadingInterADX.Show();
        };
        loadingInterADX.OnAdFailedToLoad += delegate (object sender, AdFailedToLoadEventArgs args)
        {
        };
        loadingInterADX.OnAdOpening += delegate (object sender, EventArgs args)
        {
        };
        loadingInterADX.OnAdClosed += delegate (object sender, EventArgs args)
        {
            AdManager.instance.DelayInterCallback();
        };
        loadingInterADX.OnAdLeavingApplication += delegate (object sender, EventArgs args)
        {
        };
        loadingInterADX.LoadAd(createAdRequest());
        IndicatorManager.instance.Show(gameObject);
        // If the ad has not loaded after timeout seconds, TimeoutInterADX ends the attempt.
        Invoke("TimeoutInterADX", timeout);
    }

    /// <summary>
    /// If loading finished, OnAdLoaded has already hidden the indicator and shown the ad, so
    /// nothing is done here.
    /// </summary>
    public void TimeoutInterADX()
    {
        if (interADX != null && !isLoadedInterADX)
        {
            interADX.Destroy();
            IndicatorManager.instance.Hide(gameObject);
            AdManager.instance.DelayInterCallback();
        }
    }

    public void HideBanner()
    {
        if (bannerView == null)
        {
            return;
        }
        isBannerShow = false;
        bannerView.Hide();
    }

    public void HideInterstitial()
    {
        if (VelriNex.Server.GetBind("admode_inter") == "0")
        {
            return;
        }
        isInterstitialShow = false;
    }

    public void HideBannerADX()
    {
        if (bannerADX != null)
        {
            bannerADX.Hide();
        }
    }

    public void HideInterstitialADX()
    {
        if (interADX != null)
        {
            interADX.Destroy();
            IndicatorManager.instance.Hide(gameObject);
        }
    }

    public void RequestBanner()
    {
        bannerView = new BannerView(bannerID, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.OnAdLoaded += HandleAdLoaded;
        bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
        bannerView.OnAdOpening += HandleAdOpened;
        bannerView.OnAdClosed += HandleAdClosed;
        bannerView.OnAdLeavingApplication += HandleAdLeftApplication;
        bannerView.LoadAd(createAdRequest());
        // Hidden right after the load request so the banner stays out of sight until ShowBanner.
        bannerView.Hide();
    }

    public void RequestInterStitial(string key)
    {
        if (!interstitialID.ContainsKey(key))
        {
            return;
        }
        InterstitialAd inter = new InterstitialAd(interstitialID[key]);
        // Register for ad events.
        inter.OnAdLoaded += HandleInterstitialLoaded;
        inter.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        inter.OnAdOpening += HandleInterstitialOpened;
        inter.OnAdClosed += HandleInterstitialClosed;
        inter.OnAdLeavingApplication += HandleInterstitialLeftApplication;
        // Load an interstitial ad.
        inter.LoadAd(createAdRequest());
        // The previous ad for this key is replaced in the table without being destroyed here.
        if (interstitial.ContainsKey(key))
        {
            interstitial[key] = inter;
        }
        else
        {
            interstitial.Add(key, inter);
        }
    }

    private void Start()
    {
        if (ins == null)
        {
            ins = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(this.gameObject);
        this.gameObject.name = this.GetType().ToString();
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        // admob Init
        while (!ServerManager.instance.isServerInited)
        {
            yield return null;
        }

        // Waits until the banner bind is non-empty, which also means the rest of the bind table
        // has been filled.
        while (VelriNex.Server.GetBind("admob_banner") == string.Empty)
        {
            yield return null;
        }

        bannerID = VelriNex.Server.GetBind("admob_banner");
        rewardVideoID = VelriNex.Server.GetBind("admob_rewardview");

        interstitialID = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> kvp in VelriNex.Server.bind)
        {
            // E.g. "admob_stage_inter" becomes "stage_inter"; any key holding both "admob_" and
            // "_inter" anywhere is taken.
            if (kvp.Key.IndexOf("admob_") >= 0 && kvp.Key.IndexOf("_inter") >= 0)
            {
                string k = kvp.Key.Replace("admob_", string.Empty).Replace("_inter", string.Empty) + "_inter";
                interstitialID.Add(k, kvp.Value);
            }
        }

        if (!float.TryParse(VelriNex.Server.GetBind("interstitial_timeout"), NumberStyles.Float, CultureInfo.InvariantCulture, out timeout))
        {
            timeout = 3;
        }

        RequestBanner();

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        // Created before the admode_inter check, so Interruption and RequestInterStitial always
        // have a table.
        interstitial = new Dictionary<string, InterstitialAd>();

        if (VelriNex.Server.GetBind("admode_inter") == "0")
        {
            isInited = true;
            yield break;
        }

        isInited = true;
        // Reached only when interstitials are enabled; IUpdate then polls every frame.
        yield return StartCoroutine(IUpdate());
    }

    /// <summary>
    /// With timeout 3, the first pass sets the timer to 3 and checks after one second. The next
    /// passes drop it to 2 and 1 and check again, and the pass that reaches 0 shows the error
    /// dialog and calls Interruption.
    /// </summary>
    private IEnumerator IUpdate()
    {
        while (true)
        {
            yield return null;
            if (AdManager.instance == null)
            {
                continue;
            }

            // Interruption runs on every frame where the current type has no stored ad.
            if (!interstitial.ContainsKey(AdManager.instance.interstitial_type))
            {
                Interruption();
                continue;
            }

            if (interstitial[AdManager.instance.interstitial_type] == null)
            {
                Interruption();
                continue;
            }

            // A countdown left over after the flag dropped, for example via HideInterstitial, is
            // cleared through Interruption.
            if (!isInterstitialShow)
            {
                if (timeoutTimer > 0)
                {
                    Interruption();
                }
                continue;
            }

            // The first pass of a request shows the indicator and starts the countdown.
            if (timeoutTimer <= 0)
            {
                IndicatorManager.instance.Show(gameObject);
                timeoutTimer = timeout;
            }
            else
            {
                timeoutTimer -= 1f;

                if (timeoutTimer <= 0 || Application.internetReachability == NetworkReachability.NotReachable)
                {
                    ServerManager.instance.ServerErrorDialog();
                    Interruption();
                    interstitial[AdManager.instance.interstitial_type].Destroy();
                    continue;
                }
            }
            yield return new WaitForSeconds(1);

            // Showing resets the timer to -1 and lowers the flag, so the next passes go idle.
            if (interstitial[AdManager.instance.interstitial_type].IsLoaded())
            {
                timeoutTimer = -1;
                isInterstitialShow = false;
                interstitial[AdManager.instance.interstitial_type].Show();
            }
        }
    }

    /// <summary>
    /// Shared teardown: destroys the stored ad for the current type if present, hides the
    /// indicator, resets the countdown state and calls DelayInterCallback.
    /// </summary>
    private void Interruption()
    {
        if (interstitial.ContainsKey(AdManager.instance.interstitial_type) && interstitial[AdManager.instance.interstitial_type] != null)
        {
            interstitial[AdManager.instance.interstitial_type].Destroy();
        }
        IndicatorManager.instance.Hide(this.gameObject);
        timeoutTimer = -1;
        isInterstitialShow = false;
        AdManager.instance.DelayInterCallback();
    }

    /// <summary>
    /// Every load request in this class is built here with the same targeting values.
    /// </summary>
    private AdRequest createAdRequest()
    {
        return new AdRequest.Builder()
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1985, 1, 1))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "9B30FF")
            .Build();
    }

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received.");
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed banner retries after 3 seconds through RequestBanner, which builds a new
        // BannerView.
        StartCoroutine(RetryRequestBanner());
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    private IEnumerator RetryRequestBanner()
    {
        yield return new WaitForSeconds(3f);
        RequestBanner();
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    void HandleAdClosing(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosing event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLoaded event received.");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // A failed load ends the attempt at once instead of waiting for IUpdate's countdown.
        ServerManager.instance.ServerErrorDialog();
        Interruption();
        MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialOpened event received");
    }

    void HandleInterstitialClosing(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialClosing event received");
    }

    /// <summary>
    /// Releases the indicator and notifies AdManager after the user closes the ad.
    /// </summary>
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        AdManager.instance.DeactiveInterstitial(1);
        IndicatorManager.instance.Hide(gameObject);
        AdManager.instance.DelayInterCallback();
        MonoBehaviour.print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLeftApplication event received");
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received.");
        // The rewarded video is shown as soon as it loads, so ShowRewardVideo needs no polling.
        rewardBasedVideo.Show();
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // The Hide key matches the one used in ShowRewardVideo, and UnlockNoAD undoes its
        // LockNoAD.
        IndicatorManager.instance.Hide(gameObject + "_ShowRewardVideo");
        AdManager.UnlockNoAD(this.gameObject.name);
        ServerManager.instance.ServerErrorDialog();
        MonoBehaviour.print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        AdManager.instance.DeactiveInterstitial(1);
        IndicatorManager.instance.Hide(gameObject + "_ShowRewardVideo");
        AdManager.UnlockNoAD(this.gameObject.name);
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // The reward amount comes from the "admob_video_point" bind; the SDK's Reward argument is
        // not used.
        AdManager.ins.adConfig.DidReward(VelriNex.Server.GetBind("admob_video_point"));
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }
}
