/*
 * Builds configuration file addresses, from the server or from streaming assets, and turns rows of
 * a file list into ServerConfig objects. Each ConfigFile*Url method also records its base address
 * in a static field. GetBaseUrl therefore returns whichever was called last, and is empty before
 * either runs. GetPopupFileName builds a name that Csv.BuildResolver recognises as a popup table.
 */
using UnityEngine;
using CsvHelper;

public class ServerConfig:IResolver
{

	public const string SERVER_URL="http://203.0.113.10/kxcr/";
	public const string SERVER_LOCAL_URL="http://203.0.113.10/kxcr_dev/";
	public const string SERVER_NEW_URL="http://203.0.113.10/kxcr/";
	public const string GET_TIME = "http://game-server.example/HappyRunCoolServer/plane.do?action=A21019";
	public const string GIFT_CODE = "http://game-server.example/HappyRunCoolServer/plane.do?action=A21037&cdk=";

	public static readonly string STREAM_PATH=Application.streamingAssetsPath+"/";

	static string BASE_URL=string.Empty;
	public static readonly string POPUP_DEFAULE_FILE_NAME="KXCR_0_1.0.0_0.csv";
	
	/** 获取礼包码 */
	public static string GiftCodeUrl (string giftCode, string uid)
	{
		return GIFT_CODE + giftCode+"&androidId="+uid;
	}
	//web:war包 steam静态下 stream assets 
	public static string ConfigFileSteamUrl(string fn=null){
		// Without a file name, returns the CSV folder with its trailing slash.
		BASE_URL=STREAM_PATH;
		if(fn!=null){
			return STREAM_PATH+"CSV/"+fn;
		}
		return STREAM_PATH+"CSV/";
	}
	//强制作废 服务器地址
	public static string ConfigFileServerUrl(string fn=null){
		// Same choice as Csv.CsvActionType: channel 0 gets the dev address, every other channel
		// the main one; a non-numeric channel id makes int.Parse throw.
		if (int.Parse (Game.Singleton.GetChannelId ()) == 0) {
			BASE_URL= SERVER_LOCAL_URL;
			if(fn!=null){
				return SERVER_LOCAL_URL+fn;
			}
			return SERVER_LOCAL_URL;
				
		} else if (Game.Singleton.GetVersionName ().StartsWith ("2")) {
			BASE_URL= SERVER_URL;
			if(fn!=null){
				return SERVER_URL+fn;
			}
			return SERVER_URL;
		} else {
			BASE_URL = SERVER_URL;
			if(fn!=null){
				return SERVER_URL+fn;
			}
			return SERVER_URL;
		}
	}
	public static string GetBaseUrl(){
		return BASE_URL;
	}
	//文件名
	string fileName;
	public string FileName {
		get{return fileName;}
		set{fileName=value;}
	}

	//文件序号
	int fileNO;
	public int FileNO {
		get{return fileNO;}
		set{fileNO=value;}
	}
	//文件类型 0加载xml文件 1非加载xml
	int fileType;
	public int FileType {
		get{return fileType;}
		set{fileType=value;}
	}

	/// <summary>
	/// Reads only the first two columns, a trimmed file name and an integer number; FileType stays
	/// 0. A non-numeric number throws, and CsvResolver.Parser catches that per row.
	/// </summary>
	public IResolver onLoadCsvToObject (string[] values)
	{
		ServerConfig sc=new ServerConfig();
		int index=0;
		sc.FileName=values[index++].Trim();
		sc.FileNO=int.Parse(values[index++]);
		return sc;
	}
	/** 判断是否联网 */
	public static bool IsNetWork ()
	{
		// Reflects only Unity's reachability flag, not whether a server answers.
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			return true;
		}
		return false;
	}

	/** 获得此弹窗加载的名字 */
	public static string GetPopupFileName ()
	{
		// Channel "5", version "1.0.0" and province level 0 give "KXCR_5_1.0.0_0.csv"; the "KXCR_"
		// prefix sends it to PopupConfig in Csv.BuildResolver.
		return "KXCR_" + Game.Singleton.GetChannelId () + "_" + Game.Singleton.GetVersionName () + "_" + Game.Singleton.ProvinceLevel + ".csv";
	}
}
