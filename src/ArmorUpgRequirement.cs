/*
 * Builds one armor-upgrade row from CSV fields. Field 0 parses as the int level, and field 1 as a
 * float experience value read with invariant culture, so "1.5" parses the same on any device
 * locale.
 */
using System;

public class ArmorUpgRequirement : IResolver
{
    public ArmorUpgRequirement()
    { }

    public IResolver onLoadCsvToObject(string[] values)
    {
        int idx = 0;

        return new ArmorUpgRequirement
        {
            ArmorLv = Int32.Parse(values[idx++]),

            ExpRequired = float.Parse(values[idx++], System.Globalization.CultureInfo.InvariantCulture),
            
        };
    }

    public int ArmorLv { get; set; }

    public float ExpRequired { get; set; }
}
