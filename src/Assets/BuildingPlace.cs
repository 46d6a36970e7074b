/*
 * Hosts one building. Build spawns the prefab sunk by half its collider height, plays Open, and
 * starts two coroutines. Rise lifts the building 0.15 units per step to its target height, and
 * CheckBuildingPresence plays Close once the building is destroyed. MouseClick opens the building
 * menu only while the slot is empty and not animating. The first such click also destroys every
 * BuildingPlaceHelper object found at wake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BuildingPlace : MonoBehaviour {

	private GameObject building;
	private float buildingGroundPosition;
	private List<GameObject> helpers;

  public void Build(GameObject buildingPrefab)
  {
    building = Instantiate(buildingPrefab, transform.position, transform.rotation) as GameObject;
    // The target is the spawn height plus height/2.5, taken before sinking. For example, height 10
    // at y 0 gives a target of 4, while the building starts at -5.
    buildingGroundPosition = building.transform.position.y + building.GetComponent<CapsuleCollider>().height / 2.5f;
		building.transform.position -= building.transform.up * building.GetComponent<CapsuleCollider>().height / 2;
    animation.clip = animation.GetClip("Open");
    animation.Play();

    StartCoroutine(Rise());
    StartCoroutine(CheckBuildingPresence());
  }

  IEnumerator CheckBuildingPresence()
  {
		for(;;)
    {
      if (building == null)
      {
				animation.clip = animation.GetClip("Close");
				animation.Play();

				break;
			}

			yield return new WaitForSeconds(1);
    }
  }

	IEnumerator Rise()
	{
		while (building.transform.position.y < buildingGroundPosition)
		{
			building.transform.position += building.transform.up * 0.15f;
			yield return new WaitForSeconds(0.01f);
		}

		ParticleSystem particles = building.GetComponent<ParticleSystem>();
		if(particles != null)
		{
			particles.Play();
		}
	}

  void Awake()
  {
    helpers = GameObject.FindGameObjectsWithTag("BuildingPlaceHelper").ToList();
  }

  public void MouseClick()
  {
    if (building == null && !animation.isPlaying)
    {
			GameController.UIController.BuildingsFactory.GetComponent<Factory>().ShowBuildingFactory(gameObject);

      if (helpers.Count > 0)
      {
        foreach (GameObject helper in helpers)
        {
          Destroy(helper);
        }

        helpers.Clear();
      }
    }
  }
}
