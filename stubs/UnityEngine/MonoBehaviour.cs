// Stands in for UnityEngine.MonoBehaviour (a script: its Awake, OnEnable, Start, Update, LateUpdate,
// OnDisable and OnDestroy are called by EngineHost), coroutines and their yield instructions, and
// Invoke/InvokeRepeating by method name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mOnEnabled;   // OnEnable delivered and OnDisable not yet
        internal bool mStarted;
        internal readonly List<Coroutine> mCoroutines = new List<Coroutine>();

        // Runs the routine at once up to its first yield, then once a frame as its yields allow.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            mCoroutines.Add(c);
            EngineHost.msCoroutines.Add(c);
            c.Run();
            return c;
        }

        // Stops the coroutine started with this very enumerator (a new call of the method is another one).
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in mCoroutines.ToArray())
            {
                if (c.mRoutine == routine)
                {
                    c.Finish();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in mCoroutines.ToArray())
            {
                c.Finish();
            }
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.msInvokes.Add(new EngineHost.InvokeEntry(this, methodName, Time.time + time, 0f));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.msInvokes.Add(new EngineHost.InvokeEntry(this, methodName, Time.time + time, repeatRate));
        }

        public void CancelInvoke(string methodName)
        {
            foreach (EngineHost.InvokeEntry e in EngineHost.msInvokes)
            {
                if (ReferenceEquals(e.Owner, this) && e.Method == methodName)
                {
                    e.Cancelled = true;
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;

        // Scaled time, as Unity.
        public WaitForSeconds(float seconds)
        {
            mSeconds = seconds;
        }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the top
    // one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoutine;
        private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        private object mWait;
        private int mYieldFrame;
        private float mResumeTime;
        internal bool mDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mRoutine = routine;
            mStack.Push(routine);
        }

        // A coroutine resumes in a later frame than the one it yielded in.
        internal bool IsReady()
        {
            if (mDone)
            {
                return false;
            }
            if (Time.frameCount <= mYieldFrame)
            {
                return false;
            }
            if (mWait is WaitForSeconds)
            {
                return Time.time >= mResumeTime;
            }
            if (mWait is WWW)
            {
                return ((WWW)mWait).WaitDone();
            }
            if (mWait is Coroutine)
            {
                return ((Coroutine)mWait).mDone;
            }
            return true;
        }

        internal void Run()
        {
            while (!mDone)
            {
                IEnumerator top = mStack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (mDone)
                {
                    return;
                }
                if (!more)
                {
                    mStack.Pop();
                    if (mStack.Count == 0)
                    {
                        Finish();
                    }
                    continue;
                }
                IEnumerator nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    mStack.Push(nested);
                    continue;
                }
                mWait = top.Current;
                mYieldFrame = Time.frameCount;
                WaitForSeconds w = mWait as WaitForSeconds;
                if (w != null)
                {
                    mResumeTime = Time.time + w.mSeconds;
                }
                return;
            }
        }

        internal void Finish()
        {
            mDone = true;
            mOwner.mCoroutines.Remove(this);
        }
    }
}
