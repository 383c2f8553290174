
/// <summary>
/// Parses one CSV drop row into item id, quantity and weight, reading weight with invariant culture
/// so '.' is the decimal separator.
/// </summary>
public class BossItemDropModel : IResolver
{
	public BossItemDropModel()
	{
	}

	public int itemID;
	public int qty;
	public double weight;

	#region IResolver implementation

	public IResolver onLoadCsvToObject(string[] values)
	{
		return new BossItemDropModel()
		{
			itemID = int.Parse(values[0]),
			qty = int.Parse(values[1]),
			weight = double.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture)
		};
	}

	#endregion
}
