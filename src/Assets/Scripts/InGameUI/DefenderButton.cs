using UnityEngine;
using UnityEngine.UI;

public class DefenderButton : MonoBehaviour
{
#region Fields

	public Image OrderImage;
	public Text CollectedMetalText;
	/// <summary>
	/// Shown while the defender waits for a movement point on the map
	/// </summary>
	public Sprite MovementSprite;

	private Defender defender;

#endregion

#region Properties

	/// <summary>
	/// The defender of this slot, null for an empty slot
	/// </summary>
	public Defender Defender
	{
		get
		{
			return defender;
		}
		set
		{
			defender = value;
			ResetDefenderSprite();
		}
	}

#endregion

#region Methods

	/// <summary>
	/// An empty slot opens the factory, a slot with a defender opens its orders
	/// </summary>
	public void OnClick()
	{
		UIController uiController = GameController.UIController;
		if(defender == null)
		{
			uiController.Factory.GetComponent<Factory>().senderButton = gameObject;
			uiController.Factory.SetActive(true);
		}
		else
		{
			uiController.Orders.GetComponent<OrdersPanel>().Defender = defender;
			uiController.Orders.SetActive(true);
		}
	}

	public void SetMovementSprite()
	{
		GetComponent<Image>().sprite = MovementSprite;
	}

	public void ResetDefenderSprite()
	{
		GetComponent<Image>().sprite = defender != null ? defender.AvatarSprite : null;
	}

	public void ShowCollectedMetal(float metal)
	{
		CollectedMetalText.text = "+" + metal;
	}

#endregion
}
