/*
 * Mirrors Android Games API shapes: a Result reports its Status, a ResultCallback receives a
 * finished Result of its constrained type, and Stats starts a player stats load that returns a
 * pending result.
 */
namespace Com.Google.Android.Gms.Common.Api {
	public interface Result {
		Status getStatus();
	}

	public interface ResultCallback<R> where R : Result {
		void onResult(R result);
	}
}

namespace Com.Google.Android.Gms.Games.Stats {
	public interface Stats {
		Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload);
	}

	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result {
		PlayerStats getPlayerStats();
	}
}
