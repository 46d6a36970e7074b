// Stand-in for the Unity player loop: the scene, level loading, the fixed-step frame loop, messages and coroutines.
// The host's part (the example or a test) registers levels, loads one, marks prefabs, feeds input and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// Length of one frame in seconds
		/// </summary>
		public const float Step = 0.02f;

		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		private static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
		private static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
		private static bool building;
		private static bool inFrame;
		private static int frame;
		private static string pendingLevel;

		private class Routine
		{
			public MonoBehaviour Owner;
			public IEnumerator Body;
			public double Time;
			public int Frame;
		}

		/// <summary>
		/// Registers a level under its name (or replaces it): the builder creates its scene objects
		/// </summary>
		public static void AddLevel(string name, Action build)
		{
			levels.RemoveAll(l => l.Key == name);
			levels.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>
		/// Takes the object and its children out of the scene: a prefab is never awakened, updated or found
		/// </summary>
		public static GameObject Prefab(GameObject obj)
		{
			foreach (GameObject item in obj.Tree(true))
			{
				item.inScene = false;
				scene.Remove(item);
			}
			return obj;
		}

		public static void Mouse(bool pressed, float x, float y)
		{
			Input.pressed = pressed;
			Input.mousePosition = new Vector3(x, y, 0);
		}

		public static void Key(KeyCode key)
		{
			Input.keysDown.Add(key);
		}

		public static void Wheel(float delta)
		{
			Input.wheel = delta;
		}

		/// <summary>
		/// A UI click on the active, interactable button of that name
		/// </summary>
		public static bool Press(string buttonName)
		{
			Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == buttonName && b.enabled && b.interactable);
			if (button is null)
			{
				return false;
			}
			button.onClick.Invoke();
			return true;
		}

		public static void Wait(float seconds)
		{
			for (int i = (int)Math.Round(seconds / Step); i > 0; i--)
			{
				Frame();
			}
		}

		/// <summary>
		/// One frame: Start, FixedUpdate with agents and triggers while time runs, Update, coroutines, destruction
		/// </summary>
		public static void Frame()
		{
			inFrame = true;
			frame++;
			Time.deltaTime = Step * Time.timeScale;
			Time.clock += Time.deltaTime;
			foreach (MonoBehaviour behaviour in Running().Where(b => !b.started))
			{
				behaviour.started = true;
				Send(behaviour, "Start");
			}
			if (Time.timeScale > 0)
			{
				// Each frame runs exactly one FixedUpdate with the same step as Update, unlike
				// Unity, which runs none or several per frame to keep its fixed timestep.
				foreach (MonoBehaviour behaviour in Running())
				{
					Send(behaviour, "FixedUpdate");
				}
				NavMeshAgent[] agents = Object.FindObjectsOfType<NavMeshAgent>().Where(a => a.enabled).ToArray();
				foreach (NavMeshAgent agent in agents)
				{
					agent.Move(Time.deltaTime);
				}
				NavMeshAgent.KeepApart(agents);
				Triggers();
			}
			foreach (MonoBehaviour behaviour in Running())
			{
				Send(behaviour, "Update");
			}
			foreach (Routine routine in routines.ToArray().Where(r => r.Frame < frame && r.Time <= Time.clock))
			{
				Resume(routine);
			}
			for (List<Object> due; (due = doomed.Where(d => d.Value <= Time.clock).Select(d => d.Key).ToList()).Count > 0;)
			{
				doomed.RemoveAll(d => due.Contains(d.Key));
				foreach (Object obj in due)
				{
					Kill(obj);
				}
			}
			Input.keysDown.Clear();
			Input.wheel = 0;
			inFrame = false;
			if (pendingLevel != null)
			{
				LoadPending();
			}
		}

		internal static void LoadLevel(string name)
		{
			pendingLevel = name;
			if (!inFrame)
			{
				LoadPending();
			}
		}

		internal static IEnumerable<GameObject> Active()
		{
			return scene.Where(g => g.activeInHierarchy);
		}

		/// <summary>
		/// The object's hierarchy became active or inactive: Awake and OnEnable, or OnDisable
		/// </summary>
		internal static void Activate(GameObject obj, bool active)
		{
			if (building || !obj.inScene || obj.activeInHierarchy != active)
			{
				return;
			}
			foreach (GameObject item in obj.Tree(false))
			{
				foreach (Component component in item.components.ToArray())
				{
					if (active)
					{
						Wake(component);
					}
					else if (component is Behaviour behaviour && behaviour.enabled)
					{
						Send(component, "OnDisable");
					}
				}
			}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (!(obj is null))
			{
				doomed.Add(new KeyValuePair<Object, double>(obj, Time.clock + delay));
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var routine = new Routine { Owner = owner, Body = body };
			routines.Add(routine);
			Resume(routine);
		}

		internal static void StopCoroutine(IEnumerator body)
		{
			routines.RemoveAll(r => r.Body == body);
		}

		/// <summary>
		/// Calls a script's message (private ones too); an exception is written out and the game goes on, as in the engine
		/// </summary>
		internal static void Send(Component component, string message, object argument = null)
		{
			MethodInfo method;
			var key = Tuple.Create(component.GetType(), message);
			if (!methods.TryGetValue(key, out method))
			{
				methods[key] = method = component is MonoBehaviour ? component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			}
			try
			{
				method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { argument });
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
		}

		private static void LoadPending()
		{
			int index = levels.FindIndex(l => l.Key == pendingLevel);
			pendingLevel = null;
			foreach (GameObject obj in scene.Where(g => g.transform.parent is null).ToArray())
			{
				Kill(obj);
			}
			routines.Clear();
			doomed.Clear();
			touching.Clear();
			Application.loadedLevel = index;
			Application.loadedLevelName = levels[index].Key;
			Time.levelLoaded = Time.clock;
			building = true;
			levels[index].Value();
			building = false;
			foreach (Component component in scene.ToArray().SelectMany(g => g.components.ToArray()).ToArray())
			{
				Wake(component);
			}
		}

		private static IEnumerable<MonoBehaviour> Running()
		{
			return scene.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>()
				.Where(b => b.enabled && b.awakened && !b.destroyed && b.gameObject.activeInHierarchy);
		}

		private static void Wake(Component component)
		{
			if (component.destroyed || !component.gameObject.activeInHierarchy)
			{
				return;
			}
			if (!component.awakened)
			{
				component.awakened = true;
				Send(component, "Awake");
			}
			if (component is Behaviour behaviour && behaviour.enabled && !component.destroyed && component.gameObject.activeInHierarchy)
			{
				Send(component, "OnEnable");
			}
		}

		private static void Resume(Routine routine)
		{
			if (!routines.Contains(routine) || routine.Owner.destroyed || !routine.Owner.gameObject.activeInHierarchy)
			{
				routines.Remove(routine);
				return;
			}
			try
			{
				if (!routine.Body.MoveNext())
				{
					routines.Remove(routine);
					return;
				}
			}
			catch (Exception e)
			{
				Debug.Log(e);
				routines.Remove(routine);
				return;
			}
			// Only WaitForSeconds delays a coroutine here; any other yielded value, a nested
			// coroutine included, resumes it next frame, unlike Unity, which waits for a nested
			// coroutine to finish.
			var wait = routine.Body.Current as WaitForSeconds;
			routine.Time = Time.clock + (wait == null ? 0 : wait.seconds);
			routine.Frame = frame;
		}

		/// <summary>
		/// Destroys now: OnDisable and OnDestroy, children too
		/// </summary>
		private static void Kill(Object obj)
		{
			var gameObject = obj as GameObject;
			if (obj.destroyed)
			{
				return;
			}
			if (gameObject is null)
			{
				var component = (Component)obj;
				KillComponent(component, component.gameObject.activeInHierarchy);
				component.gameObject.components.Remove(component);
				return;
			}
			foreach (Transform child in gameObject.transform.children.ToArray())
			{
				Kill(child.gameObject);
			}
			bool active = gameObject.activeInHierarchy;
			foreach (Component component in gameObject.components)
			{
				KillComponent(component, active);
			}
			gameObject.destroyed = true;
			gameObject.transform.Link(null);
			scene.Remove(gameObject);
		}

		private static void KillComponent(Component component, bool active)
		{
			if (component.awakened && active && component is Behaviour behaviour && behaviour.enabled)
			{
				Send(component, "OnDisable");
			}
			if (component.awakened)
			{
				Send(component, "OnDestroy");
			}
			component.destroyed = true;
		}

		/// <summary>
		/// Overlaps that begin in this step send OnTriggerEnter to both sides
		/// </summary>
		private static void Triggers()
		{
			// Any two overlapping colliders get OnTriggerEnter here, with no trigger flag or
			// Rigidbody needed as in Unity, and OnTriggerStay and OnTriggerExit are never sent.
			Collider[] colliders = Object.FindObjectsOfType<Collider>();
			var now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < colliders.Length; i++)
			{
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (!a.Overlaps(b) || !now.Add(Tuple.Create(a, b)) || touching.Contains(Tuple.Create(a, b)))
					{
						continue;
					}
					foreach (Component component in a.gameObject.components.ToArray())
					{
						Send(component, "OnTriggerEnter", b);
					}
					foreach (Component component in b.gameObject.components.ToArray())
					{
						Send(component, "OnTriggerEnter", a);
					}
				}
			}
			touching = now;
		}
	}
}
