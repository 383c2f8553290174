// Stands in for the Unity player loop: the host (the program in run/, or a test) registers scenes and
// prefabs and drives frames with Step. Besides the members of the team contract it offers:
//   EngineHost.AllObjects                           every live GameObject in the scene (active or not)
//   EngineHost.SendToObject(go, "OnTriggerEnter", c) calls that method on every script of go (also on
//                                                    disabled ones, as Unity's physics messages do),
//                                                    passing the argument when the method takes one
//   EngineHost.QuitRequested                        set by Application.Quit
// Frame order (Step): scene load if pending, Start for new behaviours, Update, coroutines, Invoke,
// PhysicsWorld.Step (triggers and collisions), LateUpdate, the destroy queue; then Time advances.
// While a scene builder runs, Awake/OnEnable of its objects wait until it returns (as Unity's after a
// scene load), so a builder may set the fields the inspector would.
// Objects built by a prefab builder are templates: out of the scene, their scripts never run.
// An http:// WWW that a coroutine waits on is given up to 20 s of real time at the frame it is
// checked, so network answers arrive within one frame of the game's time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        // ---------------------------------------------------------------- settings

        public static string DataPath;
        public static string PersistentDataPath;
        public static NetworkReachability Reachability;
        public static string Proxy;
        public static Action<string> Log = Console.WriteLine;
        public static bool QuitRequested;

        // ---------------------------------------------------------------- engine state

        internal static readonly List<GameObject> msObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> msBehaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> msCoroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> msInvokes = new List<InvokeEntry>();
        internal static readonly List<KeyValuePair<Object, float>> msDestroyQueue = new List<KeyValuePair<Object, float>>();
        internal static bool msBuildingPrefab;
        private static bool msDeferActivation;

        private static readonly Dictionary<string, Action> msScenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> msPrefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> msPrefabs = new Dictionary<string, GameObject>();
        private static string msPendingScene;

        internal sealed class InvokeEntry
        {
            public readonly MonoBehaviour Owner;
            public readonly string Method;
            public float Time;
            public readonly float Rate;
            public bool Cancelled;

            public InvokeEntry(MonoBehaviour owner, string method, float time, float rate)
            {
                Owner = owner;
                Method = method;
                Time = time;
                Rate = rate;
            }
        }

        static EngineHost()
        {
            ReadSettings();
        }

        private static void ReadSettings()
        {
            string cwd = Directory.GetCurrentDirectory();
            // Unity fixes dataPath by where the player is installed; here it is UNITY_DATA_PATH if
            // set, else the first Assets folder found walking up from the working directory, then
            // from the assembly's folder, and otherwise Assets under the working directory whether
            // or not it exists.
            DataPath = Env("UNITY_DATA_PATH") ?? FindAssets(cwd)
                ?? FindAssets(Path.GetDirectoryName(typeof(EngineHost).Assembly.Location)) ?? Path.Combine(cwd, "Assets");
            // Unity picks persistentDataPath per platform; here it is UNITY_PERSISTENT_PATH if
            // set, else a save folder under the working directory.
            PersistentDataPath = Env("UNITY_PERSISTENT_PATH") ?? Path.Combine(cwd, "save");
            Proxy = Env("http_proxy") ?? Env("HTTP_PROXY");
            string reachability = Env("UNITY_REACHABILITY");
            if (reachability != null)
            {
                Reachability = (NetworkReachability)Enum.Parse(typeof(NetworkReachability), reachability, true);
            }
            else
            {
                // Unity reports the device's real connection; here, without UNITY_REACHABILITY,
                // only whether an http proxy variable is set decides between local network and not
                // reachable.
                Reachability = Proxy != null ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
        }

        private static string Env(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private static string FindAssets(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string path = Path.Combine(d.FullName, "Assets");
                if (Directory.Exists(path))
                {
                    return path;
                }
            }
            return null;
        }

        // ---------------------------------------------------------------- host API

        // Forgets everything (objects are dropped without their OnDisable/OnDestroy), re-reads the
        // settings and reloads PlayerPrefs.
        public static void Reset()
        {
            foreach (GameObject go in msObjects)
            {
                MarkDestroyed(go);
            }
            foreach (GameObject go in msPrefabs.Values)
            {
                MarkDestroyed(go);
            }
            foreach (Coroutine c in msCoroutines)
            {
                c.mDone = true;
            }
            msObjects.Clear();
            msBehaviours.Clear();
            msCoroutines.Clear();
            msInvokes.Clear();
            msDestroyQueue.Clear();
            msScenes.Clear();
            msPrefabBuilders.Clear();
            msPrefabs.Clear();
            Resources.msCache.Clear();
            msPendingScene = null;
            msBuildingPrefab = false;
            msDeferActivation = false;
            QuitRequested = false;
            Application.msLoadedLevelName = "";
            Input.Reset();
            Time.Reset();
            ReadSettings();
            PlayerPrefs.Reload();
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.mDestroyed = true;
            foreach (Component c in go.mComponents)
            {
                c.mDestroyed = true;
            }
            foreach (Transform child in go.transform.mChildren)
            {
                MarkDestroyed(child.mGameObject);
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            msScenes[name] = build;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            msPrefabBuilders[path] = build;
            msPrefabs.Remove(path);
        }

        // The template for a path, built on first use; null when no builder is registered.
        internal static GameObject GetPrefab(string path)
        {
            GameObject go;
            if (msPrefabs.TryGetValue(path, out go) && go)
            {
                return go;
            }
            Func<GameObject> build;
            if (!msPrefabBuilders.TryGetValue(path, out build))
            {
                return null;
            }
            bool building = msBuildingPrefab;
            msBuildingPrefab = true;
            try
            {
                go = build();
            }
            finally
            {
                msBuildingPrefab = building;
            }
            msPrefabs[path] = go;
            return go;
        }

        public static void LoadScene(string name)
        {
            if (!msScenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            msPendingScene = name;
        }

        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        public static void SetMouse(Vector3 position)
        {
            Input.msMousePosition = position;
        }

        public static IEnumerable<GameObject> AllObjects
        {
            get
            {
                for (int i = 0; i < msObjects.Count; i++)
                {
                    if (!msObjects[i].mDestroyed)
                    {
                        yield return msObjects[i];
                    }
                }
            }
        }

        public static void SendToObject(GameObject go, string method, object arg)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.mDestroyed)
                {
                    MethodInfo m = FindMethod(mb.GetType(), method, true);
                    if (m != null)
                    {
                        CallMethod(mb, m, m.GetParameters().Length == 1 ? new object[] { arg } : null);
                    }
                }
            }
        }

        public static int RunUntil(Func<bool> done, int maxFrames, float dt)
        {
            int frames = 0;
            while (frames < maxFrames && !done())
            {
                Step(dt);
                frames++;
            }
            return frames;
        }

        public static void Step(float dt)
        {
            if (msPendingScene != null)
            {
                LoadPendingScene();
            }
            msObjects.RemoveAll(go => go.mDestroyed);
            msBehaviours.RemoveAll(mb => mb.mDestroyed);
            msCoroutines.RemoveAll(c => c.mDone);
            Time.BeginFrame(dt);

            MonoBehaviour[] behaviours = msBehaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.mOnEnabled && !mb.mStarted && !mb.mDestroyed)
                {
                    mb.mStarted = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.mOnEnabled && mb.mStarted && !mb.mDestroyed)
                {
                    Call(mb, "Update");
                }
            }
            RunCoroutines();
            RunInvokes();
            // Runs exactly once per Step, after Update and coroutines, whatever dt is, whereas
            // Unity runs its fixed-timestep physics, with the trigger and collision messages, zero
            // or more times per frame and before Update.
            PhysicsWorld.Step();
            foreach (MonoBehaviour mb in msBehaviours.ToArray())
            {
                if (mb.mOnEnabled && mb.mStarted && !mb.mDestroyed)
                {
                    Call(mb, "LateUpdate");
                }
            }
            RunDestroyQueue();
            Input.EndFrame();
            Time.EndFrame();
        }

        // ---------------------------------------------------------------- frame parts

        private static void LoadPendingScene()
        {
            string name = msPendingScene;
            msPendingScene = null;
            foreach (GameObject go in msObjects.ToArray())
            {
                if (!go.mDestroyed && go.transform.mParent == null && !go.mDontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Application.msLoadedLevelName = name;
            msDeferActivation = true;
            try
            {
                msScenes[name]();
            }
            finally
            {
                msDeferActivation = false;
            }
            foreach (GameObject go in msObjects.ToArray())
            {
                if (!go.mDestroyed && go.transform.mParent == null)
                {
                    RefreshTree(go);
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in msCoroutines.ToArray())
            {
                if (c.IsReady())
                {
                    c.Run();
                }
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in msInvokes.ToArray())
            {
                if (e.Cancelled || e.Owner.mDestroyed || Time.time < e.Time)
                {
                    continue;
                }
                if (e.Rate > 0f)
                {
                    e.Time += e.Rate;
                }
                else
                {
                    e.Cancelled = true;
                }
                MethodInfo m = FindMethod(e.Owner.GetType(), e.Method, false);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                }
                else
                {
                    CallMethod(e.Owner, m, null);
                }
            }
            msInvokes.RemoveAll(e => e.Cancelled || e.Owner.mDestroyed);
        }

        private static void RunDestroyQueue()
        {
            if (msDestroyQueue.Count == 0)
            {
                return;
            }
            float now = Time.time;
            List<KeyValuePair<Object, float>> due = msDestroyQueue.FindAll(p => p.Value <= now);
            msDestroyQueue.RemoveAll(p => p.Value <= now);
            foreach (KeyValuePair<Object, float> p in due)
            {
                DestroyNow(p.Key);
            }
        }

        // ---------------------------------------------------------------- lifecycle

        // A GameObject (and with it its new children) joins the scene's registry.
        internal static void EnterScene(GameObject go)
        {
            go.mInScene = true;
            msObjects.Add(go);
            foreach (Component c in go.mComponents)
            {
                if (c is MonoBehaviour)
                {
                    msBehaviours.Add((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.mChildren)
            {
                EnterScene(child.mGameObject);
            }
        }

        // Brings the scripts of go and its children in line with their activity: Awake on first
        // activation, OnEnable/OnDisable on change; deactivation stops coroutines.
        internal static void RefreshTree(GameObject go)
        {
            if (msDeferActivation || go.mDestroyed)
            {
                return;
            }
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    RefreshBehaviour(mb, go.activeInHierarchy);
                }
            }
            foreach (Transform child in go.transform.mChildren.ToArray())
            {
                RefreshTree(child.mGameObject);
            }
        }

        internal static void RefreshBehaviour(MonoBehaviour mb, bool active)
        {
            if (msDeferActivation || mb.mDestroyed)
            {
                return;
            }
            if (active && !mb.mAwoken)
            {
                mb.mAwoken = true;
                Call(mb, "Awake");
                if (mb.mDestroyed)
                {
                    return;
                }
                active = mb.gameObject.activeInHierarchy;
            }
            bool enable = active && mb.mEnabled;
            if (enable && !mb.mOnEnabled)
            {
                mb.mOnEnabled = true;
                Call(mb, "OnEnable");
            }
            else if (!enable && mb.mOnEnabled)
            {
                mb.mOnEnabled = false;
                Call(mb, "OnDisable");
            }
            if (!active)
            {
                mb.StopAllCoroutines();
            }
        }

        // Destroys now: OnDisable over the whole hierarchy, then OnDestroy (for scripts that woke).
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.mComponents.ToArray())
                    {
                        Disable(c as MonoBehaviour);
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.mComponents.ToArray())
                    {
                        DestroyComponent(c);
                    }
                    g.mDestroyed = true;
                }
                go.transform.SetParentRaw(null);
            }
            else if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (component != null)
            {
                Disable(component as MonoBehaviour);
                DestroyComponent(component);
                component.mGameObject.mComponents.Remove(component);
            }
            else
            {
                obj.mDestroyed = true;
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.mChildren)
            {
                CollectTree(child.mGameObject, tree);
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (mb != null && mb.mOnEnabled)
            {
                mb.mOnEnabled = false;
                Call(mb, "OnDisable");
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.mDestroyed)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                foreach (InvokeEntry e in msInvokes)
                {
                    if (ReferenceEquals(e.Owner, mb))
                    {
                        e.Cancelled = true;
                    }
                }
                if (mb.mAwoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.mDestroyed = true;
        }

        // ---------------------------------------------------------------- calls by name

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> msMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // The method a script declares (in its class or a base below MonoBehaviour, any access) with
        // no parameter, or with one when withArgument (falling back to none), as Unity's messages.
        internal static MethodInfo FindMethod(Type type, string name, bool withArgument)
        {
            Dictionary<string, MethodInfo> methods;
            if (!msMethods.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                msMethods[type] = methods;
            }
            string key = withArgument ? name + "(1)" : name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                m = withArgument ? SearchMethod(type, name, 1) ?? SearchMethod(type, name, 0) : SearchMethod(type, name, 0);
                methods[key] = m;
            }
            return m;
        }

        private static MethodInfo SearchMethod(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        private static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, false);
            if (m != null)
            {
                CallMethod(mb, m, null);
            }
        }

        // Exceptions are logged and the frame goes on, as in Unity; a returned IEnumerator (e.g.
        // IEnumerator Start) runs as a coroutine.
        private static void CallMethod(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                // Any called message that returns an IEnumerator is started as a coroutine, Update
                // and LateUpdate included, whereas Unity accepts a coroutine only for some
                // messages such as Start and reports an error for a coroutine Update.
                System.Collections.IEnumerator routine = m.Invoke(mb, args) as System.Collections.IEnumerator;
                if (routine != null)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
