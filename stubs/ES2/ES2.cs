// Stand-in for Easy Save 2 (ES2): values saved under identifiers "file?tag=tag". Each "file" part is
// one text file under Application.persistentDataPath that holds its tags, one line per tag:
//   <tag> TAB <kind> TAB <field> [TAB <field> ...]
// kind "v" is a single value, kind "d" a dictionary written as key, value, key, value ...; fields
// escape '\', TAB, CR and LF. A save without a tag replaces the whole file, as ES2 does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class ES2
{
    /// <summary>
    /// Every method here ignores the settings argument; Easy Save 2 applies the options it carries.
    /// </summary>
    public static bool Exists(string identifier, ES2Settings settings)
    {
        string file, tag;
        Split(identifier, out file, out tag);
        if (!File.Exists(PathOf(file)))
        {
            return false;
        }
        return tag == null || Read(file).ContainsKey(tag);
    }

    public static void Save<T>(T data, string identifier, ES2Settings settings)
    {
        string file, tag;
        Split(identifier, out file, out tag);
        Dictionary<string, List<string>> entries = tag == null ? new Dictionary<string, List<string>>() : Read(file);
        entries[tag ?? string.Empty] = Encode(data);
        Write(file, entries);
    }

    public static T Load<T>(string identifier, ES2Settings settings)
    {
        List<string> entry = Entry(identifier);
        return Parse<T>(entry[1]);
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier, ES2Settings settings)
    {
        List<string> entry = Entry(identifier);
        Dictionary<TKey, TValue> result = new Dictionary<TKey, TValue>();
        for (int i = 1; i + 1 < entry.Count; i += 2)
        {
            result[Parse<TKey>(entry[i])] = Parse<TValue>(entry[i + 1]);
        }
        return result;
    }

    /// <summary>The tags stored in the identifier's file.</summary>
    public static string[] GetTags(string identifier, ES2Settings settings)
    {
        string file, tag;
        Split(identifier, out file, out tag);
        List<string> tags = new List<string>();
        if (File.Exists(PathOf(file)))
        {
            foreach (string t in Read(file).Keys)
            {
                if (t.Length > 0)
                {
                    tags.Add(t);
                }
            }
        }
        return tags.ToArray();
    }

    private static void Split(string identifier, out string file, out string tag)
    {
        tag = null;
        int q = identifier.IndexOf('?');
        file = q < 0 ? identifier : identifier.Substring(0, q);
        if (q >= 0)
        {
            foreach (string param in identifier.Substring(q + 1).Split('&'))
            {
                if (param.StartsWith("tag="))
                {
                    tag = param.Substring(4);
                }
            }
        }
    }

    private static string PathOf(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }

    private static List<string> Entry(string identifier)
    {
        string file, tag;
        Split(identifier, out file, out tag);
        if (!File.Exists(PathOf(file)))
        {
            throw new FileNotFoundException("ES2: no file " + file, PathOf(file));
        }
        List<string> entry;
        if (!Read(file).TryGetValue(tag ?? string.Empty, out entry))
        {
            throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + file);
        }
        return entry;
    }

    /// <summary>
    /// A value that is not a dictionary is stored as its Convert.ToString text, so an array or list
    /// keeps only its type name, whereas Easy Save 2 saves the elements.
    /// </summary>
    private static List<string> Encode<T>(T data)
    {
        List<string> fields = new List<string>();
        IDictionary dict = data as IDictionary;
        if (dict != null)
        {
            fields.Add("d");
            foreach (DictionaryEntry e in dict)
            {
                fields.Add(Format(e.Key));
                fields.Add(Format(e.Value));
            }
        }
        else
        {
            fields.Add("v");
            fields.Add(Format(data));
        }
        return fields;
    }

    private static string Format(object value)
    {
        return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    /// <summary>
    /// Only IConvertible types such as numbers, bool and string can be read back here; Easy Save 2
    /// also loads Unity types such as Vector3.
    /// </summary>
    private static T Parse<T>(string field)
    {
        return (T)Convert.ChangeType(field, typeof(T), CultureInfo.InvariantCulture);
    }

    private static Dictionary<string, List<string>> Read(string file)
    {
        Dictionary<string, List<string>> entries = new Dictionary<string, List<string>>();
        if (!File.Exists(PathOf(file)))
        {
            return entries;
        }
        foreach (string line in File.ReadAllText(PathOf(file), Encoding.UTF8).Split('\n'))
        {
            if (line.Length == 0)
            {
                continue;
            }
            string[] cells = line.Split('\t');
            List<string> fields = new List<string>();
            for (int i = 1; i < cells.Length; i++)
            {
                fields.Add(PlayerPrefs.Unescape(cells[i]));
            }
            entries[PlayerPrefs.Unescape(cells[0])] = fields;
        }
        return entries;
    }

    private static void Write(string file, Dictionary<string, List<string>> entries)
    {
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, List<string>> e in entries)
        {
            sb.Append(PlayerPrefs.Escape(e.Key));
            foreach (string field in e.Value)
            {
                sb.Append('\t').Append(PlayerPrefs.Escape(field));
            }
            sb.Append('\n');
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(PathOf(file), sb.ToString(), new UTF8Encoding(false));
    }
}
