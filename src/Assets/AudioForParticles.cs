/*
 * Plays its own AudioSource clip through the effects controller on wake.
 */
using UnityEngine;

public class AudioForParticles : MonoBehaviour
{ 
	
	void Awake ()
	{
		AudioSource audio = gameObject.GetComponent<AudioSource>();
		GameController.FXController.PlaySound(audio, audio.clip);
	}
}
