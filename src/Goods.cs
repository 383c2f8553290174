/*
 * Empty class with only a parameterless constructor and no data or behaviour.
 */
using UnityEngine;
public  class Goods
{
    public Goods()
    {

    }
}
