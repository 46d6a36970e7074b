/*
 * Tests that play Level1 through the player's input and check how the game responds. The input
 * comes from Host.Press on named UI objects, Play.Buy, Play.Touch on world points turned into
 * screen points, and Play.Escape. They cover buying defenders, building, camera scrolling, the
 * Escape key across panels, pause and sound, localization, and scenery effects. Each test begins
 * with Play.Load, except the localization test. Results are read after Host.Wait or Host.Frame,
 * through GameController and objects found by name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests
{
	private static UIController UI
	{
		get { return GameController.UIController; }
	}

	[Fact]
	public void BuyingADefenderFromAnEmptySlotSpendsItsPriceAndSendsItToTheField()
	{
		Play.Load();
		Host.Press("Slot1");
		Assert.True(UI.Factory.activeSelf);
		CreationInFactory entry = Play.Find<CreationInFactory>("BuyTank");
		// The factory entry shows the tank's price, attack, defence and speed as text. The
		// harvester shows "-" for attack.
		Assert.Equal(new[] { "150", "25", "300", "5" }, new[] { entry.PriceValue, entry.AttackValue, entry.DefenceValue, entry.SpeedValue }.Select(t => t.text));
		Assert.Equal("-", Play.Find<CreationInFactory>("BuyHarvester").AttackValue.text);
		Host.Press("BuyTank");
		Assert.False(UI.Factory.activeSelf);
		// The tank costs 150 and 150 is left, so the level starts with 300 metal.
		Assert.Equal(150, GameController.CommonLibrary.Metal);
		Defender tank = Play.Find<DefenderButton>("Slot1").Defender;
		Assert.Equal("Tank", Play.Find<Image>("Slot1").sprite.name);
		// The tank starts at the defender spawn point, at x 1080.
		Assert.Equal(1080, tank.transform.position.x);
		Host.Wait(5);
		Assert.False(tank.OnBase());
	}

	[Fact]
	public void TwoTanksBoughtAtOneSpawnPointKeepApartAndBothHoldOffTheFirstWave()
	{
		Play.Load(c =>
		{
			GameObject[] points = GameObject.FindGameObjectsWithTag("DefendersSpawnPoint");
			// Moving the second spawn point onto the first makes both tanks start at the same
			// position.
			points[1].transform.position = points[0].transform.position;
		});
		Unit first = Play.Buy("BuyTank").unit, second = Play.Buy("BuyTank", "Slot2").unit;
		Host.Wait(15);
		Vector3 apart = first.transform.position - second.transform.position;
		apart.y = 0;
		// NavMeshAgent.KeepApart stops pushing once the overlap is 0.001 or less, so the gap may
		// end slightly short of the two radii.
		Assert.InRange(apart.magnitude, 19.99f, 21);
		Host.Wait(20);
		Assert.Empty(GameController.AllUnits.Attackers);
		Assert.True(first != null && second != null);
	}

	[Fact]
	public void AFactoryEntryIsDisabledWhenTheMetalIsShort()
	{
		Play.Load();
		Play.Buy("BuyTank");
		// Two tanks at 150 each use up the 300 starting metal.
		Play.Buy("BuyTank", "Slot2");
		Host.Press("Slot3");
		Assert.False(Play.Find<Button>("BuyHarvester").interactable);
		// Host.Press returns false for a button that is not interactable, and no defender is
		// bought.
		Assert.False(Host.Press("BuyTank"));
		Assert.Null(Play.Find<DefenderButton>("Slot3").Defender);
	}

	[Fact]
	public void ABuildingRisesOnTheTappedPlaceAndThePlaceClosesWhenItIsGone()
	{
		Play.Load();
		BuildingPlace place = Play.Find<BuildingPlace>("BuildingPlace");
		// Pressing and releasing on the same point counts as a tap on the building place.
		Play.Touch(place.transform.position, place.transform.position);
		Assert.True(UI.BuildingsFactory.activeSelf);
		Assert.Empty(GameObject.FindGameObjectsWithTag("BuildingPlaceHelper"));
		Host.Press("BuildTurret");
		Assert.False(UI.BuildingsFactory.activeSelf);
		Assert.Equal("Open", place.animation.clip.name);
		Assert.True(place.animation.isPlaying);
		Unit turret = GameController.AllUnits.Defenders.Single().GetComponent<Unit>();
		// The turret starts below the ground and rises to about 12 within 5 seconds.
		Assert.InRange(turret.transform.position.y, -15, -14);
		Host.Wait(5);
		Assert.InRange(turret.transform.position.y, 12, 12.15f);
		Assert.InRange(GameController.CommonLibrary.Metal, 199, 200);
		// Destroying the turret has to make the place play its Close animation.
		turret.GetHurt(1000, null);
		Host.Wait(1.5f);
		Assert.Equal("Close", place.animation.clip.name);
	}

	[Fact]
	public void DragScrollsTheCameraWithinTheFieldWithInertiaAndTheWheelScrollsIt()
	{
		Play.Load();
		Transform camera = Camera.main.transform;
		// The camera starts at x 733.
		Assert.Equal(733, camera.position.x);
		// Dragging the ground toward +x moves the camera toward -x.
		Play.Touch(new Vector3(500, 0, 150), new Vector3(580, 0, 150));
		float dragged = camera.position.x;
		Assert.InRange(dragged, 500, 560);
		Host.Wait(1);
		// After the finger lifts, inertia keeps the camera moving, but it stops at 266, the left
		// limit.
		Assert.InRange(camera.position.x, 266, dragged - 1);
		float slid = camera.position.x;
		// One wheel step moves the camera 20 units in one frame.
		Host.Wheel(1);
		Host.Frame();
		Assert.Equal(slid + 20, camera.position.x);
		// A long drag would go past the field, so the camera is clamped back to 266.
		Play.Touch(new Vector3(300, 0, 150), new Vector3(900, 0, 150));
		Host.Wait(1);
		Assert.Equal(266, camera.position.x);
	}

	[Fact]
	public void ATapOnADefenderOpensItsOrdersAndADragDoesNot()
	{
		Play.Load();
		Defender tank = Play.Buy("BuyTank");
		Host.Wait(5);
		Vector3 at = tank.transform.position;
		// A drag of 20 units counts as a drag, not a tap, so the orders panel stays closed.
		Play.Touch(at, at + new Vector3(-20, 0, 0));
		Assert.False(UI.Orders.activeSelf);
		Host.Wait(2);
		Play.Touch(tank.transform.position, tank.transform.position);
		Assert.True(UI.Orders.activeSelf);
	}

	[Fact]
	public void EscapeClosesWhatIsOpenInTurnElseTogglesTheSettings()
	{
		// Twenty seconds of survival lets the later 20-second wait end the level.
		Play.Load(c => c.SurvivalTimeLeft = 20);
		Play.Buy("BuyTank");
		// With nothing open, Escape opens the settings.
		Play.Escape();
		Assert.True(UI.SettingsPanel.activeSelf);
		Host.Press("Slot2");
		Host.Press("Exit");
		// Escape closes the factory first and leaves the confirmation panel open.
		Play.Escape();
		Assert.False(UI.Factory.activeSelf);
		Assert.True(UI.CofirmationPanel.activeSelf);
		Play.Escape();
		Assert.False(UI.CofirmationPanel.activeSelf);
		Assert.True(UI.SettingsPanel.activeSelf);
		Play.Escape();
		Assert.False(UI.SettingsPanel.activeSelf);
		Host.Press("Slot1");
		Host.Press("OrderMove");
		// The tank has the move order, so pressing its slot again shows DefenderButton's movement
		// sprite.
		Host.Press("Slot1");
		Host.Wait(0.3f);
		Assert.Equal("Movement", Play.Find<Image>("Slot1").sprite.name);
		// Escape cancels the waiting move, the button gets the tank's avatar back, and the orders
		// panel shows again.
		Play.Escape();
		Host.Wait(0.3f);
		Assert.Null(GameController.AllUnits.MovingDefender);
		Assert.Equal("Tank", Play.Find<Image>("Slot1").sprite.name);
		Assert.True(UI.Orders.activeSelf);
		Play.Escape();
		Assert.False(UI.Orders.activeSelf);
		Assert.False(UI.SettingsPanel.activeSelf);
		Host.Wait(20);
		// After the level ends, Escape loads MainMenu and the level's CommonLibrary no longer
		// exists.
		Play.Escape();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(GameController.CommonLibrary == null);
	}

	[Fact]
	public void TheConfirmationPausesAndMutesAndClosingItBringsTheSoundBack()
	{
		Play.Load();
		FXController fx = GameController.FXController;
		Play.Escape();
		Host.Press("Exit");
		// The confirmation panel sets timeScale to 0 and mutes the sound.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(0, fx.SoundVolume);
		Assert.False(fx.GetComponent<AudioSource>().isPlaying);
		// With the game paused, a 1-second wait leaves the level clock where it was.
		float clock = Time.timeSinceLevelLoad;
		Host.Wait(1);
		Assert.Equal(clock, Time.timeSinceLevelLoad);
		Play.Escape();
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, fx.SoundVolume);
		// Closing the panel brings back the full sound and music at 0.8.
		Assert.Equal(0.8f, fx.MusicVolume);
		Assert.True(fx.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void ADeathExplodesWithASoundPannedByTheCameraThenTheParticlesEnd()
	{
		Play.Load();
		Unit raider = Play.Spawn(0, 300, 150);
		// The agent is turned off so the raider stays at x 300 while it explodes.
		raider.GetComponent<NavMeshAgent>().enabled = false;
		raider.GetHurt(100, null);
		Host.Wait(0.3f);
		AudioSource explosion = Play.Find<AudioSource>("UnitExplosion");
		// The pan is the unit's offset from the camera divided by Screen.width: -(733 - 300) /
		// 1280, about -0.34.
		Assert.Equal(-(733 - 300) / 1280f, explosion.pan, 2);
		Host.Wait(2);
		// Once its particles end, the explosion object is destroyed.
		Assert.True(explosion == null);
	}

	[Fact]
	public void MusicPlaysTheTracksWithoutRepeatsAtTheSavedVolume()
	{
		Play.Load(c =>
		{
			// The volume is set inside the callback, after Play.Load has cleared the prefs, so the
			// setting is kept.
			PlayerPrefs.SetFloat("MusicVolume", 0.5f);
			foreach (AudioClip track in c.GetComponent<FXController>().MusicTracks)
			{
				// AudioSource.isPlaying is true only for clip.length after Play, so each 1-second
				// track ends during the 1.02-second waits.
				track.length = 1;
			}
		});
		AudioSource music = GameController.FXController.GetComponent<AudioSource>();
		Assert.Equal(0.5f, music.volume);
		for (int i = 0; i < 3; i++)
		{
			AudioClip track = music.clip;
			Assert.True(music.isPlaying);
			Host.Wait(1.02f);
			Assert.NotSame(track, music.clip);
		}
		AudioClip only = music.clip;
		// With a single track there is nothing else to choose, so the same clip plays again.
		GameController.FXController.MusicTracks = new[] { only };
		Host.Wait(1.02f);
		Assert.Same(only, music.clip);
		Assert.True(music.isPlaying);
	}

	[Fact]
	public void LocalizationGivesTheChosenLanguageAndLogsMissingKeys()
	{
		var sender = new GameObject("Sender");
		// The device language follows Application.systemLanguage, which is English by default.
		Assert.Equal(Localization.Languages.en, Localization.DeviceLanguage);
		Localization.Load(Localization.Languages.ru);
		Assert.Equal("Защитите маяки", Localization.Get("DefendBeacons", sender));
		Localization.Load(Localization.Languages.en);
		Assert.Equal("Defend the beacons", Localization.Get("DefendBeacons", sender));
		string missing = null;
		// A missing key returns null and is logged through Debug.Log, which Play.Log captures from
		// the console.
		Assert.Equal("Key \"Nothing\" not found. Sender: Sender\n", Play.Log(() => missing = Localization.Get("Nothing", sender)));
		Assert.Null(missing);
		// An empty key returns null without logging anything.
		Assert.Empty(Play.Log(() => missing = Localization.Get(string.Empty, sender)));
		Assert.Null(missing);
	}

	[Fact]
	public void SceneryBobsFadesSinksAndTheRadarRecharges()
	{
		Tide tide = null;
		SpriteRenderer track = null;
		Metal corpse = null;
		Radar radar = null;
		Play.Load(c =>
		{
			// With a quicksand speed of 2, the wreck is expected to sink to y -2.
			c.QuicksandSpeed = 2;
			tide = new GameObject("Tide").AddComponent<Tide>();
			tide.Speed = 10;
			tide.Amplitude = 1;
			track = new GameObject("Track").AddComponent<SpriteRenderer>();
			Track fade = track.gameObject.AddComponent<Track>();
			fade.DestroyTime = 3;
			fade.FadeSpeed = 0.5f;
			GameObject wreck = (GameObject)Object.Instantiate(GameController.SpawnController.AttackersPrefabs[0].GetComponent<Unit>().BrokenPrefab);
			wreck.AddComponent<NavMeshAgent>();
			wreck.AddComponent<CapsuleCollider>().height = 10;
			corpse = wreck.GetComponent<Metal>();
			radar = new GameObject("Radar").AddComponent<Radar>();
			radar.transform.position = new Vector3(500, 0, 150);
			radar.Radius = 1000;
			radar.Latency = 2;
		});
		float low = 0, high = 0;
		// Clamp(y, -10, low) can never go above the current low value, so low keeps the lowest y
		// seen, down to -10. In the same way, high keeps the highest y seen, up to 10.
		for (int i = 0; i < 50; i++)
		{
			Host.Frame();
			low = Mathf.Clamp(tide.transform.position.y, -10, low);
			high = Mathf.Clamp(tide.transform.position.y, high, 10);
		}
		Assert.InRange(high, 1, 1.3f);
		Assert.InRange(low, -1.3f, -0.9f);
		// The track is expected to have faded to half opacity.
		Assert.Equal(0.5f, track.color.a, 1);
		Assert.Equal(-2, corpse.transform.position.y, 1);
		GameObject[] target = { radar.gameObject };
		// The radar finds its target once, then returns null until its 2-second latency has
		// passed.
		Assert.Same(radar.gameObject, radar.SearchObject(target));
		Assert.Null(radar.SearchObject(target));
		Host.Wait(1.9f);
		Assert.Null(radar.SearchObject(target));
		Host.Wait(0.2f);
		Assert.Same(radar.gameObject, radar.SearchObject(target));
		// After 8 more seconds, the track and the sunk wreck are expected to be destroyed.
		Host.Wait(8);
		Assert.True(track == null);
		Assert.True(corpse == null);
	}
}
