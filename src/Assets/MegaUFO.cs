/*
 * Stages the Defender object's arrival. Every 2 seconds it checks whether Boss is within 500
 * units. Once it is, it plays its sound, turns on Particles, and 0.8 seconds later activates
 * Defender and the health slider. UpdateHealth then copies the unit's health to the slider every
 * half second and hides the slider once the registry reports the unit dead.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MegaUFO : MonoBehaviour {
	public GameObject Defender;
	public GameObject Particles;
	public Slider HealthSlider;
	public GameObject Boss;

	private Unit unit;
	private float distance;

	void Awake()
	{
		HealthSlider.gameObject.SetActive(false);
		unit = Defender.GetComponent<Unit>();
		HealthSlider.maxValue = unit.MaxHealth;

		StartCoroutine(Emerge());
	}

	IEnumerator UpdateHealth()
	{
		for(;;)
		{
			if (GameController.AllUnits.IsDead(unit))
			{
				HealthSlider.gameObject.SetActive(false);
				break;
			}

			HealthSlider.value = unit.Health;

			yield return new WaitForSeconds(0.5f);
		}
	}

	IEnumerator Emerge()
	{
		for(;;)
		{

			if(Vector3.Distance(Boss.transform.position, transform.position) < 500)
			{
				break;
			}

			yield return new WaitForSeconds(2f);
		}

		AudioSource audio = gameObject.GetComponent<AudioSource>();
		GameController.FXController.PlaySound(audio, audio.clip);

		Particles.SetActive(true);
		yield return new WaitForSeconds(0.8f);

		Defender.SetActive(true);
		HealthSlider.gameObject.SetActive(true);

		StartCoroutine(UpdateHealth());
	}
}
