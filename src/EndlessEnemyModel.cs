/*
 * Maps a nine-column CSV row into an EnemySetting rather than an instance of its own type, using
 * the same column order as EnemySetting's parser.
 */
using CsvHelper;

public class EndlessEnemyModel : IResolver
    {
        public IResolver onLoadCsvToObject(string[] values)
        {
            // Column 2 goes to exp and column 3 to score; int.Parse throws on any blank or
            // non-numeric cell.
            return new EnemySetting()
            {
                enemyID         = int.Parse(values[0]),
                emitterPrefab   = values[1],
                exp             = int.Parse(values[2]),
                score           = int.Parse(values[3]),
                blue_stoneID    = int.Parse(values[4]),
                green_stoneID   = int.Parse(values[5]),
                purple_stoneID  = int.Parse(values[6]),
                red_stoneID     = int.Parse(values[7]),
                yellow_stoneID  = int.Parse(values[8])
            };
          }
    }
