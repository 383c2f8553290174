/*
 * Sends a DoubleClickEvent to the current game state unless the tutorial is blocking input.
 */
using UnityEngine;

public class DoubleClick : MonoBehaviour {
	public DoubleClick() {
	}

	public void OnDoubleClick()
	{
		if (KXTutorial.Singleton.IsInputBlocked)
			return;
		DoubleClickEvent evt = new DoubleClickEvent();
		Game.Singleton.CurrentState.EventProc.SendEvent(evt, null, 0.0f);
	}
}
