/*
 * Pauses game time and mutes music and sound while this panel is active. When the panel is hidden,
 * it resumes time and restores the saved volumes, defaulting to 1 for sound and 0.8 for music.
 */
using UnityEngine;

public class Confirmation : MonoBehaviour
{
#region Methods

    void OnEnable()
	{
		Time.timeScale = 0;
		GameController.FXController.MusicVolume = 0;
		GameController.FXController.SoundVolume = 0;
	}

	void OnDisable()
	{
		Time.timeScale = 1;
		if(GameController.FXController.gameObject.activeSelf)
		{
			GameController.FXController.SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 1);
			GameController.FXController.MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.8f);
		}
	}

#endregion
}
