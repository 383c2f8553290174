/*
 * Record for one enemy row: id, prefab name, exp, score and five stone ids, filled by parsing a
 * nine-column CSV row.
 */
using CsvHelper;

public class EnemySetting : IResolver
{
    //挡板ID，预制件，经验，分数，蓝，绿，紫，红，黄
    public int enemyID;
    public string emitterPrefab;
    public int score;
    public int exp;
    public int blue_stoneID;
    public int green_stoneID;
    public int purple_stoneID;
    public int red_stoneID;
    public int yellow_stoneID;


    /// <summary>
    /// Column 2 is exp and column 3 is score, the reverse of the field order; each call returns a
    /// new instance.
    /// </summary>
    public IResolver onLoadCsvToObject(string[] values)
    {
        return new EnemySetting()
        {
            enemyID = int.Parse(values[0]),
            emitterPrefab = values[1],
            exp = int.Parse(values[2]),
            score = int.Parse(values[3]),
            blue_stoneID = int.Parse(values[4]),
            green_stoneID = int.Parse(values[5]),
            purple_stoneID = int.Parse(values[6]),
            red_stoneID = int.Parse(values[7]),
            yellow_stoneID = int.Parse(values[8])
        };

    }
}
