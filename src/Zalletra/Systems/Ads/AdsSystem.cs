/*
 * Picks one ad provider asset from a serialized array and routes every video, interstitial and
 * banner call to it. Initialize chooses the highest-priority provider, initializes it and forwards
 * its three completion events into this system's own event assets; OnDestroy detaches them again.
 * A shared pause event asset sets justOutOfBackground. TryShowAd counts calls and plays a default
 * interstitial once the count reaches _advertisingCounter. The pass-through methods dereference
 * activeProvider, so Initialize must have run first.
 */
using Zalletra.Systems.Ads.Providers;
using Zalletra.Systems.Core.Events;
using Zalletra.Systems.Core;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Ads
{
    [CreateAssetMenu(menuName = "Zalletra/Systems/Ads/AdsSystem")]
    public class AdsSystem : ZalletraSystem
    {
        [AssetsOnly]
        [BoxGroup("Ads System")]
        [SerializeField] private AdProvider[] _providers;

        [BoxGroup("Events")]
        [AssetsOnly]
        [SerializeField]
        public BoolEvent pauseEvent;

        /// <summary>
        /// Number of TryShowAd calls needed before an interstitial plays; 0 or less makes every
        /// call play one.
        /// </summary>
        [BoxGroup("Ads System")]
        [SerializeField]
        private int _advertisingCounter;

        /// <summary>
        /// Calls counted by TryShowAd since the last interstitial, shown read-only in the
        /// inspector.
        /// </summary>
        [BoxGroup("Ads System")]
        [ShowInInspector]
        [ReadOnly]
        private int _advertisingValue;

        [BoxGroup("Ads System")]
        [ReadOnly]
        [ShowInInspector]
        public AdProvider activeProvider;

        [BoxGroup("Ads System")]
        [ReadOnly]
        [ShowInInspector]
        public bool justOutOfBackground;
        [SerializeField] [BoxGroup("Events")] [AssetsOnly]
        public BoolEvent onVideoComplete;

        [BoxGroup("Ads System")] [SerializeField]
        public string _debugPlacement;

        [SerializeField]
        [BoxGroup("Events")]
        [AssetsOnly]
        public SimpleEvent onVideoClosed;

        [SerializeField]
        [BoxGroup("Events")]
        [AssetsOnly]
        public SimpleEvent onInterstitialClosed;

        private void Awake()
        {
            Initialize();
        }

        private void OnEnable()
        {
            pauseEvent.Subscribe(OnPause);
        }

        private void OnDisable()
        {
            pauseEvent.Unsubscribe(OnPause);
        }

        /// <summary>
        /// Any pause value, true or false, sets the flag.
        /// </summary>
        private void OnPause(bool paused)
        {
            justOutOfBackground = true;
        }

        [Button(ButtonSizes.Large)]
        [BoxGroup("Initialization")]
        public override void Initialize()
        {
            base.Initialize();

            // Max throws InvalidOperationException on an empty array, so at least one provider
            // asset must be assigned.
            var maxPriority = _providers.Max(x => x.Priority);

            var theMostImportantProviders = _providers.Where(x => x.Priority == maxPriority);
            // Ties go to the earliest provider in array order: priorities [1, 3, 3] select the
            // second provider.
            activeProvider = theMostImportantProviders.First();

            activeProvider.Initialize();

            // Provider events are re-raised on this system's assets, so listeners subscribe to
            // AdsSystem rather than to whichever provider was chosen.
            activeProvider.onVideoComplete.Subscribe(onVideoComplete.Invoke);
            activeProvider.onVideoClosed.Subscribe(onVideoClosed.Invoke);
            activeProvider.onInterstitialClosed.Subscribe(onInterstitialClosed.Invoke);

            // initialized is set before onSystemInitialized fires, so a listener reading it, as
            // SystemsInitializer.AllSystemsHandled does, already sees true.
            initialized = true;
            onSystemInitialized.Fire();
            if (_debug)
                Log.Message($"<color=#0000FF>{GetType().Name} initialization completed.</color>");
        }

        public bool IsVideoAvailable()
        {
            return activeProvider.IsVideoAvailable();
        }

        public void CacheVideo()
        {
            activeProvider.CacheVideo();
        }

        public void PlayVideo()
        {
            activeProvider.PlayVideo();
        }

        public bool IsInterstitialAvailable(string placement)
        {
            return activeProvider.IsInterstitialAvailable(placement);
        }

        public void CacheInterstitial(string placement)
        {
            activeProvider.CacheInterstitial(placement);
        }

        public void PlayInterstitial(string placement)
        {
            activeProvider.PlayInterstitial(placement);
        }

        public bool IsBannerVisible => activeProvider.bannerVisible;

        public void ShowBanner()
        {
            activeProvider.ShowBanner();
        }

        public void HideBanner()
        {
            activeProvider.HideBanner();
        }

        private void OnDestroy()
        {
            // A new delegate for the same method and target compares equal to the one added in
            // Initialize, so these removals match it.
            activeProvider.onVideoComplete.Unsubscribe(onVideoComplete.Invoke);
            activeProvider.onVideoClosed.Unsubscribe(onVideoClosed.Invoke);
            activeProvider.onInterstitialClosed.Unsubscribe(onInterstitialClosed.Invoke);
        }

        public void TryShowAd()
        {
            // With _advertisingCounter 3, the first two calls only count up; the third plays the
            // "default" interstitial and resets the count to 0.
            _advertisingValue++;
            if (_debug)
                Log.Message(
                    $"<color=#0000FF>{GetType().Name}  Advertising progress incremented: {_advertisingValue}/{_advertisingCounter}.</color>");
            if (_advertisingValue >= _advertisingCounter)
            {
                PlayInterstitial("default");
                // The count resets whether or not the provider had an interstitial available.
                _advertisingValue = 0;
            }
        }

        /// <summary>
        /// Editor buttons that run the interstitial calls with _debugPlacement.
        /// </summary>
        [BoxGroup("Methods")]
        [Button(ButtonSizes.Large)]
        public bool _debug_IsInterstitialAvailable()
        {
            return IsInterstitialAvailable(_debugPlacement);
        }

        [Button(ButtonSizes.Large)]
        [BoxGroup("Methods")]
        public void _debug_CacheInterstitial()
        {
            CacheInterstitial(_debugPlacement);
        }

        [Button(ButtonSizes.Large)]
        [BoxGroup("Methods")]
        public void _debug_PlayInterstitial()
        {
            PlayInterstitial(_debugPlacement);
        }
    }
}
