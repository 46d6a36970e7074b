using Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the live lists of player units, enemy units and their key points, and polls the win and
/// lose conditions every half second for as long as this object lives.
/// </summary>
public class AllUnits : MonoBehaviour
{
    private List<GameObject> defenders = new List<GameObject>();
    private List<GameObject> attackers = new List<GameObject>();
    private List<GameObject> defendersKeyPoints = new List<GameObject>();
    private List<GameObject> attackersKeyPoints = new List<GameObject>();
    private Defender movingDefender;

    /// <summary>
    /// List of dead units
    /// </summary>
    public List<GameObject> Corpses;
    /// <summary>
    /// List of the player's units
    /// </summary>
    public ReadOnlyCollection<GameObject> Defenders
    {
        get { return defenders.AsReadOnly(); }
        private set {; }
    }
    /// <summary>
    /// List of enemy units
    /// </summary>
    public ReadOnlyCollection<GameObject> Attackers
    {
        get { return attackers.AsReadOnly(); }
        private set {; }
    }
    /// <summary>
    /// List of the player's KeyPoints
    /// </summary>
    public ReadOnlyCollection<GameObject> DefendersKeyPoints
    {
        get { return defendersKeyPoints.AsReadOnly(); }
        private set {; }
    }
    /// <summary>
    /// The defender that will receive new movement commands
    /// </summary>
    public Defender MovingDefender
    {
        get { return movingDefender; }
        set { SetMovingDefender(value); }
    }
    /// <summary>
    /// List of all units
    /// </summary>
    public IEnumerable<GameObject> AllObjects
    {
        // Union yields each object only once, even if it sits in more than one of the three lists.
        get { return Defenders.Union(Attackers).Union(Corpses); }
        private set {; }
    }

    /// <summary>
    /// Defines whether the unit is dead or not
    /// </summary>
    /// <param name="unit">Checking unit</param>
    /// <returns>True - unit does not exist or dead, false - unit alive</returns>
    public bool IsDead(Unit unit)
    {
        return (unit == null || unit.Health <= 0);
    }

    public void SomeUnitDied()
    {
        CheckWinAndLoseConditions();
    }

    /// <summary>
    /// Adds a new unit of the player to the list
    /// </summary>
    /// <param name="defender">The unit to be added</param>
    public void AddDefender(GameObject defender)
    {
        defenders.Add(defender);
        // Adding a player key point switches the lose condition to DefendBeacons, so losing every
        // one of them later loses the level.
        if (defender.GetComponent<Unit>().UnitType == UnitTypes.KeyPoint)
        {
            defendersKeyPoints.Add(defender);
            GameController.CommonLibrary.SetNewLoseCondition(LoseConditions.DefendBeacons);
        }
    }

    /// <summary>
    /// Adds a new unit of the enemy to the list
    /// </summary>
    /// <param name="attacker">The unit to be added</param>
    public void AddAttacker(GameObject attacker)
    {
        attackers.Add(attacker);
        if (attacker.GetComponent<Unit>().UnitType == UnitTypes.KeyPoint)
        {
            attackersKeyPoints.Add(attacker);
            GameController.CommonLibrary.SetNewWinCondition(WinConditions.DestroyRadars);
        }

        // This only raises EnemiesRemain, never lowers it, so it is never below the number of
        // attackers currently listed.
        if (GameController.CommonLibrary.WinCondition == WinConditions.DestroyEnemies && attackers.Count > GameController.SpawnController.EnemiesRemain)
        {
            GameController.SpawnController.EnemiesRemain = attackers.Count;
        }
    }

    /// <summary>
    /// Removes unit from the list of the player's units
    /// </summary>
    /// <param name="defender">The unit to be removed</param>
    public void RemoveDefender(GameObject defender)
    {
        defenders.Remove(defender);
        if (defender.GetComponent<Unit>().UnitType == UnitTypes.KeyPoint)
        {
            defendersKeyPoints.Remove(defender);
        }
    }

    /// <summary>
    /// Removes unit from the list of the enemy's units
    /// </summary>
    /// <param name="attacker">The unit to be removed</param>
    public void RemoveAttacker(GameObject attacker)
    {
        attackers.Remove(attacker);
        if (attacker.GetComponent<Unit>().UnitType == UnitTypes.KeyPoint)
        {
            attackersKeyPoints.Remove(attacker);
        }
    }

    /// <summary>
    /// Sets a target destination for the MovingDefender
    /// </summary>
    /// <param name="point">A target destination</param>
    public void SelectDefenderMovementPoint(Vector3 point)
    {
        // With no defender selected the point is ignored.
        if (movingDefender != null)
        {
            movingDefender.GuardedPosition = point;
            movingDefender.unit.GoTo(point, false);
            movingDefender.Order = Orders.Move;
            movingDefender.Button.ResetDefenderSprite();
            // Clearing the selection means each selected defender takes exactly one move command.
            movingDefender = null;
        }
    }

    private void Awake()
    {
        StartCoroutine(CheckWinAndLoseConditions());
    }

    private System.Collections.IEnumerator CheckWinAndLoseConditions()
    {
        while (true)
        {
            // Same raise-only adjustment as in AddAttacker, repeated on each pass.
            if (GameController.CommonLibrary.WinCondition == WinConditions.DestroyEnemies && attackers.Count > GameController.SpawnController.EnemiesRemain)
            {
                GameController.SpawnController.EnemiesRemain = attackers.Count;
            }

            // Checked every half second, so LoseLevel is called again on each pass while the list
            // stays empty.
            if (GameController.CommonLibrary.LoseCondition == LoseConditions.DefendBeacons && defendersKeyPoints.Count == 0)
            {
                GameController.CommonLibrary.LoseLevel();
            }

            if (GameController.CommonLibrary.WinCondition == WinConditions.DestroyRadars && attackersKeyPoints.Count == 0)
            {
                GameController.CommonLibrary.WinLevel();
            }

            // Under DestroyEnemies the level is won once the spawn controller reports no attackers
            // left.
            if (GameController.CommonLibrary.WinCondition == WinConditions.DestroyEnemies && !GameController.SpawnController.HaveAttackers())
            {
                GameController.CommonLibrary.WinLevel();
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    private System.Collections.IEnumerator DelayedSetMovindDefender(Defender newDefender)
    {
        // The new value takes effect only 0.2 s later; until then MovingDefender still returns the
        // previous one.
        yield return new WaitForSeconds(0.2f);
        movingDefender = newDefender;
    }

    private void SetMovingDefender(Defender newDefender)
    {
        // Setting the same defender again does nothing.
        if (newDefender != movingDefender)
        {
            // The old defender has its sprite reset and its order cancelled before the new one
            // shows the movement sprite.
            if (movingDefender != null)
            {
                movingDefender.Button.ResetDefenderSprite();
                movingDefender.CancelOrder();
            }

            if (newDefender != null)
            {
                newDefender.Button.SetMovementSprite();
            }

            // Passing null also goes through the delay and clears the selection.
            StartCoroutine(DelayedSetMovindDefender(newDefender));
        }
    }
}
