/*
 * Process-wide singleton that checks and parses fetched CSV tables. ParserVersion turns the
 * version manifest into a Version whose files map holds each table's md5. CurrentVersion must be
 * set to that result before Parser runs, because the MD5 lookup reads it. Parser saves the
 * content, compares its MD5 with the manifest, runs the table's resolver and stores the row list
 * in CsvParserCollection under the table name. CheckAllCsvLoadComplete then reports whether every
 * Csv in CsvFileArrayList finished.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
namespace CsvHelper
{
	public class CsvMgr
	{
		string local_base_path = Csv.LOCAL_BASE_PATH;
		int fileCount;
		
		Version currentVersion;
		ArrayList csvFileArrayList = null;
		private CsvMgr ()
		{
			csvFileArrayList = new ArrayList ();
			csvParserCollection = new Dictionary<string, object> ();
		}

		static CsvMgr instance = null;
		
		public static CsvMgr GetInstance ()
		{
			if (instance == null) {
				instance = new CsvMgr ();
			}
			return instance;
		}

		public int FileCount {
			get { return fileCount; }
			set { fileCount = value; }
		}

		public Version CurrentVersion {
			get { return currentVersion; }
			set { currentVersion = value; }
		}

		public ArrayList CsvFileArrayList {
			get { return csvFileArrayList; }
		}

		Dictionary<string, object> csvParserCollection;
		public Dictionary<string, object> CsvParserCollection {
			get { return csvParserCollection; }
			set { csvParserCollection = value; }
		}

		public Version ParserVersion (string text)
		{
			ArrayList list = CsvResolver.Parser (new Version (), text);
			if (list != null) {
				fileCount = 0;
				// The first parsed row becomes the returned Version and gathers, in its files map,
				// every row that has both a file name and an md5, itself included. The manifest
				// needs at least one data row, and a repeated file name makes Dictionary.Add
				// throw.
				Version version = list [0] as Version;
				foreach (Version v in list) {
					if (!StringUtil.IsNull (v.fileName) && !StringUtil.IsNull (v.md5)) {
						Dictionary<string, object> map = new Dictionary<string, object> ();
						map.Add ("fileName", v.fileName);
						map.Add ("md5", v.md5);
						map.Add ("intNeedUpdate", v.needUpdate);
						version.files.Add (v.fileName, map);
						fileCount++;
					}
				}
				return version;
			}
			return null;
		}

		public bool Parser (Csv csv, string content)
		{
			// For non-local actions the content is written first, so the MD5 is taken from the
			// bytes on disk; for ACTION_LOCAL the cached file is hashed as is. The comparison
			// ignores letter case.
			if (csv.CsvActionType != 0 ) 
				FileUtils.saveFileToLocal (csv.CsvName, local_base_path, content);
			string localMd5 = MD5Util.GetMD5HashFromFile (local_base_path + csv.CsvName);
			string md5 = GetMd5HashFromCsv (csv.CsvName);
		
			if (!StringUtil.IsNull (md5) && !StringUtil.IsNull (localMd5)) {
				if (localMd5.ToUpper ().Equals (md5.ToUpper ())) {
					csv.IsMD5check = true;
					if (csv.getResolver () != null) {
						ArrayList list = CsvResolver.Parser (csv.getResolver (), content);
						if (list != null) {
							csv.IsComplete = true;
							// Dictionary.Add throws if the same table is stored twice in one
							// session.
							csvParserCollection.Add (csv.CsvName, list);
						} else {
							csv.IsComplete = false;
							KXDebug.LogError ("解析失败 :" + csv.CsvName);
						}
					} else {
						csv.IsComplete = true;
						KXDebug.Log ("服务器有新的类型csv,但是客户端没有更新 : " + csv.CsvName);
					}
				} else {
					csv.IsComplete = false;
					csv.IsMD5check = false;
					KXDebug.Log ("md5不匹配 : " + csv.CsvName);
				}
			} else {
				csv.IsComplete = false;
				csv.IsMD5check = false;
				KXDebug.Log ("md5为空 : " + csv.CsvName);
			}
			
			// Any failure deletes the local copy, so the CsvActionType setter finds no cache and
			// goes to the server next time.
			if (!csv.IsComplete)
				FileUtils.delete (csv.CsvName, local_base_path);
			return csv.IsComplete;
		}
		//加载配置数据	
		public bool Parser (string fileName, IResolver resolver, string content)
		{
			// Parses with a given resolver, with no MD5 check and no saving.
			ArrayList list = CsvResolver.Parser (resolver, content);
			if (list != null) {
				csvParserCollection.Add (fileName, list);
			} else {
				KXDebug.LogError ("解析失败 :" + fileName);
				return false;
			}
			return true;
		}
		/** 此方法是针对记录csv内容的list没有*/
		public bool _Parser (Csv csv, string content)
		{
			// Skips MD5 checks. Only names starting with "KXCR" or found in Csv.csvList are
			// parsed; any other name counts as complete. Exceptions from parsing are logged and
			// mark the table incomplete.
			Csv.SetCsvList ();
			int i = 0;
			if (csv.CsvName.StartsWith ("KXCR")) {
				i++;
			} else {
				foreach (string s1 in Csv.csvList) {
					if (s1 == csv.CsvName) {
						i++;
					}
				}
			
				Csv.csvList.Clear ();
			}
			if (i != 0) {
				try {
					ArrayList list = CsvResolver.Parser (csv.getResolver (), content);
		
					if (list != null) {
						csvParserCollection.Add (csv.CsvName, list);
						csv.IsComplete = true;
					} else {								
						csv.IsComplete = false;
					}				
				} catch (Exception ex) {
					Game.Singleton.LogError (csv.Url + "解析" + csv.CsvName + "失败", ex);
					csv.IsComplete = false;
				}
				return csv.IsComplete;
			} else {
				csv.IsComplete = true;
				return csv.IsComplete;
			}
			
		}

		string GetMd5HashFromCsv (string csvName)
		{
			// Needs CurrentVersion set; a name missing from the manifest gives null, which Parser
			// treats as an MD5 failure.
			if (currentVersion.files.ContainsKey (csvName)) {
				Dictionary<string, object> map = (Dictionary<string, object>)currentVersion.files [csvName];
				return (string)map ["md5"];
			}
			return null;
		}

		public bool CheckAllCsvLoadComplete ()
		{
			// An empty CsvFileArrayList gives false, not true.
			bool result = false;
			foreach (Csv csv in csvFileArrayList) {
				result = true;
				if (!csv.IsComplete) {
					result = false;
					break;
				}
			}
			return result;

		}

		
	}
}
