using UnityEngine;

/// <summary>
/// The members of Emitter that each kind of emitter overrides (Emit, CalcBPS, GetEmitterType), as
/// a plain emitter has them. A plain emitter only groups sub-emitters, which run on their own, so
/// it has nothing to fire and stays idle.
/// </summary>
public partial class Emitter
{
    protected virtual void Emit(float dt)
    {
        mCurAction = null;
    }

    /// <summary>
    /// Bullets per second of the whole group.
    /// </summary>
    public virtual float CalcBPS()
    {
        LoadSubEmiter();
        float bps = 0;
        for (int i = 0; i < mSubEmiters.Count; i++)
        {
            bps += mSubEmiters[i].CalcBPS();
        }
        return bps;
    }

    public virtual EmitterType GetEmitterType()
    {
        return EmitterType.None;
    }
}
