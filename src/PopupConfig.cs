using System.Collections.Generic;

/// <summary>
/// A gift popup, a row of KXCR_<channel>_<version>_<province>.csv:
/// Id, Enabled(0/1), PopType, PopSequence, CloseStyle, ClickRect, IsFinger(0/1),
/// IsNeedMatchOperator(0/1), PackageList (BigGiftBag product ids joined by '|').
/// </summary>
public class PopupConfig : IResolver
{
    public int Id;
    public bool Enabled;
    /// <summary>0, 1 or 2: the popup layout.</summary>
    public int PopType;
    /// <summary>0 shows only the first package of the list.</summary>
    public int PopSequence;
    /// <summary>1 shows the close button of a paid package after a delay.</summary>
    public int CloseStyle;
    /// <summary>0 fits the buy button's collider to its sprite, 1 makes it 1.5 times larger.</summary>
    public int ClickRect;
    public bool IsFinger;
    /// <summary>Only for a phone whose SIM carrier is known, since the packages are paid through it.</summary>
    public bool IsNeedMatchOperator;
    public List<int> PackageList = new List<int>();

    public IResolver onLoadCsvToObject(string[] values)
    {
        int index = 0;
        PopupConfig p = new PopupConfig();
        p.Id = int.Parse(values[index++]);
        p.Enabled = int.Parse(values[index++]) != 0;
        p.PopType = int.Parse(values[index++]);
        p.PopSequence = int.Parse(values[index++]);
        p.CloseStyle = int.Parse(values[index++]);
        p.ClickRect = int.Parse(values[index++]);
        p.IsFinger = int.Parse(values[index++]) != 0;
        p.IsNeedMatchOperator = int.Parse(values[index++]) != 0;
        foreach (string id in values[index++].Split('|'))
        {
            p.PackageList.Add(int.Parse(id));
        }
        return p;
    }

    /// <summary>
    /// Turns the popup off when it cannot be paid on this phone, or when none of its packages can
    /// still be bought (unknown, sold out, or already owned).
    /// </summary>
    public void Filter()
    {
        if (IsNeedMatchOperator && StringUtil.IsNull(Game.Singleton.GetCarriersSubfix()))
        {
            Enabled = false;
            return;
        }
        bool canBuy = false;
        foreach (int productId in PackageList)
        {
            BigGiftBag bag = BigGiftBag.GetGiftByProductId(productId);
            if (bag != null && bag.CanBuyCount != 0)
            {
                canBuy = true;
            }
        }
        if (!canBuy)
        {
            Enabled = false;
        }
    }
}
