/*
 * Ties the laser's aim state to the held Fire1 button, resetting the emitter on each press and
 * release change before the base per-frame update.
 */
using UnityEngine;

public class HXSM_LaserEmitter : LaserEmitter
{
    public override void OnGameUpdate(float dt)
    {
        if (Input.GetButton("Fire1"))
        {
            if (!IsAim)
            {
                SetAim(true);
                Reset();
            }
        }
        else
        {
            if (IsAim)
            {
                SetAim(false);
                Reset();
            }
        }
        base.OnGameUpdate(dt);
    }
}
