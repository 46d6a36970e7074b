// The host's part: the game's levels, with Level1 built in code the way its scene file would hold it.
// Blank placeholders stand for the art and the sound.
using Enums;
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Level1
{
	/// <summary>
	/// Registers the empty main menu (level 0) and Level1 (level 1)
	/// </summary>
	public static void Register()
	{
		Host.AddLevel("MainMenu", () => { });
		Host.AddLevel("Level1", Build);
	}

	public static void Build()
	{
		// The controller carries the level-wide scripts; its fields are set while Host's building
		// flag is on, so every value below is in place before any of these components gets Awake,
		// which Host sends only after the builder returns.
		GameObject controller = Make("GameController", Vector3.zero);
		controller.tag = "GameController";
		var common = controller.AddComponent<CommonLibrary>();
		var spawn = controller.AddComponent<SpawnController>();
		controller.AddComponent<AllUnits>();
		var fx = controller.AddComponent<FXController>();
		var input = controller.AddComponent<InputAndCamera>();
		controller.AddComponent<AudioSource>();
		common.MetalOnStart = 300;
		common.MetalGettingSpeed = 4;
		common.WinCondition = WinConditions.Survive;
		common.SurvivalTimeLeft = 150;
		// AttackersBorder lies at x 0 and BorderOfBase at x 1000, with LowBorder at z 0 and
		// TopBorder at z 300; the attackers' spawn points at x -40 lie left of the first and the
		// defenders' at x 1080 right of the second.
		common.AttackersBorder = Make("AttackersBorder", new Vector3(0, 0, 150));
		common.BorderOfBase = Make("BorderOfBase", new Vector3(1000, 0, 150));
		common.LowBorder = Make("LowBorder", new Vector3(500, 0, 0));
		common.TopBorder = Make("TopBorder", new Vector3(500, 0, 300));
		input.MouseWheelSpeed = 20;
		input.CameraInertionSpeed = 10;
		fx.SoundDistanceCorrection = 500;
		fx.MusicTracks = new[] { Clip("Track1", 90), Clip("Track2", 120) };
		// Both explosions get a sound and the waypoint none; each returned ParticleSystem sits on
		// a prefab, so it is never woken itself.
		fx.UnitExplosion = Effect("UnitExplosion", 2, true);
		fx.MissileExplosion = Effect("MissileExplosion", 1, true);
		fx.Waypoint = Effect("Waypoint", 1, false);
		fx.Waypoint.transform.position = new Vector3(0, 1, 0);

		GameObject camera = Make("Main Camera", new Vector3(500, 500, 150));
		camera.tag = "MainCamera";
		// Euler(90, 0, 0) points the camera straight down, with screen right along +x and screen
		// up along +z; orthographicSize 150 is half the view's height, so the view spans z 0 to
		// 300 around the camera's z 150, and one pixel is 300 / Screen.height units.
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		camera.AddComponent<Camera>().orthographicSize = 150;
		// The box spans x -200 to 1200, y -10 to 0 and z -200 to 500: center -5 with height 10
		// puts its top face at y 0, where the points, units and building place stand and where a
		// ray cast straight down meets it.
		var ground = Make("Ground", new Vector3(500, 0, 150)).AddComponent<BoxCollider>();
		ground.size = new Vector3(1400, 10, 700);
		ground.center = new Vector3(0, -5, 0);

		// Point gives each spot a tag equal to its name, so both attacker spawn points share the
		// AttackersSpawnPoint tag.
		Point("AttackersSpawnPoint", -40, 80);
		Point("AttackersSpawnPoint", -40, 220);
		Point("AmbushSpawnPoint", 400, 290);
		Point("AttackersDestPoint", 1050, 150);
		Point("DefendersSpawnPoint", 1080, 100);
		Point("DefendersSpawnPoint", 1080, 200);
		Point("DefendersDestPoint", 850, 90);
		Point("DefendersDestPoint", 850, 210);
		Point("Invisible", 900, 40);
		Point("BuildingPlaceHelper", 760, 250);
		GameObject place = Make("BuildingPlace", new Vector3(760, 0, 230));
		// The 40 by 40 box is raised by half its 2-unit height, so it covers x 740 to 780, z 210
		// to 250 and y 0 to 2, resting on the ground.
		var placeCollider = place.AddComponent<BoxCollider>();
		placeCollider.size = new Vector3(40, 2, 40);
		placeCollider.center = new Vector3(0, 1, 0);
		var placeAnimation = place.AddComponent<Animation>();
		placeAnimation.AddClip(new AnimationClip { name = "Open", length = 1 }, "Open");
		placeAnimation.AddClip(new AnimationClip { name = "Close", length = 1 }, "Close");
		place.AddComponent<BuildingPlace>();

		// Prefabs
		GameObject shell = Make("Shell", Vector3.zero);
		var bullet = shell.AddComponent<Bullet>();
		bullet.Speed = 400;
		bullet.LifeAfterHit = 0.2f;
		bullet.Explosion = fx.MissileExplosion;
		shell.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		shell.AddComponent<MeshRenderer>();
		Host.Prefab(shell);
		// One cannon prefab is shared, so the tank and the turret list the same object among their
		// weapons.
		GameObject cannon = Weapon("Cannon", 25, 200, 1.5f, 1, shell);
		GameObject wreck = Host.Prefab(Make("Wreck", Vector3.zero));
		wreck.AddComponent<Metal>().LifeTime = 90;
		GameObject track = Host.Prefab(Make("Track", Vector3.zero));
		track.AddComponent<SpriteRenderer>();
		var trackFade = track.AddComponent<Track>();
		trackFade.DestroyTime = 3;
		trackFade.FadeSpeed = 0.3f;

		GameObject raider = Soldier("Raider", UnitTypes.Ground, 60, 40, 200, 16, wreck, Weapon("Gun", 8, 150, 1, 1, shell));
		// Agent has to follow Soldier, since it copies the radius of the CapsuleCollider that
		// Soldier adds; it returns the same object, so the Attacker is added in the same line.
		Agent(raider, 50, 10).AddComponent<Attacker>();
		GameObject crusher = Soldier("Crusher", UnitTypes.Ground, 150, 80, 220, 22, wreck, Weapon("Rockets", 10, 180, 3, 3, shell));
		Agent(crusher, 35, 10).AddComponent<Attacker>();
		spawn.AttackersPrefabs = new[] { raider, crusher };

		GameObject tank = Soldier("Tank", UnitTypes.Defender, 300, 150, 250, 20, wreck, cannon);
		tank.GetComponent<Unit>().Track = track;
		Radar(Agent(tank, 50, 10), 500, 3);
		// The first order after the object is OrderAfterMovement and the rest are PossibleOrders,
		// so the tank starts in Normal, can take Normal, Guard, Move and Disassemble, and gets
		// Guard after a move.
		Defender(tank, Orders.Guard, Orders.Normal, Orders.Guard, Orders.Move, Orders.Disassemble);
		GameObject harvester = Soldier("Harvester", UnitTypes.Defender, 150, 100, 200, 18, wreck);
		Radar(Agent(harvester, 40, 25), 600, 1);
		Defender(harvester, Orders.Collect, Orders.Collect, Orders.Move, Orders.Disassemble);
		var collector = harvester.AddComponent<Harvester>();
		collector.Angle = 60;
		collector.CollectSpeed = 20;
		collector.ParticlesPrefab = Host.Prefab(Make("Collecting", Vector3.zero));
		collector.ParticlesPrefab.AddComponent<ParticleSystem>();
		// The turret gets no Agent, and Normal is both its only possible order and its order after
		// movement.
		GameObject turret = Soldier("Turret", UnitTypes.Building, 400, 120, 300, 30, wreck, cannon);
		Defender(turret, Orders.Normal, Orders.Normal);
		turret.AddComponent<ParticleSystem>();

		// Canvas
		GameObject canvas = Make("Canvas", Vector3.zero);
		canvas.AddComponent<Canvas>();
		canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		var ui = canvas.AddComponent<UIController>();
		ui.SurvivalTimer = Label("SurvivalTimer", canvas);
		ui.ConditionsPresenter = Label("Conditions", canvas);
		// Panel leaves each panel inactive, and Host wakes only components of active objects once
		// building ends, so the scripts on these panels are not woken when the level loads.
		ui.EndLevelPanel = Panel("EndLevelPanel", canvas);
		ui.Factory = Panel("Factory", canvas);
		ui.Factory.AddComponent<Factory>();
		Entry("BuyTank", ui.Factory, tank);
		Entry("BuyHarvester", ui.Factory, harvester);
		ui.BuildingsFactory = Panel("BuildingsFactory", canvas);
		ui.BuildingsFactory.AddComponent<Factory>();
		Entry("BuildTurret", ui.BuildingsFactory, turret);
		ui.Orders = Panel("Orders", canvas);
		var orders = ui.Orders.AddComponent<OrdersPanel>();
		// One button per value of Orders, e.g. OrderGuard; the foreach variable is fresh on each
		// pass, so each listener sends its own order, and OrdersPanel.SetOrder drops an order the
		// defender cannot take, as every one but Normal for a turret.
		foreach (Orders order in Enum.GetValues(typeof(Orders)))
		{
			ui.OrdersSprites.Add(new OrderIcons(order, new Sprite { name = order.ToString() }));
			UIButton("Order" + order, ui.Orders).onClick.AddListener(() => orders.SetOrder((int)order));
		}
		ui.SettingsPanel = Panel("SettingsPanel", canvas);
		GameObject confirmation = ui.CofirmationPanel = Panel("ConfirmationPanel", canvas);
		confirmation.AddComponent<Confirmation>();
		UIButton("Exit", ui.SettingsPanel).onClick.AddListener(() => confirmation.SetActive(true));
		// Slot1 to Slot3 sit directly on the canvas, so unlike the panels they are active from the
		// start; the Image that UIButton adds is what DefenderButton sets sprites on.
		for (int i = 1; i <= 3; i++)
		{
			Button button = UIButton("Slot" + i, canvas);
			var slot = button.gameObject.AddComponent<DefenderButton>();
			slot.OrderImage = Make("OrderImage", Vector3.zero, button.gameObject).AddComponent<Image>();
			slot.CollectedMetalText = Label("CollectedMetal", button.gameObject);
			slot.MovementSprite = new Sprite { name = "Movement" };
			button.onClick.AddListener(slot.OnClick);
			ui.DefenderButtons.Add(button);
		}
	}

	private static GameObject Make(string name, Vector3 position, GameObject parent = null)
	{
		var obj = new GameObject(name);
		obj.transform.position = position;
		if (parent != null)
		{
			obj.transform.SetParent(parent.transform);
		}
		return obj;
	}

	private static void Point(string tag, float x, float z)
	{
		Make(tag, new Vector3(x, 0, z)).tag = tag;
	}

	private static AudioClip Clip(string name, float length)
	{
		// A clip holds only a name and a length, and AudioSource.isPlaying here counts from that
		// length, e.g. 90 seconds for Track1.
		return new AudioClip { name = name, length = length };
	}

	private static ParticleSystem Effect(string name, float duration, bool sound)
	{
		GameObject obj = Host.Prefab(Make(name, Vector3.zero));
		ParticleSystem particles = obj.AddComponent<ParticleSystem>();
		particles.duration = duration;
		if (sound)
		{
			obj.AddComponent<AudioSource>().clip = Clip(name, duration);
			obj.AddComponent<AudioForParticles>();
		}
		obj.AddComponent<ParticleSystemAutoDestroy>();
		return particles;
	}

	private static GameObject Weapon(string name, float strength, int radius, float reloadRate, int rounds, GameObject bullet)
	{
		GameObject obj = Host.Prefab(Make(name, Vector3.zero));
		var weapon = obj.AddComponent<Weapon>();
		weapon.Angle = 30;
		weapon.Strength = strength;
		weapon.Radius = radius;
		weapon.ReloadRate = reloadRate;
		weapon.Rounds = rounds;
		weapon.BulletPrefab = bullet;
		weapon.ShootingSound = Clip(name, 0.5f);
		obj.AddComponent<AudioSource>();
		return obj;
	}

	/// <summary>
	/// A unit's prefab: the Unit first, as its Awake readies what the other scripts use
	/// </summary>
	private static GameObject Soldier(string name, UnitTypes type, float health, int metal, int visibility, float height, GameObject wreck, params GameObject[] weapons)
	{
		GameObject obj = Make(name, Vector3.zero);
		var unit = obj.AddComponent<Unit>();
		unit.UnitType = type;
		unit.MaxHealth = health;
		unit.Metal = metal;
		unit.VisibilityRadius = visibility;
		unit.VisibleOnRadar = true;
		unit.BrokenPrefab = wreck;
		unit.WeaponPrefabs.AddRange(weapons);
		// The gun point sits at three quarters of the height, e.g. y 12 for the 16-high raider.
		unit.GunPosition = Make("GunPosition", new Vector3(0, height * 0.75f, 0), obj);
		var capsule = obj.AddComponent<CapsuleCollider>();
		capsule.height = height;
		// Radius is half the height and the center half the height up, so the collider stands on y
		// 0; its box extents come out as a cube, e.g. 16 on each side for the raider.
		capsule.radius = height / 2;
		capsule.center = new Vector3(0, height / 2, 0);
		// Prefab runs last, after the GunPosition child exists, so the child leaves the scene
		// together with the unit.
		return Host.Prefab(obj);
	}

	private static GameObject Agent(GameObject obj, float speed, float stoppingDistance)
	{
		var agent = obj.AddComponent<NavMeshAgent>();
		agent.speed = speed;
		agent.stoppingDistance = stoppingDistance;
		agent.radius = obj.GetComponent<CapsuleCollider>().radius;
		return obj;
	}

	private static void Radar(GameObject obj, int radius, int latency)
	{
		var radar = obj.AddComponent<Radar>();
		radar.Radius = radius;
		radar.Latency = latency;
	}

	private static void Defender(GameObject obj, Orders orderAfterMovement, params Orders[] possibleOrders)
	{
		var defender = obj.AddComponent<Defender>();
		defender.AvatarSprite = new Sprite { name = obj.name };
		defender.PossibleOrders.AddRange(possibleOrders);
		// The first possible order becomes the starting one, so at least one must be passed or the
		// index throws.
		defender.StartingOrder = possibleOrders[0];
		defender.OrderAfterMovement = orderAfterMovement;
		defender.GuardedRadius = 100;
	}

	private static Text Label(string name, GameObject parent)
	{
		return Make(name, Vector3.zero, parent).AddComponent<Text>();
	}

	private static GameObject Panel(string name, GameObject parent)
	{
		GameObject panel = Make(name, Vector3.zero, parent);
		panel.SetActive(false);
		return panel;
	}

	private static Button UIButton(string name, GameObject parent)
	{
		GameObject obj = Make(name, Vector3.zero, parent);
		obj.AddComponent<Image>();
		return obj.AddComponent<Button>();
	}

	/// <summary>
	/// A factory's entry: buys the prefab when clicked
	/// </summary>
	private static void Entry(string name, GameObject factory, GameObject prefab)
	{
		Button button = UIButton(name, factory);
		var entry = button.gameObject.AddComponent<CreationInFactory>();
		entry.DefenderPrefab = prefab;
		entry.DefenderAvatar = Make("Avatar", Vector3.zero, button.gameObject).AddComponent<Image>();
		entry.PriceValue = Label("Price", button.gameObject);
		entry.AttackValue = Label("Attack", button.gameObject);
		entry.DefenceValue = Label("Defence", button.gameObject);
		entry.SpeedValue = Label("Speed", button.gameObject);
		button.onClick.AddListener(entry.OnClick);
	}
}
