/// <summary>
/// Parses an eight-column CSV row into a new shop entry. Name and description are kept as raw text,
/// and the other six columns, including rmbList and priority, go through int.Parse, which throws if
/// any is blank or non-numeric.
/// </summary>
public class EndlessShoplist : IResolver
    {
        //6,无尽礼盒,1,解锁的迅雷将领头像。,1,10,10,1
        public int itemID;
        public string name;
        public int quantity;
        public string description;
        public int unit;
        public int price;
        public int rmbList;
        public int priority;

        public IResolver onLoadCsvToObject(string[] values)
        {

            return new EndlessShoplist()
            {
                itemID = int.Parse(values[0]),
                name = values[1],
                quantity = int.Parse(values[2]),
                description = values[3],
                unit = int.Parse(values[4]),
                price = int.Parse(values[5]),
                rmbList = int.Parse(values[6]),
                priority = int.Parse(values[7])
            };
        }
     
    }
