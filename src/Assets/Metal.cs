/*
 * A collectible metal pile whose Amount is drained by collectors; the object is destroyed when
 * Amount reaches zero or below. With a positive quicksand speed it disables navigation, sinks each
 * physics step and gets a lifetime of collider height over speed plus five seconds. For example,
 * height 20 at speed 4 lasts 10 seconds. Destruction removes it from the registry's corpse list.
 */
using UnityEngine;
using System.Collections;

public class Metal : MonoBehaviour {

  public float AmountAtStart;

  public float LifeTime;
	private float amount;

  void Awake()
  {
    amount += AmountAtStart;

    if (GameController.CommonLibrary.QuicksandSpeed > 0)
    {
      GetComponent<NavMeshAgent>().enabled = false;
      LifeTime = GetComponent<CapsuleCollider>().height / GameController.CommonLibrary.QuicksandSpeed + 5;
    }

    if (LifeTime > 0)
    {
      Destroy(gameObject, LifeTime);
    }
  }

  public float Amount
  {
    get
    {
      return amount;
    }

    set
    {
			amount = value;
			if (amount <= 0)
      {
        Destroy(gameObject);
      }
    }
  }

  IEnumerator GoDown()
  {
    for (; ; )
    {
      transform.position += transform.up * -GameController.CommonLibrary.QuicksandSpeed * 0.25f;
      yield return new WaitForSeconds(0.25f);
    }
  }

  void OnDestroy()
  {
    if (GameController.AllUnits != null)
		{
			GameController.AllUnits.Corpses.Remove(gameObject);
    }
  }

  void FixedUpdate()
  {
    if (GameController.CommonLibrary.QuicksandSpeed > 0)
    {
      transform.position += transform.up * -GameController.CommonLibrary.QuicksandSpeed * Time.fixedDeltaTime;
    }
  }
}
