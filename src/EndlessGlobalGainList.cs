 /// <summary>
 /// Builds a new entry from a four-column CSV row: an id, the gainList text left as is, an integer
 /// percent and a weight parsed with invariant culture.
 /// </summary>
 public class EndlessGlobalGainList : IResolver
   {
        public int id;
        public string gainList;
        public int percent;
        public double weight;

        public IResolver onLoadCsvToObject(string[] values)
        {
            return new EndlessGlobalGainList() 
            { 
                id=int.Parse(values[0]),
                gainList=values[1],
                percent=int.Parse(values[2]),
                weight=double.Parse(values[3], System.Globalization.CultureInfo.InvariantCulture)
            };
        }
     
   }
