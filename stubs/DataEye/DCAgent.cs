// Stand-in for the DataEye analytics agent (DCAgent): the device id and the record of every analytics
// call. Each DC* call adds one line to Events and writes it to Debug.Log.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class DCAgent
{
    /// <summary>Every event recorded by the DC* classes since the start, oldest first.</summary>
    public static readonly List<string> Events = new List<string>();

    private static string uid;

    /// <summary>
    /// The device id: env DEVICE_ID when set, otherwise an id generated once and kept in
    /// persistentDataPath/dc_uid so that it stays the same from run to run.
    /// </summary>
    public static string getUID()
    {
        if (uid == null)
        {
            uid = Environment.GetEnvironmentVariable("DEVICE_ID");
            if (string.IsNullOrEmpty(uid))
            {
                string path = Path.Combine(Application.persistentDataPath, "dc_uid");
                if (File.Exists(path))
                {
                    uid = File.ReadAllText(path).Trim();
                }
                else
                {
                    uid = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(Application.persistentDataPath);
                    File.WriteAllText(path, uid);
                }
            }
        }
        return uid;
    }

    internal static void Record(string kind, params object[] args)
    {
        string line = kind + "(" + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a))) + ")";
        Events.Add(line);
        Debug.Log("[DataEye] " + line);
    }
}
