// Stand-in for the Chartboost Unity SDK: its object initializes itself; interstitials and rewarded videos cache, display and close.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBImpressionError { }
    public enum CBClickError { }

    public class CBInPlay { }

    public class CBLocation
    {
        private readonly string name;

        private CBLocation(string name) { this.name = name; }

        public static CBLocation locationFromName(string name) { return new CBLocation(name); }
        public override string ToString() { return name; }
    }

    public class Chartboost : MonoBehaviour
    {
        /// <summary>
        /// This fixed amount goes to every didCompleteRewardedVideo handler, while the real SDK
        /// reports the reward set for the location.
        /// </summary>
        public static int RewardAmount = 10;

        public static event Action<bool> didInitialize;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
        public static event Action<CBLocation> didDismissMoreApps;
        public static event Action<CBLocation> didCloseMoreApps;
        public static event Action<CBLocation> didClickMoreApps;
        public static event Action<CBLocation> didCacheMoreApps;
        public static event Func<CBLocation, bool> shouldDisplayMoreApps;
        public static event Action<CBLocation> didDisplayMoreApps;
        public static event Action<CBLocation, CBClickError> didFailToRecordClick;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action<CBLocation> didCacheInPlay;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;
        public static event Action didPauseClickForConfirmation;
        public static event Action<CBLocation> willDisplayVideo;

        private static Chartboost sdk;
        private bool autoCacheAds;
        private bool pauseClickForConfirmation;

        private static Chartboost Sdk
        {
            get
            {
                if (sdk == null)
                {
                    sdk = new GameObject("Chartboost").AddComponent<Chartboost>();
                }
                return sdk;
            }
        }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            // didInitialize always reports true here, because this stub has no failure path.
            Host.Later(() => Listeners.Fire(didInitialize, true));
        }

        /// <summary>
        /// Always true in this stub, because reading Sdk creates the object. The real SDK reports
        /// whether initialization has finished.
        /// </summary>
        public static bool isInitialized() { return Sdk != null; }
        public static void setShouldPauseClickForConfirmation(bool shouldPause) { Sdk.pauseClickForConfirmation = shouldPause; }
        public static void setAutoCacheAds(bool autoCacheAds) { Sdk.autoCacheAds = autoCacheAds; }
        public static void cacheInterstitial(CBLocation location) { Sdk.Cache(location, false); }
        public static void cacheRewardedVideo(CBLocation location) { Sdk.Cache(location, true); }
        public static void showInterstitial(CBLocation location) { Sdk.Display(location, false); }
        public static void showRewardedVideo(CBLocation location) { Sdk.Display(location, true); }

        /// <summary>
        /// Only logs. Nothing is sent to Chartboost.
        /// </summary>
        public static void trackInAppGooglePlayPurchaseEvent(string title, string description, string price, string currency, string productID, string purchaseData, string purchaseSignature)
        {
            Debug.Log(string.Format("[Chartboost] track purchase {0} '{1}' {2} {3}", productID, title, price, currency));
        }

        private void Cache(CBLocation location, bool video)
        {
            Host.Later(() => Listeners.Fire(video ? didCacheRewardedVideo : didCacheInterstitial, location));
        }

        /// <summary>
        /// A show needs no earlier cache and never fails to load. No didFailToLoad or didClick
        /// event is ever raised here.
        /// </summary>
        private void Display(CBLocation location, bool video)
        {
            Debug.Log(string.Format("[Chartboost] show {0} at {1} (age gate {2})", video ? "rewarded video" : "interstitial", location, pauseClickForConfirmation));
            Host.Later(() =>
            {
                if (!Listeners.Alive(video ? shouldDisplayRewardedVideo : shouldDisplayInterstitial).All(f => f(location)))
                {
                    return;
                }
                if (video)
                {
                    Listeners.Fire(willDisplayVideo, location);
                }
                Listeners.Fire(video ? didDisplayRewardedVideo : didDisplayInterstitial, location);
                Host.Later(() =>
                {
                    if (video)
                    {
                        foreach (Action<CBLocation, int> h in Listeners.Alive(didCompleteRewardedVideo))
                        {
                            h(location, RewardAmount);
                        }
                    }
                    Listeners.Fire(video ? didDismissRewardedVideo : didDismissInterstitial, location);
                    Listeners.Fire(video ? didCloseRewardedVideo : didCloseInterstitial, location);
                    if (autoCacheAds)
                    {
                        Cache(location, video);
                    }
                }, 3);
            });
        }
    }
}
