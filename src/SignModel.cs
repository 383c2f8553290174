/// <summary>
/// One day of the seven-day sign-in, a row of Base-SignReward.csv: day, itemId, name, qty.
/// </summary>
public class SignModel : IResolver
{
    public int day;
    public int itemId;
    public string name;
    public int qty;

    public IResolver onLoadCsvToObject(string[] values)
    {
        int index = 0;
        SignModel s = new SignModel();
        s.day = int.Parse(values[index++]);
        s.itemId = int.Parse(values[index++]);
        s.name = values[index++];
        s.qty = int.Parse(values[index++]);
        return s;
    }
}
