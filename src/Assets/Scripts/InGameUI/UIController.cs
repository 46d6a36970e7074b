using Enums;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
#region Fields

	public GameObject EndLevelPanel;
	public GameObject Factory;
	public GameObject BuildingsFactory;
	public GameObject Orders;
	public GameObject CofirmationPanel;
	public GameObject SettingsPanel;
	public Text SurvivalTimer;
	public Text ConditionsPresenter;
	public List<OrderIcons> OrdersSprites;
	public List<Button> DefenderButtons;

#endregion

#region Methods

	/// <summary>
	/// Time as minutes and seconds
	/// </summary>
	/// <param name="seconds">Time in seconds</param>
	/// <returns>Time as m:ss</returns>
	public string FormatTime(int seconds)
	{
		return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
	}

	/// <summary>
	/// Shows the level's win and lose conditions in the player's language
	/// </summary>
	public void UpdateConditionsPresenter(WinConditions winCondition, LoseConditions loseCondition)
	{
		ConditionsPresenter.text = Localization.Get(winCondition.ToString(), gameObject) + "\n" + Localization.Get(loseCondition.ToString(), gameObject);
	}

	private void Start()
	{
		UpdateConditionsPresenter(GameController.CommonLibrary.WinCondition, GameController.CommonLibrary.LoseCondition);
	}

#endregion
}
