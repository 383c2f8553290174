/*
 * Drives a Spine SkeletonAnimation found on the actor's "body" child and keeps a state number, a
 * loop flag and a playback speed beside it. The Spine component's timeScale is the stored playback
 * speed multiplied by the game scene's time scale, unless a caller asks to ignore the scene scale.
 * SyncGameSceneTimeScale reapplies that product from the stored speed. SwitchAnimation and
 * GetAnimNameByState have empty or default bodies for derived types to override.
 */
using UnityEngine;

//Actor animator, actually an animation state machine.
public class ActorAnimator
{
    protected SkeletonAnimation mSpineAnim;
    /// <summary>
    /// Starts at -2 and only becomes 0 through ResetPlayback; nothing in this class sets any other
    /// value.
    /// </summary>
    protected int mCurrentState = -2;
    protected float mPlaybackSpeed = 1.0f;

    private bool mLoop;

    private static bool msUsingLegacyWay = false;

    public SkeletonAnimation SpineAnim
    {
        get
        {
            return mSpineAnim;
        }
    }

    public int CurrentAnimState
    {
        get
        {
            return mCurrentState;
        }
    }

    public float PlaybackSpeed
    {
        get
        {
            return mPlaybackSpeed;
        }
    }

    public virtual bool loop
    {
        get { return mLoop; }
        set 
        { 
            mLoop = value;
            // Writes straight through to the Spine component so the cached flag and the
            // component's flag stay the same.
            SpineAnim.loop = value;
        }
    }

    public virtual void Initialize(GameObject chrObj)
    {
        // Find with a plain name looks only at direct children; if there is no "body" child or it
        // has no SkeletonAnimation, mSpineAnim keeps its previous value.
        Transform body = chrObj.transform.Find("body");
        if (body != null)
        {
            mSpineAnim = body.GetComponent<SkeletonAnimation>();
        }
        if (mSpineAnim == null)
        {
            return;
        }
    }

    public virtual void ResetPlayback()
    {
        SetPlaybackSpeed(1.0f);
        mCurrentState = 0;
    }

    public virtual void SwitchAnimation(int st, float playbackSpeed = 1.0f) { }

    /// <summary>
    /// Sets the Spine component directly and leaves mCurrentState and mLoop unchanged.
    /// </summary>
    public virtual void PlayAnimation(string animName, bool loop)
    {
        mSpineAnim.loop = loop;
        mSpineAnim.AnimationName = animName;
    }

    public virtual void SetPlaybackSpeed(float speed, bool ignoreInGameTimeScale = false)
    {
        // The speed is stored even when there is no Spine component, so a later
        // SyncGameSceneTimeScale still uses it.
        mPlaybackSpeed = speed;
        if (mSpineAnim != null)
        {
            if (ignoreInGameTimeScale)
            {
                mSpineAnim.timeScale = mPlaybackSpeed;
            }
            else
            {
                // For example, speed 2 with GameTimeScale 0.5 gives timeScale 1, while with
                // ignoreInGameTimeScale it would be 2.
                mSpineAnim.timeScale = mPlaybackSpeed * GameScene.Singleton.GameTimeScale;
            }
        }
    }

    public virtual void SyncGameSceneTimeScale()
    {
        if (mSpineAnim != null)
        {
            mSpineAnim.timeScale = mPlaybackSpeed * GameScene.Singleton.GameTimeScale;
        }
    }

    public virtual string GetAnimNameByState(int st) { return "Unknown"; }
}
