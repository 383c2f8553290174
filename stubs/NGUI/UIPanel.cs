// Stand-in for NGUI's UIPanel (draw order, alpha and clip region it would draw with) and UIRoot
// (the top of the UI hierarchy; its screen scaling has nothing to scale here).
using UnityEngine;

public class UIPanel : UIRect
{
    private float mAlpha = 1f;
    public int depth;
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}

public class UIRoot : MonoBehaviour
{
}
