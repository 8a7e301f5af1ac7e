/*
 * Banner provider contract: request a banner, then show or hide it.
 */
namespace Zalletra.Systems.Ads.Libraries
{
	public interface IBannerAdProvider
	{
		void RequestBanner();

		void ShowBanner();

		void HideBanner();
	}
}
