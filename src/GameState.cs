using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The root script of a scene. Game finds it when the scene is loaded and drives it: Initialize,
/// PostInitialize, DoGameUpdate every frame (false means finished), then Uninitialize and
/// PostUninitialize.
/// </summary>
public abstract class GameState : MonoBehaviour
{
    public enum States
    {
        Initializing,
        Lobby,
        Battle
    }

    /// <summary>
    /// Sends events to the handlers registered through Game.RegisterEventHandler, at once or after
    /// a delay in seconds.
    /// </summary>
    public class EventProcessor
    {
        private class DelayedEvent
        {
            public GameEvent Event;
            public float Delay;
        }

        private List<DelayedEvent> mDelayed = new List<DelayedEvent>();

        public void SendEvent(GameEvent evt, object sender, float delay)
        {
            if (delay <= 0f)
            {
                Game.Singleton.DispatchEvent(evt);
            }
            else
            {
                DelayedEvent d = new DelayedEvent();
                d.Event = evt;
                d.Delay = delay;
                mDelayed.Add(d);
            }
        }

        /// <summary>Called by Game every frame the state runs.</summary>
        public void UpdateEvents(float dt)
        {
            if (mDelayed.Count == 0)
            {
                return;
            }
            List<DelayedEvent> due = new List<DelayedEvent>();
            foreach (DelayedEvent d in mDelayed)
            {
                d.Delay -= dt;
                if (d.Delay <= 0f)
                {
                    due.Add(d);
                }
            }
            foreach (DelayedEvent d in due)
            {
                mDelayed.Remove(d);
                Game.Singleton.DispatchEvent(d.Event);
            }
        }
    }

    public readonly EventProcessor EventProc = new EventProcessor();

    public abstract States GetStateEnum();

    public abstract void Initialize();

    public abstract void PostInitialize();

    /// <summary>Returns false when the state has finished.</summary>
    public abstract bool DoGameUpdate();

    public abstract void Uninitialize();

    public abstract void PostUninitialize();
}
