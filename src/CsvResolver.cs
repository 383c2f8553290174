using UnityEngine;
using System.Collections;
public class CsvResolver
{

	public CsvResolver ()
	{
	}

	public static ArrayList Parser (IResolver resolver, string parserContent)
	{
		if (resolver == null || StringUtil.IsNull (parserContent)) {
			return null;
		}
		string[] strArray = parserContent.Split (new char[]{'\r'});
		
		if (strArray != null) {
			int numx = strArray.Length;
			if (numx > 1) {
				ArrayList list = new ArrayList ();
				for (int k = 1; k < numx; k++) {
					try {
						if (!StringUtil.IsNull (strArray [k])) {
							list.Add (resolver.onLoadCsvToObject (strArray [k].Split (new char[]{','})));
						}
					} catch {
						KXDebug.LogError ("row : " + strArray [k] + "====" + StringUtil.IsNull (strArray [k]));
					}
				}
				return list;
			}
		}
		return null;
	}

	/** 从一个类型转化为相应格式的数据 */
	public static string Build ()
	{
		return string.Empty;
	}
}
