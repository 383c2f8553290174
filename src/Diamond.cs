/*
 * Describes a purchasable diamond pack: the amount of diamonds it adds, its price, a product id
 * and bonus shield and bomb counts. Packs come either from explicit values or from one of three
 * fixed sizes, and SubjoinString turns the bonuses into display text.
 */
using UnityEngine;

public class Diamond
{
    public enum Type
    {
        SMALL=0,
        MEDIUM=1,
        LARGE=2,
    }

    float price;
    int addQty;
    float subjoinQty;

    int subjoinShield;
    int subjoinBomb;

    int pId;

    /// <summary>
    /// Leaves subjoinQty at its default of 0, so only packs built from a Type carry a nonzero
    /// SubjoinQty.
    /// </summary>
    public Diamond(int aQty,float price,int pid,int sShield,int sBomb)
    {
        addQty = aQty;
        this.price = price;
        pId = pid;
        subjoinShield = sShield;
        subjoinBomb = sBomb;
    }

    /// <summary>
    /// Each size sets fixed numbers; for example, MEDIUM gives 150 diamonds for 15 with 3 shields
    /// and 3 bombs, and product id 3. A value outside the three members only logs an error and
    /// leaves every field at 0.
    /// </summary>
    public Diamond(Type t)
    {
        if (t == Type.SMALL)
        {
            addQty = 60;
            price = 6;
            subjoinQty = 0;
            pId = 2;
        }
        else if (t == Type.MEDIUM)
        {
            addQty = 150;
            price = 15;
            subjoinQty = 1;
            subjoinShield = 3;
            subjoinBomb = 3;
            pId = 3;
        }
        else if (t == Type.LARGE)
        {
            addQty = 300;
            price = 30;
            subjoinQty = 1;
            subjoinShield = 10;
            subjoinBomb = 10;
            pId = 4;
        }
        else
        {
            Game.Singleton.LogError("没有该类型的钻石包");
        }
    }

    public float Price
    {
        get
        {
            return price;
        }
    }

    public int AddQty
    {
        get
        {
            return addQty;
        }
    }

    public float SubjoinQty
    {
        get
        {
            return subjoinQty;
        }
    }

    public int SubjoinShield
    {
        get
        {
            return subjoinShield;
        }
        set
        {
            subjoinShield = value;
        }
    }

    public int SubjoinBomb
    {
        get
        {
            return subjoinBomb;
        }
        set
        {
            subjoinBomb = value;
        }
    }

    public int PId
    {
        get
        {
            return pId;
        }
        set
        {
            pId = value;
        }
    }

    /// <summary>
    /// Each bonus is added only when it is above 0. For 3 shields and 3 bombs the result is the
    /// shield segment followed by a comma and the bomb segment. With only bombs, the text starts
    /// with that comma, and with neither it is empty.
    /// </summary>
    public string SubjoinString()
    {
        string r = string.Empty;
        if(subjoinShield > 0)
        {
            r = "护盾[ffff00]+" + subjoinShield.ToString();
        }
        if(subjoinBomb > 0)
        {
            r = r + ",[ffffff]必杀技[ffff00]+" + subjoinBomb.ToString();
        }
        return r;
    }
}
