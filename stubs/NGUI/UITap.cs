// Stand-in for what NGUI's UICamera does when a touch goes down and up on a widget's collider: it
// sends OnPress(true), OnPress(false) and OnClick (and OnDoubleClick for a second click within
// 0.35 s) to the scripts of the object hit. The host (run/ or a test) taps by naming the object.
using UnityEngine;

public static class UITap
{
    private static GameObject msLastClicked;
    private static float msLastClickTime;

    /// <summary>
    /// A tap reaches only an object active in the scene whose collider, if it has one, is enabled:
    /// anything else the touch's raycast would not hit. Returns whether the tap was delivered.
    /// </summary>
    public static bool Tap(GameObject go)
    {
        if (go == null || !go.activeInHierarchy)
        {
            return false;
        }
        Collider col = go.GetComponent<Collider>();
        if (col != null && !col.enabled)
        {
            return false;
        }
        EngineHost.SendToObject(go, "OnPress", true);
        EngineHost.SendToObject(go, "OnPress", false);
        EngineHost.SendToObject(go, "OnClick", null);
        float time = Time.time;
        if (msLastClicked == go && msLastClickTime + 0.35f > time)
        {
            EngineHost.SendToObject(go, "OnDoubleClick", null);
        }
        msLastClicked = go;
        msLastClickTime = time;
        return true;
    }
}
