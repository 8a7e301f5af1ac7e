// Stand-in for the ad service's SDK (GoogleMobileAds.Api): not the real package; no network.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Loading makes an ad ready; a shown ad is used up and reports closed on the next frame.
    /// </summary>
    public class InterstitialAd
    {
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request) => _loaded = true;

        public bool IsLoaded() => _loaded;

        public void Show()
        {
            if (!_loaded)
                return;
            _loaded = false;
            AdEvents.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        // A destroyed ad raises nothing more.
        public void Destroy()
        {
            _loaded = false;
            OnAdClosed = null;
        }
    }

    /// <summary>
    /// The shared video ad; a shown video is watched to the end: it rewards, then closes. A request
    /// with no ad unit id gets no ad: its failure is raised on the next frame.
    /// </summary>
    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _instance;
        private bool _loaded;

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        static RewardBasedVideoAd()
        {
            Engine.Resetting += () => _instance = null;
        }

        public static RewardBasedVideoAd Instance => _instance ?? (_instance = new RewardBasedVideoAd());

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (string.IsNullOrEmpty(adUnitId))
                AdEvents.Later(() => OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs()));
            else
                _loaded = true;
        }

        public bool IsLoaded() => _loaded;

        public void Show()
        {
            if (!_loaded)
                return;
            _loaded = false;
            AdEvents.Later(() =>
            {
                OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    /// <summary>
    /// A banner opens when shown and closes when destroyed.
    /// </summary>
    public class BannerView
    {
        private bool _loaded;
        private bool _shown;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request) => _loaded = true;

        public void Show()
        {
            if (!_loaded)
                return;
            _loaded = false;
            _shown = true;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            _loaded = false;
            if (!_shown)
                return;
            _shown = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
