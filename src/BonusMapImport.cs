/*
 * Turns a level-layout image into a list of typed markers and stores them as a flat binary file.
 * ParseTexture samples the centre pixel of each 16-pixel grid cell, skips black, and passes the
 * colour to ParsePixel. ParsePixel compares it with the five gem colours and then the fourteen
 * enemy colours, and appends a WGemCell for the first match. Write2File dumps the collected
 * mCells, and the static ReadFromFile rebuilds such a list from a file without needing an
 * instance. ParseTexture must run before Write2File, because the writer only sees what the last
 * parse left in mCells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class BonusMapImport : MonoBehaviour
{	
	/// <summary>
	/// Side of one grid cell in pixels; ReadFromFile also divides by it, since one written record
	/// (an Int32 and three floats) is likewise 16 bytes.
	/// </summary>
	public const int GridCell = 16;
	public const int ScreenWidth = 640;
	public const int ScreenHeight = 960;
	
	#region GemPreDefine
	/// <summary>
	/// Pairs a marker index with the key colour that stands for it in the image; channels are given
	/// as 0–255 and stored as 0–1, and alpha stays 0, which does not matter because ColorEqual
	/// ignores alpha.
	/// </summary>
	public class GemCell
	{
		public Color mColor;
		public int mGemIndex;
		public string mPrefab;

		public GemCell(int gIdx, int r, int g, int b, string prefabName)
		{
			mGemIndex = gIdx;
			mColor.r = r / 255.0f;
			mColor.g = g / 255.0f;
			mColor.b = b / 255.0f;
			mPrefab = prefabName;
		}
	};

	public static readonly GemCell GemRed = new GemCell(1, 255, 0, 0, "Item_Bonus_10012");
	public static readonly GemCell GemYellow = new GemCell(2, 255, 255, 0, "Item_Bonus_10010");
	public static readonly GemCell GemBlue = new GemCell(3, 0, 255, 255, "Item_Bonus_10008");
	public static readonly GemCell GemPurple = new GemCell(4, 255, 0, 255, "Item_Bonus_10011");
	public static readonly GemCell GemGreen = new GemCell(5, 0, 255, 0, "Item_Bonus_10009");

	public static readonly GemCell EnemySetup01 = new GemCell(1, 255, 150, 0, "");	//橙色
	public static readonly GemCell EnemySetup02 = new GemCell(2, 150, 255, 0, "");	//草绿色
	public static readonly GemCell EnemySetup03 = new GemCell(3, 0, 150, 255, "");	//天蓝色
	public static readonly GemCell EnemySetup04 = new GemCell(4, 255, 0, 150, "");	//桃红色
	public static readonly GemCell EnemySetup05 = new GemCell(5, 150, 0, 255, "");	//紫色
	public static readonly GemCell EnemySetup06 = new GemCell(6, 0, 255, 150, "");	//淡绿色
	public static readonly GemCell EnemySetup07 = new GemCell(7, 255, 255, 255, "-16");	//白色
	public static readonly GemCell EnemySetup08 = new GemCell(8, 255, 128, 255, "");
	public static readonly GemCell EnemySetup09 = new GemCell(9, 128, 255, 255, "");
	public static readonly GemCell EnemySetup10 = new GemCell(10, 255, 255, 128, "");
	public static readonly GemCell EnemySetup11 = new GemCell(11, 255, 100, 0, "");
	public static readonly GemCell EnemySetup12 = new GemCell(12, 255, 0, 100, "-16");
	public static readonly GemCell EnemySetup13 = new GemCell(13, 100, 0, 255, "");
	public static readonly GemCell EnemySetup14 = new GemCell(14, 0, 255, 100, "");

	static readonly GemCell Blank = new GemCell(0, 0, 0, 0, "");
	#endregion

	#region WorldGemCell
	/// <summary>
	/// A matched marker with its sampled position; this is the unit that Write2File writes and
	/// ReadFromFile reads back.
	/// </summary>
	public class WGemCell
	{
		public Vector3 mPos;
		public int mGemIndex;

		public WGemCell()
		{
		}
		public WGemCell( Vector3 pos, int idx)
		{
			mPos = pos;
			mGemIndex = idx;
		}
	};
	#endregion

	private int mPyOff = 0;

	private List<WGemCell> mCells = new List<WGemCell>();

	/// <summary>
	/// Returns the position unchanged, so stored positions are texture pixel coordinates.
	/// </summary>
	Vector3 ScreenPosToWorldPos(Vector3 pos)
	{
		return pos;
	}

	/// <summary>
	/// Compares only r, g and b, each within tor; with the default 0.01 a channel of 253 (0.992)
	/// still matches 255, but 252 (0.988) does not. Every key colour differs from every other by
	/// far more than this in some channel, so at most one can match a pixel.
	/// </summary>
	bool ColorEqual(Color lhs, Color rhs, float tor = 0.01f)
	{
		if (Mathf.Abs(lhs.r - rhs.r) > tor) return false;
		if (Mathf.Abs(lhs.g - rhs.g) > tor) return false;
		if (Mathf.Abs(lhs.b - rhs.b) > tor) return false;
		return true;
	}

	/// <summary>
	/// Z is set to py as well as Y, so pixel (24, 8) becomes (24, 8, 8).
	/// </summary>
	WGemCell GemCell2WGemCell(GemCell gc, int px, int py)
	{
		WGemCell ret = new WGemCell();

		ret.mGemIndex = gc.mGemIndex;
		ret.mPos = ScreenPosToWorldPos(new Vector3(px, py, py));

		return ret;
	}

	/// <summary>
	/// Maps a stored index back to a gem definition; only indices 1–5 are recognised, and any other
	/// index, including 0, gives Blank. Enemy indices 1–5 share these numbers, and a record carries
	/// only the index.
	/// </summary>
	public static GemCell WGemCellMatch(WGemCell wgc)
	{
		if (wgc.mGemIndex == GemRed.mGemIndex) return GemRed;
		if (wgc.mGemIndex == GemYellow.mGemIndex) return GemYellow;
		if (wgc.mGemIndex == GemBlue.mGemIndex) return GemBlue;
		if (wgc.mGemIndex == GemGreen.mGemIndex) return GemGreen;
		if (wgc.mGemIndex == GemPurple.mGemIndex) return GemPurple;
		return Blank;
	}
	
	/// <summary>
	/// Checks gems first, then enemies, and appends one cell for the first match; a colour that
	/// matches none adds nothing.
	/// </summary>
	void ParsePixel(Color col, int px, int py)
	{
		if (ColorEqual(col, GemRed.mColor))
		{
			mCells.Add(GemCell2WGemCell(GemRed, px, py));
		}
		else if (ColorEqual(col, GemYellow.mColor))
		{
			mCells.Add(GemCell2WGemCell(GemYellow, px, py));
		}
		else if (ColorEqual(col, GemBlue.mColor))
		{
			mCells.Add(GemCell2WGemCell(GemBlue, px, py));
		}
			
			
		else if (ColorEqual(col, GemPurple.mColor))
		{
			mCells.Add(GemCell2WGemCell(GemPurple, px, py));
		}

		else if (ColorEqual(col, GemGreen.mColor))
		{
			mCells.Add(GemCell2WGemCell(GemGreen, px, py));
		}
		
//		敌人
		
		else if (ColorEqual(col, EnemySetup01.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup01, px, py));
		}
		else if (ColorEqual(col, EnemySetup02.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup02, px, py));
		}
		else if (ColorEqual(col, EnemySetup03.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup03, px, py));
		}
		else if (ColorEqual(col, EnemySetup04.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup04, px, py));
		}
		else if (ColorEqual(col, EnemySetup05.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup05, px, py));
		}
		else if (ColorEqual(col, EnemySetup06.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup06, px, py));
		}
		else if (ColorEqual(col, EnemySetup07.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup07, px, py));
		}
		else if (ColorEqual(col, EnemySetup08.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup08, px, py));
		}
		else if (ColorEqual(col, EnemySetup09.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup09, px, py));
		}
		else if (ColorEqual(col, EnemySetup10.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup10, px, py));
		}
		else if (ColorEqual(col, EnemySetup11.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup11, px, py));
		}
		else if (ColorEqual(col, EnemySetup12.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup12, px, py));
		}
		else if (ColorEqual(col, EnemySetup13.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup13, px, py));
		}
		else if (ColorEqual(col, EnemySetup14.mColor))
		{
			mCells.Add(GemCell2WGemCell(EnemySetup14, px, py));
		}
	}

	public void ParseTexture(Texture2D tex)
	{
		// Clearing makes each parse replace the previous result instead of extending it.
		mCells.Clear();

		int w = tex.width;
		int h = tex.height;

		// Integer division drops partial cells: a 70×40 texture gives 4×2 cells, and its last 6
		// columns and 8 rows are never sampled.
		int cellCountX = w / GridCell;
		int cellCountY = h / GridCell;

		Color col;
		int px, py;
		for (int j = 0; j < cellCountY; j++)
		{
			for (int k = 0; k < cellCountX; k++)
			{
				// Samples the cell centre, so with GridCell 16 cell (k=1, j=0) reads pixel (24,
				// 8); GetPixel counts from the bottom-left, so row 0 is the bottom of the image.
				px = k * GridCell + GridCell / 2;
				py = j * GridCell + GridCell / 2;
				col = tex.GetPixel(px, py);
				// Opaque black marks an empty cell and skips the colour search; Color equality
				// includes alpha, so transparent black is not skipped here but matches no key
				// colour in ParsePixel either.
				if (col == Color.black)
				{
					continue;
				}

				ParsePixel(col, px, py);
			}
		}
	}

	public void Write2File(string file)
	{
		// With nothing parsed, no file is created, so an existing file at that path is left as it
		// was.
		if (mCells == null || mCells.Count == 0)
		{
			Debug.Log("Not Import Map!");
			return;
		}

		Debug.Log("mCellsCount: " + mCells.Count);

		// FileMode.Create truncates any existing file at this path.
		FileStream fs = new FileStream(file, FileMode.Create);
		
		if (fs != null)
		{
			BinaryWriter wr = new BinaryWriter(fs);
			if (wr != null)
			{
				WGemCell cell = null;
				// Each record is 16 bytes, the Int32 index followed by x, y and z as floats, with
				// no header or count.
				for (int i = 0; i < mCells.Count; i++)
				{
					cell = mCells[i];
					wr.Write(cell.mGemIndex);
					wr.Write(cell.mPos.x);
					wr.Write(cell.mPos.y);
					wr.Write(cell.mPos.z);
				}
				wr.Flush();
				wr.Close();
				wr = null;
			}
			fs.Close();
			fs.Dispose();
			fs = null;
		}
	}
	
	public static List<WGemCell> ReadFromFile(string file)
	{
		List<WGemCell> ret = new List<WGemCell>();
		byte[] fileData = BinaryReadNWrite.ReadAsBytes(file);
		if (fileData != null)
		{
			int ptr = 0;
			// The record count comes from the length alone, so a trailing partial record under 16
			// bytes is ignored; a null read yields an empty list.
			int count = fileData.Length/GridCell;
			for (int i = 0; i < count; i++)
			{
				WGemCell cell = new WGemCell();
				cell.mGemIndex = BitConverter.ToInt32(fileData, ptr);
				ptr += 4;

				cell.mPos.x = BitConverter.ToSingle(fileData, ptr);
				ptr += 4;
				cell.mPos.y = BitConverter.ToSingle(fileData, ptr);
				ptr += 4;
				cell.mPos.z = BitConverter.ToSingle(fileData, ptr);
				ptr += 4;

				ret.Add(cell);
			}
		}
		return ret;
	}
	
}
