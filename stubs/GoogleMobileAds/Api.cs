// Stands in for the ad SDK (GoogleMobileAds.Api): a load succeeds and a show opens, rewards and closes, each event on a later frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { }
        public static void SetApplicationVolume(float volume) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string id) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { public string Message; }
    public class Reward : EventArgs { public string Type = "reward"; public double Amount = 1; }
    public enum AdPosition { Top, Bottom }
    public class AdSize { public static readonly AdSize SmartBanner = new AdSize(), Banner = new AdSize(); }

    public class Ad
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        protected bool loaded;
        protected void Opening() => Engine.Later(() => OnAdOpening?.Invoke(this, EventArgs.Empty));
        protected void Closed() => Engine.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        /// <summary>
        /// Loading in this stub always succeeds through Engine.Later without any request, and
        /// OnAdFailedToLoad is never raised, unlike the Google Mobile Ads SDK, which fetches an ad
        /// and can fail.
        /// </summary>
        public void LoadAd(AdRequest request) { Engine.Later(() => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }); }
        public bool IsLoaded() => loaded;
        public virtual void Show()
        {
            if (!(this is BannerView)) Debug.Log("Ad shown: " + GetType().Name);
            loaded = false;
            Opening();
            Engine.Later(Closed);
        }
        public void Destroy() { }
    }

    public class InterstitialAd : Ad { public InterstitialAd(string adUnitId) { } }

    public class BannerView : Ad
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        public void Hide() { }
    }

    public class RewardBasedVideoAd : Ad
    {
        public static readonly RewardBasedVideoAd Instance = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) => LoadAd(request);
        public override void Show()
        {
            Debug.Log("Ad shown: " + GetType().Name);
            loaded = false;
            Opening();
            Engine.Later(() => Engine.Later(() => OnAdRewarded?.Invoke(this, new Reward())));
            Engine.Later(() => Engine.Later(Closed));
        }
    }
}
