/// <summary>
/// A table row type. Called on a prototype instance, it builds a new row object from the cells of
/// one CSV row.
/// </summary>
public interface IResolver
{
    IResolver onLoadCsvToObject(string[] values);
}
