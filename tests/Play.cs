using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: Level1 as the example builds it, and the player's input
/// </summary>
public static class Play
{
	/// <summary>
	/// Loads Level1 with fresh prefs and fixed randomness, after the given changes to its scene, and plays its first frame
	/// </summary>
	public static void Load(Action<CommonLibrary> change = null)
	{
		// Each test starts without saved progress, difficulty or volume.
		PlayerPrefs.DeleteAll();
		// A fixed seed makes the waves and music order repeat from run to run.
		UnityEngine.Random.seed = 1;
		Level1.Register();
		// The changes run inside the level's build, so they are in place before its first frame.
		Host.AddLevel("Level1", () =>
		{
			Level1.Build();
			if (change != null)
			{
				change(UnityEngine.Object.FindObjectOfType<CommonLibrary>());
			}
		});
		Application.LoadLevel("Level1");
		Host.Frame();
	}

	public static T Find<T>(string name) where T : Component
	{
		// Gives null when no object has the name, and the first found when several do.
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name);
	}

	/// <summary>
	/// A copy of an attacker's prefab (0 Raider, 1 Crusher) at the point
	/// </summary>
	public static Unit Spawn(int id, float x, float z)
	{
		GameObject prefab = GameController.SpawnController.AttackersPrefabs[id];
		// The unit faces +x.
		return ((GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.LookRotation(Vector3.right))).GetComponent<Unit>();
	}

	/// <summary>
	/// Buys a defender into the slot through the factory
	/// </summary>
	public static Defender Buy(string entry, string slot = "Slot1")
	{
		Host.Press(slot);
		Host.Press(entry);
		// Null when the purchase was refused.
		return Find<DefenderButton>(slot).Defender;
	}

	public static void Escape()
	{
		Host.Key(KeyCode.Escape);
		Host.Frame();
	}

	/// <summary>
	/// The finger goes down at one world point and up at another, a frame each
	/// </summary>
	public static void Touch(Vector3 down, Vector3 up)
	{
		// Both points are projected before the drag, because the camera moves while it runs.
		Vector3 from = Camera.main.WorldToScreenPoint(down), to = Camera.main.WorldToScreenPoint(up);
		Host.Mouse(true, from.x, from.y);
		Host.Frame();
		Host.Mouse(true, to.x, to.y);
		Host.Frame();
		Host.Mouse(false, to.x, to.y);
		Host.Frame();
	}

	/// <summary>
	/// What Debug.Log wrote while the action ran
	/// </summary>
	public static string Log(Action action)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		// Debug.Log writes to the console here, so swapping Console.Out captures it.
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			// The console is restored even when the action throws.
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
