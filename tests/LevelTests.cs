/*
 * Tests that load Level1 through Play.Load, sometimes changing its CommonLibrary before the first
 * frame, then advance the game with Host.Wait and read the result through GameController's shared
 * objects. Play.Load clears PlayerPrefs and seeds the random numbers with 1 on each load, so each
 * test starts from the same prefs and randomness. The tests share static game state, so they
 * depend on the assembly attribute in Play.cs that turns off parallel test runs. Spawn counts and
 * texts are checked at set seconds.
 */
using Enums;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	private static AllUnits Units
	{
		get { return GameController.AllUnits; }
	}

	private static UIController UI
	{
		get { return GameController.UIController; }
	}

	[Fact]
	public void LevelStartSetsMetalIncomeHelpersProgressCorpsesDifficultyAndConditions()
	{
		// Zero is set before loading, so the assertion below shows that starting the level changes
		// the difficulty to 1.
		GameController.Difficulty = 0;
		GameObject corpse = null;
		Play.Load(c =>
		{
			c.gameObject.AddComponent<MetalFactory>().MetalGettingSpeed = 6;
			// The wreck is created inside the build callback, so it exists before the level's
			// first frame and has to appear in the corpse list.
			corpse = (GameObject)Object.Instantiate(GameController.SpawnController.AttackersPrefabs[0].GetComponent<Unit>().BrokenPrefab);
		});
		Assert.Equal(1, PlayerPrefs.GetInt("Level"));
		Assert.Equal(1, GameController.Difficulty);
		Assert.Equal(new[] { corpse }, Units.Corpses);
		Host.Wait(1);
		// English is expected because Application.systemLanguage is English unless it is changed.
		Assert.Equal("Hold out until the time runs out\nNo defeat condition", UI.ConditionsPresenter.text);
		Assert.Empty(GameObject.FindGameObjectsWithTag("DefendersDestPoint"));
		Assert.Empty(GameObject.FindGameObjectsWithTag("Invisible"));
		// A range rather than an exact value, because the income depends on how many frame steps
		// fit into the wait.
		Assert.InRange(GameController.CommonLibrary.Metal, 309, 310);
	}

	[Fact]
	public void WavesStartAtTheirSecondAndCountTheirUnits()
	{
		Play.Load(c => c.WinCondition = WinConditions.DestroyEnemies);
		Assert.Equal("11", UI.SurvivalTimer.text);
		// No attacker exists at 4.8 seconds and one exists at 5.0, so the first wave's unit
		// appears between these two times.
		Host.Wait(4.8f);
		Assert.Empty(Units.Attackers);
		Host.Wait(0.2f);
		Assert.Single(Units.Attackers);
		Host.Wait(8.1f);
		Assert.Equal(3, Units.Attackers.Count);
	}

	[Fact]
	public void WaveDelaysShortenByAccelerationNotBelowMindelayThenAmbushAndInfinity()
	{
		Play.Load();
		Host.Wait(56.5f);
		// 3 of the first wave, then 40, 48, 52 and 55 seconds: delays of 8, 4, then 3 instead of 2
		Assert.Equal(7, Units.Attackers.Count);
		Host.Wait(7.8f);
		Assert.Equal(10, Units.Attackers.Count);
		// The last of the ten attackers has to stand within 10 units of this point.
		Assert.True(Vector3.Distance(Units.Attackers.Last().transform.position, new Vector3(400, 0, 290)) < 10);
		Host.Wait(75.8f);
		Assert.Equal(14, Units.Attackers.Count);
		Assert.Equal(11, GameController.SpawnController.EnemiesRemain);
	}

	[Fact]
	public void SpawnStopperEndsTheWavesOnceItsUnitsAreDeadAndNoEnemiesWin()
	{
		Unit stopper = null;
		Play.Load(c =>
		{
			c.WinCondition = WinConditions.DestroyEnemies;
			// The stopper is a hand-placed raider, so it is one of the two attackers counted at
			// 5.1 seconds.
			stopper = Play.Spawn(0, -40, 150);
			c.gameObject.AddComponent<SpawnStopper>().SpawnStoppers.Add(stopper);
		});
		Host.Wait(5.1f);
		Assert.Equal(2, Units.Attackers.Count);
		// The damage is enough to kill the raider, and its death has to raise SpawnStop.
		stopper.GetHurt(100, null);
		Host.Wait(1);
		Assert.True(GameController.SpawnController.SpawnStop);
		Units.Attackers.Single().GetComponent<Unit>().GetHurt(100, null);
		Host.Wait(1);
		Assert.True(UI.EndLevelPanel.activeSelf);
		Assert.False(GameController.CommonLibrary.LevelLost);
		// Five more seconds with no attackers show that no wave spawns after SpawnStop.
		Host.Wait(5);
		Assert.Empty(Units.Attackers);
	}

	[Fact]
	public void SurviveCountsDownAsMinutesAndSecondsThenWins()
	{
		// FormatTime takes whole seconds. After 1 second, 61.5 is left, which becomes 61 seconds:
		// 61 / 60 = 1 and 61 % 60 = 1, padded to "1:01".
		Play.Load(c => c.SurvivalTimeLeft = 62.5f);
		Host.Wait(1);
		Assert.Equal("1:01", UI.SurvivalTimer.text);
		Assert.False(UI.EndLevelPanel.activeSelf);
		Host.Wait(61.6f);
		Assert.Equal("0:00", UI.SurvivalTimer.text);
		Assert.True(UI.EndLevelPanel.activeSelf);
		Assert.False(GameController.CommonLibrary.LevelLost);
	}

	[Fact]
	public void EndlessShowsTheTimeAndSavesTheBestScoreEveryThirtySeconds()
	{
		// Switching to Endless is expected to show elapsed time on SurvivalTimer and to save a
		// score.
		Play.Load(c => c.WinCondition = WinConditions.Endless);
		Host.Wait(29.9f);
		// Nothing is saved just before 30 seconds, and a save exists just after, so the save
		// happens on the 30-second mark.
		Assert.False(PlayerPrefs.HasKey("Scores"));
		Host.Wait(0.2f);
		Assert.Equal("0:30", UI.SurvivalTimer.text);
		Assert.InRange(PlayerPrefs.GetInt("Scores"), 29, 30);
	}

	[Fact]
	public void AnEnemyKeyPointMakesDestroyRadarsTheWinCondition()
	{
		Unit radar = null;
		Play.Load(c =>
		{
			// An attacker marked KeyPoint is enough to turn the win condition into DestroyRadars.
			radar = Play.Spawn(0, 100, 150);
			radar.UnitType = UnitTypes.KeyPoint;
		});
		Host.Wait(1);
		Assert.Equal(WinConditions.DestroyRadars, GameController.CommonLibrary.WinCondition);
		Assert.StartsWith("Destroy the radars\n", UI.ConditionsPresenter.text);
		Assert.False(UI.EndLevelPanel.activeSelf);
		radar.GetHurt(100, null);
		Host.Wait(1);
		Assert.True(UI.EndLevelPanel.activeSelf);
		Assert.False(GameController.CommonLibrary.LevelLost);
	}

	[Fact]
	public void LosingEveryOwnBeaconLosesTheLevel()
	{
		Unit beacon = null;
		Play.Load(c =>
		{
			// The beacon is built by hand: a KeyPoint Unit with a Defender component, 50 health
			// and its own object as GunPosition.
			var obj = new GameObject("Beacon");
			obj.transform.position = new Vector3(950, 0, 150);
			beacon = obj.AddComponent<Unit>();
			beacon.UnitType = UnitTypes.KeyPoint;
			beacon.MaxHealth = 50;
			beacon.GunPosition = obj;
			obj.AddComponent<Defender>();
		});
		Host.Wait(1);
		Assert.EndsWith("\nDefend the beacons", UI.ConditionsPresenter.text);
		Assert.False(UI.EndLevelPanel.activeSelf);
		// The damage equals MaxHealth, so the only own beacon dies.
		beacon.GetHurt(50, null);
		Host.Wait(1);
		Assert.True(UI.EndLevelPanel.activeSelf);
		Assert.True(GameController.CommonLibrary.LevelLost);
	}

	[Fact]
	public void ProgressAndBestScoreAreKeptWhileSignedOut()
	{
		// With no prefs, progress still reads as 1. PlayGamesPlatform.IsAuthenticated always
		// returns false, so only the local prefs are used.
		PlayerPrefs.DeleteAll();
		Assert.Equal(1, GameController.GetGameProgress());
		GameController.SaveGameProgress(4);
		Assert.Equal(4, GameController.GetGameProgress());
		GameController.SaveScores(50);
		// The lower score arrives second, yet the best score of 50 is kept.
		GameController.SaveScores(20);
		Assert.Equal(50, GameController.GetScores());
		GameController.Difficulty = 0;
		// The Difficulty setter writes its value through to PlayerPrefs.
		Assert.Equal(0, PlayerPrefs.GetInt("Difficulty"));
	}
}
