/*
 * Runs the game's unit behaviour end to end as xUnit facts. Each test loads a level with
 * Play.Load, sometimes adjusting settings or building objects in its callback. It then advances
 * time with Host.Wait or Host.Frame and drives input with Host.Press and Play.Touch. The
 * assertions read shared static state through GameController: the AllUnits lists, the
 * CommonLibrary metal count and the UI panels. So each test starts with its own Play.Load before
 * any other call.
 */
using Enums;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UnitTests
{
	/// <summary>
	/// Read on every access, so it follows whichever level the current test loaded.
	/// </summary>
	private static AllUnits Units
	{
		get { return GameController.AllUnits; }
	}

	[Fact]
	public void AttackersWalkToTheirDestPointThenDieIntoAHalfMetalCorpseAndAreCountedDown()
	{
		Play.Load(c => c.WinCondition = WinConditions.DestroyEnemies);
		// Single() throws unless exactly one attacker exists at 5.1 seconds, so this wait pins the
		// timing of the first spawn.
		Host.Wait(5.1f);
		GameObject raider = Units.Attackers.Single();
		Host.Wait(24);
		Assert.True(Vector3.Distance(raider.transform.position, new Vector3(1050, 0, 150)) <= 10);
		raider.GetComponent<Unit>().GetHurt(100, null);
		Host.Wait(0.3f);
		// After 100 damage and 0.3 seconds the raider's GameObject compares equal to null, as
		// Unity does for destroyed objects.
		Assert.True(raider == null);
		Assert.Equal(2, Units.Attackers.Count);
		Assert.Equal("10", GameController.UIController.SurvivalTimer.text);
		Assert.Equal(20, Units.Corpses.Single().GetComponent<Metal>().Amount);
		Assert.NotNull(Play.Find<ParticleSystem>("UnitExplosion"));
	}

	[Fact]
	public void EnemyFactorySpawnsUntilDestroyedThenTheBossWreckWinsTheLevel()
	{
		// Captured by the setup callback so the assertions can reach the factory and slider once
		// the level runs.
		AttackerFactory factory = null;
		Slider slider = null;
		Play.Load(c =>
		{
			var obj = new GameObject("Factory");
			obj.transform.position = new Vector3(100, 0, 150);
			Unit unit = obj.AddComponent<Unit>();
			unit.MaxHealth = 500;
			unit.GunPosition = obj;
			obj.AddComponent<Attacker>();
			factory = obj.AddComponent<AttackerFactory>();
			factory.Model = new GameObject("Model");
			factory.BrokenModel = new GameObject("BrokenModel");
			factory.BrokenModel.SetActive(false);
			// Attackers from prefab index 1 are named Crusher, which the counts below filter on.
			factory.AtackerPrefab = GameController.SpawnController.AttackersPrefabs[1];
			factory.CreationStart = 1;
			factory.CreationFreq = 2;
			factory.SpawnPoints.Add(obj);
			slider = new GameObject("BossHealth").AddComponent<Slider>();
			obj.AddComponent<Boss>().HealthSlider = slider;
		});
		// With CreationStart 1 and CreationFreq 2, the test expects exactly two crushers within
		// 3.1 seconds.
		Host.Wait(3.1f);
		Assert.Equal(2, Units.Attackers.Count(a => a.name == "Crusher"));
		Assert.Equal(500, slider.maxValue);
		Assert.Equal(500, slider.value);
		// Damage equal to MaxHealth empties the boss slider and swaps Model for BrokenModel. The
		// factory object itself survives, as the null check shows.
		factory.GetComponent<Unit>().GetHurt(500, null);
		Host.Wait(2);
		Assert.Equal(0, slider.value);
		Assert.False(factory.Model.activeSelf);
		Assert.True(factory.BrokenModel.activeSelf);
		Assert.True(factory != null);
		Assert.True(GameController.UIController.EndLevelPanel.activeSelf);
		Host.Wait(2);
		// The count stays at two after two more seconds, so a broken factory spawns nothing
		// further.
		Assert.Equal(2, Units.Attackers.Count(a => a.name == "Crusher"));
	}

	[Fact]
	public void MegaUfoEmergesWhenTheBossComesNear()
	{
		MegaUFO ufo = null;
		Play.Load(c =>
		{
			var obj = new GameObject("MegaUFO");
			obj.transform.position = new Vector3(600, 0, 150);
			obj.AddComponent<AudioSource>();
			ufo = obj.AddComponent<MegaUFO>();
			// The boss starts at x = -40 and the UFO sits at x = 600. The UFO is still dormant at
			// 2.1 seconds and has emerged by 7.1 seconds.
			ufo.Boss = Play.Spawn(1, -40, 150).gameObject;
			ufo.Particles = new GameObject("Particles");
			ufo.Particles.SetActive(false);
			ufo.HealthSlider = new GameObject("UfoHealth").AddComponent<Slider>();
			ufo.Defender = new GameObject("Ufo");
			ufo.Defender.AddComponent<Unit>().MaxHealth = 800;
			ufo.Defender.SetActive(false);
		});
		Host.Wait(2.1f);
		Assert.False(ufo.Particles.activeSelf);
		Assert.False(ufo.HealthSlider.gameObject.activeSelf);
		Host.Wait(5);
		Assert.True(ufo.Particles.activeSelf);
		Assert.True(ufo.Defender.activeSelf);
		Assert.True(ufo.HealthSlider.gameObject.activeSelf);
		// The slider's value matches the Defender's MaxHealth of 800.
		Assert.Equal(800, ufo.HealthSlider.value);
	}

	[Fact]
	public void MoveOrderSendsTheDefenderToTheTappedPointThenItsOrderAfterMovement()
	{
		Play.Load();
		Defender tank = Play.Buy("BuyTank");
		Host.Wait(5);
		Host.Press("Slot1");
		Assert.Same(tank, GameController.UIController.Orders.GetComponent<OrdersPanel>().Defender);
		Host.Press("OrderMove");
		Assert.False(GameController.UIController.Orders.activeSelf);
		// While a move order waits for a target, the slot shows the Movement sprite. Once the
		// point is tapped, it reverts to Tank.
		Assert.Equal("Movement", Play.Find<Image>("Slot1").sprite.name);
		Host.Wait(0.3f);
		var point = new Vector3(650, 0, 250);
		Play.Touch(point, point);
		Assert.NotNull(Play.Find<ParticleSystem>("Waypoint"));
		Assert.Equal(Orders.Move, tank.Order);
		Assert.Equal("Tank", Play.Find<Image>("Slot1").sprite.name);
		Host.Wait(6);
		Assert.True(Vector3.Distance(tank.transform.position, point) <= 10);
		// Arriving within 10 units of the point turns Move into Guard.
		Assert.Equal(Orders.Guard, tank.Order);
	}

	[Fact]
	public void DisassembleTakesTheDefenderToBaseForSeventyPercentOfItsMetal()
	{
		Play.Load();
		Defender tank = Play.Buy("BuyTank");
		Host.Wait(5);
		// Sampled after the purchase, so the difference measures only the disassembly refund.
		int metal = GameController.CommonLibrary.Metal;
		Host.Press("Slot1");
		Host.Press("OrderDisassemble");
		Host.Wait(5);
		Assert.True(tank == null);
		// The total rises by 124 to 126, yet the slot text reads +105.
		Assert.InRange(GameController.CommonLibrary.Metal - metal, 124, 126);
		Assert.Equal("+105", Play.Find<DefenderButton>("Slot1").CollectedMetalText.text);
		Assert.Null(Play.Find<DefenderButton>("Slot1").Defender);
	}

	[Fact]
	public void NormalOrderChasesAnEnemyThatOnlyTheRadarFinds()
	{
		Play.Load();
		Defender tank = Play.Buy("BuyTank");
		Host.Wait(5);
		// The raider is 280 units away with its agent disabled. The tank cannot see it, but the
		// raider's health is below 60 twenty seconds later.
		Unit raider = Play.Spawn(0, tank.transform.position.x - 280, tank.transform.position.z);
		raider.GetComponent<NavMeshAgent>().enabled = false;
		Assert.Null(tank.unit.GetNerestVisibleEnemy(Units.Attackers));
		Host.Wait(20);
		Assert.True(raider.Health < 60);
	}

	[Fact]
	public void GuardHoldsItsPointAgainstEnemiesBeyondItsRadius()
	{
		Play.Load();
		Defender tank = Play.Buy("BuyTank");
		Host.Wait(5);
		Host.Press("Slot1");
		Host.Press("OrderGuard");
		Vector3 post = tank.transform.position;
		// At 220 units the raider becomes the tank's enemy. Under Guard, though, the tank stays
		// within 1 unit of its post.
		Unit raider = Play.Spawn(0, post.x - 220, post.z);
		raider.GetComponent<NavMeshAgent>().enabled = false;
		Host.Wait(2);
		Assert.Same(raider, tank.unit.Enemy);
		Assert.True(Vector3.Distance(post, tank.transform.position) < 1);
	}

	[Fact]
	public void AnOrderOutsideThePossibleOrdersIsRefused()
	{
		Play.Load();
		// The harvester keeps Collect because Guard is refused, and the orders panel still closes.
		Defender harvester = Play.Buy("BuyHarvester");
		Host.Press("Slot1");
		Host.Press("OrderGuard");
		Assert.Equal(Orders.Collect, harvester.Order);
		Assert.False(GameController.UIController.Orders.activeSelf);
	}

	[Fact]
	public void HarvesterDrainsACorpseIntoTheMetal()
	{
		Metal corpse = null;
		Play.Load(c =>
		{
			GameObject wreck = GameController.SpawnController.AttackersPrefabs[0].GetComponent<Unit>().BrokenPrefab;
			corpse = ((GameObject)Object.Instantiate(wreck, new Vector3(700, 0, 150), Quaternion.identity)).GetComponent<Metal>();
			// Set inside the callback, so the wreck starts with 50 metal.
			corpse.AmountAtStart = 50;
		});
		Play.Buy("BuyHarvester");
		Host.Wait(20);
		Assert.True(corpse == null);
		// After 20 seconds the corpse is used up and the total metal is 329 or 330.
		Assert.InRange(GameController.CommonLibrary.Metal, 329, 330);
	}

	[Fact]
	public void DefenderFightsTheWaveAndAKillLeavesACorpse()
	{
		Play.Load();
		Defender tank = Play.Buy("BuyTank");
		Host.Wait(30);
		// The tank must have taken damage but still be alive.
		Assert.InRange(tank.unit.Health, 1, 299);
		Assert.NotEmpty(Units.Corpses);
		Assert.Equal(20, Units.Corpses[0].GetComponent<Metal>().Amount);
	}

	[Fact]
	public void AHurtUnitTurnsOnANearerEnemyOnly()
	{
		Play.Load();
		Unit tank = Play.Buy("BuyTank").unit;
		Vector3 at = tank.transform.position;
		// Distances from the tank: near 80, far 180, beyond 300.
		Unit far = Play.Spawn(0, at.x - 180, at.z), near = Play.Spawn(0, at.x - 80, at.z), beyond = Play.Spawn(0, at.x - 300, at.z);
		tank.Enemy = far;
		// A hit from beyond, which is farther than the current enemy, keeps far. The hit from near
		// switches to it, and a later hit from far does not switch back.
		tank.GetHurt(1, beyond);
		Assert.Same(far, tank.Enemy);
		tank.GetHurt(1, near);
		Assert.Same(near, tank.Enemy);
		tank.GetHurt(1, far);
		Assert.Same(near, tank.Enemy);
		// Both came from spawn index 0. The hit from far leaves near with no enemy set.
		near.GetHurt(1, far);
		Assert.Null(near.Enemy);
	}

	[Fact]
	public void AWallHidesTheEnemyAndStopsTheShot()
	{
		Play.Load();
		Unit tank = Play.Buy("BuyTank").unit;
		Vector3 at = tank.transform.position;
		Unit raider = Play.Spawn(0, at.x - 150, at.z);
		raider.GetComponent<NavMeshAgent>().enabled = false;
		// A box halfway between the tank and the raider blocks the line of sight.
		var wall = new GameObject("Wall").AddComponent<BoxCollider>();
		wall.transform.position = new Vector3(at.x - 75, 0, at.z);
		wall.size = new Vector3(10, 100, 100);
		Assert.Null(tank.GetNerestVisibleEnemy(Units.Attackers));
		tank.Enemy = raider;
		tank.TryToAttackEnemy();
		// Even with the enemy set directly, TryToAttackEnemy creates no bullet while the wall
		// stands.
		Assert.Empty(Object.FindObjectsOfType<Bullet>());
		Object.Destroy(wall.gameObject);
		// One frame after the wall is destroyed, the raider is visible again.
		Host.Frame();
		Assert.Same(raider, tank.GetNerestVisibleEnemy(Units.Attackers));
	}

	[Fact]
	public void WeaponFiresItsRoundsWhenLoadedAndABulletEndsAfterFifteenSeconds()
	{
		Play.Load();
		Unit tank = Play.Buy("BuyTank").unit;
		Host.Wait(5);
		Vector3 at = tank.transform.position;
		Unit crusher = Play.Spawn(1, at.x - 150, at.z);
		crusher.GetComponent<NavMeshAgent>().enabled = false;
		Host.Wait(0.25f);
		// Within 0.25 seconds the crusher has three bullets in flight, and all are gone two
		// seconds later.
		Assert.Equal(3, Object.FindObjectsOfType<Bullet>().Count(b => b.Owner == crusher));
		Host.Wait(2);
		Assert.Empty(Object.FindObjectsOfType<Bullet>().Where(b => b.Owner == crusher));
		Assert.InRange(tank.Health, 269, 271);
		GameObject shell = tank.WeaponPrefabs[0].GetComponent<Weapon>().BulletPrefab;
		GameObject stray = (GameObject)Object.Instantiate(shell, new Vector3(500, 100, 150), Quaternion.identity);
		// The stray shell still renders at 14.9 seconds and has been destroyed by 15.3.
		Host.Wait(14.9f);
		Assert.True(stray.GetComponent<MeshRenderer>().enabled);
		Host.Wait(0.4f);
		Assert.True(stray == null);
		Unit first = Play.Spawn(0, at.x - 400, at.z), second = Play.Spawn(0, at.x - 400, at.z + 60);
		first.GetComponent<NavMeshAgent>().enabled = false;
		second.GetComponent<NavMeshAgent>().enabled = false;
		// Placed at the first raider's collider centre, the 25-damage shell hits on the next
		// frame: 60 minus 25 leaves 35.
		Bullet hit = ((GameObject)Object.Instantiate(shell, first.transform.position + first.ColliderCenter, Quaternion.identity)).GetComponent<Bullet>();
		hit.Owner = tank;
		hit.Damage = 25;
		Host.Frame();
		Assert.Equal(35, first.Health);
		// The second raider is moved onto the same bullet a frame later and stays at 60, so the
		// bullet is spent after one hit.
		second.transform.position = hit.transform.position;
		Host.Frame();
		Assert.Equal(60, second.Health);
	}
}
