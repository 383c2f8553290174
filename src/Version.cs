/*
 * One row of the version manifest, plus a files map that CsvMgr.ParserVersion fills on the first
 * row with each table's name, md5 and update flag.
 */
using System.Collections.Generic;
using CsvHelper;
using System;
/** 版本信息 */
public class Version:IResolver
{
	public int versionCode;
	public string versionName;
	public string fileName;
	public string md5;
	public int needUpdate;
	public Dictionary<string, object> files = new Dictionary<string, object> ();

	public Version ()
	{
	}
	
	/// <summary>
	/// Expects at least five columns: code, name, file name, md5 and update flag. Empty numbers
	/// stay 0 and empty text becomes null through checkValue; fewer columns throw
	/// IndexOutOfRangeException.
	/// </summary>
	public IResolver onLoadCsvToObject (string[] values)
	{
		Version version=new Version();

		if(!StringUtil.IsNull (values [0])){
			version.versionCode=int.Parse(values[0]);
		}
		version.versionName=checkValue(values[1]);
		version.fileName=checkValue(values[2]);
		version.md5=checkValue(values[3]);

		if(!StringUtil.IsNull ( values [4] )){
			version.needUpdate=int.Parse(values[4]);
		}
		return version;
	}

	//判断是否为000 并返回null
	string checkValue (string value)
	{
		return StringUtil.IsNull(value)?null:value;
	}
}
