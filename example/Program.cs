// The host's part: loads Level1, then plays typed commands from standard input, one a line, and after each
// prints what the player would see.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		Level1.Register();
		Application.LoadLevel("Level1");
		// One frame runs before the first print, so each awake script has had its Start.
		Host.Frame();
		Show();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0 && Play(words))
			{
				Show();
			}
		}
	}

	private static bool Play(string[] words)
	{
		// The switch key joins the command and its count of arguments, e.g. "click 100 200" gives
		// "click 2"; a word that isn't a number becomes NaN but still counts, so "key Space"
		// matches "key 1".
		float[] n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
		KeyCode key;
		switch (words[0] + " " + n.Length)
		{
			case "wait 1":
				Host.Wait(n[0]);
				return true;
			case "press 1":
				if (!Host.Press(words[1]))
				{
					Console.WriteLine("no active button " + words[1]);
				}
				return true;
			case "click 2":
				Host.Mouse(true, n[0], n[1]);
				Host.Frame();
				Host.Mouse(false, n[0], n[1]);
				Host.Frame();
				return true;
			case "drag 4":
				// Eleven pressed positions, i from 0 to 10, one frame each; e.g. drag 0 0 100 0
				// moves 10 pixels a frame, then the release frame makes twelve.
				for (int i = 0; i <= 10; i++)
				{
					Host.Mouse(true, n[0] + (n[2] - n[0]) * i / 10, n[1] + (n[3] - n[1]) * i / 10);
					Host.Frame();
				}
				Host.Mouse(false, n[2], n[3]);
				Host.Frame();
				return true;
			case "wheel 1":
				Host.Wheel(n[0]);
				Host.Frame();
				return true;
			case "key 1":
				// A name that isn't a KeyCode falls through to the unknown-command message.
				if (Enum.TryParse(words[1], out key))
				{
					Host.Key(key);
					Host.Frame();
					return true;
				}
				break;
		}
		Console.WriteLine("unknown command: " + string.Join(" ", words));
		return false;
	}

	private static void Show()
	{
		CommonLibrary common = GameController.CommonLibrary;
		// When no CommonLibrary is returned, only the level's name is printed.
		if (common == null)
		{
			Console.WriteLine(Application.loadedLevelName);
			return;
		}
		UIController ui = GameController.UIController;
		Console.WriteLine("time {0:F1}  metal {1}  timer {2}  conditions {3}", Time.timeSinceLevelLoad, common.Metal, ui.SurvivalTimer.text, ui.ConditionsPresenter.text.Replace("\n", " / "));
		var panels = new[] { ui.EndLevelPanel, ui.Factory, ui.BuildingsFactory, ui.Orders, ui.SettingsPanel, ui.CofirmationPanel };
		Console.WriteLine("open: " + string.Join(", ", panels.Where(p => p.activeSelf).Select(p => p.name)) + (ui.EndLevelPanel.activeSelf ? (common.LevelLost ? " (lost)" : " (won)") : ""));
		foreach (CreationInFactory entry in UnityEngine.Object.FindObjectsOfType<CreationInFactory>())
		{
			Console.WriteLine("  {0}: price {1}, attack {2}, defence {3}, speed {4}{5}", entry.gameObject.name, entry.PriceValue.text, entry.AttackValue.text,
				entry.DefenceValue.text, entry.SpeedValue.text, entry.GetComponent<Button>().interactable ? "" : " (not enough metal)");
		}
		foreach (Button button in ui.DefenderButtons)
		{
			Defender defender = button.GetComponent<DefenderButton>().Defender;
			Console.WriteLine("  {0}: {1}", button.gameObject.name, defender == null ? "empty" : defender.gameObject.name + ", " + defender.Order);
		}
		foreach (GameObject unit in GameController.AllUnits.Defenders.Concat(GameController.AllUnits.Attackers))
		{
			Console.WriteLine("  {0} {1} hp {2:F0} at {3}", GameController.AllUnits.Defenders.Contains(unit) ? "defender" : "attacker", unit.name, unit.GetComponent<Unit>().Health, OnScreen(unit));
		}
		foreach (BuildingPlace place in UnityEngine.Object.FindObjectsOfType<BuildingPlace>())
		{
			Console.WriteLine("  building place at " + OnScreen(place.gameObject));
		}
	}

	private static string OnScreen(GameObject obj)
	{
		// While the camera stays where Level1 puts it, a unit at x 500, z 150 prints as the
		// screen's center; the pixels match those Camera.ScreenPointToRay takes.
		Vector3 point = Camera.main.WorldToScreenPoint(obj.transform.position);
		return string.Format("{0:F0} {1:F0}", point.x, point.y);
	}
}
