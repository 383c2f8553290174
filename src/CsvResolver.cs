/*
 * Static helper that splits CSV text into rows and hands each data row's fields to an IResolver.
 */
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
		// Rows are split on '\r' only and fields on plain commas, with no quote handling. Row 0 is
		// a header and is skipped, blank rows are skipped, and rows whose conversion throws are
		// logged and dropped. For "id,n\r1,a\r2,b" the resolver gets ["1","a"] then ["2","b"]. A
		// null resolver, empty content or a single row gives null.
		string[] rows = parserContent.Split (new char[]{'\r'});
		
		if (rows != null) {
			int rowCount = rows.Length;
			if (rowCount > 1) {
				ArrayList list = new ArrayList ();
				for (int k = 1; k < rowCount; k++) {
					try {
						if (!StringUtil.IsNull (rows [k])) {
							list.Add (resolver.onLoadCsvToObject (rows [k].Split (new char[]{','})));
						}
					} catch {
						KXDebug.LogError ("row : " + rows [k] + "====" + StringUtil.IsNull (rows [k]));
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
