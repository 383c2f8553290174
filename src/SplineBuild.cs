using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the path groups edited in a scene and hands their paths to PathManager under the
/// group's name.
/// </summary>
public class SplineBuild
{
    private static SplineBuild msSingleton;
    private List<PathEditGroup> mGroups = new List<PathEditGroup>();

    public static SplineBuild Singleton
    {
        get
        {
            if (msSingleton == null)
            {
                msSingleton = new SplineBuild();
            }
            return msSingleton;
        }
    }

    public void RegisterPathObj(PathEditGroup group)
    {
        if (mGroups.Contains(group))
        {
            return;
        }
        mGroups.Add(group);
        PathManager.Singleton.AddPath(group.name, group.BuildNPPath);
    }
}
