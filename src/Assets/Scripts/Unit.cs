/*
 * Holds health, weapons and navigation for units of either side. Awake derives the aim offset from
 * the collider, decides the team from whether a Defender component is present, sets the starting
 * health and creates the weapon children. TryToAttackEnemy fires every loaded weapon that has a
 * line of fire and otherwise moves through GoTo; GetHurt lowers health and may switch Enemy to the
 * attacker. Die leaves an explosion and a corpse and reports to AllUnits.SomeUnitDied. FixedUpdate
 * drops track marks while moving fast and turns the tower toward Enemy.
 */
using Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class Unit : MonoBehaviour
{
    /// <summary>
    /// A small positive value keeps AllUnits.IsDead false until Awake assigns the real health.
    /// </summary>
    private float health = 0.01f;
    public float MaxHealth;
    /// <summary>
    /// Half the collider height on Y, added to a unit's position to aim at its middle instead of
    /// its base.
    /// </summary>
    public Vector3 ColliderCenter { get; private set; }
    public float Health {
        get { return health; }
        private set { health = value; }
    }
    public int Metal;
    public int VisibilityRadius;

    public GameObject BrokenPrefab;
    public List<GameObject> WeaponPrefabs;
    public GameObject Track;
    public UnitTypes UnitType;
    public bool VisibleOnRadar;
    public bool PathComplete
    {
        // Looser than IsAtDestination: it measures 3D distance and allows twice the stopping
        // distance.
        get { return !navAgent.pathPending && (navAgent.pathEndPosition - transform.position).magnitude < navAgent.stoppingDistance * 2; }
        private set {; }
    }

    public GameObject Tower;
    public GameObject GunPosition;
    public float TowerSpeed;
    public Unit Enemy;
    /// <summary>
    /// Set in Awake; units with the same value are on the same team for retargeting and
    /// line-of-fire checks.
    /// </summary>
    private bool isDefender;

    /// <summary>
    /// Navigation component of the unit
    /// </summary>
    private NavMeshAgent navAgent;
    /// <summary>
    /// Unit's weapons
    /// </summary>
    private List<Weapon> weapons;
    /// <summary>
    /// The most recently spawned track, used to space new ones in time.
    /// </summary>
    private Track lastTrack;
    private float realWaddleAngle;
    /// <summary>
    /// Numerator of the track interval: seconds between marks equal 12 divided by speed, so at
    /// speed 6 a mark every 2 s and at speed 12 every 1 s.
    /// </summary>
    private const float trackSpeedCorrector = 12;

    /// <summary>
    /// Can this unit attack or not
    /// </summary>
    /// <returns>True - unit can attack, false - unit has no weapons, so it cannot attack</returns>
    public bool CanAttack()
    {
        return (weapons != null && weapons.Count != 0);
    }

    /// <summary>
    /// A unit is damaged
    /// </summary>
    /// <param name="harm">How much damage will be received</param>
    /// <param name="harmer">A unit that has caused pain</param>
    public void GetHurt(float harm, Unit harmer)
    {
        // Health is not clamped, so it can drop below zero; IsDead treats any value at or below
        // zero as dead.
        Health -= harm;
        // Damage with no known source is applied but never causes retargeting.
        if (harmer == null)
        {
            return;
        }

        float distance = Vector3.Distance(harmer.transform.position, transform.position);
        // Switches only to an opposing harmer inside VisibilityRadius, and only if the current
        // Enemy is dead or missing, or farther away. With Enemy 30 units away, the harmer 20 away
        // and a radius of 50, Enemy becomes the harmer.
        if (harmer.isDefender != isDefender && distance < VisibilityRadius)
        {
            if (GameController.AllUnits.IsDead(Enemy) || (!GameController.AllUnits.IsDead(Enemy) && distance < Vector3.Distance(Enemy.transform.position, transform.position)))
            {
                Enemy = harmer;
            }
        }
    }

    /// <summary>
    /// This unit rotates towards the target
    /// </summary>
    /// <param name="rotatedObject">An object of the unit that will be rotated</param>
    /// <param name="target">Target for rotating</param>
    /// <param name="speed">Speed of rotation</param>
    public void RotateTowards(GameObject rotatedObject, Vector3 target, float speed = 1f)
    {
        Vector3 relativePos = (target - rotatedObject.transform.position).normalized;
        // Skips a target at the object's own position, since LookRotation needs a non-zero
        // direction.
        if (relativePos != Vector3.zero)
        {
            Quaternion rotation = Quaternion.LookRotation(relativePos);
            // Each frame covers only a fraction of the remaining angle, Time.deltaTime times
            // speed, so the turn eases in.
            rotatedObject.transform.rotation = Quaternion.Slerp(rotatedObject.transform.rotation, rotation, Time.deltaTime * speed);
        }
    }

    /// <summary>
    /// The unit will create corpes, then disappear
    /// </summary>
    public void Die(bool destroy = true)
    {
        if (destroy)
        {
            // Raises the explosion by the full collider height and moves it back on Z by half the
            // height: for a height of 4 that is 4 up and 2 back.
            GameController.FXController.CreateUnitExplosion(transform.position + new Vector3(0, ColliderCenter.y * 2, -ColliderCenter.y));
        }
        if (BrokenPrefab != null)
        {
            GameObject corpse = (GameObject)Instantiate(BrokenPrefab, transform.position, transform.rotation);
            // The corpse holds half of this unit's metal, using integer division, so 25 becomes
            // 12.
            corpse.GetComponent<Metal>().Amount = Metal / 2;
            GameController.AllUnits.Corpses.Add(corpse);
        }
        if (destroy)
        {
            Destroy(gameObject);
        }
        else
        {
            // Without destruction the object stays in the scene, but this component is disabled so
            // its FixedUpdate no longer runs.
            this.enabled = false;
        }
        GameController.AllUnits.SomeUnitDied();
    }

    /// <summary>
    /// guardedPoint packs a position in x, y and z and a leash radius in w.
    /// </summary>
    public void TryToAttackEnemy(Vector4? guardedPoint = null)
    {
        if (GameController.AllUnits.IsDead(Enemy))
        {
            return;
        }

        // The firing angle is measured from the tower when there is one, otherwise from the body.
        GameObject gunObject = (Tower != null) ? Tower : gameObject;
        bool canMove = true;
        float distance = Vector3.Distance(Enemy.transform.position, transform.position);
        // No weapon fires while this unit itself is outside the field borders.
        bool mustBeInZone = GameController.CommonLibrary.IsObjectOnField(gameObject);
        Vector3 guardedDestination = new Vector3(Enemy.transform.position.x, transform.position.y, Enemy.transform.position.z);
        // If the enemy is farther than w from the guarded point, the unit heads back to the point
        // instead of chasing. With the point at the origin, w at 30 and the enemy 40 away, the
        // destination becomes the point.
        if (guardedPoint != null)
        {
            Vector3 gPoint = new Vector3(guardedPoint.Value.x, guardedPoint.Value.y, guardedPoint.Value.z);
            if (Vector3.Distance(gPoint, Enemy.transform.position) > guardedPoint.Value.w)
            {
                guardedDestination = gPoint;
            }
        }

        // canMove stays true unless some in-range weapon fires or is reloading; a unit holds
        // position while any in-range weapon is reloading, and weapons out of range do not stop
        // it.
        foreach (Weapon item in weapons)
        {
            if (distance < item.Radius && mustBeInZone)
            {
                if (item.Loaded)
                {
                    // If this unit has a line of fire
                    RaycastHit hit;
                    // The first collider on the line from the gun to the enemy's middle decides
                    // the shot: an opposing unit in the way becomes the new Enemy, while an ally
                    // in the way blocks the shot and leaves canMove unchanged.
                    if (Physics.Linecast(GunPosition.transform.position, Enemy.transform.position + Enemy.ColliderCenter, out hit))
                    {
                        Unit attackedUnit = hit.collider.gameObject.GetComponent<Unit>();
                        // If it is fire on a unit and target isn't in its team
                        if (attackedUnit != null && attackedUnit.isDefender != isDefender)
                        {
                            // Additional condition of gun firing
                            float angle = Vector3.Angle(gunObject.transform.forward, Enemy.transform.position - gunObject.transform.position);
                            // The angle is measured to the old Enemy's position, before any switch
                            // to the unit that was hit.
                            if (angle <= item.Angle)
                            {
                                if (Enemy != attackedUnit)
                                {
                                    Enemy = attackedUnit;
                                }
                                item.Shoot(this, Enemy);
                                if (navAgent != null)
                                {
                                    navAgent.ResetPath();
                                }
                                canMove = false;
                            }
                        }
                    }
                }
                else
                {
                    canMove = false;
                }
            }
        }

        if (canMove && navAgent != null)
        {
            GoTo(guardedDestination, true);
        }
    }

    /// <summary>
    /// The unit stops
    /// </summary>
    public void Stop()
    {
        if (navAgent != null && navAgent.enabled)
        {
            navAgent.ResetPath();
        }
    }

    /// <summary>
    /// Is the unit reached destination point
    /// </summary>
    /// <returns>Status of the unit path</returns>
    public bool IsAtDestination()
    {
        // Compares only horizontal X and Z distance against the stopping distance, ignoring
        // height.
        return (!navAgent.pathPending && Vector2.Distance(new Vector2(navAgent.pathEndPosition.x, navAgent.pathEndPosition.z), new Vector2(transform.position.x, transform.position.z)) < navAgent.stoppingDistance);
    }

    /// <summary>
    /// The unit goes to the target
    /// </summary>
    /// <param name="target">Movement target</param>
    /// <param name="rotate">If a target destination has reached, this unit looking back to the target</param>
    public void GoTo(Vector3 target, bool rotate)
    {
        // If destination is new, unit restarts its path
        if (Vector2.Distance(new Vector2(navAgent.destination.x, navAgent.destination.z), new Vector2(target.x, target.z)) < 5)
        {
            // Destinations within 5 horizontal units of the current one count as the same; for
            // them, a rotating caller turns to face the target once there is no path or it is
            // within stopping distance, and a non-rotating caller re-issues the path only if it
            // was lost.
            if (rotate)
            {
                if (!navAgent.hasPath || Vector3.Distance(target, transform.position) <= navAgent.stoppingDistance)
                {
                    RotateTowards(gameObject, target);
                }
            }

            if (!rotate && !navAgent.hasPath)
            {
                navAgent.ResetPath();
                navAgent.SetDestination(target);
            }
        }
        else
        {
            // A different destination always clears the old path before setting the new one.
            navAgent.ResetPath();
            navAgent.SetDestination(target);
        }
    }

    /// <summary>
    /// Returns nearest unit to this unit by distance
    /// </summary>
    /// <param name="enemies">All checking units</param>
    /// <returns>Nearest unit</returns>
    public Unit GetNerestEnemy(ReadOnlyCollection<GameObject> enemies)
    {
        if (enemies == null || enemies.Count == 0)
        {
            return null;
        }
        // Only enemies inside the field borders count, ranked by 3D distance; null is returned
        // when none is on the field.
        GameObject nearestEnemy = enemies.Where(b => GameController.CommonLibrary.IsObjectOnField(b)).OrderBy(b => Vector3.Distance(gameObject.transform.position, b.transform.position)).FirstOrDefault();
        return (nearestEnemy == null) ? null : nearestEnemy.GetComponent<Unit>();
    }

    /// <summary>
    /// Returns nearest visible unit to this unit by distance
    /// </summary>
    /// <param name="enemies">All checking units</param>
    /// <returns>Visible unit</returns>
    public Unit GetNerestVisibleEnemy(ReadOnlyCollection<GameObject> enemies)
    {
        // Candidates must be on the field and inside VisibilityRadius; the linecast then keeps
        // only those whose own collider is hit first.
        List<GameObject> nearest = enemies.Where(b => GameController.CommonLibrary.IsObjectOnField(b) && Vector3.Distance(transform.position, b.transform.position) < VisibilityRadius).ToList();
        List<Unit> visibles = new List<Unit>();

        foreach (GameObject item in nearest)
        {
            Unit unit = item.GetComponent<Unit>();
            // If it's possible to fire from this unit
            RaycastHit hit;
            if (Physics.Linecast(GunPosition.transform.position, item.transform.position + unit.ColliderCenter, out hit) && hit.collider.gameObject == item)
            {
                visibles.Add(unit);
            }
        }
        // Null when no candidate passes the line-of-fire check.
        return visibles.OrderBy(b => Vector3.Distance(gameObject.transform.position, b.transform.position)).FirstOrDefault();
    }

    private void Awake()
    {
        navAgent = GetComponent<NavMeshAgent>();
        // Height comes from a capsule collider first, then a box collider, and is otherwise 0,
        // which puts ColliderCenter at the base.
        CapsuleCollider capsule = GetComponent<CapsuleCollider>();
        BoxCollider box = GetComponent<BoxCollider>();
        float colliderHeight = 0;
        if (capsule != null)
        {
            colliderHeight = capsule.height;
        }
        else if (box != null)
        {
            colliderHeight = box.size.y;
        }
        ColliderCenter = new Vector3(0, colliderHeight / 2, 0);

        weapons = new List<Weapon>();
        isDefender = GetComponent<Defender>() != null;
        // Defenders at difficulty 0 start with 25% more health: MaxHealth 80 gives 100.
        Health = (isDefender && GameController.Difficulty == 0) ? MaxHealth * 1.25f : MaxHealth;
        foreach (GameObject weapon in WeaponPrefabs)
        {
            // Each prefab is created as a child at the unit's position, and its Weapon component
            // is stored for TryToAttackEnemy.
            weapons.Add(GameController.CommonLibrary.InstantiateChild(gameObject, weapon).GetComponent<Weapon>());
        }
    }

    private void FixedUpdate()
    {
        if (Track != null)
        {
            // Marks are dropped only while moving faster than 5 units per second.
            if (navAgent.velocity.magnitude > 5)
            {
                // Uses wall-clock time from DateTime.Now, compared with the previous mark's
                // CreationTime, so the spacing ignores Time.timeScale.
                if (lastTrack == null || (DateTime.Now - lastTrack.CreationTime).TotalSeconds > (trackSpeedCorrector / navAgent.velocity.magnitude))
                {
                    lastTrack = ((GameObject)Instantiate(Track)).GetComponent<Track>();
                    lastTrack.transform.position = transform.position;
                    // Rotates the mark about its Z axis by the negative of the unit's Y rotation.
                    lastTrack.transform.Rotate(new Vector3(0, 0, -transform.rotation.eulerAngles.y));
                }
            }
        }

        if (Tower != null)
        {
            // With no Enemy, the tower aims at a point far ahead and so turns back to face
            // forward.
            RotateTowards(Tower, (Enemy != null) ? Enemy.transform.position : transform.position + transform.forward * 10000, TowerSpeed);
        }
    }
}
