/*
 * Holds one boss challenge's configuration, parsed from a CSV row, together with the player's best
 * score and time, which ES2 persists separately. onLoadCsvToObject can be called on any instance
 * and returns a new one whose difficulty and sprite base come from the id. Save and Load build
 * their tag from the hashed boss table name plus bossId, so BossId must be set before either runs.
 * GetColumnsValues returns the three persisted values in Columns order.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossConfig : IResolver
{
	/// <summary>
	/// Column names in the same order GetColumnsValues returns their values.
	/// </summary>
	public static string[] Columns = new[] {"BossId", "BestScore", "BestTime"};
	private int bossId;
	private int diff;
	private int spriteNameEnd;
	private int stageDiffLv;
	private string background;
	private int expenseType;
	private int expenseCost;
	private int rewardItem;
	private int rewardQty;
	private int suggestCF;
	private int bestScore;
	private double bestTime;
	private bool challengeState;
	private Dictionary<string, string> es2Dict;

	public BossConfig()
	{
	}

	public int BossId
	{
		get
		{
			return bossId;
		}
		set
		{
			bossId = value;
		}
	}

	public int Diff
	{
		get
		{
			return diff;
		}
		set
		{
			diff = value;
		}
	}

	public int SpriteNameEnd
	{
		get
		{
			return spriteNameEnd;
		}
		set
		{
			spriteNameEnd = value;
		}
	}

	public int StageDiffLv
	{
		get
		{
			return stageDiffLv;
		}
		set
		{
			stageDiffLv = value;
		}
	}

	public string Background
	{
		get
		{
			return background;
		}
		set
		{
			background = value;
		}
	}

	public int ExpenseType
	{
		get
		{
			return expenseType;
		}
		set
		{
			expenseType = value;
		}
	}

	public int ExpenseCost
	{
		get
		{
			return expenseCost;
		}
		set
		{
			expenseCost = value;
		}
	}

	public int RewardItem
	{
		get
		{
			return rewardItem;
		}
		set
		{
			rewardItem = value;
		}
	}

	public int RewardQty
	{
		get
		{
			return rewardQty;
		}
		set
		{
			rewardQty = value;
		}
	}

	public int SuggestCF
	{
		get
		{
			return suggestCF;
		}
		set
		{
			suggestCF = value;
		}
	}

	public int BestScore
	{
		get
		{
			return bestScore;
		}
		set
		{
			bestScore = value;
		}
	}

	public double BestTime
	{
		get
		{
			return bestTime;
		}
		set
		{
			bestTime = value;
		}
	}

	public bool ChallengeState
	{
		get
		{
			return challengeState;
		}
		set
		{
			challengeState = value;
		}
	}

	/// <summary>
	/// onLoadCsvToObject does not fill this list, so each parsed instance starts with it empty.
	/// </summary>
	private List<BossConfig> diffList = new List<BossConfig>();

	public List<BossConfig> DiffList
	{
		get { return diffList; }
	}

	#region IResolver implementation

	public IResolver onLoadCsvToObject(string[] values)
	{
		var index = 0;
		var boss = new BossConfig();
		boss.BossId = int.Parse(values[index++]);
		// The last decimal digit is the difficulty and the rest is the sprite base. Example: 30012
		// gives Diff 2 and SpriteNameEnd 30010.
		boss.Diff = boss.BossId % 10;
		boss.SpriteNameEnd = boss.BossId - boss.Diff;
		// Fields are read in fixed positions after the id; a missing field or a non-integer in a
		// numeric column throws.
		boss.StageDiffLv = int.Parse(values[index++]);
		boss.SuggestCF = int.Parse(values[index++]);
		boss.Background = values[index++];
		boss.ExpenseType = int.Parse(values[index++]);
		boss.ExpenseCost = int.Parse(values[index++]);
		boss.RewardItem = int.Parse(values[index++]);
		boss.RewardQty = int.Parse(values[index++]);
		return boss;
	}

	/// <summary>
	/// 根据列名，获取列下的值。
	/// 
	/// NOTES: 当值为字符串类型时，必须在前后加上单引号（'）。
	/// </summary>
	public string[] GetColumnsValues()
	{
		var result = new[] {
			BossId.ToString(),
			BestScore.ToString(),
			BestTime.ToString()
		};

		for (var i = 0; i < result.Length; i++)
		{
			// All three values are quoted, numbers included: a BestScore of 120 becomes '120'.
			result[i] = "'" + result[i] + "'";
		}
		return result;
	}

	public void Save()
	{
		string tagName = ES2Manager.FileNameHashCode(ES2Manager.TABLE_BATTLE_BOSS) + "?tag=" + bossId;
		// The dictionary from Load is reused when present, so any other keys it holds are written
		// back unchanged.
		if (es2Dict == null)
			es2Dict = new Dictionary<string, string>();
		es2Dict["BestScore"] = bestScore.ToString();
		es2Dict["BestTime"] = bestTime.ToString();
		ES2.Save(es2Dict, tagName, ES2Manager.OPEN_SETTING);
	}

	public void Load()
	{
		string tagName = ES2Manager.FileNameHashCode(ES2Manager.TABLE_BATTLE_BOSS) + "?tag=" + bossId;
		// When nothing is saved yet, bestScore and bestTime keep their current values and an empty
		// dictionary is prepared for Save.
		if (ES2.Exists(tagName, ES2Manager.OPEN_SETTING))
		{
			es2Dict = ES2.LoadDictionary<string, string>(tagName, ES2Manager.OPEN_SETTING);
			bestScore = int.Parse(es2Dict["BestScore"]);
			bestTime = double.Parse(es2Dict["BestTime"]);
		}
		else
		{
			es2Dict = new Dictionary<string, string>();
		}
	}

	#endregion
}
