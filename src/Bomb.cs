/*
 * An Item subclass whose only added behavior is reporting ItemType.Bomb.
 */
using UnityEngine;

public class Bomb : Item
{
	public Bomb()
		: base()
	{
		
	}

	public override ItemType GetItemType()
	{
		return ItemType.Bomb;
	}

}
