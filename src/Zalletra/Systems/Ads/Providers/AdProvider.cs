/*
 * Base for ad providers, giving every video, interstitial and banner operation a default that only
 * logs through Debug.Log and, for caching, records a flag. The availability checks here always
 * return false, so a provider reports ads as ready only if a subclass overrides them. AdsSystem
 * chooses among providers by Priority and relays the three event assets each one exposes.
 */
using System;
using System.Collections.Generic;
using Zalletra.Systems.Ads.Libraries;
using Zalletra.Systems.Core.Events;
using Zalletra.Systems.Core;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Ads.Providers
{
    public abstract class AdProvider : ExtendedScriptableObject, IVideoAdProvider, IInterstitialAdProvider,
        IBannerAdProvider
    {
        [BoxGroup("Ads Control")]
        [ReadOnly]
        protected bool _videoCached;

        [SerializeField]
        [BoxGroup("Events")]
        [AssetsOnly]
        public BoolEvent onVideoComplete;

        [SerializeField]
        [BoxGroup("Events")]
        [AssetsOnly]
        public SimpleEvent onVideoClosed;

        [SerializeField]
        [BoxGroup("Events")]
        [AssetsOnly]
        public SimpleEvent onInterstitialClosed;

        /// <summary>
        /// Read by AdsSystem.IsBannerVisible; ShowBanner and HideBanner in this base do not change
        /// it.
        /// </summary>
        [BoxGroup("Info")]
        [ReadOnly]
        public bool bannerVisible;

        /// <summary>
        /// Cache flag per placement string; caching the same placement again overwrites its entry
        /// with true.
        /// </summary>
        [BoxGroup("Ads Control")]
        [ReadOnly]
        protected Dictionary<string, bool> _interstitialCached = new Dictionary<string, bool>();

        [BoxGroup("Info")]
        [ReadOnly]
        protected bool _initialized;

        /// <summary>
        /// Default priority is 1. AdsSystem uses the provider with the highest value, so a subclass
        /// overrides this to be preferred.
        /// </summary>
        public virtual int Priority => 1;

        public virtual void Initialize()
        {
            Debug.Log(GetType().Name + " - Initialize()");
            _initialized = true;
        }

        public virtual void CacheVideo()
        {
            Debug.Log(GetType().Name + " - CacheVideo()");
            _videoCached = true;
        }

        public virtual bool IsVideoAvailable()
        {
            return false;
        }

        public virtual void PlayVideo()
        {
            Debug.Log(GetType().Name + " - PlayVideo()");
        }

        public virtual void CacheInterstitial(string placement)
        {
            Debug.Log(GetType().Name + " - CacheInterstitial for placement_" + placement + "()");
            _interstitialCached[placement] = true;
        }

        public virtual bool IsInterstitialAvailable(string placement)
        {
            return false;
        }

        public virtual void PlayInterstitial(string placement)
        {
            Debug.Log(GetType().Name + " - PlayInterstitial for placement_" + placement + "()");
        }

        public virtual void RequestBanner()
        {
            Debug.Log(GetType().Name + " - BannerRequest()");
        }

        /// <summary>
        /// Matches the EventHandler signature so subclasses can attach these to a banner view's
        /// events; the base versions only log.
        /// </summary>
        protected virtual void BannerView_OnAdClosed(object sender, EventArgs e)
        {
            Debug.Log(GetType().Name + " - BannerView_OnAdClosed()");
        }

        protected virtual void BannerView_OnAdOpening(object sender, EventArgs e)
        {
            Debug.Log(GetType().Name + " - BannerView_OnAdOpening()");
        }

        public virtual void ShowBanner()
        {
            Debug.Log(GetType().Name + " - BannerShow()");
        }

        public virtual void HideBanner()
        {
            Debug.Log(GetType().Name + " - BannerHide()");
        }
    }
}
