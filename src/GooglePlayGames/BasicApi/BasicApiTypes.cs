/*
 * Declares the basic Play Games option values for data source, popup gravity, leaderboard queries
 * and video capture, plus the invitation callback type.
 */
namespace GooglePlayGames.BasicApi {
	public enum DataSource {
		ReadCacheOrNetwork,
		ReadNetworkOnly,
	}

	public enum Gravity {
		/// <summary>
		/// TOP 48 and CENTER_HORIZONTAL 1 share no bits, so OR'ing them gives 49 and keeps both
		/// settings.
		/// </summary>
		TOP = 48,
		BOTTOM = 80,
		LEFT = 3,
		RIGHT = 5,
		CENTER_HORIZONTAL = 1,
	}

	public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);

	public enum LeaderboardCollection {
		/// <summary>
		/// The leaderboard enums start at 1, leaving zero unnamed, while VideoCaptureMode below
		/// uses -1 for Unknown.
		/// </summary>
		Public = 1,
		Social = 2,
	}

	public enum LeaderboardStart {
		TopScores = 1,
		PlayerCentered = 2,
	}

	public enum LeaderboardTimeSpan {
		Daily = 1,
		Weekly = 2,
		AllTime = 3,
	}

	public enum VideoCaptureMode {
		Unknown = -1,
		File = 0,
		Stream = 1,
	}
}
