/*
 * Simulates ads inside the editor. Availability comes from two inspector toggles. Playing an ad
 * instantiates a canvas prefab, which is dismissed through inspector buttons or the editor button
 * components. Video and interstitial share one field for their canvas. Banner show and hide are
 * guarded by bannerVisible, so repeated calls create or destroy the banner canvas only once.
 */
using Zalletra;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zalletra.Systems.Ads.Providers
{
	[CreateAssetMenu(menuName = "Zalletra/Systems/Ads/Providers/AdProvider_Editor")]
	public class AdProvider_Editor : AdProvider, Zalletra.Systems.Ads.Libraries.IVideoAdProvider, Zalletra.Systems.Ads.Libraries.IInterstitialAdProvider, Zalletra.Systems.Ads.Libraries.IBannerAdProvider
	{
		public override int Priority
		{
			get
			{
				return base.Priority;
			}
		}

		/// <summary>
		/// Answers every interstitial availability check, whatever the placement.
		/// </summary>
		[PropertyOrder(-1), BoxGroup("Editor options", true, false, 0), SerializeField]
		private bool _adAvailability;

		/// <summary>
		/// Answers IsVideoAvailable.
		/// </summary>
		[BoxGroup("Editor options", true, false, 0), PropertyOrder(-1), SerializeField]
		private bool _videoAvailable;

		[SerializeField]
		[BoxGroup("Editor dependencies", true, false, 0), AssetsOnly]
		private GameObject _videoCanvas;

		[SerializeField]
		[BoxGroup("Editor dependencies", true, false, 0), AssetsOnly]
		private GameObject _interstitialCanvas;

		[SerializeField]
		[BoxGroup("Editor dependencies", true, false, 0), AssetsOnly]
		private GameObject _bannerCanvas;

		/// <summary>
		/// Shared by PlayVideo and PlayInterstitial; OnCompleteSuccess, OnCompleteFail and OnClose
		/// each call Destroy on whatever it holds.
		/// </summary>
		[BoxGroup("References", true, false, 0)]
		[ReadOnly, ShowInInspector]
		private GameObject _instantiatedAdCanvas;

		[BoxGroup("References", true, false, 0)]
		[ShowInInspector, ReadOnly]
		private GameObject _instantiatedBannerCanvas;

		public override void Initialize()
		{
			base.Initialize();
		}

		public override bool IsVideoAvailable()
		{
			return this._videoAvailable;
		}

		public override void PlayVideo()
		{
			// The canvas is created before base.PlayVideo runs.
			this._instantiatedAdCanvas = UnityEngine.Object.Instantiate<GameObject>(this._videoCanvas);
			base.PlayVideo();
		}

		[Button(ButtonSizes.Large), BoxGroup("Video Callbacks", true, false, 0)]
		public void OnCompleteSuccess()
		{
			// Order: remove the canvas, report the result, then raise onVideoClosed; the log
			// appears only when _debug is set.
			this._instantiatedAdCanvas.Destroy();
			base.onVideoComplete.Invoke(true);
			base.onVideoClosed.Invoke();
			if (this._debug)
			{
				Log.Message(base.GetType().Name + " - OnCompleteSuccess()", "", 0);
			}
		}

		[Button(ButtonSizes.Large), BoxGroup("Video Callbacks", true, false, 0)]
		public void OnCompleteFail()
		{
			// Same sequence as OnCompleteSuccess, but onVideoComplete receives false.
			this._instantiatedAdCanvas.Destroy();
			base.onVideoComplete.Invoke(false);
			base.onVideoClosed.Invoke();
			if (this._debug)
			{
				Log.Message(base.GetType().Name + " - OnCompleteFail()", "", 0);
			}
		}

		public override bool IsInterstitialAvailable(string placement)
		{
			return this._adAvailability;
		}

		public override void PlayInterstitial(string placement)
		{
			this._instantiatedAdCanvas = UnityEngine.Object.Instantiate<GameObject>(this._interstitialCanvas);
			base.PlayInterstitial(placement);
		}

		[BoxGroup("Video Callbacks", true, false, 0), Button(ButtonSizes.Large)]
		public void OnClose()
		{
			// Calls Destroy on the shared canvas and logs; it raises no provider events.
			this._instantiatedAdCanvas.Destroy();
			Debug.Log(base.GetType().Name + " - OnClose()");
		}

		public override void ShowBanner()
		{
			// Example: calling ShowBanner twice returns here the second time, so only one banner
			// canvas exists.
			if (this.bannerVisible)
			{
				return;
			}
			this.bannerVisible = true;
			this._instantiatedBannerCanvas = UnityEngine.Object.Instantiate<GameObject>(this._bannerCanvas);
			base.ShowBanner();
		}

		public override void HideBanner()
		{
			// Returns here when no banner is showing, so Destroy is only called on a canvas that
			// ShowBanner created.
			if (!this.bannerVisible)
			{
				return;
			}
			this.bannerVisible = false;
			this._instantiatedBannerCanvas.Destroy();
			base.HideBanner();
		}
	}
}
