// Stand-in for the Unity engine's static services: Time, Application, Screen, Input (set by the host for a frame),
// PlayerPrefs (in memory), Resources (the Resources folder copied beside the game), Debug, WaitForSeconds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese,
		English,
		Japanese,
		Russian,
		Spanish,
		Ukrainian,
	}

	public enum KeyCode
	{
		Escape = 27,
	}

	public static class Time
	{
		public static float timeScale = 1;

		public static float deltaTime { get; internal set; }

		public static float fixedDeltaTime
		{
			get { return Host.Step; }
		}

		internal static double clock;
		internal static double levelLoaded;

		public static float time
		{
			get { return (float)clock; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(clock - levelLoaded); }
		}
	}

	public static class Application
	{
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static int loadedLevel { get; internal set; }

		public static string loadedLevelName { get; internal set; }

		public static int levelCount
		{
			get { return Host.levels.Count; }
		}

		/// <summary>
		/// Destroys the scene and builds the level: at once, or at the end of the frame when called from a script
		/// </summary>
		public static void LoadLevel(string name)
		{
			Host.LoadLevel(name);
		}
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 96;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool pressed;
		internal static float wheel;

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && pressed;
		}

		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse ScrollWheel" ? wheel : 0;
		}
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static bool HasKey(string key)
		{
			return prefs.ContainsKey(key);
		}

		public static void DeleteAll()
		{
			prefs.Clear();
		}

		public static void SetInt(string key, int value)
		{
			prefs[key] = value;
		}

		public static int GetInt(string key)
		{
			object value;
			return prefs.TryGetValue(key, out value) && value is int ? (int)value : 0;
		}

		public static void SetFloat(string key, float value)
		{
			prefs[key] = value;
		}

		public static float GetFloat(string key, float defaultValue = 0)
		{
			object value;
			return prefs.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
		}

		public static string GetString(string key)
		{
			object value;
			return prefs.TryGetValue(key, out value) && value is string ? (string)value : string.Empty;
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>
		/// Reads a text file of that name, any extension, from the Resources folder beside the program
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
			return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) } as T;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
