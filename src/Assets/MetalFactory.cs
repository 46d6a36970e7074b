/*
 * Adds MetalGettingSpeed metal per second, spread over physics steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class MetalFactory : MonoBehaviour {

	public float MetalGettingSpeed;

	void FixedUpdate() 
	{
		GameController.CommonLibrary.AddNewMetal(MetalGettingSpeed * Time.fixedDeltaTime, true);
	}
}
