/*
 * Video provider contract: check availability, cache a video, play it.
 */
namespace Zalletra.Systems.Ads.Libraries
{
	public interface IVideoAdProvider
	{
		bool IsVideoAvailable();

		void CacheVideo();

		void PlayVideo();
	}
}
