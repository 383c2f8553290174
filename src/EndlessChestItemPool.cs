/// <summary>
/// Turns one CSV row into a new pool entry holding an item id, quantity, weight and name; the
/// weight is parsed with invariant culture, so its decimal point is always '.'.
/// </summary>
public class EndlessChestItemPool : IResolver
{
        public int itemID;
        public int qty;
        public double weight;
        public string name;

        public IResolver onLoadCsvToObject(string[] values)
        {
            return new EndlessChestItemPool()
            { 
                itemID = int.Parse(values[0]), 
                qty    = int.Parse(values[1]),
                weight = double.Parse(values[2], System.Globalization.CultureInfo.InvariantCulture),
                name   = values[3]
            };
        }
     
}
