using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The named flight paths. Initialize reads the path library, the text asset "Paths" (Resources/Paths.txt):
/// a line "[name]" starts a path, and each line after it is one edit node
/// "x,y,z,velocity,behavior,behaviorDuration,disturbance" (behavior is a PathBehavior value).
/// Every CreatePath builds a fresh NPPath through the nodes, as a PathEditGroup would.
/// </summary>
public class PathManager
{
    public const string LibraryName = "Paths";

    private static PathManager msSingleton;
    private Dictionary<string, Func<NPPath>> mPaths = new Dictionary<string, Func<NPPath>>();

    public static PathManager Singleton
    {
        get
        {
            if (msSingleton == null)
            {
                msSingleton = new PathManager();
            }
            return msSingleton;
        }
    }

    public int NumPaths { get { return mPaths.Count; } }

    public void Initialize()
    {
        TextAsset library = Resources.Load(LibraryName) as TextAsset;
        if (library == null)
        {
            KXDebug.LogError("找不到Path配置文件: " + LibraryName);
            return;
        }
        string name = null;
        List<NPPath.Pt> nodes = null;
        string[] lines = library.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line == string.Empty)
            {
                continue;
            }
            if (line.StartsWith("["))
            {
                AddNodes(name, nodes);
                name = line.Substring(1, line.Length - 2);
                nodes = new List<NPPath.Pt>();
                continue;
            }
            string[] cells = line.Split(',');
            NPPath.Pt pt = new NPPath.Pt();
            pt.Pos = new Vector3(ParseFloat(cells[0]), ParseFloat(cells[1]), ParseFloat(cells[2]));
            pt.Veloc = ParseFloat(cells[3]);
            pt.Behavior = int.Parse(cells[4]);
            pt.BehaviorDuration = ParseFloat(cells[5]);
            pt.Disturbance = ParseFloat(cells[6]);
            nodes.Add(pt);
        }
        AddNodes(name, nodes);
    }

    /// <summary>
    /// Registers or replaces a path.
    /// </summary>
    public void AddPath(string name, Func<NPPath> build)
    {
        mPaths[name] = build;
    }

    /// <summary>
    /// A new path ready to Start, or null for an unknown name.
    /// </summary>
    public NPPath CreatePath(string name)
    {
        Func<NPPath> build;
        if (name != null && mPaths.TryGetValue(name, out build))
        {
            return build();
        }
        return null;
    }

    private void AddNodes(string name, List<NPPath.Pt> nodes)
    {
        if (name == null)
        {
            return;
        }
        // Slice and minimum distance are those a PathEditGroup starts with.
        AddPath(name, () => SplineBuildMath.InterpolateCR(nodes, 4, 0.2f));
    }

    private static float ParseFloat(string s)
    {
        return float.Parse(s.Trim(), CultureInfo.InvariantCulture);
    }
}
