/*
 * Load has an empty body, so this loader reads no data and keeps no state.
 */
using CsvHelper;
public class WaveItemContainer : DataLoder
{
    public void Load()
    {

    }
}
