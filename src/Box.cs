/*
 * An Item subclass whose only added behavior is reporting ItemType.Box.
 */
using UnityEngine;

public class Box : Item
{
	public Box()
		: base()
	{

	}

    public override ItemType GetItemType()
	{
		return ItemType.Box;
	}
}
