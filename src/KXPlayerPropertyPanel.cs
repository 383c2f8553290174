/*
 * Shows the player's stamina, coin and diamond totals plus a stamina timer text, and opens the
 * lobby's purchase dialog for each. UIStart caches the "Num" label under each resource object,
 * installs the stamina callbacks on Game.Singleton and writes the current totals. Refresh rewrites
 * the totals from PlayerInfo.
 */
using UnityEngine;

public class KXPlayerPropertyPanel : KXPanel
{
	public GameObject Stamina;
	public GameObject Coin;
	public GameObject Diamond;
    public UILabel TimeUILabel;

	UILabel StaminaNumLabel;
	UILabel CoinNumUILabel;
	UILabel DiamondNumUILabel;

	protected override void UIStart()
	{
        TimeUILabel.gameObject.SetActive(false);

		if (Stamina != null)
		{
			StaminaNumLabel = Stamina.transform.FindChild("Num").GetComponent<UILabel>();
		}
		if (Coin != null)
		{
			CoinNumUILabel = Coin.transform.FindChild("Num").GetComponent<UILabel>();
		}
		if (Diamond != null)
		{
			DiamondNumUILabel = Diamond.transform.FindChild("Num").GetComponent<UILabel>();
		}

        // Assigned with =, so any callback set earlier on Game.Singleton is replaced by this
        // panel's.
        Game.Singleton.StaminaTimeCallback = StaminaTimeCallback;
        Game.Singleton.StaminaChangedCallback = StaminaChangedCallback;

		SetStamina(PlayerInfo.Singleton.CurStamina);
		SetCoin(PlayerInfo.Singleton.TotalCoin);
		SetDiamond(PlayerInfo.Singleton.TotalDiamond);
	}

    private void StaminaTimeCallback(string text)
    {
        if (TimeUILabel != null)
        {
            // Text is shown in parentheses, so "05:00" becomes "(05:00)"; text that
            // StringUtil.IsNull reports as null hides the label.
            if (!StringUtil.IsNull(text))
            {
                if (!TimeUILabel.gameObject.activeSelf)
                {
                    TimeUILabel.gameObject.SetActive(true);
                }
                TimeUILabel.text = "(" + text + ")";
            }else{
                TimeUILabel.gameObject.SetActive(false);
            }
        }
    }

    private void StaminaChangedCallback(string text)
    {
        // The text argument is ignored; the value is read from PlayerInfo.
        SetStamina(PlayerInfo.Singleton.CurStamina);
       
    }

    private void RefreshStamina()
    { 
        SetStamina(PlayerInfo.Singleton.CurStamina);
    }

	public void SetStamina (int num)
	{
		if (StaminaNumLabel != null)
		{
			StaminaNumLabel.text = num.ToString();
		}
	}

	public void SetCoin (int num)
	{
		if (CoinNumUILabel != null)
		{
			CoinNumUILabel.text = num.ToString();
		}
	}

	public void SetDiamond (int num)
	{
        // While the event check holds, a drop of less than 300 from the shown value is added to
        // TotalDiamondEventTime: going from 1000 to 800 adds 200, while going from 1000 to 600
        // adds nothing. The old value is read from the label, so this must run before the label is
        // overwritten.
        if (PlayerInfo.Singleton.Total_EventTime_JudgeIsAdd())
        {
            if (DiamondNumUILabel != null && num < int.Parse(DiamondNumUILabel.text))
            {
                if (int.Parse(DiamondNumUILabel.text) - num < 300)
                {
                    PlayerInfo.Singleton.TotalDiamondEventTime += (int.Parse(DiamondNumUILabel.text) - num);
                }
            }
        }
        
		if (DiamondNumUILabel != null)
		{
			DiamondNumUILabel.text = num.ToString();
		}
	}

	public void Refresh()
	{
		SetStamina(PlayerInfo.Singleton.CurStamina);
		SetCoin(PlayerInfo.Singleton.TotalCoin);
		SetDiamond(PlayerInfo.Singleton.TotalDiamond);
	}

	//////////////////////事件响应
	public void AddStamina()
	{
		if (mLobby != null)
		{
            mLobby.ShowMainPurchaseStaminaDialog();
		}
	}

	public void AddCoin()
	{
		if (mLobby != null)
		{
            mLobby.ShowMainPurchaseCoinDialog();
        }
	}

	public void AddDiamond()
	{
		if (mLobby != null)
		{
            mLobby.ShowMainPurchaseDiamondDialog();
        }
	}
}
