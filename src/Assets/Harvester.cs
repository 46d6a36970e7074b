/*
 * Collects metal for a defender under the Collect order. Each physics step, while no particle beam
 * exists, it asks the radar for a corpse and targets any hit. CollectMetal then drives the unit
 * toward the metal until it is within the navigation stopping distance and within Angle degrees of
 * facing. At that point it creates a beam on the metal and drains it on later steps. Leaving
 * Collect or moving out of range removes the beam.
 */
using UnityEngine;

public class Harvester : MonoBehaviour {
	
	private Defender defender;
	public GameObject ParticlesPrefab;
	private GameObject particles;
  private Unit unit;
	private Radar radar;

	public Metal MetalToCollect;
	private float currentDistance;
	private float currentAngle;
	private float stoppingDistance;
	public float Angle;
	public int CollectSpeed;

	// Use this for initialization
	void Awake () 
	{
		defender = gameObject.GetComponent<Defender>();
    unit = gameObject.GetComponent<Unit>();
		radar = gameObject.GetComponent<Radar>();
		stoppingDistance = GetComponent<NavMeshAgent>().stoppingDistance;
	}
	
	bool IsCollecting()
	{
		return particles != null;
	}

	void CollectMetal(Metal metal)
	{
		currentDistance = Vector3.Distance(metal.transform.position, gameObject.transform.position);
		currentAngle = Vector3.Angle(gameObject.transform.forward, metal.transform.position - gameObject.transform.position);

		if (currentDistance <= stoppingDistance && currentAngle <= Angle)
		{
			if (particles == null)
			{
				// Particle lifetime grows linearly with distance. It is set on the prefab before
				// the first instance is made and on the live beam afterwards.
				ParticlesPrefab.GetComponent<ParticleSystem>().startLifetime = currentDistance / 21;
				particles = GameController.CommonLibrary.InstantiateChild(metal.gameObject, ParticlesPrefab);
			}
			else
			{
				particles.GetComponent<ParticleSystem>().startLifetime = currentDistance / 21;
				// Drains at most CollectSpeed per second, or whatever remains if that is less. At
				// 10 per second and a 0.02 second step, that is 0.2. The first step in range only
				// creates the beam.
				float collectedMetal = metal.Amount > CollectSpeed * Time.deltaTime ? CollectSpeed * Time.deltaTime : metal.Amount;
				metal.Amount -= collectedMetal;
				GameController.CommonLibrary.AddNewMetal(collectedMetal, true);
			}

			particles.transform.LookAt(gameObject.transform.position + gameObject.GetComponent<CapsuleCollider>().center + new Vector3(0, 25, 0));

			unit.RotateTowards(gameObject, metal.transform.position, 1f);
		}
		else
		{
			unit.GoTo(metal.gameObject.transform.position, true);

			if (particles != null)
			{
				Destroy(particles);
				particles = null;
			}
		}
	}

	void OnDestroy()
	{
		if (particles != null) Destroy(particles);
	}

	void FixedUpdate()
	{
		if (defender.Order == Enums.Orders.Collect)
		{

			if (!IsCollecting())
			{
				GameObject metalObject = radar.SearchObject(GameController.AllUnits.Corpses);
				if (metalObject != null)
				{
					MetalToCollect = metalObject.GetComponent<Metal>();
				}
			}

			if (MetalToCollect != null)
			{
				CollectMetal(MetalToCollect);
			}
		}
		else if(particles != null)
		{
			Destroy(particles);
		}
	}
}
