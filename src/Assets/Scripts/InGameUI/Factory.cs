using UnityEngine;

public class Factory : MonoBehaviour
{
#region Fields

	/// <summary>
	/// The defender slot button that opened the factory
	/// </summary>
	public GameObject senderButton;
	/// <summary>
	/// The building place that opened the buildings factory
	/// </summary>
	public GameObject buildingPlace;

#endregion

#region Methods

	public void ShowBuildingFactory(GameObject place)
	{
		buildingPlace = place;
		gameObject.SetActive(true);
	}

#endregion
}
