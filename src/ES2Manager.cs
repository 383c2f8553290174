/*
 * Holds shared settings for ES2 saves: one encrypted open setting, the config file name and the
 * table keys that player, package, mission and battle data are stored under.
 */
using UnityEngine;
using System.Security.Cryptography;


public class ES2Manager
{
	public ES2Manager ()
	{
	}
	/** 解密规则 */
	public static ES2Settings OPEN_SETTING = new ES2Settings {
		encrypt = true,
		encryptionPassword = "YOUR_ENCRYPTION_PASSWORD"
	};
	 
	public const string CONFIG_FIELD = "Config.csv";
	
	public static readonly string TABLE_PLAYER = "player";
	public static readonly string TABLE_PLAYER_PACKAGE_1 = "gang_package";
	public static readonly string TABLE_PLAYER_PACKAGE_2 = "pet_package";
	public static readonly string TABLE_PLAYER_PACKAGE_3 = "material_package";
	public static readonly string TABLE_MISSION = "mission_detail";
	public static readonly string TABLE_BATTLE_RESULT_EASY = "battle_result_easy";
	public static readonly string TABLE_BATTLE_RESULT_NORMAL = "battle_result_normal";
	public static readonly string TABLE_BATTLE_RESULT_HARD = "battle_result_hard";
	public static readonly string TABLE_BATTLE_BOSS = "battle_boss";/**boss时战斗中断数据保存 */
	
	public static readonly string TABLE_ENDLESSITEM="endless_item";
	
	/// <summary>
	/// Returns the decimal text of the string's hash code, so the result can begin with a minus
	/// sign.
	/// </summary>
	public static string FileNameHashCode(string fn)
	{
		return fn.GetHashCode().ToString();
	}
}
