/*
 * Mirrors the attached Unit's health onto a UI slider, using MaxHealth as its range and refreshing
 * every half second indefinitely.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Boss : MonoBehaviour {

	public Slider HealthSlider;

	private Unit unit;

  void Awake()
  {
    unit = gameObject.GetComponent<Unit>();

		HealthSlider.maxValue = unit.MaxHealth;

		StartCoroutine(UpdateHealth());
  }

	IEnumerator UpdateHealth()
	{
		for(;;)
		{
			HealthSlider.value = unit.Health;

			yield return new WaitForSeconds(0.5f);
		}
	}
}
