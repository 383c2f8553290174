/*
 * Holds an integer id, a UICallbackStatus and any object, filled by its constructor.
 */
using UnityEngine;

public class UIParams {
    public int id;
    public UICallbackStatus us;
    public System.Object o;
    public UIParams(int id, UICallbackStatus us, System.Object o)
    {
        this.id = id;
        this.us = us;
        this.o = o;
    }
}
