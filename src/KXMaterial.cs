/*
 * Represents a material stack with an id, a display name and a quantity that is never below zero.
 * It also holds constants for known material ids and names and a lookup from id to name. Save and
 * Load store only the quantity through ES2, keyed by a hashed package table name plus the material
 * id. GetColumnsValues renders the three fields in Columns order as quoted strings.
 */
using System.Collections.Generic;

public class KXMaterial
{
    public const int RMB_ID = 10002;
    public const int COIN_ID = 10003;
    public const int SHIELD_ID = 10004;
    public const int STAMINA_ID = 10005;
    public const int BOMB_ID = 10006;
    public const int DIAMOND_ID = 10007;
	public const int RUSH_3_WAVES_ID = 20002;
	public const int DEATH_RUSH_3_WAVES_ID = 20003;
	public const int DEATH_RALLY_ID = 20004;

    public const int EXP_SMALL_ID = 30301;
    public const int EXP_MEDIUM_ID = 30302;
    public const int EXP_LARGE_ID = 30303;

    public const string COIN_NAME = "金币";
    public const string SHIELD_NAME = "护盾";
    public const string STAMINA_NAME = "体力";
    public const string BOMB_NAME = "必杀技";
    public const string DIAMOND_NAME = "钻石";
    public const string EXP_SMALL_NAME = "初级经验卡";
    public const string EXP_MEDIUM_NAME = "中级经验卡";
    public const string EXP_LARGE_NAME = "高级经验卡";
	public const string RUSH_3_WAVES_NAME = "开场冲刺";
	public const string DEATH_RUSH_3_WAVE_NAME = "死亡冲刺";
	public const string DEATH_RALLY_NAME = "死亡接力";

    /// <summary>
    /// The order here matches the array that GetColumnsValues returns.
    /// </summary>
    public static string[] Columns = { "MaterialId", "MaterialName", "MaterialQty" };

    public int Id { get; set; }
    public string Name { get; set; }
    private int qty;

    /// <summary>
    /// 获得途径
    /// </summary>
    public enum GetType
    {
        BUY,
        GET,
		RMB,
    }

    private Dictionary<string, string> es2Dict;

	public KXMaterial()
	{
	}

    /// <summary>
    /// The name is looked up from the id, so an unknown id gets an empty name, and qty passes
    /// through the clamping Qty setter.
    /// </summary>
    public KXMaterial(int id, int qty)
    {
        this.Id = id;
        this.Name = GetName(id);
        this.Qty = qty;
    }

    public int Qty
    {
        get { return qty; }
        set {
			if (value < 0) {
				value = 0;
			}
			qty = value;
		}
    }

    public string[] GetColumnsValues()
    {
        string[] result = new string[] { 
				this.Id.ToString(),
				this.Name,
				this.Qty.ToString() };

        // Wraps each value in single quotes; for example, id 10003 with qty 5 gives '10003', the
        // quoted name and '5'.
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = "'" + result[i] + "'";
        }
        return result;
    }

    public void UpdateMaterialQty()
    {
    }

    /// <summary>
    /// Ids not listed return string.Empty instead of throwing; for coin, shield, stamina, bomb and
    /// diamond the returned text matches the corresponding _NAME constant.
    /// </summary>
    public static string GetName(int materialId)
    {
        switch (materialId)
        {
            case RMB_ID: return "人民币";
            case COIN_ID: return "金币";
            case SHIELD_ID: return "护盾";
            case STAMINA_ID: return "体力";
            case BOMB_ID: return "必杀技";
            case DIAMOND_ID: return "钻石";
            case EXP_SMALL_ID: return EXP_SMALL_NAME;
            case EXP_MEDIUM_ID: return EXP_MEDIUM_NAME;
            case EXP_LARGE_ID: return EXP_LARGE_NAME;
			case RUSH_3_WAVES_ID: return RUSH_3_WAVES_NAME;
			case DEATH_RUSH_3_WAVES_ID: return DEATH_RUSH_3_WAVE_NAME;
			case DEATH_RALLY_ID: return DEATH_RALLY_NAME;
            default: return string.Empty;
        }
    }

    public void Save()
    {
        // Every material shares one hashed file name and is told apart by a ?tag= suffix carrying
        // its id.
        string file = ES2Manager.FileNameHashCode(ES2Manager.TABLE_PLAYER_PACKAGE_3) + "?tag=" + Id;

        // The dictionary is created on first use and then reused, so any other keys brought in by
        // Load are written back with qty.
        if(null == es2Dict) es2Dict = new Dictionary<string, string>();
        es2Dict["qty"] = qty.ToString();

        ES2.Save(es2Dict, file, ES2Manager.OPEN_SETTING);
    }

    public void Load()
    {
        string file = ES2Manager.FileNameHashCode(ES2Manager.TABLE_PLAYER_PACKAGE_3) + "?tag=" + Id;

        if (ES2.Exists(file, ES2Manager.OPEN_SETTING))
        {
            es2Dict = ES2.LoadDictionary<string, string>(file, ES2Manager.OPEN_SETTING);
            // The value is assigned straight to qty, bypassing the Qty clamp; a missing "qty" key
            // or a non-integer value throws.
            qty = int.Parse(es2Dict["qty"]);
        }
        else
        {
            // With no saved data, qty keeps its current value and an empty dictionary is ready for
            // the next Save.
            es2Dict = new System.Collections.Generic.Dictionary<string, string>();
        }
    }
}
