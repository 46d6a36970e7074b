/*
 * Pairs an order value with the sprite used to show it.
 */
using Enums;
using UnityEngine;

public struct OrderIcons
{
    public Orders Order;
    public Sprite Icon;

    public OrderIcons(Orders order, Sprite icon)
    {
        Order = order;
        Icon = icon;
    }
}
