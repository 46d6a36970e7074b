/*
 * Turns its object into an enemy spawner that counts toward the level's remaining enemies. Awake
 * starts two coroutines that both read the same Unit's health. Creation waits CreationStart
 * seconds, then spawns the prefab at a random spawn point every CreationFreq seconds. Act polls
 * every half second until health reaches zero, then runs Explode. Explode staggers four effect
 * bursts around the unit, hides Model after one second, shows BrokenModel when set, and wins the
 * level if a Boss component is attached.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AttackerFactory : MonoBehaviour {
	
	public GameObject Model;
	public GameObject BrokenModel;
	public GameObject AtackerPrefab;
	public float CreationFreq;
	public float CreationStart;
	public List<GameObject> SpawnPoints;

	private Unit unit;

	private float actionSpeed = 0.5f;

	void Awake()
	{
		unit = gameObject.GetComponent<Unit>();
		GameController.SpawnController.EnemiesRemain++;

		StartCoroutine(Act());
		StartCoroutine(Creation());
	}

	IEnumerator Act()
	{
		for(;;)
		{
			if(unit.Health <= 0)
			{
				StartCoroutine(Explode());
				break;
			}

			yield return new WaitForSeconds(actionSpeed);
		}
	}

	IEnumerator Creation()
	{
		yield return new WaitForSeconds(CreationStart);

		for(;;)
		{
			// Health is checked before each spawn, so a dead factory stops producing and the loop
			// exits instead of waiting again.
			if (unit.Health > 0)
			{
				GameController.SpawnController.CreateNewAtacker(AtackerPrefab, GameController.SpawnController.GetRandomSpawnPoint(SpawnPoints), false);
				yield return new WaitForSeconds(CreationFreq);
			}
			else break;
		}
	}

	IEnumerator DelayedExplosion(float delay, Vector3 position)
	{
		yield return new WaitForSeconds(delay);
		ParticleSystem explosion = GameController.FXController.CreateUnitExplosion(gameObject.transform.position);
		explosion.transform.SetParent(gameObject.transform);
		explosion.transform.localPosition = position;
	}

	IEnumerator Explode()
	{
		StartCoroutine(DelayedExplosion(0, new Vector3(0, unit.ColliderCenter.y * 3, 0)));
		StartCoroutine(DelayedExplosion(0.5f, new Vector3(-30, unit.ColliderCenter.y * 3, -50)));
		StartCoroutine(DelayedExplosion(0.25f, new Vector3(30, unit.ColliderCenter.y * 3, -30)));
		StartCoroutine(DelayedExplosion(0.75f, new Vector3(-30, unit.ColliderCenter.y * 3, -10)));


		yield return new WaitForSeconds(1);

		Model.SetActive(false);

		if(BrokenModel != null )
			BrokenModel.SetActive(true);

		if(gameObject.GetComponent<Boss>() != null)
			GameController.CommonLibrary.WinLevel();
	}
}
