// Stand-in for spine-unity: SkeletonAnimation, the component that plays a skeleton's animations on
// track 0 of its AnimationState every frame (global namespace, as in spine-unity 2.x), and
// SkeletonDataAsset (Spine.Unity), the skeleton data it was given, known here by name only.
using Spine.Unity;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object
    {
    }
}

public class SkeletonAnimation : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public Spine.Skeleton skeleton;
    public Spine.AnimationState state;
    public bool loop;
    public float timeScale = 1f;

    private string _animationName;

    /// <summary>
    /// Reads the animation track 0 plays (null once a non-looping one has ended). Setting a name
    /// other than the last one set starts it with the current loop; an empty name clears the track.
    /// </summary>
    public string AnimationName
    {
        get
        {
            Spine.TrackEntry entry = (state != null) ? state.GetCurrent(0) : null;
            return (entry == null) ? null : entry.Animation.Name;
        }
        set
        {
            if (_animationName == value)
            {
                return;
            }
            _animationName = value;
            if (state == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(value))
            {
                state.ClearTrack(0);
            }
            else
            {
                state.SetAnimation(0, value, loop);
            }
        }
    }

    /// <summary>
    /// The mesh renderer spine-unity requires is added with the component; then the skeleton is
    /// built.
    /// </summary>
    protected void Awake()
    {
        if (GetComponent<Renderer>() == null)
        {
            gameObject.AddComponent<Renderer>();
        }
        Reset();
    }

    /// <summary>
    /// Builds a new skeleton and a new AnimationState (handlers added to the old state are left
    /// behind), and starts the last set animation again from its beginning.
    /// </summary>
    public void Reset()
    {
        skeleton = new Spine.Skeleton();
        state = new Spine.AnimationState();
        if (!string.IsNullOrEmpty(_animationName))
        {
            state.SetAnimation(0, _animationName, loop);
            state.Update(0f);
        }
    }

    protected void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}
