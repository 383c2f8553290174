/*
 * Pairs an item ID with a quantity. The constructor takes the count first and the ID second, and
 * both fields stay publicly writable.
 */
using UnityEngine;

public class EndlessItem
{
    public EndlessItem(int num, int id)
    {
        ID = id;
        Num = num;
    }
    
    //物品ID
    public int iD = 0;
    public int ID
    {
        get { return iD; }
        set { iD = value; }
    }

    //物品数量
    public int num = 0;
    public int Num
    {
        get { return num; }
        set { num = value; }
    }
}
