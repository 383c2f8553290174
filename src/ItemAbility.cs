/*
 * Item ability whose stock maximum is mirrored into the slot's label when set.
 */
using UnityEngine;

public class ItemAbility : Ability
{
    int mStockMaximum;

    public ItemAbility(Actor owner) : base(owner) { }

    public virtual int StockMaximum
    {
        get
        {
            return mStockMaximum;
        }
        set
        {
            mStockMaximum = value;
            // The label is skipped when there is no slot or no label.
            if (Slot != null && Slot.StockMaximum != null)
            {
                Slot.StockMaximum.text = "" + mStockMaximum;
            }
        }
    }
}
