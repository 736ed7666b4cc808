/*
 * AdType starts at 1, so default(AdType), which is zero, matches no member.
 */
namespace GalvaVia {
	public enum AdType {
		REWARDED = 1,
		CLICK = 2,
		OFFER_WALL = 3,
		NORMAL = 4,
	}

	public enum LogLevelType {
		LOW,
		MEDIUM,
		HIGH,
	}
}
