/*
 * Lazily finds the scene object tagged "GameController" and the first Canvas, and caches
 * components read from them for global access. It also keeps player progress, best score and
 * difficulty in PlayerPrefs. Each component property looks its component up only while the cached
 * field compares equal to null. Unity's overloaded null check treats a destroyed object as null,
 * so references from a previous scene are looked up again. The static constructor runs on first
 * use of any member and sets the screen flags and the saved difficulty. Saving progress or scores
 * also reports to GoogleAchievements.
 */
using UnityEngine;

public static class GameController
{
#region Fields

	/// <summary>
	/// Tap tolerance in pixels, set to 5% of the screen DPI: at 160 dpi this is 8 pixels. Moves
	/// within it count as taps, not drags.
	/// </summary>
	public static float TapErrorPixelSize;
	public static bool IsSmallScreen;
	public static bool DevelopingMode;
	public static bool AlwaysSmallScreen;
	public static bool DisableAds;

	private static CommonLibrary commonLibrary;
	private static SpawnController spawnController;
	private static AllUnits allUnits;
	private static UIController uiController;
	private static FXController fxController;

	private static GameObject gameControllerObject;
	private static Canvas canvas;

	private static int difficulty;

#endregion

#region Properties

	public static GameObject GameControllerObject 
	{
		get
		{
			if(gameControllerObject == null)
			{
				gameControllerObject = GameObject.FindGameObjectWithTag("GameController");
			}
			return gameControllerObject;
		}
		private set{}
	}

	public static CommonLibrary CommonLibrary
	{
		get
		{
			if(commonLibrary == null)
			{
				commonLibrary = GameControllerObject != null ? GameControllerObject.GetComponent<CommonLibrary>() : null;
			}
			return commonLibrary;
		}
		private set{}
	}

	public static SpawnController SpawnController
	{
		get
		{
			if(spawnController == null)
			{
				spawnController = GameControllerObject != null ? GameControllerObject.GetComponent<SpawnController>() : null;
			}
			return spawnController;
		}
		private set{}
	}

	public static AllUnits AllUnits
	{
		get
		{
			if(allUnits == null)
			{
				allUnits = GameControllerObject != null ? GameControllerObject.GetComponent<AllUnits>() : null;
			}
			return allUnits;
		}
		private set{}
	}

	public static Canvas Canvas
	{
		get
		{
			if(canvas == null)
			{
				canvas = GameObject.FindObjectOfType<Canvas>();
			}
			return canvas;
		}
		private set{}
	}

	public static UIController UIController
	{
		get
		{
			if(uiController == null)
			{
				uiController = Canvas != null ? Canvas.GetComponent<UIController>() : null;
			}
			return uiController;
		}
		private set{}
	}

	public static FXController FXController
	{
		get
		{
			if(fxController == null)
			{
				fxController = GameControllerObject != null ? GameControllerObject.GetComponent<FXController>() : null;
			}
			return fxController;
		}
		private set{}
	}

	public static int Difficulty 
	{
			get
			{
				return difficulty;
			}
			set
			{
				difficulty = value;
				PlayerPrefs.SetInt("Difficulty", value);
			}
	}

#endregion

#region Constructor

	static GameController()
	{
		// The pixel diagonal divided by DPI gives the diagonal in inches. For example, 1920x1080
		// at 480 dpi gives about 2203/480, roughly 4.6, which is under 5, so the screen is small.
		// An unreported DPI of 0 short-circuits the check so it cannot divide by zero.
		IsSmallScreen = AlwaysSmallScreen || Screen.dpi != 0 && (Mathf.Sqrt(Screen.height * Screen.height + Screen.width * Screen.width)/Screen.dpi < 5);
		TapErrorPixelSize = 0.05f * Screen.dpi;

		// Goes through the Difficulty setter, so the loaded value, or the default of 1, is written
		// back to PlayerPrefs straight away.
		Difficulty = PlayerPrefs.HasKey("Difficulty") ? PlayerPrefs.GetInt("Difficulty") : 1;
		DisableAds = true;
	}

#endregion

#region Methods

	/// <summary>
	/// Changes only the in-memory value; the stored "Difficulty" preference keeps its previous
	/// value.
	/// </summary>
	public static void SetDifficultyWithoutSaving(int newDifficulty)
	{
		difficulty = newDifficulty;
	}

	public static void SaveGameProgress(int level)
	{
		PlayerPrefs.SetInt("Level", level);
		// Achievement IDs exist only for levels 2 to 11, so level 1 is never reported.
		if(level > 1)
		{
			GoogleAchievements.UnlockLevelAchievement(level);
		}
	}

	public static void SaveScores(int scores)
	{
		// Only a higher score replaces the stored best. The leaderboard receives every score,
		// multiplied by 1000.
		if(scores > GetScores())
		{
			PlayerPrefs.SetInt("Scores", scores);
		}
		GoogleAchievements.SetScores(scores * 1000);
	}

	public static int GetScores()
	{
		int result = 0;
		if(PlayerPrefs.HasKey("Scores"))
		{
			result = PlayerPrefs.GetInt("Scores");
		}
		return result;
	}

	public static int GetGameProgress()
	{
		int result = 1;
		// A stored level of 0 or less reads as level 1. With no stored level, progress is
		// recovered from the highest unlocked achievement instead.
		if(PlayerPrefs.HasKey("Level"))
		{
			int level = PlayerPrefs.GetInt("Level");
			result = level > 0 ? level : 1;
		}
		else
		{
			return GoogleAchievements.GetLastLevelFromAchievements();
		}
		return result;
	}

#endregion
}
