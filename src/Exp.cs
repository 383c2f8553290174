/*
 * Describes an experience card in three sizes. Build fills in its material id, name, exp value and
 * price, while its quantity lives in the shared material package and not in this object.
 */
using UnityEngine;

public class Exp
{
	public const int SMALL_VALUE = 100;
	public const int MEDIUM_VALUE = 200;
	public const int LARGE_VALUE = 500;

	public enum Type
	{
		SMALL,
		MEDIUM,
		LARGE
	}
	
	public Type ExpType { get; set; }
	public float ExpValue { get; set; }
	public int Index{ get; set; }
	public float Pirce { get; set; }

	public int Id { get; set; }
	public string Name { get; set; }

	private int qty;

	/// <summary>
	/// Every get reads the package again, so the qty field only mirrors the last value; a negative
	/// set is clamped to 0 before it is written back.
	/// </summary>
	public int Qty {
		get {
			qty = GameData.Singleton.MaterialPackage.GetQtyById(Id);
			return qty;
		}
		set {
			if (value < 0) {
				value = 0;
			}
			qty = value;
			GameData.Singleton.MaterialPackage.SetMaterialQty (Id, qty);
		}
	}

	public static Exp Build(Type type)
	{
		Exp e = new Exp ();
		if (type == Type.SMALL) {
			e.Id = KXMaterial.EXP_SMALL_ID;
			e.Name = KXMaterial.EXP_SMALL_NAME;
			e.ExpValue = SMALL_VALUE;
			e.Pirce = 10;
		}
		else if (type == Type.MEDIUM) {
			e.Id = KXMaterial.EXP_MEDIUM_ID;
			e.Name = KXMaterial.EXP_MEDIUM_NAME;
			e.ExpValue =MEDIUM_VALUE;
			e.Pirce = 20;
		}
		else if (type == Type.LARGE) {
			e.Id = KXMaterial.EXP_LARGE_ID;
			e.Name = KXMaterial.EXP_LARGE_NAME;
			e.ExpValue = LARGE_VALUE;
			e.Pirce = 30;
		}

		// A value outside the three members skips every branch and leaves Id 0, Name null and
		// ExpValue 0.
		e.ExpType = type;

		return e;
	}
}
