/*
 * Parses one path-library csv row into a path name plus lists of aircraft tiers and spawn points,
 * each given as enum names.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathLibraryModel : IResolver
{
    public string Path;

    public List<Aircraft.Tiers> Tiers = new List<Aircraft.Tiers>();

    public List<GameScene.SpawnPoint> SpawnPoints = new List<GameScene.SpawnPoint>();

    public IResolver onLoadCsvToObject(string[] values)
    {
        // The path cell loses its first and last characters, so a bracketed name keeps only its
        // inside; a cell shorter than two characters throws.
        PathLibraryModel model = new PathLibraryModel();

        // [PRDLC_S01_1S]
        string path = values[0].Substring(1, values[0].Length - 2);
        model.Path = path;

        // T1|T2
        string[] tirs = values[1].Split('|');
        if (tirs != null)
        {
            for (int i = 0, count = tirs.Length; i < count; i++)
            {
                // Empty pieces, such as those from a trailing pipe, are skipped; an unknown name
                // makes Enum.Parse throw ArgumentException.
                if (tirs[i] != string.Empty)
                {
                    model.Tiers.Add((Aircraft.Tiers)System.Enum.Parse(typeof(Aircraft.Tiers), tirs[i]));
                }
            }
        }

        // Left|TopLeft
        string[] spawnPoints = values[2].Split('|');
        if (spawnPoints != null)
        {
            for (int i = 0, count = spawnPoints.Length; i < count; i++)
            {
                if (spawnPoints[i] != string.Empty)
                {
                    model.SpawnPoints.Add((GameScene.SpawnPoint)System.Enum.Parse(typeof(GameScene.SpawnPoint), spawnPoints[i]));
                }
            }
        }

        return model;
    }
}
