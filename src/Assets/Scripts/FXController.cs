/*
 * Spawns particle effects at given positions, plays one-shot sounds whose loudness falls with
 * camera distance and whose pan follows horizontal offset from the camera, and runs a coroutine
 * that plays random music tracks back to back. Awake reads both volumes from PlayerPrefs and
 * assigns musicAudioSource first, because the MusicVolume setter writes to that source and then
 * starts or stops the music loop. PlaySound reads the canvas width on its first call and keeps it
 * for panning.
 */
using System.Collections;
using UnityEngine;

public class FXController : MonoBehaviour
{
    public ParticleSystem MissileExplosion;
    public ParticleSystem UnitExplosion;
    public ParticleSystem Waypoint;
    public AudioClip[] MusicTracks;
    public float SoundDistanceCorrection;

    private AudioSource musicAudioSource;
    private float soundVolume;
    private float musicVolume;
    /// <summary>
    /// Canvas RectTransform width, read on the first PlaySound call; zero means it has not been
    /// read yet.
    /// </summary>
    private float screenWidthInUnits;
    /// <summary>
    /// Handle to the running PlayMusic coroutine so it can be stopped; null when no loop is
    /// running.
    /// </summary>
    private IEnumerator musicRoutine;

    /// <summary>
    /// Volume of the sounds
    /// </summary>
    public float SoundVolume
    {
        get
        {
            return soundVolume;
        }
        set
        {
            soundVolume = value;
        }
    }
    /// <summary>
    /// Volume of the music
    /// </summary>
    public float MusicVolume
    {
        get
        {
            return musicVolume;
        }
        set
        {
            musicVolume = value;
            // Applied before starting or stopping, so a track that is already playing changes
            // loudness at once.
            musicAudioSource.volume = value;
            // Zero or negative volume stops the loop instead of playing silently.
            if (value > 0)
            {
                MusicStart();
            }
            else
            {
                MusicStop();
            }
        }
    }

    public void CreateMissileExplosion(Vector3 position)
    {
        Instantiate(MissileExplosion, position, MissileExplosion.transform.rotation);
    }

    public ParticleSystem CreateUnitExplosion(Vector3 position)
    {
        return (ParticleSystem)Instantiate(UnitExplosion, position, UnitExplosion.transform.rotation);
    }

    /// <summary>
    /// Plays sound from AudioSource
    /// </summary>
    /// <param name="audioSource">Object which's plays this sound</param>
    /// <param name="sound">Played sound</param>
    public void PlaySound(AudioSource audioSource, AudioClip sound)
    {
        if (screenWidthInUnits == 0)
        {
            screenWidthInUnits = GameController.Canvas.transform.GetComponent<RectTransform>().sizeDelta.x;
        }
        float distance = Vector3.Distance(Camera.main.transform.position, audioSource.transform.position);
        // Loudness scales inversely with distance: with SoundDistanceCorrection 100 and the camera
        // 200 units away, the factor is 0.5.
        float distanceSoundCorrection = SoundDistanceCorrection / distance;
        float x = Camera.main.transform.position.x - audioSource.gameObject.transform.position.x;
        // The offset is clamped to ±width, divided by width and negated, giving a pan from -1 to
        // 1. With width 800 and the source 400 units right of the camera, x is -400 and the pan is
        // 0.5, toward the right.
        float distanceBetweenSpeakers = -Mathf.Clamp(x, -screenWidthInUnits, screenWidthInUnits) / screenWidthInUnits;
        audioSource.pan = distanceBetweenSpeakers;
        audioSource.PlayOneShot(sound, GameController.FXController.SoundVolume * distanceSoundCorrection);
    }

    /// <summary>
    /// Starts to play music
    /// </summary>
    public void MusicStart()
    {
        // Only starts when nothing is playing, so repeated calls do not restart the current track,
        // and it stops any previous loop so two loops never run together.
        if (!musicAudioSource.isPlaying && MusicVolume > 0)
        {
            if (musicRoutine != null)
            {
                StopCoroutine(musicRoutine);
            }
            musicRoutine = PlayMusic();
            StartCoroutine(musicRoutine);
        }
    }

    /// <summary>
    /// Stops to play music
    /// </summary>
    public void MusicStop()
    {
        if (musicAudioSource != null)
        {
            musicAudioSource.Stop();
        }
        if (musicRoutine != null)
        {
            StopCoroutine(musicRoutine);
            musicRoutine = null;
        }
    }

    private IEnumerator PlayMusic()
    {
        while (true)
        {
            AudioClip track = MusicTracks[UnityEngine.Random.Range(0, MusicTracks.Length)];
            // Select a random track without playing the same track twice, when there are others
            while (track == musicAudioSource.clip && MusicTracks.Length > 1)
            {
                track = MusicTracks[UnityEngine.Random.Range(0, MusicTracks.Length)];
            }
            musicAudioSource.clip = track;
            musicAudioSource.Play();
            // Waits the whole clip length, then picks the next track; the clip still assigned is
            // the one the inner loop avoids repeating.
            yield return new WaitForSeconds(musicAudioSource.clip.length);
        }
    }

    private void Awake()
    {
        musicAudioSource = GetComponent<AudioSource>();
        // Defaults of 1 and 0.8 apply when no value has been saved.
        SoundVolume = PlayerPrefs.HasKey("SoundVolume") ? PlayerPrefs.GetFloat("SoundVolume") : 1;
        // Assigning through the property starts the music right away when the saved volume is
        // above zero.
        MusicVolume = PlayerPrefs.HasKey("MusicVolume") ? PlayerPrefs.GetFloat("MusicVolume") : 0.8f;
    }
}
