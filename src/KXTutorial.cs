using UnityEngine;

/// <summary>
/// Tutorial bookkeeping. An event counts as finished once its flag is saved in PlayerPrefs. The
/// place an event belongs to asks with finishHere = true: the answer is still the state before the
/// call, and the flag is saved, so the event's first pass is its only one. No tutorial runs in
/// this code, so no event is current and nothing blocks input.
/// </summary>
public class KXTutorial
{
    private static KXTutorial msSingleton;

    public static KXTutorial Singleton
    {
        get
        {
            if (msSingleton == null)
            {
                msSingleton = new KXTutorial();
            }
            return msSingleton;
        }
    }

    /// <summary>The running tutorial event, null when none runs.</summary>
    public TutorialEvent CurEvent { get; private set; }

    public bool HasEvent
    {
        get { return CurEvent != null; }
    }

    public bool IsInputBlocked
    {
        get { return CurEvent != null && CurEvent.mInputBlockFlag != TutorialEvent.InputBlock.None; }
    }

    public bool IsEventFinished(int id, bool finishHere = false)
    {
        string key = "tutorial_event_" + id;
        bool finished = PlayerPrefs.GetInt(key, 0) == 1;
        if (finishHere && !finished)
        {
            PlayerPrefs.SetInt(key, 1);
        }
        return finished;
    }
}
