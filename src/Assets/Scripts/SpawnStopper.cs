/*
 * Every half second, checks the listed units. Once the list is empty, or every entry is destroyed
 * or has no health left, it stops further attacker spawning and sets the remaining enemy count to
 * the attackers still in the scene. The loop then ends, so this happens at most once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SpawnStopper : MonoBehaviour
{
#region Fields

	private const float actionSpeed = 0.5f;	
	public List<Unit> SpawnStoppers;

#endregion

	#region Methods

	IEnumerator Act()
	{
		while(true)
		{
			if(SpawnStoppers.Count == 0 || SpawnStoppers.All(s => s == null || s.Health <= 0))
			{
				GameController.SpawnController.SpawnStop = true;
				GameController.SpawnController.EnemiesRemain = GameController.AllUnits.Attackers.Count;
				break;
			}
			yield return new WaitForSeconds(actionSpeed);
		}
	}

	private void Awake()
	{
		StartCoroutine(Act());
	}

#endregion
}
