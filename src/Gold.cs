/*
 * An Item subclass reporting ItemType.Gold; goldValue starts at 0 and Start does nothing.
 */
using UnityEngine;

public class Gold : Item
{
	public int goldValue = 0;

	public Gold()
		: base()
	{

	}

    public override ItemType GetItemType()
	{
		return ItemType.Gold;
	}

    private void Start()
    {
    }
}
