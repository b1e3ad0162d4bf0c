// Stand-in for the Google Mobile Ads Unity plugin: banners, interstitials and reward videos that fill and complete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }
    public enum Gender { Male }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();

        private AdSize() { }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>
    /// Carries no Type or Amount here, unlike the plugin's Reward, whose handlers read those
    /// values.
    /// </summary>
    public class Reward : EventArgs { }

    public class AdRequest
    {
        private readonly List<string> targeting = new List<string>();

        public override string ToString() { return string.Join(" ", targeting); }

        public class Builder
        {
            private readonly AdRequest request = new AdRequest();

            public Builder AddKeyword(string keyword) { return Add("keyword=" + keyword); }
            public Builder SetGender(Gender gender) { return Add("gender=" + gender); }
            public Builder SetBirthday(DateTime birthday) { return Add("birthday=" + birthday.ToString("yyyy-MM-dd")); }
            public Builder TagForChildDirectedTreatment(bool tag) { return Add("childDirected=" + tag); }
            public Builder AddExtra(string key, string value) { return Add(key + "=" + value); }
            public AdRequest Build() { return request; }

            private Builder Add(string item)
            {
                request.targeting.Add(item);
                return this;
            }
        }
    }

    /// <summary>What the three ad kinds share: a load that fills unless the ad unit id is missing, and a
    /// presentation that opens, then closes a few frames later.</summary>
    public abstract class MobileAd
    {
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>
        /// No code in this stub raises this event.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected bool loaded;
        protected bool destroyed;

        protected void Request(string kind, string adUnitId, AdRequest request)
        {
            Debug.Log(string.Format("[AdMob] load {0} '{1}' ({2})", kind, adUnitId, request));
            Host.Later(() =>
            {
                if (destroyed)
                {
                    return;
                }
                // Only a missing ad unit id fails. Every other request fills, whereas the real SDK
                // can fail for no fill or a network error.
                if (string.IsNullOrEmpty(adUnitId))
                {
                    Raise(OnAdFailedToLoad, new AdFailedToLoadEventArgs { Message = "Invalid request: missing ad unit id" });
                    return;
                }
                loaded = true;
                Raise(OnAdLoaded, EventArgs.Empty);
            });
        }

        protected void Present(Action beforeClose)
        {
            loaded = false;
            Host.Later(() => Raise(OnAdOpening, EventArgs.Empty));
            Host.Later(() =>
            {
                if (beforeClose != null)
                {
                    beforeClose();
                }
                Raise(OnAdClosed, EventArgs.Empty);
            }, 3);
        }

        protected void Raise<T>(EventHandler<T> handlers, T args)
        {
            foreach (EventHandler<T> h in Listeners.Alive(handlers))
            {
                h(this, args);
            }
        }
    }

    public class BannerView : MobileAd
    {
        private readonly string adUnitId;
        private readonly AdPosition position;

        /// <summary>
        /// adSize is ignored and no banner is drawn. Show and Hide only log.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        public void LoadAd(AdRequest request) { Request("banner", adUnitId, request); }
        public void Show() { Debug.Log(string.Format("[AdMob] banner '{0}' shown at {1}", adUnitId, position)); }
        public void Hide() { Debug.Log(string.Format("[AdMob] banner '{0}' hidden", adUnitId)); }
    }

    public class InterstitialAd : MobileAd
    {
        private readonly string adUnitId;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request) { Request("interstitial", adUnitId, request); }
        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded())
            {
                Debug.Log("[AdMob] interstitial '" + adUnitId + "' is not ready");
                return;
            }
            Present(null);
        }

        public void Destroy() { destroyed = true; }
    }

    public class RewardBasedVideoAd : MobileAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        private RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId) { Request("reward video", adUnitId, request); }

        public void Show()
        {
            if (!loaded)
            {
                Debug.Log("[AdMob] reward video is not ready");
                return;
            }
            Present(() => Raise(OnAdRewarded, new Reward()));
            Host.Later(() => Raise(OnAdStarted, EventArgs.Empty));
        }
    }
}
