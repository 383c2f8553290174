/*
 * An Item subclass reporting ItemType.Power; Max stays false unless set.
 */
using UnityEngine;

public class Power : Item
{
	public bool Max = false;
		
	public Power()
		: base()
	{

	}

    public override ItemType GetItemType()
	{
		return ItemType.Power;
	}
}
