/*
 * Interstitial contract keyed by placement: check availability, cache, play.
 */
namespace Zalletra.Systems.Ads.Libraries
{
	public interface IInterstitialAdProvider
	{
		bool IsInterstitialAvailable(string placement);

		void CacheInterstitial(string placement);

		void PlayInterstitial(string placement);
	}
}
