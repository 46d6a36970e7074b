// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform, Behaviour, MonoBehaviour).
// Plain own code with the engine's rules that the game's scripts rely on: destroyed objects equal null,
// Instantiate copies a whole hierarchy, Destroy waits for the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			return Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return Alive(o);
		}

		public override bool Equals(object o)
		{
			// This compares references only, so a destroyed object's Equals(null) is false here,
			// unlike Unity, where Equals treats a destroyed object as equal to null just as ==
			// does.
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// This stub gives only the name, unlike Unity, which appends the type in parentheses,
			// as in "Name (UnityEngine.GameObject)".
			return name;
		}

		public static Object Instantiate(Object original)
		{
			Transform source = Owner(original).transform;
			return Instantiate(original, source.position, source.rotation);
		}

		/// <summary>
		/// Copies the object's whole hierarchy into the scene; references inside it point at the copies
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var copies = new Dictionary<Object, Object>();
			// The root of the copy keeps the original's name in this stub, unlike Unity, which
			// appends "(Clone)" to it.
			GameObject copy = Owner(original).Clone(copies);
			foreach (KeyValuePair<Object, Object> pair in copies)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, copies);
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Host.Activate(copy, true);
			return copies[original];
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			Host.Destroy(obj, t);
		}

		public static T[] FindObjectsOfType<T>() where T : Component
		{
			return Host.Active().SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed).ToArray();
		}

		public static T FindObjectOfType<T>() where T : Component
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		private static void CopyFields(Object source, Object copy, Dictionary<Object, Object> copies)
		{
			for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsPublic || type.Assembly == typeof(Object).Assembly)
					{
						field.SetValue(copy, CopyValue(field.GetValue(source), copies));
					}
				}
			}
		}

		private static object CopyValue(object value, Dictionary<Object, Object> copies)
		{
			Object copy;
			if (value is Object obj && copies.TryGetValue(obj, out copy))
			{
				return copy;
			}
			if (value is IList list && (value is Array || value.GetType().IsGenericType))
			{
				IList result = value is Array ? Array.CreateInstance(value.GetType().GetElementType(), list.Count) : (IList)Activator.CreateInstance(value.GetType());
				for (int i = 0; i < list.Count; i++)
				{
					if (value is Array)
					{
						result[i] = CopyValue(list[i], copies);
					}
					else
					{
						result.Add(CopyValue(list[i], copies));
					}
				}
				return result;
			}
			return value;
		}

		private static GameObject Owner(Object obj)
		{
			return obj as GameObject ?? ((Component)obj).gameObject;
		}

		private static bool Alive(Object o)
		{
			return !(o is null) && !o.destroyed;
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene = true;
		private bool active = true;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = (Transform)AddComponent(typeof(Transform));
			Host.scene.Add(this);
		}

		public Transform transform { get; private set; }

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, and null from
			// FindGameObjectWithTag, unlike Unity, which throws a UnityException for it.
			return Host.Active().Where(g => g.tag == tag).ToArray();
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault(c => !c.destroyed);
		}

		/// <summary>
		/// Adds a component; public List and array fields start empty, as the engine's serializer leaves them
		/// </summary>
		public T AddComponent<T>() where T : Component
		{
			// This stub sends nothing to the new component, unlike Unity, which runs its Awake and
			// OnEnable before AddComponent returns on an active object.
			return (T)AddComponent(typeof(T));
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
			{
				Host.Activate(this, value);
			}
		}

		/// <summary>
		/// The object and its children: all of them, or only those under active children
		/// </summary>
		internal IEnumerable<GameObject> Tree(bool all)
		{
			return new[] { this }.Concat(transform.children.Where(c => all || c.gameObject.active).SelectMany(c => c.gameObject.Tree(all)));
		}

		internal GameObject Clone(Dictionary<Object, Object> copies)
		{
			var copy = new GameObject(name) { tag = tag, active = active };
			copies[this] = copy;
			copies[transform] = copy.transform;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			foreach (Component component in components.Where(c => !(c is Transform) && !c.destroyed))
			{
				copies[component] = copy.AddComponent(component.GetType());
			}
			foreach (Transform child in transform.children)
			{
				child.gameObject.Clone(copies).transform.Link(copy.transform);
			}
			return copy;
		}

		private Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = field.FieldType;
				if (field.GetValue(component) == null && (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
				{
					field.SetValue(component, t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
				}
			}
			components.Add(component);
			return component;
		}
	}

	public class Component : Object
	{
		internal bool awakened;
		internal bool started;

		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public ParticleSystem particleSystem
		{
			get { return GetComponent<ParticleSystem>(); }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }

		public Vector3 position
		{
			get { return parent is null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent is null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		/// <summary>
		/// Moves the transform under a new parent, keeping its place in the world
		/// </summary>
		public void SetParent(Transform newParent)
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Link(newParent);
			position = worldPosition;
			rotation = worldRotation;
		}

		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
		}

		public void LookAt(Vector3 worldPosition)
		{
			if (worldPosition != position)
			{
				rotation = Quaternion.LookRotation(worldPosition - position);
			}
		}

		internal void Link(Transform newParent)
		{
			if (!(parent is null))
			{
				parent.children.Remove(this);
			}
			parent = newParent;
			if (!(newParent is null))
			{
				newParent.children.Add(this);
			}
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				bool changed = isEnabled != value;
				isEnabled = value;
				if (changed && awakened && gameObject.activeInHierarchy)
				{
					Host.Send(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// This stub returns nothing, unlike Unity, which returns a Coroutine handle.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Host.StartCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Host.StopCoroutine(routine);
		}
	}
}
