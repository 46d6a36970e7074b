/*
 * Fills one factory entry with a unit prefab's portrait, cost, health, speed and weapon strengths
 * each time the entry is shown. It enables the entry's button only when the player holds enough
 * metal. Clicking either spawns a defender linked to the factory's sender button or builds on the
 * factory's selected building place, depending on the prefab's unit type. It then closes the
 * panels and deducts the cost.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreationInFactory : MonoBehaviour
{
#region Fields

	public GameObject DefenderPrefab;
	public Image DefenderAvatar;
	public Text PriceValue;
	public Text AttackValue;
	public Text DefenceValue;
	public Text SpeedValue;

	private Unit unit;
	private Defender defender;

#endregion

#region Methods

	void OnEnable()
	{
		defender = DefenderPrefab.GetComponent<Defender>();
		unit = DefenderPrefab.GetComponent<Unit>();
		DefenderAvatar.sprite = defender.AvatarSprite;
		PriceValue.text = unit.Metal.ToString();
		DefenceValue.text = unit.MaxHealth.ToString();
		NavMeshAgent agent = unit.GetComponent<NavMeshAgent>();
		if(SpeedValue != null)
		{
			// Units without a NavMeshAgent show a dash. Otherwise the agent speed is divided by
			// 10, so 35 shows as 3.5.
			SpeedValue.text = agent == null ? "-" : (agent.speed / 10).ToString();
		}
		if(AttackValue != null)
		{
			AttackValue.text = string.Empty;
			foreach( GameObject weapon in unit.WeaponPrefabs)
			{
				// Strengths are joined with " + ", so two weapons of strength 10 and 5 show "10 +
				// 5". A unit with no weapons shows a dash.
				AttackValue.text += (AttackValue.text.Length > 0 ? " + " : string.Empty) + weapon.GetComponent<Weapon>().Strength.ToString();
			}
			if(AttackValue.text.Length == 0)
				AttackValue.text = "-";
		}

		// Re-evaluated on every enable, so the affordability check is current each time the panel
		// opens.
		gameObject.GetComponent<Button>().interactable = GameController.CommonLibrary.Metal >= unit.Metal;
		GameController.UIController.Orders.SetActive(false);
	}

	public void OnClick()
	{
		if(DefenderPrefab.GetComponent<Unit>().UnitType == Enums.UnitTypes.Defender)
		{
			DefenderButton button = GameController.UIController.Factory.GetComponent<Factory>().senderButton.GetComponent<DefenderButton>();
			button.Defender = GameController.SpawnController.CreateNewDefender(DefenderPrefab, button).GetComponent<Defender>();
			GameController.UIController.Factory.SetActive(false);
		}
		if(DefenderPrefab.GetComponent<Unit>().UnitType == Enums.UnitTypes.Building)
		{
			GameController.UIController.BuildingsFactory.GetComponent<Factory>().buildingPlace.GetComponent<BuildingPlace>().Build(DefenderPrefab);
			GameController.UIController.BuildingsFactory.SetActive(false);
		}
		GameController.UIController.Orders.SetActive(false);
		// The cost comes from the Unit cached in OnEnable, read from the same DefenderPrefab.
		GameController.CommonLibrary.SpentMetal(unit.Metal);
	}

#endregion
}
