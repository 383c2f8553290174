// Stands in for UnityEngine.Application (paths, reachability, platform, level loading and quitting,
// answered from EngineHost's settings).
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public static class Application
    {
        internal static string msLoadedLevelName = "";

        public static string streamingAssetsPath
        {
            get { return Path.Combine(EngineHost.DataPath, "StreamingAssets"); }
        }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        public static NetworkReachability internetReachability
        {
            get { return EngineHost.Reachability; }
        }

        // The desktop the program runs on.
        public static RuntimePlatform platform
        {
            get
            {
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Win32NT:
                        return RuntimePlatform.WindowsPlayer;
                    case PlatformID.MacOSX:
                        return RuntimePlatform.OSXPlayer;
                    default:
                        return RuntimePlatform.LinuxPlayer;
                }
            }
        }

        public static string loadedLevelName
        {
            get { return msLoadedLevelName; }
        }

        public static void LoadLevel(string name)
        {
            EngineHost.LoadScene(name);
        }

        public static void Quit()
        {
            // This only sets a flag the host reads; unlike Unity, the program keeps running.
            EngineHost.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }
}
