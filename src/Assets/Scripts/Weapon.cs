using System.Collections;
using UnityEngine;

/// <summary>
/// A unit's gun; it fires single bullets or timed bursts and counts down its own reload.
/// </summary>
public class Weapon : MonoBehaviour
{
    public int Angle;
    public float Strength;
    public int Radius;
    /// <summary>
    /// Number of bullets for one shot
    /// </summary>
    public int Rounds = 1;
    public float ReloadRate;
    public GameObject BulletPrefab;
    public AudioClip ShootingSound;

    private float secondsToReload;
    private AudioSource audioSource;

    public bool Loaded
    {
        // Loaded once the reload countdown has reached zero or below.
        get { return (secondsToReload <= 0); }
        private set {; }
    }

    /// <summary>
    /// Firing from this weapon
    /// </summary>
    /// <param name="owner">A unit that fires</param>
    /// <param name="target">Target for firing</param>
    public void Shoot(Unit owner, Unit target)
    {
        if (!Loaded)
        {
            return;
        }

        // Bursts space their bullets 0.1 s apart.
        if (Rounds > 1)
        {
            StartCoroutine(AllBulletsLaunch(owner, target, 0.1f));
        }
        else
        {
            OneBulletLaunch(owner, target);
        }
    }

    /// <summary>
    /// Firing from the weapon as many bullets as it can (Rounds)
    /// </summary>
    /// <param name="owner">A unit that fires</param>
    /// <param name="target">Target for firing</param>
    /// <param name="delay">A delay between shots</param>
    private IEnumerator AllBulletsLaunch(Unit owner, Unit target, float delay)
    {
        for (int i = 0; i < Rounds; i++)
        {
            OneBulletLaunch(owner, target);
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// Firing from the weapon one bullet
    /// </summary>
    /// <param name="owner">A unit that fires</param>
    /// <param name="target">Target for firing</param>
    private void OneBulletLaunch(Unit owner, Unit target)
    {
        // If the target is destroyed mid-burst, the remaining bullets are skipped.
        if (target == null)
        {
            return;
        }

        Bullet bullet = ((GameObject)Instantiate(BulletPrefab)).GetComponent<Bullet>();
        bullet.transform.position = owner.GunPosition.transform.position;
        bullet.Target = target;
        bullet.Damage = Strength;
        bullet.transform.LookAt(target.transform.position);
        bullet.Owner = owner;
        bullet.Instantiated = true;
        bullet.Start = bullet.transform.position;
        // Each bullet restarts the reload, so after a burst the reload counts from the last
        // bullet.
        secondsToReload = ReloadRate;

        // The shot sound plays only if this weapon has an AudioSource.
        if (audioSource != null)
        {
            GameController.FXController.PlaySound(audioSource, ShootingSound);
        }
    }

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void FixedUpdate()
    {
        if (!Loaded)
        {
            // Unity returns fixedDeltaTime for deltaTime inside FixedUpdate, so this counts down
            // in physics steps.
            secondsToReload -= Time.deltaTime;
        }
    }
}
