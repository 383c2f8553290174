using UnityEngine;
using FEExtension;
public  class Goods
{
    /// <summary>
    /// Holds no data.
    /// </summary>
    public Goods()
    {

    }
}
