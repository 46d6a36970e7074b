using Enums;
using UnityEngine;

public class OrdersPanel : MonoBehaviour
{
#region Fields

	/// <summary>
	/// The defender that receives the chosen order
	/// </summary>
	public Defender Defender;

#endregion

#region Methods

	/// <summary>
	/// Gives the order to the defender when it can take it, and closes the panel
	/// </summary>
	/// <param name="order">Number of the order in Enums.Orders</param>
	public void SetOrder(int order)
	{
		if(Defender != null && Defender.PossibleOrders.Contains((Orders)order))
		{
			Defender.Order = (Orders)order;
		}
		gameObject.SetActive(false);
	}

#endregion
}
