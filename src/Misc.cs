using System.Collections.Generic;

/// <summary>
/// Small helpers for the battle data.
/// </summary>
public static class Misc
{
    /// <summary>True when any bit of mask is set in flags.</summary>
    public static bool FlagAnd(int flags, int mask)
    {
        return (flags & mask) != 0;
    }

    /// <summary>Shuffles the list in place and returns it.</summary>
    public static List<T> Permute<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
        return list;
    }
}
