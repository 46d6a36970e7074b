/*
 * Runs the current scene's attacker waves from the "SpawnWaves" XML resource and hands out spawn
 * and destination points gathered by tag. Awake collects the points, reads the element named after
 * the loaded scene and starts one coroutine per wave, so all waves run in parallel. Each wave adds
 * its finite unit counts to EnemiesRemain before its start delay, so the count includes enemies
 * not yet spawned. Spawning halts once SpawnStop is set. New defenders appear at a random defender
 * spawn point and are linked to their UI button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public class SpawnController : MonoBehaviour
{
#region Fields

	public GameObject[] AttackersPrefabs;
	public bool SpawnStop;

	private int enemiesRemain;
	private List<GameObject> AttackersSpawnPoints;
	private List<GameObject> AmbushSpawnPoints;
	private List<GameObject> AttackersDestPoints;
	private List<GameObject> DefendersSpawnPoints;
	private List<GameObject> DefendersDestPoints;
	private int wavesInProcess = -1;

#endregion

#region Properties

	public int EnemiesRemain 
	{
		get
		{
			return enemiesRemain;
		}
		set
		{
			// Setting the count also refreshes the on-screen counter when the level is won by
			// destroying enemies.
			enemiesRemain = value;
			if(GameController.CommonLibrary.WinCondition == Enums.WinConditions.DestroyEnemies)
			{
				GameController.UIController.SurvivalTimer.text = GameController.SpawnController.EnemiesRemain.ToString();
			}
		}
	}

#endregion

#region Methods

	public bool HaveAttackers()
	{
		return enemiesRemain > 0 || GameController.AllUnits.Attackers.Count > 0;
	}

	public GameObject GetAttackerSpawnPoint(bool ambush)
	{
		return ambush ? GetRandomSpawnPoint(AmbushSpawnPoints) : GetRandomSpawnPoint(AttackersSpawnPoints);
	}

	public GameObject GetAttackerDestPoint()
	{
		return GetRandomSpawnPoint(AttackersDestPoints);
	}

	public GameObject GetDefenderRandomSpawnPoint()
	{
		return GetRandomSpawnPoint(DefendersSpawnPoints);
	}

	public GameObject GetDefenderNearestSpawnPoint(GameObject defender)
	{
		return GameController.CommonLibrary.GetNearestObject(defender, DefendersSpawnPoints);
	}

	public GameObject GetDefenderDestPoint(GameObject defender)
	{
		return GameController.CommonLibrary.GetNearestObject(defender, DefendersDestPoints);
	}

	public GameObject GetRandomSpawnPoint(List<GameObject> points)
	{
		// The integer overload of Random.Range excludes the upper bound, so the index runs from 0
		// to Count-1; an empty list throws.
		return points[UnityEngine.Random.Range(0, points.Count())];
	}

	public void CreateNewAtacker(GameObject atackerPrefab, GameObject spawnPoint, bool AlreadyCounted)
	{
		Instantiate(atackerPrefab, spawnPoint.transform.position, spawnPoint.transform.rotation);
		// Waves count their enemies in advance and pass true; a caller passing false adds the new
		// attacker to EnemiesRemain here.
		if(!AlreadyCounted)
		{
			EnemiesRemain++;
		}
	}

	public GameObject CreateNewDefender(GameObject defenderPrefab, DefenderButton button)
	{
		GameObject spawnPoint = GetDefenderRandomSpawnPoint();
		var defender = (GameObject)Instantiate(defenderPrefab, spawnPoint.transform.position, spawnPoint.transform.rotation);
		defender.GetComponent<Defender>().Button = button;

		return defender;
	}

	private IEnumerator SpawnWave(XElement wave)
	{
		wavesInProcess++;
		int unitCounter = 0;
		foreach(XElement unit in wave.Elements())
		{
			// Infinite groups add nothing because they have no total. For example, groups of "5"
			// and "infinity" add 5.
			EnemiesRemain += unit.Attribute("count").Value == "infinity" ? 0 : int.Parse(unit.Attribute("count").Value);
		}
		// startingSecond is measured from Awake, since every wave coroutine starts there at the
		// same time.
		yield return new WaitForSeconds(int.Parse(wave.Attribute("startingSecond").Value));
		foreach(XElement unit in wave.Elements())
		{
			var unitIds = unit.Attribute("id").Value.Split(',');
			int delayBetweenUnits = int.Parse(unit.Attribute("delay").Value);
			bool infinity = unit.Attribute("count").Value == "infinity";
			int unitsInWave = infinity ? 0 : int.Parse(unit.Attribute("count").Value);
			bool ambush = unit.Attribute("ambush") != null && unit.Attribute("ambush").Value == "1";
			int acceleration = unit.Attribute("acceleration") != null ? int.Parse(unit.Attribute("acceleration").Value) : 0;
			int mindelay = unit.Attribute("mindelay") != null ? int.Parse(unit.Attribute("mindelay").Value) : 2;
			unitCounter = 0;
			while(!SpawnStop && ( infinity || unitCounter < unitsInWave))
			{
				// id holds comma-separated AttackersPrefabs indices, and one is picked at random
				// for each spawn, so "0,2" yields prefab 0 or 2.
				int id = int.Parse(unitIds[UnityEngine.Random.Range(0, unitIds.Count())]);
				CreateNewAtacker(AttackersPrefabs[id], GetAttackerSpawnPoint(ambush), true);
				yield return new WaitForSeconds(delayBetweenUnits);
				// acceleration is a percentage cut of the delay after each spawn, in integer
				// arithmetic, with a floor of mindelay (default 2). For example, 10 at 20% goes
				// 10, 8, 7, 6, 5, 4 and then stays at 4, because 4*20/100 truncates to 0.
				delayBetweenUnits -= delayBetweenUnits * acceleration / 100;
				if(delayBetweenUnits < mindelay)
				{
					delayBetweenUnits = mindelay;
				}
				// Infinite groups never advance the counter, so they run until SpawnStop is set,
				// and later groups in the same wave do not start before that.
				if(!infinity)
				{
					unitCounter++;
				}
			}
		}
		wavesInProcess--;
	}

#endregion

	private void Awake()
	{
		AttackersSpawnPoints = GameObject.FindGameObjectsWithTag("AttackersSpawnPoint").ToList();
		AttackersDestPoints = GameObject.FindGameObjectsWithTag("AttackersDestPoint").ToList();
		AmbushSpawnPoints = GameObject.FindGameObjectsWithTag("AmbushSpawnPoint").ToList();
		DefendersSpawnPoints = GameObject.FindGameObjectsWithTag("DefendersSpawnPoint").ToList();
		DefendersDestPoints = GameObject.FindGameObjectsWithTag("DefendersDestPoint").ToList();

		TextAsset XMLAssets = Resources.Load<TextAsset>("SpawnWaves");
		var level = (XElement)XDocument.Parse(XMLAssets.text).FirstNode;
		// Each scene's waves sit under a child element named after the loaded scene.
		XElement spawnWaves = level.Element(Application.loadedLevelName);
		Resources.UnloadAsset(XMLAssets);

		wavesInProcess = 0;
		foreach(XElement wave in spawnWaves.Elements())
		{
			StartCoroutine(SpawnWave(wave));
		}
	}
}
