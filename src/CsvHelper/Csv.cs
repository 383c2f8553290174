/*
 * Describes one CSV configuration table: its file name, where to fetch it and which IResolver
 * turns its rows into objects. A constructor stores the name and picks a resolver through
 * BuildResolver. Setting CsvActionType then works out Url from one of three places: a cached copy
 * under the persistent data path, the remote base address chosen by channel id, or the copy
 * bundled in streaming assets. CsvMgr later reads the action code and the resolver, and sets the
 * IsComplete and IsMD5check flags while parsing. The static name constants serve as keys for
 * BuildResolver, csvList and CsvMgr's parsed collection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace CsvHelper
{
	public class Csv
	{
		public const string VersionName = "Version.csv";//版本信息表
		//服务器地址
		public const string download_base_url = "http://203.0.113.10/kxcr/";
		public const string download_base_url_local = "http://203.0.113.10/kxcr_dev/";
		public const string download_base_url_new = "http://203.0.113.10/kxcr/";
		
		public const string SIGN_CSV = "Base-SignReward.csv";//签到
		public const string ARMOR_CSV = "Base-ArmorAttribute.csv";//铠甲协助
		public const string PET_CSV = "Base-PetAttribute.csv";//宠物
		public const string SUPERMAN_CSV = "Base-PilotAttribute.csv";//超人
		public const string MISSION_CSV = "Base-MissionSystem.csv";//任务
		public const string REWARD_CSV = "Mode00-BattleReward.csv";//奖励
		public const string ENEMY_ATK = "Base-EnemyAtk.csv";//敌人攻击
		public const string ENEMY_DEF = "Base-EnemyDef.csv";//敌人防御
		public const string ENEMY_HP = "Base-EnemyHP.csv";//敌人血量
		public const string STAGE_INFO_EASY = "Mode00-StageInfoEasy.csv";//简单模式关卡波数
		public const string STAGE_INFO_NORMAL = "Mode00-StageInfoNorm.csv";//正常模式关卡波数
		public const string STAGE_INFO_HARD = "Mode00-StageInfoHard.csv";//困难模式关卡波数
		public const string WAVE_INFO_EASY = "Mode00-ItemDropEasy.csv";//简单掉落信息
		public const string WAVE_INFO_NORMA = "Mode00-ItemDropNorm.csv";//正常掉落信息
		public const string WAVE_INFO_HARD = "Mode00-ItemDropHard.csv";//困难掉落信息
		public const string ENDLESS_INFO = "Mode02-ItemDropList.csv";//无尽掉落信息
		public const string ENEMY_SETTING_EASY = "Mode00-EnemySettingEasy.csv";//简单配置
		public const string ENEMY_SETTING_NORMA = "Mode00-EnemySettingNorm.csv";//正常配置
		public const string ENEMY_SETTING_HARD = "Mode00-EnemySettingHard.csv";//困难配置
		public const string ENDLESS_ENEMY="Mode02-EnemySetting.csv";//无尽敌人数值
		public const string GANGSTER_CSV = "Base-Gangster.csv";//歹徒
		public const string ARMOR_UPG_REQUIREMENT_CSV = "Base-ArmorUp.csv";//铠甲升级需求
		public const string LUCK_DRAW_CSV = "Base-LuckyDraw.csv";//抽奖
		public const string KXZJ_CSV = "KXCR_";//弹窗
		public const string BOSS_CONFIG_CSV="Mode01-BaseConfig.csv";//boss配置
		public const string GIFT_EXCHANGE_CSV="Base-GiftCardList.csv";//兑换
		/*====================无尽模式==================*/
		public const string ENDLESS_SHOPLIST_CSV="Mode02-ShoppingList.csv";//无尽商店
		public const string ENDLESS_GAINLIST_CSV="Mode02-GainListRound.csv";//单次收益
		public const string ENDLESS_GLOBALGAINLIST_CSV="Mode02-GainListGlobal.csv";//持续收益
		public const string ENDLESS_CHESTITEMPOOL_CSV="Mode02-ChestItemPool.csv"; //宝箱物品池
			
		/*=========================================*/
			
		public static readonly string Stream_path = Application.streamingAssetsPath + "/";
		public static string VERSION_CSV_URL_LOCAL = "http://203.0.113.10/kxcr_dev/" + VersionName;
		public static string VERSION_CSV_URL = "http://203.0.113.10/kxcr/" + VersionName;
		public static string VERSION_CSV_URL_NEW = "http://203.0.113.10/kxcr/" + VersionName;
		public static string VERSION_CSV_URL_NONET = Stream_path + "CSV/" + VersionName;
		/// <summary>
		/// Filled by SetCsvList; CsvMgr._Parser refills it on each call and, for names without the
		/// "KXCR" prefix, clears it after the lookup.
		/// </summary>
		public static List<string> csvList = new List<string>();
		/// <summary>
		/// Both static paths are read once when the class loads and end with '/', so file names
		/// append directly.
		/// </summary>
		public static readonly string LOCAL_BASE_PATH = Application.persistentDataPath + "/";
		/// <summary>
		/// Codes kept in csvActionType; CsvMgr.Parser writes fetched content to disk for any code
		/// other than ACTION_LOCAL (0).
		/// </summary>
		public static readonly int ACTION_LOCAL = 0;
		public static readonly int ACTION_SERVER = 1;
		public static readonly int ACTION_FIRST_BUT_NONET = 2; //第一次安装并且无网络

		/// <summary>
		/// The second constructor writes this field directly, bypassing the setter, so Url stays
		/// unset until CsvActionType is assigned.
		/// </summary>
		int csvActionType;
		public int CsvActionType {
			get { return csvActionType; }
			set {
				csvActionType = value;
				string local_url = string.Empty;
				if (csvActionType == ACTION_LOCAL) {
					if (FileUtils.exists (LOCAL_BASE_PATH + csvName)) {
						local_url = "file:///" + LOCAL_BASE_PATH + csvName;
					} else {
						// Channel id 0 selects download_base_url_local; any other channel gets
						// download_base_url, whichever way the version-name test goes. int.Parse
						// throws if the channel id is not numeric.
						if (int.Parse (Game.Singleton.GetChannelId ()) == 0) {
							local_url = download_base_url_local + csvName;
						} else if (Game.Singleton.GetVersionName ().StartsWith ("2")) {
							local_url = download_base_url + csvName;
						} else {
							local_url = download_base_url + csvName;  
						}
						csvActionType = ACTION_SERVER;
					}
				} else if (csvActionType == ACTION_SERVER) {
					if (int.Parse (Game.Singleton.GetChannelId ()) == 0) {
						local_url = download_base_url_local + csvName;
					} else if (Game.Singleton.GetVersionName ().StartsWith ("2")) {
						local_url = download_base_url + csvName;
					} else {
						local_url = download_base_url + csvName;
					}

				} else if (csvActionType == ACTION_FIRST_BUT_NONET) {
					local_url = Stream_path + "CSV/" + csvName;
				}
				url = local_url;
			}
		}
		/// <summary>
		/// Set by CsvMgr once the content has passed its checks and parsed; CheckAllCsvLoadComplete
		/// reads it.
		/// </summary>
		bool isComplete;
		public bool IsComplete {
			get { return isComplete; }
			set { isComplete = value; }
		}

		/// <summary>
		/// True only when CsvMgr.Parser found that the saved file's MD5 matches the manifest entry.
		/// </summary>
		bool isMD5check;
		public bool IsMD5check {
			get { return isMD5check; }
			set { isMD5check = value; }
		}

		string url;
		public string Url {
			get { return url; }
			set { url = value; }
		}

		/// <summary>
		/// Chosen once by BuildResolver from the name given to the constructor; assigning CsvName
		/// later does not rebuild it.
		/// </summary>
		IResolver csvIResolver;

		public IResolver getResolver ()
		{
			return csvIResolver;
		}

		string csvName;
		public string CsvName {
			get { return csvName; }
			set { csvName = value; }
		}

		public Csv (string csvName)
		{
			this.csvName = csvName;
			BuildResolver ();
		}

		public Csv (string csvName, int csvActionType)
		{
			this.csvActionType = csvActionType;
			this.csvName = csvName;
			BuildResolver ();
		}

		/// <summary>
		/// Appends every known table name, including the bare KXZJ_CSV prefix; each call appends
		/// again, so entries repeat unless the list is cleared in between.
		/// </summary>
		public static void SetCsvList ()
		{
			csvList.Add (SIGN_CSV);
			csvList.Add (ARMOR_CSV);
			csvList.Add (PET_CSV);
			csvList.Add (SUPERMAN_CSV);
			csvList.Add (MISSION_CSV);
			csvList.Add (REWARD_CSV);
			csvList.Add (ENEMY_ATK);
			csvList.Add (ENEMY_DEF);
			csvList.Add (ENEMY_HP);
			csvList.Add (STAGE_INFO_EASY);
			csvList.Add (ENDLESS_ENEMY);

			csvList.Add (STAGE_INFO_NORMAL);
			csvList.Add (STAGE_INFO_HARD);
			csvList.Add (WAVE_INFO_EASY);
			csvList.Add (WAVE_INFO_NORMA);
			csvList.Add (WAVE_INFO_HARD);
			csvList.Add (ENDLESS_INFO);
			csvList.Add (ENEMY_SETTING_EASY);
			csvList.Add (ENEMY_SETTING_NORMA);
			csvList.Add (ENEMY_SETTING_HARD);
			csvList.Add (GANGSTER_CSV);
			csvList.Add (ARMOR_UPG_REQUIREMENT_CSV);
			csvList.Add (LUCK_DRAW_CSV);
			csvList.Add (KXZJ_CSV);
			csvList.Add (BOSS_CONFIG_CSV);
			csvList.Add (GIFT_EXCHANGE_CSV);

			/*==============无尽模式=============*/
			csvList.Add (ENDLESS_SHOPLIST_CSV);
			csvList.Add (ENDLESS_GAINLIST_CSV);
			csvList.Add (ENDLESS_GLOBALGAINLIST_CSV);
			csvList.Add (ENDLESS_CHESTITEMPOOL_CSV);
		}

		/// <summary>
		/// Maps the table name to a new resolver instance. Several names share one type; the three
		/// enemy stat tables all get EnemyModel, which is handed the name.
		/// </summary>
		void BuildResolver ()
		{
			switch (csvName) {
			case SIGN_CSV:
				csvIResolver = new SignModel ();
				break;
			case ARMOR_CSV:
				csvIResolver = new ArmorModel ();
				break;
			case PET_CSV:
				csvIResolver = new PetModel ();
				break;
			case SUPERMAN_CSV:
				csvIResolver = new SuperManModel ();
				break;
			case MISSION_CSV:
				csvIResolver = new MissionModel ();
				break;
			case REWARD_CSV:
			case LUCK_DRAW_CSV:
				csvIResolver = new RewardModel ();
				break;
			case ENEMY_ATK:
			case ENEMY_DEF:
			case ENEMY_HP:
				csvIResolver = new EnemyModel (csvName);
				break;
			case ENDLESS_ENEMY:
				csvIResolver = new EndlessEnemyModel ();
				break;
			case STAGE_INFO_EASY:
			case STAGE_INFO_NORMAL:
			case STAGE_INFO_HARD:
				csvIResolver = new StageInfo ();
				break;
			case WAVE_INFO_EASY:
				csvIResolver = new WaveItemInfo ();
				break;
			case WAVE_INFO_NORMA:
				csvIResolver = new WaveItemInfo ();
				break;
			case WAVE_INFO_HARD:
				csvIResolver = new WaveItemInfo ();
				break;
			case ENDLESS_INFO:
				csvIResolver = new WaveItemInfo ();
				break;
			case ENEMY_SETTING_EASY:
				csvIResolver = new EnemySetting ();
				break;
			case ENEMY_SETTING_NORMA:
				csvIResolver = new EnemySetting ();
				break;
			case ENEMY_SETTING_HARD:
				csvIResolver = new EnemySetting ();
				break;
			case GANGSTER_CSV:
				csvIResolver = new Gang ();
				break;
			case ARMOR_UPG_REQUIREMENT_CSV:
				csvIResolver = new ArmorUpgRequirement ();
				break;
			case BOSS_CONFIG_CSV:
				csvIResolver = new BossConfig ();
				break;
			case GIFT_EXCHANGE_CSV:
				csvIResolver = new GiftCard ();
				break;
			//==============无尽模式=============
			case ENDLESS_SHOPLIST_CSV:
				csvIResolver = new EndlessShoplist ();
				break;
			case ENDLESS_GAINLIST_CSV:
				csvIResolver = new EndlessGainList ();
				break;
			case ENDLESS_GLOBALGAINLIST_CSV:
				csvIResolver = new EndlessGlobalGainList ();
				break;
			case ENDLESS_CHESTITEMPOOL_CSV:
				csvIResolver = new EndlessChestItemPool ();
				break;

			// Names starting with the KXZJ_CSV prefix, such as those from
			// ServerConfig.GetPopupFileName, get PopupConfig. Other unmatched names leave the
			// resolver null, which CsvMgr.Parser accepts as complete without parsing.
			default:
				if (csvName.StartsWith (KXZJ_CSV)) {
					csvIResolver = new PopupConfig ();
				}
				break;
			}
		}
	}
}
