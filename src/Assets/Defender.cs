/*
 * Drives a player unit through an order-based loop. Awake registers the object, applies
 * StartingOrder and sends ground units to their field point. Act then runs every 0.25 seconds. On
 * the base side, the unit disassembles under that order or otherwise heads back to the field. On
 * the field, Normal and Guard pick or keep an enemy, and Move switches to OrderAfterMovement on
 * arrival. SetOrder keeps the button icon, guard point, avoidance priority and previousOrder in
 * step.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Defender : MonoBehaviour {

  private const float actionSpeed = 0.25f;

	public Sprite AvatarSprite;

	public List<Enums.Orders> PossibleOrders;
  public Enums.Orders StartingOrder;
  public Enums.Orders OrderAfterMovement;
  public float GuardedRadius;

  public Unit unit { get; private set; }
	private Radar radar;
	private DefenderButton button;

	private Enums.Orders order;
	/// <summary>
	/// Order in effect before the latest SetOrder; CancelOrder restores it.
	/// </summary>
	private Enums.Orders previousOrder;

	private int normalMovingPriority;
	private bool runningToField;

	public DefenderButton Button
	{
		get
		{
			return button;
		}
		set
		{
			button = value;
			if(button != null)
			{
				// A newly set button immediately shows the current order's icon. First throws if
				// OrdersSprites has no entry for that order.
				button.OrderImage.sprite = GameController.UIController.OrdersSprites.Where(s => s.Order == order).First().Icon;
			}
		}
	}

  public Enums.Orders Order
  {
    get
    {
      return order;
    }
    set
    {
      SetOrder(value);
    }
  }

  private Vector3 guardedV3point = Vector3.zero;
  /// <summary>
  /// Guard position with GuardedRadius packed as w, passed to TryToAttackEnemy under Guard. The
  /// radius is copied only when GuardedPosition is assigned.
  /// </summary>
  private Vector4 guardedV4Point = Vector4.zero;

  public Vector3 GuardedPosition
  {
    get
    {
      return guardedV3point;
    }

    set
    {
      guardedV3point = value;
      guardedV4Point.x = value.x;
      guardedV4Point.y = value.y;
      guardedV4Point.z = value.z;
      guardedV4Point.w = GuardedRadius;
    }
  }

  public void MouseClick()
  {
    if (Button != null)
    {
      Button.OnClick();
    }
  }

  void Awake()
  {
    unit = GetComponent<Unit>();
		radar = GetComponent<Radar>();

		previousOrder = StartingOrder;

		GameController.AllUnits.AddDefender(gameObject);

    Order = StartingOrder;

		if(unit.UnitType == Enums.UnitTypes.Ground)
		{
			RunToField();
		}

		NavMeshAgent agent = GetComponent<NavMeshAgent>();
		if(agent != null)
		{
			normalMovingPriority = GetComponent<NavMeshAgent>().avoidancePriority;
		}

    StartCoroutine(Act());
  }

  public bool OnBase()
  {
    return transform.position.x > GameController.CommonLibrary.BorderOfBase.transform.position.x;
  }

	void RunToField()
	{
		runningToField = true;
    unit.GoTo(GameController.SpawnController.GetDefenderDestPoint(gameObject).transform.position, false);
	}

  IEnumerator Act()
  {
    for (;;)
    {
      if (unit.Health <= 0)
      {
				Die();
        yield return null;
      }

      if(Order == Enums.Orders.Disassemble && OnBase())
      {
				Disassemble();
      }
      else if (!OnBase())
      {
        runningToField = false;

        if (Order == Enums.Orders.Normal || Order == Enums.Orders.Guard)
        {
          // A live enemy is kept. Otherwise the nearest visible attacker is tried, then a radar
          // sweep, but the sweep runs only under Normal.
          if (GameController.AllUnits.IsDead(unit.Enemy))
          {
            unit.Enemy = unit.GetNerestVisibleEnemy(GameController.AllUnits.Attackers);
          }

          if (GameController.AllUnits.IsDead(unit.Enemy) && Order == Enums.Orders.Normal && radar != null)
          {
						GameObject enemyObject = radar.SearchObject(GameController.AllUnits.Attackers);
						if(enemyObject != null)
						{
         	 	 unit.Enemy = enemyObject.GetComponent<Unit>();
						}
          }

          // A guarding ground unit with no live enemy walks back to its guard point; a zero
          // position is treated as unset.
          if (GameController.AllUnits.IsDead(unit.Enemy) && Order == Enums.Orders.Guard && GuardedPosition != Vector3.zero && unit.UnitType == Enums.UnitTypes.Ground)
          {
            unit.GoTo(GuardedPosition, false);
          }

          if (Order == Enums.Orders.Guard)
          {
            unit.TryToAttackEnemy(guardedV4Point);
          }
          else
          {
            unit.TryToAttackEnemy();
          }
        }

        if (Order == Enums.Orders.Move && unit.IsAtDestination())
        {
          Order = OrderAfterMovement;
        }
      }
      else if (!runningToField)
      {
				RunToField();
      }

      yield return new WaitForSeconds(actionSpeed);
    }
  }

	void RemoveFromField()
	{
		// Clears the reference on whichever UI button points at this defender before deregistering
		// it.
		Button b = GameController.UIController.DefenderButtons.Where(x => x.GetComponent<DefenderButton>().Defender == this).FirstOrDefault();
		
		if(b != null)
		{
			b.GetComponent<DefenderButton>().Defender = null;
		}

		GameController.AllUnits.RemoveDefender(gameObject);
	}

	void SetOrder(Enums.Orders newOrder)
	{
		// previousOrder records the outgoing order even when the same order is set again.
		previousOrder = order;

		if(Button != null)
		{
			Button.OrderImage.sprite = GameController.UIController.OrdersSprites.Where(s => s.Order == newOrder).First().Icon;
		}

		unit.Enemy = null;

		if (newOrder == Enums.Orders.Guard)
		{
			GuardedPosition = transform.position;
		}

		if(newOrder == Enums.Orders.Disassemble)
		{
			// A disassembling unit gets an avoidance priority four below normal while heading to
			// the nearest spawn point. Leaving Disassemble restores the value captured in Awake.
			GetComponent<NavMeshAgent>().avoidancePriority = normalMovingPriority - 4;
			unit.GoTo(GameController.SpawnController.GetDefenderNearestSpawnPoint(gameObject).transform.position, false);
		}
		else
		if(previousOrder == Enums.Orders.Disassemble)
		{
			GetComponent<NavMeshAgent>().avoidancePriority = normalMovingPriority;
		}

		if(newOrder == Enums.Orders.Move)
		{
			// Marks this defender as the registry's MovingDefender.
			GameController.AllUnits.MovingDefender = this;
		}

		order = newOrder;
	}

	void Die()
	{
		RemoveFromField();
    unit.Die(true);
	}

	void Disassemble()
	{
		RemoveFromField();
		// Refunds 70% of the unit's metal, so 50 metal returns 35; the button shows the rounded
		// figure.
		GameController.CommonLibrary.AddNewMetal(unit.Metal * 0.7f, false);
		Button.ShowCollectedMetal(Mathf.Round(unit.Metal * 0.7f));
		Destroy(gameObject);
	}

	public void CancelOrder()
	{
		Order = previousOrder;
	}
}
