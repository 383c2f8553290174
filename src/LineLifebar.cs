/*
 * Lifebar that also pushes every value it is given onto the Life slider.
 */
using UnityEngine;

public class LineLifebar : Lifebar
{
    public UISlider Life;
    public override void OnGameInitialize()
    {
        base.OnGameInitialize();
    }

    public override void SetValue(float value)
    {
        base.SetValue(value);
        Life.value = value;        
    }
}
