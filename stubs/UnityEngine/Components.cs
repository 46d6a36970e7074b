// Stand-in for the Unity engine's built-in components: colliders and Physics on axis-aligned boxes, NavMeshAgent
// moving straight at its speed and keeping apart from the other agents, the orthographic Camera, and audio,
// animation, particles and renderers as plain data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public Vector3 center;

		internal virtual Vector3 Extents
		{
			get { return Vector3.zero; }
		}

		internal Vector3 Min
		{
			get { return transform.position + center - Extents; }
		}

		internal Vector3 Max
		{
			get { return transform.position + center + Extents; }
		}

		internal bool Overlaps(Collider other)
		{
			for (int i = 0; i < 3; i++)
			{
				if (Min[i] >= other.Max[i] || other.Min[i] >= Max[i])
				{
					return false;
				}
			}
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size;

		internal override Vector3 Extents
		{
			get { return size / 2; }
		}
	}

	public class CapsuleCollider : Collider
	{
		public float height;
		public float radius;

		internal override Vector3 Extents
		{
			get { return new Vector3(radius, height / 2, radius); }
		}
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Cast(ray.origin, ray.direction, float.PositiveInfinity, out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			return Cast(start, (end - start).normalized, Vector3.Distance(start, end), out hitInfo);
		}

		/// <summary>
		/// The nearest collider on the way, leaving out those that hold the starting point
		/// </summary>
		private static bool Cast(Vector3 origin, Vector3 direction, float length, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = length;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				Vector3 min = collider.Min, max = collider.Max;
				float near = 0, far = nearest;
				bool inside = true;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					inside &= origin[i] > min[i] && origin[i] < max[i];
					if (direction[i] == 0)
					{
						far = origin[i] < min[i] || origin[i] > max[i] ? -1 : far;
						continue;
					}
					float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (!inside && near <= far)
				{
					nearest = near;
					hitInfo = new RaycastHit { collider = collider, point = origin + direction * near };
				}
			}
			return !(hitInfo.collider is null);
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public float radius = 0.5f;
		public int avoidancePriority = 50;
		private Vector3? target;
		private bool moving;

		public Vector3 velocity { get; private set; }

		public bool hasPath
		{
			get { return moving; }
		}

		public bool pathPending
		{
			get { return false; }
		}

		public Vector3 destination
		{
			get { return target ?? transform.position; }
		}

		/// <summary>
		/// The path is a straight line, so it ends at the destination
		/// </summary>
		public Vector3 pathEndPosition
		{
			get { return destination; }
		}

		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			moving = true;
			return true;
		}

		public void ResetPath()
		{
			target = null;
			moving = false;
			velocity = Vector3.zero;
		}

		/// <summary>
		/// A step straight to the destination on the ground, facing the way; stops inside the stopping distance
		/// </summary>
		internal void Move(float deltaTime)
		{
			Vector3 way = moving ? target.Value - transform.position : Vector3.zero;
			way.y = 0;
			float distance = way.magnitude;
			if (distance <= stoppingDistance)
			{
				moving = false;
				velocity = Vector3.zero;
				return;
			}
			velocity = way / distance * speed;
			transform.position += way / distance * Mathf.Clamp(speed * deltaTime, 0, distance);
			transform.rotation = Quaternion.LookRotation(way);
		}

		/// <summary>
		/// The avoidance after the agents' steps: pushes apart those closer than their two radii, until none are
		/// </summary>
		internal static void KeepApart(NavMeshAgent[] agents)
		{
			bool pushed = true;
			for (int pass = 0; pass < 50 && pushed; pass++)
			{
				pushed = false;
				for (int i = 0; i < agents.Length; i++)
				{
					for (int j = i + 1; j < agents.Length; j++)
					{
						pushed |= agents[i].KeepApart(agents[j]);
					}
				}
			}
		}

		/// <summary>
		/// Pushes two agents on the ground to their two radii apart: the one with the higher avoidancePriority value
		/// gives way, each half of it when the values are equal
		/// </summary>
		private bool KeepApart(NavMeshAgent other)
		{
			Vector3 apart = transform.position - other.transform.position;
			apart.y = 0;
			float overlap = radius + other.radius - apart.magnitude;
			if (overlap <= 0.001f)
			{
				return false;
			}
			Vector3 away = apart.normalized;
			away = away == Vector3.zero ? Vector3.forward : away;
			float share = avoidancePriority == other.avoidancePriority ? 0.5f : avoidancePriority > other.avoidancePriority ? 1 : 0;
			transform.position += away * overlap * share;
			other.transform.position -= away * overlap * (1 - share);
			return true;
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		/// <summary>
		/// The active camera tagged MainCamera
		/// </summary>
		public static Camera main
		{
			get
			{
				GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
				return camera is null ? null : camera.GetComponent<Camera>();
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float unitsPerPixel = 2 * orthographicSize / Screen.height;
			Vector3 origin = transform.position + transform.right * ((position.x - Screen.width / 2f) * unitsPerPixel)
				+ transform.up * ((position.y - Screen.height / 2f) * unitsPerPixel);
			return new Ray(origin, transform.forward);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 way = position - transform.position;
			float pixelsPerUnit = Screen.height / (2 * orthographicSize);
			return new Vector3(Screen.width / 2f + Vector3.Dot(way, transform.right) * pixelsPerUnit,
				Screen.height / 2f + Vector3.Dot(way, transform.up) * pixelsPerUnit, Vector3.Dot(way, transform.forward));
		}
	}

	public class Canvas : Behaviour
	{
	}

	public class RectTransform : Component
	{
		public Vector2 sizeDelta;
	}

	public class Sprite : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = new Color(1, 1, 1, 1);
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pan;
		private float playedAt = float.NegativeInfinity;

		/// <summary>
		/// True for the clip's length after Play
		/// </summary>
		public bool isPlaying
		{
			get { return clip != null && Time.time - playedAt < clip.length; }
		}

		public void Play()
		{
			playedAt = Time.time;
		}

		public void Stop()
		{
			playedAt = float.NegativeInfinity;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		private readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		private float playedAt = float.NegativeInfinity;

		/// <summary>
		/// True for the clip's length after Play
		/// </summary>
		public bool isPlaying
		{
			get { return clip != null && Time.time - playedAt < clip.length; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			clips[newName] = clip;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationClip clip;
			return clips.TryGetValue(name, out clip) ? clip : null;
		}

		public bool Play()
		{
			playedAt = Time.time;
			return clip != null;
		}
	}

	public class ParticleSystem : Component
	{
		public float duration;
		public float startLifetime;

		public void Play()
		{
		}
	}
}
