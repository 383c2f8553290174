/*
 * Base for lobby panels: it moves the panel between a hidden and a shown x position and forwards
 * show, hide and switch requests to the Lobby it is registered with. Subclasses override PanelShow
 * and PanelHide, which run after the move, and use mLobby, which stays null until RegisterToLobby
 * is called.
 */
using UnityEngine;

public class KXPanel : KXUI
{
	protected const int DEPTH_BOTTOM = 1;
	protected const int DEPTH_MID = 5;
	protected const int DEPTH_TOP = 10;
	// Values of Game.CurrentPanelID: KXMainMenuPanel.Go2Shop sets 10 when the shop opens.
	public static class PanelID { public const int Lobby = 0, Shop = 10; }

	protected UIPanel UIPanel;
	protected Lobby mLobby;
	protected int UiId;
	protected object PanelParams;

	protected override void UIAwake()
	{
		this.UIPanel = GetComponent<UIPanel>();
		InitHidePosition();
	}

	public void RegisterToLobby(Lobby lobby, int uiId)
	{
		UiId = uiId;
		mLobby = lobby;
	}

	public virtual void SetParams(object o){
		PanelParams = o;
	}

	public void SetDepth(int depth)
	{
		if (this.UIPanel != null)
		{
			this.UIPanel.depth = depth;
		}
	}

	private void InitHidePosition()
	{
        // The two-argument Vector3 constructor sets z to 0; y is kept and only x differs between
        // the shown and hidden states.
        thisTransform.localPosition = new Vector3(HideV3X, thisTransform.localPosition.y);
	}

	public virtual string GetBackgroundSpriteName()
	{
		return null;
	}

	protected override void Show()
	{
		if(thisTransform.localPosition.x != ShowV3X)
		{
            thisTransform.localPosition = new Vector3(ShowV3X, thisTransform.localPosition.y);
		}
		
		PanelShow();
	}

	protected override void Hide()
	{
		if(thisTransform.localPosition.x != HideV3X)
		{
            thisTransform.localPosition = new Vector3(HideV3X, thisTransform.localPosition.y);
		}

		PanelHide();
	}

	protected virtual void PanelShow() { }

	protected virtual void PanelHide() { }

	/// <summary>
	/// Each request is wrapped as UIParams with a SWITCH, SHOW or HIDE status; if no lobby is
	/// registered, the request is dropped.
	/// </summary>
	protected virtual void SwitchUI(int id, object o = null)
	{
		if (mLobby != null)
		{
			mLobby.UIInvoke(new UIParams(id, UICallbackStatus.SWITCH, o));
		}
	}

	protected virtual void ShowUI(int id, object o = null)
	{
		if (mLobby != null)
		{
			mLobby.UIInvoke(new UIParams(id, UICallbackStatus.SHOW, o));
		}
	}

	protected virtual void HideUI(int id, object o = null)
	{
		if (mLobby != null)
		{
			mLobby.UIInvoke(new UIParams(id, UICallbackStatus.HIDE, o));
		}
	}

	public void ShowToast(string text)
	{
        mLobby.ShowToast(text);
	}
}
