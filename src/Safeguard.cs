/*
 * An Item subclass whose only added behavior is reporting ItemType.Safeguard.
 */
using UnityEngine;

public class Safeguard : Item
{
	public Safeguard()
		: base()
	{

	}

    public override ItemType GetItemType()
	{
		return ItemType.Safeguard;
	}	
}
