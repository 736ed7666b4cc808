/*
 * Platform enums: GAPlatform puts None at zero, so Android is 2 there but 1 in GAPlatformSignUp.
 */
namespace GameAnalyticsSDK
{
	public enum GAPlatform
	{
		None,
		iOS,
		Android
	}

	public enum GAPlatformSignUp
	{
		iOS = 0,
		Android = 1
	}
}
