// Stand-in for the Google Play Games plug-in: there is no sign-in here, so the player is never authenticated,
// no achievement is unlocked and every report is refused.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
		public readonly PlayGamesClient mClient = new PlayGamesClient();

		public bool IsAuthenticated()
		{
			return false;
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
			{
				callback(false);
			}
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public class Achievement
	{
		public bool IsUnlocked;
	}

	public class PlayGamesClient
	{
		public Achievement GetAchievement(string achievementId)
		{
			return new Achievement();
		}
	}
}
