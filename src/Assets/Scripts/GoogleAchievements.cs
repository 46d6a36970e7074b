/*
 * Maps levels 2 to 11 to Google Play Games achievement IDs and forwards level progress and scores
 * to the platform. Each method first checks that the player is signed in. When the player is not
 * signed in, reports are skipped and the last level reads as 1.
 */
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public static class GoogleAchievements
{
#region Fields

	public static Dictionary<int, string> Achievements; 
	private const string ScoresID = "LEADERBOARD_SCORES_ID";

#endregion

#region Constructor

	static GoogleAchievements()
	{
		Achievements = new Dictionary<int,string>();
		Achievements.Add(2, "ACHIEVEMENT_LEVEL_2_ID");
		Achievements.Add(3, "ACHIEVEMENT_LEVEL_3_ID");
		Achievements.Add(4, "ACHIEVEMENT_LEVEL_4_ID");
		Achievements.Add(5, "ACHIEVEMENT_LEVEL_5_ID");
		Achievements.Add(6, "ACHIEVEMENT_LEVEL_6_ID");
		Achievements.Add(7, "ACHIEVEMENT_LEVEL_7_ID");
		Achievements.Add(8, "ACHIEVEMENT_LEVEL_8_ID");
		Achievements.Add(9, "ACHIEVEMENT_LEVEL_9_ID");
		Achievements.Add(10, "ACHIEVEMENT_LEVEL_10_ID");
		Achievements.Add(11, "ACHIEVEMENT_LEVEL_11_ID");
	}

#endregion

#region Methods

	public static int GetLastLevelFromAchievements()
	{
		if(!PlayGamesPlatform.Instance.IsAuthenticated())
		{
			return 1;
		}

		// Scans from the highest level down, so the first unlocked achievement found is the
		// furthest level reached. For example, with levels 2 to 5 unlocked it returns 5 after
		// checking 11 down to 5.
		for( int i = 11; i >= 2; i--)
		{
			Achievement achi = PlayGamesPlatform.Instance.mClient.GetAchievement(Achievements[i]);

			if(achi.IsUnlocked)
				return i;
		}
		return 1;
	}

	public static void UnlockLevelAchievement(int level)
	{
		if(PlayGamesPlatform.Instance.IsAuthenticated())
		{
			// A progress of 100 marks the achievement as fully unlocked. A level with no
			// dictionary entry throws KeyNotFoundException on the lookup.
			PlayGamesPlatform.Instance.ReportProgress(Achievements[level],100.0f,null);
		}
	}

	public static void SetScores(long scores)
	{
		if(PlayGamesPlatform.Instance.IsAuthenticated())
		{
			PlayGamesPlatform.Instance.ReportScore(scores,ScoresID,null);
		}
	}

#endregion
}
