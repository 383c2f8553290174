// Stand-in for DOTween (DG.Tweening): the one shortcut the game calls, Transform.DOLocalMoveY, as a
// real tween with DOTween's defaults (starts at once, OutQuad ease, scaled time, killed when done
// or when its target is destroyed), driven every frame by a hidden runner object.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        /// <summary>
        /// Advances by dt; returns false once the tween is complete or its target is gone.
        /// </summary>
        internal abstract bool Advance(float dt);
    }

    /// <summary>
    /// Moves one local axis (y) of a transform from the value it has when the tween starts to the end
    /// value; the other axes keep whatever they have.
    /// </summary>
    public sealed class Tweener : Tween
    {
        private Transform mTarget;
        private float mStartY;
        private float mEndY;
        private float mDuration;
        private float mElapsed;
        private bool mStarted;

        internal Tweener(Transform target, float endValue, float duration)
        {
            mTarget = target;
            mEndY = endValue;
            mDuration = duration;
        }

        internal override bool Advance(float dt)
        {
            if (mTarget == null)
            {
                return false;
            }
            if (!mStarted)
            {
                mStarted = true;
                mStartY = mTarget.localPosition.y;
            }
            mElapsed += dt;
            float t = (mDuration > 0f) ? Mathf.Clamp01(mElapsed / mDuration) : 1f;
            float eased = -t * (t - 2f);
            Vector3 pos = mTarget.localPosition;
            pos.y = mStartY + (mEndY - mStartY) * eased;
            mTarget.localPosition = pos;
            return t < 1f;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            Tweener tween = new Tweener(target, endValue, duration);
            DOTweenRunner.Add(tween);
            return tween;
        }
    }

    /// <summary>
    /// The hidden object that plays the live tweens each frame; it survives scene loads.
    /// </summary>
    internal class DOTweenRunner : MonoBehaviour
    {
        private static DOTweenRunner msInstance;
        private List<Tween> mTweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (msInstance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                msInstance = go.AddComponent<DOTweenRunner>();
            }
            msInstance.mTweens.Add(tween);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            for (int i = 0; i < mTweens.Count; )
            {
                if (mTweens[i].Advance(dt))
                {
                    ++i;
                }
                else
                {
                    mTweens.RemoveAt(i);
                }
            }
        }
    }
}
