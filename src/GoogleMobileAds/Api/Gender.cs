/*
 * Gender options; Unknown is 0, so a default Gender reads Unknown.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}
}
