/*
 * Finds a target among given objects, with a cooldown. A search runs only after recharge counts
 * down from Latency seconds, and every search, found or not, restarts it. Candidates on the field
 * within Radius are tried nearest first; units count only if visible on radar. Each is picked with
 * probability one minus distance over radius, so 0.75 at a quarter radius. The result may be null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Radar : MonoBehaviour {

  public int Radius;
	public int Latency;

	private float recharge = 0;

	public bool Charged
	{
		get
		{
			return recharge <= 0;
		}
		private set
		{
		}
	}

	public GameObject SearchObject(IEnumerable<GameObject> SearchedObjects)
  {
    if (!Charged) return null;

    recharge = Latency;

		IOrderedEnumerable<GameObject> objects = SearchedObjects
			.Where(a => (a.GetComponent<Unit>() == null || a.GetComponent<Unit>().VisibleOnRadar) 
							&& GameController.CommonLibrary.IsObjectOnField(a)
							&& Vector3.Distance(transform.position, a.transform.position) < Radius)
			.OrderBy(o => Vector3.Distance(transform.position, o.transform.position));

		foreach (GameObject obj in objects)
		{
			if (UnityEngine.Random.value < 1 - Vector3.Distance(transform.position, obj.transform.position) / Radius)
			{
				return obj;
			}
		}

    return null;
  }

	void FixedUpdate()
	{
		if (recharge > 0)
		{
			recharge -= Time.deltaTime;
		}
	}
}
