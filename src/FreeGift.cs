/*
 * A gift item that, on Start, takes popup config 7 if it exists and otherwise 8. It sets its HP to
 * 0 when neither config exists.
 */
using UnityEngine;

public class FreeGift : Item
{
    public FreeGift()
        : base()
    {
    }
    
    public int Pid { get; set; }

    public override ItemType GetItemType()
    {
        return ItemType.Gift;
    }

    private void Start()
    {
        PopupConfig pc = GameData.Singleton.PopContainer.GetPCById(7);
        PopupConfig pc2 = GameData.Singleton.PopContainer.GetPCById(8);
        if (pc == null && pc2 == null)
        {
            SetHP(0f);
            return;
        }

        if (pc2 != null)
            Pid = 8;

        // This is checked after pc2, so when both configs exist Pid ends as 7.
        if (pc != null)
            Pid = 7;
    }
}
