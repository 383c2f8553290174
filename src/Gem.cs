/*
 * An Item subclass reporting ItemType.Gem; gemValue starts at 0 until set.
 */
using UnityEngine;

public class Gem : Item
{
	public int gemValue = 0;

	public Gem()
		: base()
	{

	}

    public override ItemType GetItemType()
	{
		return ItemType.Gem;
	}
}
