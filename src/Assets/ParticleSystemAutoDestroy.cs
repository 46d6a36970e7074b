/*
 * Destroys its object once the particle system's duration elapses.
 */
using UnityEngine;

public class ParticleSystemAutoDestroy : MonoBehaviour {
	
	void Awake ()
	{
		Destroy(gameObject, particleSystem.duration);
	}
}
