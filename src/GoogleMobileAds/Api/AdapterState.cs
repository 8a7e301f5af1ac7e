/*
 * Two readiness states for an ad adapter: not ready, ready.
 */
namespace GoogleMobileAds.Api
{
	public enum AdapterState
	{
		NotReady,
		Ready
	}
}
