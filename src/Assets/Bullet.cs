/*
 * Each physics step the projectile moves toward its target's collider centre. Without a target, it
 * keeps going along the line from Start through its current position. Touching anything other than
 * its owner or the owner's bullets damages a hit Unit and starts destruction. It also
 * self-destructs after 15 seconds. Destruction spawns the explosion, hides the mesh and removes
 * the object after LifeAfterHit, and the flag blocks further hits and movement.
 */
using UnityEngine;
using System.Collections;

public class Bullet : MonoBehaviour {

	public Weapon Weapon;
  public int Speed;
  public Unit Owner;
  public Unit Target;
  public float Damage;
  public ParticleSystem Explosion;
  public float LifeAfterHit;

  public bool Instantiated;
  public Vector3 Start;

  private bool waitingForDestruction;
  private Vector3 destination = Vector3.zero;

	void DestroyBullet()
  {
    if (Explosion != null)
    {
      Instantiate(Explosion, transform.position, Explosion.transform.rotation);
    }

		waitingForDestruction = true;
    gameObject.GetComponent<MeshRenderer>().enabled = false;
    Destroy(gameObject, LifeAfterHit);
  }

  void OnTriggerEnter(Collider other) 
  {
    if (waitingForDestruction) return;

    Unit otherUnit = other.GetComponent<Unit>();
    Bullet otherBullet = other.GetComponent<Bullet>();
    if (otherUnit != Owner && (otherBullet == null || otherBullet.Owner != Owner))
    {
      if (otherUnit != null)
      {
        otherUnit.GetHurt(Damage, Owner);
      }

      DestroyBullet();
    }
  }

	IEnumerator DestroyByTimeOut()
	{
		yield return new WaitForSeconds(15);
    DestroyBullet();
	}

	void Awake()
	{
		StartCoroutine(DestroyByTimeOut());
	}

  void FixedUpdate()
  {
    // Nothing moves until Instantiated is set.
    if (waitingForDestruction || !Instantiated) return;

    if (Target != null)
    {
      destination = Target.transform.position + Target .ColliderCenter;
    }
    else
    {
      destination = transform.position + transform.position - Start;
    }

    if (destination == Vector3.zero)
    {
      DestroyBullet();
      return;
    }

    transform.position = Vector3.MoveTowards(transform.position, destination, Time.deltaTime * Speed);
  }
}
