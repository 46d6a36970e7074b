/*
 * Drives an attacking unit: on Awake it joins the attackers list and takes a destination, then
 * each quarter second it dies once out of health, picks the nearest visible defender when its
 * enemy is dead, attacks it, or else walks to the destination.
 */
using UnityEngine;
using System.Collections;

public class Attacker : MonoBehaviour {

	private const float actionSpeed = 0.25f;

	private Unit unit;
	private GameObject destPoint;

	void Awake()
	{
		unit = GetComponent<Unit>();
		GameController.AllUnits.AddAttacker(gameObject);
		destPoint = GameController.SpawnController.GetAttackerDestPoint();

		StartCoroutine(Act());
	}

	IEnumerator Act()
	{
		for(;;)
		{
			if(unit.Health <= 0)
			{
				GameController.AllUnits.RemoveAttacker(gameObject);
				GameController.SpawnController.EnemiesRemain--;
				// An enemy factory keeps its wreck
				unit.Die(GetComponent<AttackerFactory>() == null);
				break;
			}

			if(GameController.AllUnits.IsDead(unit.Enemy))
			{
				unit.Enemy = unit.GetNerestVisibleEnemy(GameController.AllUnits.Defenders);
			}

			if(!GameController.AllUnits.IsDead(unit.Enemy))
			{
				unit.TryToAttackEnemy();
			}
			else if(GetComponent<NavMeshAgent>() != null)
			{
				unit.GoTo(destPoint.transform.position, false);
			}

			yield return new WaitForSeconds(actionSpeed);
		}
	}
}
