/*
 * Drives the AdMob SDK's rewarded video, per-placement interstitials and bottom banner through the
 * AdProvider overrides. Initialize starts the SDK with the app id and hooks the shared
 * rewarded-video events. When the auto-cache options are set, it also requests a video and one
 * interstitial per configured name. Inherited pending flags, _videoCached and _interstitialCached,
 * block duplicate load requests until a play or a failure clears them. The close handlers then
 * re-request the ad just shown. Each placement name owns its own InterstitialAd.
 */
using GoogleMobileAds.Api;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Zalletra.Systems.Ads.Providers
{
	[CreateAssetMenu(menuName = "Zalletra/Systems/Ads/Providers/AdProvider_AdMob")]
	public class AdProvider_AdMob : AdProvider, Zalletra.Systems.Ads.Libraries.IInterstitialAdProvider, Zalletra.Systems.Ads.Libraries.IVideoAdProvider, Zalletra.Systems.Ads.Libraries.IBannerAdProvider
	{
		/// <summary>
		/// The largest value an int can hold, so no other provider can report a higher Priority.
		/// </summary>
		public override int Priority
		{
			get
			{
				return int.MaxValue;
			}
		}

		/// <summary>
		/// Added only to rewarded-video requests; interstitial and banner requests are built
		/// without test devices.
		/// </summary>
		[SerializeField]
		[BoxGroup("AdMob Data", true, false, 0)]
		private string[] _testDevices;

		[SerializeField]
		[BoxGroup("AdMob Data", true, false, 0)]
		private AdIdentifier _appId;

		[SerializeField]
		[BoxGroup("AdMob Data", true, false, 0)]
		private AdIdentifier _videoId;

		[SerializeField]
		[BoxGroup("AdMob Data", true, false, 0)]
		private AdIdentifier _bannerId;

		/// <summary>
		/// Each entry's name is a placement key. CacheInterstitial uses the first entry whose name
		/// matches, and auto-caching walks the whole list in order.
		/// </summary>
		[BoxGroup("AdMob Data", true, false, 0)]
		public List<AdIdentifier> _interstitialIds = new List<AdIdentifier>();

		[SerializeField]
		[BoxGroup("Options", true, false, 0)]
		private bool _autoCacheIntestitials;

		[SerializeField]
		[BoxGroup("Options", true, false, 0)]
		private bool _autoCacheVideos;

		/// <summary>
		/// Set by PlayInterstitial so that InterstitialClosed knows which placement to request
		/// again.
		/// </summary>
		[ReadOnly]
		[BoxGroup("Options", true, false, 0)]
		[ShowInInspector]
		private string _lastPlayedInterstitial;

		/// <summary>
		/// Holds one InterstitialAd per placement. Availability needs both the key and a loaded ad,
		/// and CacheInterstitial replaces any existing entry.
		/// </summary>
		[BoxGroup("Options", true, false, 0)]
		[ShowInInspector]
		[ReadOnly]
		private Dictionary<string, InterstitialAd> _interstitialAds = new Dictionary<string, InterstitialAd>();

		private BannerView bannerView;

		public override void Initialize()
		{
			base.Initialize();
			// The SDK gets the app id before any load request below is issued.
			MobileAds.Initialize(this._appId.identifier);
			RewardBasedVideoAd.Instance.OnAdClosed += this.RewardVideoClosed;
			RewardBasedVideoAd.Instance.OnAdRewarded += this.RewardVideoRewarded;
			RewardBasedVideoAd.Instance.OnAdFailedToLoad += this.RewardVideoFailedToLoad;
			if (this._autoCacheVideos)
			{
				this.CacheVideo();
			}
			if (this._autoCacheIntestitials)
			{
				foreach (AdIdentifier current in this._interstitialIds)
				{
					this.CacheInterstitial(current.name);
				}
			}
		}

		private void OnDestroy()
		{
			// RewardBasedVideoAd.Instance is shared, so the three handlers added in Initialize
			// must be removed, or the singleton keeps a reference to this object and keeps calling
			// it.
			RewardBasedVideoAd.Instance.OnAdClosed -= this.RewardVideoClosed;
			RewardBasedVideoAd.Instance.OnAdRewarded -= this.RewardVideoRewarded;
			RewardBasedVideoAd.Instance.OnAdFailedToLoad -= this.RewardVideoFailedToLoad;
		}

		/// <summary>
		/// Raises onVideoClosed, then requests the next video. PlayVideo already cleared
		/// _videoCached, so CacheVideo proceeds unless the SDK still reports a loaded ad.
		/// </summary>
		private void RewardVideoClosed(object sender, EventArgs args)
		{
			base.onVideoClosed.Invoke();
			if (this._autoCacheVideos)
			{
				this.CacheVideo();
			}
		}

		private void RewardVideoRewarded(object sender, EventArgs e)
		{
			// Only the SDK's reward event reports success here; a false result comes only from the
			// OnCompleteFail inspector button.
			base.onVideoComplete.Invoke(true);
		}

		/// <summary>
		/// Every placement's InterstitialAd is subscribed to this handler, so any close re-caches
		/// the placement PlayInterstitial recorded last.
		/// </summary>
		private void InterstitialClosed(object sender, EventArgs args)
		{
			base.onInterstitialClosed.Invoke();
			if (this._autoCacheIntestitials)
			{
				this.CacheInterstitial(this._lastPlayedInterstitial);
			}
		}

		// A failed load leaves nothing pending, so the next CacheVideo may request again.
		private void RewardVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
			this._videoCached = false;
		}

		public override bool IsVideoAvailable()
		{
			// Reads the SDK singleton directly; the pending flag plays no part in availability.
			return RewardBasedVideoAd.Instance.IsLoaded();
		}

		public override void CacheVideo()
		{
			// Example: the first call sends a request and sets the flag; a second call before the
			// load finishes returns here; after a failed load the flag is cleared and the next
			// call requests again.
			if (this.IsVideoAvailable() || this._videoCached)
			{
				return;
			}
			base.CacheVideo();
			AdRequest.Builder builder = new AdRequest.Builder();
			foreach (string testDevice in this._testDevices)
			{
				builder.AddTestDevice(testDevice);
			}
			RewardBasedVideoAd.Instance.LoadAd(builder.Build(), this._videoId.identifier);
			this._videoCached = true;
		}

		public override void PlayVideo()
		{
			base.PlayVideo();
			RewardBasedVideoAd.Instance.Show();
			// Clearing the pending flag lets the close handler's CacheVideo send a new request.
			this._videoCached = false;
		}

		/// <summary>
		/// Odin inspector button that raises onVideoComplete(true) by hand, with no ad shown.
		/// </summary>
		[Button(ButtonSizes.Large), BoxGroup("Video Callbacks", true, false, 0)]
		public void OnCompleteSuccess()
		{
			base.onVideoComplete.Invoke(true);
			Debug.Log(base.GetType().Name + " - OnCompleteSuccess()");
		}

		/// <summary>
		/// Odin inspector button that raises onVideoComplete(false) by hand.
		/// </summary>
		[Button(ButtonSizes.Large), BoxGroup("Video Callbacks", true, false, 0)]
		public void OnCompleteFail()
		{
			base.onVideoComplete.Invoke(false);
			Debug.Log(base.GetType().Name + " - OnCompleteFail()");
		}

		public override bool IsInterstitialAvailable(string placement)
		{
			// ContainsKey is checked first so an unknown placement yields false instead of a
			// KeyNotFoundException from the indexer.
			bool flag = this._interstitialAds.ContainsKey(placement) && this._interstitialAds[placement].IsLoaded();
			Debug.Log(base.GetType().Name + "::IsInterstitialAvailable_" + placement + "_(" + flag.ToString() + ")");
			return flag;
		}

		public override void CacheInterstitial(string placement)
		{
			// Returns early when an ad is loaded or a request is pending; this also guarantees the
			// _interstitialCached.Add below never meets a duplicate key.
			if (this.IsInterstitialAvailable(placement) || this._interstitialCached.ContainsKey(placement))
			{
				return;
			}
			// The old ad is unhooked and destroyed before replacement, so it cannot raise
			// InterstitialClosed again. Removing the key is also required, because Dictionary.Add
			// throws on a duplicate key.
			if (this._interstitialAds.ContainsKey(placement))
			{
				this._interstitialAds[placement].OnAdClosed -= this.InterstitialClosed;
				this._interstitialAds[placement].Destroy();
				this._interstitialAds[placement] = null;
				this._interstitialAds.Remove(placement);
			}
			AdRequest request = new AdRequest.Builder().Build();
			// First throws InvalidOperationException when no _interstitialIds entry has this name,
			// so every placement must match a configured name.
			this._interstitialAds.Add(placement, new InterstitialAd(this._interstitialIds.First(x => x.name == placement).identifier));
			this._interstitialAds[placement].LoadAd(request);
			this._interstitialAds[placement].OnAdClosed += this.InterstitialClosed;
			this._interstitialCached.Add(placement, true);
			Debug.Log("Created new interstitial: " + placement);
		}

		public override void PlayInterstitial(string placement)
		{
			Debug.Log(base.GetType().Name + "::PlayInterstitial_" + placement + "_()");
			// When nothing is loaded, this only logs. After a show, the placement is recorded for
			// InterstitialClosed and its pending flag is dropped so it can be cached again.
			if (this.IsInterstitialAvailable(placement))
			{
				this._interstitialAds[placement].Show();
				Debug.Log(base.GetType().Name + "::ShowInterstitial()");
				this._lastPlayedInterstitial = placement;
				this._interstitialCached.Remove(placement);
			}
		}

		public override void RequestBanner()
		{
			base.RequestBanner();
			// Always a smart-size banner anchored at the bottom of the screen. The open and closed
			// handlers below keep bannerVisible in step with the SDK.
			this.bannerView = new BannerView(this._bannerId.identifier, AdSize.SmartBanner, AdPosition.Bottom);
			AdRequest request = new AdRequest.Builder().Build();
			this.bannerView.LoadAd(request);
			this.bannerView.OnAdOpening += this.BannerView_OnAdOpening;
			this.bannerView.OnAdClosed += this.BannerView_OnAdClosed;
		}

		protected override void BannerView_OnAdClosed(object sender, EventArgs e)
		{
			// bannerVisible follows the SDK's closed event, not HideBanner.
			base.bannerVisible = false;
		}

		protected override void BannerView_OnAdOpening(object sender, EventArgs e)
		{
			base.bannerVisible = true;
		}

		public override void ShowBanner()
		{
			// A banner is created lazily on first show, or after HideBanner has destroyed the
			// previous one.
			if (this.bannerView == null)
			{
				this.RequestBanner();
			}
			this.bannerView.Show();
		}

		public override void HideBanner()
		{
			if (this.bannerView != null)
			{
				// The banner is destroyed rather than hidden, so the next ShowBanner goes through
				// RequestBanner and loads a new one.
				this.bannerView.Destroy();
				this.bannerView = null;
			}
		}

		/// <summary>
		/// Per-platform ad ids grouped under a placement name; the identifier property returns
		/// identifier_android.
		/// </summary>
		[Serializable]
		public class AdIdentifier
		{
			[SerializeField]
			[BoxGroup("Ad Data", true, false, 0)]
			private string identifier_android;

			[SerializeField]
			[BoxGroup("Ad Data", true, false, 0)]
			private string identifier_ios;

			[BoxGroup("Ad Data", true, false, 0)]
			public string name;

			[BoxGroup("Ad Data", true, false, 0)]
			public string identifier
			{
				get
				{
					return this.identifier_android;
				}
			}
		}
	}
}
