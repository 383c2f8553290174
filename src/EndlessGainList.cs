/// <summary>
/// Builds a new gain-list entry from a six-column CSV row: group id, the gainList text kept
/// unparsed, percent, invariant-culture weight, unit and price, with int.Parse throwing on blank
/// numeric cells.
/// </summary>
public class EndlessGainList : IResolver
    {
        public int groupID;
        public string gainList;
        public int percent;
        public double weight;
        public int unit;
        public int price;

        public IResolver onLoadCsvToObject(string[] values)
        {
            return new EndlessGainList()
            { 
                groupID = int.Parse(values[0]),
                gainList = values[1],
                percent = int.Parse(values[2]),
                weight = double.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture),
                unit = int.Parse(values[4]), 
                price = int.Parse(values[5]) 
            };
        }
     
    }
