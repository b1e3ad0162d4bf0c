// Stand-in for the Noah / Glossom Unity plugin: answers the "Noah" object with JSON results and plays reward videos.
using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NoahUnity
{
    public interface NoahHandlerInterface { }

    public class NoahPlugin
    {
        public delegate void GlossomVideoAvailabilityChangeCallBack(Hashtable result);
        public delegate void GlossomVideoPlayCallBack(Hashtable result);
        public delegate void GlossomVideoRewardCallBack(Hashtable result);
    }

    public class Noah
    {
        public enum ResultState { Success, Failure, Unconnected, CommitOver, Mismatching, LackOfPoint, Ok, Close, Change }
        public enum ResultGlossomState { VideoIsRadey, VideoIsNotRadey, VideoStartPlay, VideoFinish, VideoRewardSuccess, VideoRewardNotSuccess }
        public enum BannerSize { SizeStandard, SizeStandardFillParentWidth }
        public enum BannerEffect { EffectUp, EffectDown }
        public enum Orientation { Portrait }

        private const string Handler = "Noah";

        public static Noah Instance { get; } = new Noah();

        private bool connected;
        private bool bannerShown;
        private string[] videoZones = new string[0];

        private Noah() { }

        public static ResultState ConvertResultState(int result)
        {
            return Enum.IsDefined(typeof(ResultState), result) ? (ResultState)result : ResultState.Failure;
        }

        public void SetDebugMode2(bool flag) { Debug.Log("[Noah] debug mode " + flag); }

        public void Connect(string consumerKey, string secretKey, string actionId, string a, string b)
        {
            connected = !string.IsNullOrEmpty(consumerKey) && !string.IsNullOrEmpty(secretKey);
            Answer("OnConnect", connected ? ResultState.Success : ResultState.Failure);
        }

        public void SetGUID(string guid, string tag)
        {
            Answer("OnGUID", !connected ? ResultState.Unconnected : string.IsNullOrEmpty(guid) ? ResultState.Failure : ResultState.Success);
        }

        public bool GetOfferFlag() { return connected; }

        public void Offer(string guid, Orientation orientation, string tag)
        {
            if (!connected)
            {
                Answer("OnOffer", ResultState.Unconnected);
                return;
            }
            Answer("OnOffer", ResultState.Success);
            Answer("OnOffer", ResultState.Close, 3);
            Host.Later(() => Send("NoahOfferViewControllerDidDisappear", string.Empty), 3);
        }

        public Vector2 GetBannerSize(BannerSize size)
        {
            return size == BannerSize.SizeStandard ? new Vector2(320, 50) : new Vector2(Screen.width, Screen.width * 50f / 320f);
        }

        public void SetBannerEffect(BannerEffect effect) { Debug.Log("[Noah] banner effect " + effect); }

        public void ShowBannerView(BannerSize size, float x, float y, string tag)
        {
            if (connected)
            {
                bannerShown = true;
                Debug.Log(string.Format("[Noah] banner {0} at {1},{2}", size, x, y));
            }
            Answer("OnBannerView", connected ? ResultState.Success : ResultState.Unconnected);
        }

        public void CloseBanner()
        {
            if (bannerShown)
            {
                bannerShown = false;
                Answer("OnBannerView", ResultState.Close);
            }
        }

        public void Suspend() { Debug.Log("[Noah] suspend"); }
        public void Resume() { Debug.Log("[Noah] resume"); }

        public void Close()
        {
            bannerShown = false;
            Debug.Log("[Noah] close");
        }

        public void NoahGlossomAddTestDevice(string deviceId) { Debug.Log("[Noah] video test device " + deviceId); }
        public void NoahGlossomSetUserIdentifier(string userId) { Debug.Log("[Noah] video user " + userId); }

        public void NoahGlossomConfigureWithAppId(string appId, int zoneCount, string[] zoneIds, NoahPlugin.GlossomVideoAvailabilityChangeCallBack cb)
        {
            videoZones = string.IsNullOrEmpty(appId) ? new string[0] : zoneIds.Take(zoneCount).ToArray();
            foreach (string zone in zoneIds.Take(zoneCount))
            {
                Host.Later(() => Call(cb, VideoResult(videoZones.Contains(zone) ? ResultGlossomState.VideoIsRadey : ResultGlossomState.VideoIsNotRadey, zone)));
            }
        }

        public void NoahGlossomShowRewardVideo(string zoneId, NoahPlugin.GlossomVideoPlayCallBack playCb, NoahPlugin.GlossomVideoRewardCallBack rewardCb)
        {
            if (!connected || !videoZones.Contains(zoneId))
            {
                Host.Later(() => Call(rewardCb, VideoResult(ResultGlossomState.VideoRewardNotSuccess, zoneId)));
                return;
            }
            Host.Later(() => Call(playCb, VideoResult(ResultGlossomState.VideoStartPlay, zoneId)));
            Host.Later(() =>
            {
                Call(playCb, VideoResult(ResultGlossomState.VideoFinish, zoneId));
                Call(rewardCb, VideoResult(ResultGlossomState.VideoRewardSuccess, zoneId));
            }, 3);
        }

        private static Hashtable VideoResult(ResultGlossomState state, string zoneId)
        {
            return new Hashtable { { "result", state.ToString() }, { "zoneId", zoneId } };
        }

        private static void Call<T>(T callback, Hashtable result) where T : Delegate
        {
            foreach (T cb in Listeners.Alive(callback))
            {
                ((Action<Hashtable>)Delegate.CreateDelegate(typeof(Action<Hashtable>), cb.Target, cb.Method))(result);
            }
        }

        private static void Answer(string method, ResultState state, int frames = 1)
        {
            string json = new JObject { ["result"] = (int)state }.ToString(Formatting.None);
            Host.Later(() => Send(method, json), frames);
        }

        private static void Send(string method, string arg)
        {
            GameObject handler = GameObject.Find(Handler);
            if (handler != null)
            {
                handler.SendMessage(method, arg);
            }
        }
    }
}
