/*
 * An Item subclass reporting ItemType.HPRecover, with a percent field defaulting to 0.
 */
using UnityEngine;

public class HPRecover : Item
{
	public float percent = 0;

	public HPRecover()
		: base()
	{
		
	}

    public override ItemType GetItemType()
	{
		return ItemType.HPRecover;
	}
}
