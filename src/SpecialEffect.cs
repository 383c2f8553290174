/*
 * An effect taken from the pool starts through Initialize or Replay. While playing, Update keeps
 * it at its target's offset and counts its time. Destroy then stops it and hands the object back
 * to AssetsManager's effect pool. mPlaying gates both Update and Destroy, so an effect does
 * nothing until replayed and returns to the pool once per play.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pooled visual effect. It plays for Duration seconds (-1 = until Destroy), may follow a
/// target, and returns to the pool under PrefabName.
/// </summary>
public class SpecialEffect : MonoBehaviour
{
    [HideInInspector]
    public string PrefabName;

    protected float mDuration = 1.0f;
    protected float mTime;
    protected bool mPlaying;
    protected GameObject mTarget;
    protected Vector3 mTargetOffset;

    public float Duration { get { return mDuration; } }

    public virtual EffectType GetActorType()
    {
        return EffectType.Normal;
    }

    public virtual void Initialize()
    {
        Replay();
    }

    public virtual void Replay()
    {
        mTime = 0;
        mPlaying = true;
    }

    /// <summary>
    /// Follows the target, keeping the offset it has now.
    /// </summary>
    public void SetTarget(GameObject target)
    {
        mTarget = target;
        if (target != null)
        {
            // The offset is taken now, so the effect must be placed before this call.
            mTargetOffset = transform.position - target.transform.position;
        }
    }

    public virtual void SetSize(float size)
    {
        transform.localScale = Vector3.one * size;
    }

    public virtual void Destroy()
    {
        // A second Destroy in the same play, from Update or a caller, does nothing.
        if (!mPlaying)
        {
            return;
        }
        mPlaying = false;
        // Dropping the target keeps a pooled effect from holding or following it.
        mTarget = null;
        AssetsManager.Singleton.DestroyGameObject(gameObject, AssetsManager.ResType.Effect, PrefabName);
    }

    /// <summary>
    /// Collects depth first, each transform before its children, taking at most one T per
    /// transform.
    /// </summary>
    protected void AddAllChilds<T>(List<T> list, Transform tr) where T : Component
    {
        T c = tr.GetComponent<T>();
        if (c != null)
        {
            list.Add(c);
        }
        for (int i = 0; i < tr.childCount; i++)
        {
            AddAllChilds<T>(list, tr.GetChild(i));
        }
    }

    void Update()
    {
        if (!mPlaying)
        {
            return;
        }
        if (mTarget != null)
        {
            transform.position = mTarget.transform.position + mTargetOffset;
        }
        // A negative duration never expires; with 1 second, Destroy runs on the first frame where
        // the summed deltas reach 1.
        if (mDuration >= 0)
        {
            mTime += Time.deltaTime;
            if (mTime >= mDuration)
            {
                Destroy();
            }
        }
    }
}
