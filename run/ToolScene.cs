using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;
using UnityEngine;
using static BattleScene;

/// <summary>
/// Unity's part of the developer tools' editor scenes: each builder makes the tool's object, its
/// inspector values and what its script reads. The "tool" command (Run) builds one, drives frames
/// and prints what the tool did; the tests build the same scenes.
/// </summary>
public static class ToolScene
{
    const float FrameTime = 1f / 30f;

    const string Usage = "tool bullets SECONDS BulletEmitter|LaserEmitter [Name=value...] | tool path NAME [x,y,z[,velocity]...]"
        + " | tool bonusmap PICTURE.png FILE | tool ring NUM DIST | tool particles QUEUE";

    /// <summary>Runs the tool named by args[1] on the arguments after it; 1 on unknown arguments.</summary>
    public static int Run(string[] args)
    {
        string tool = args.Length > 1 ? args[1] : string.Empty;
        if (tool == "bullets" && args.Length > 3)
        {
            Bullets(args[3], args.Skip(4));
            PrintVolleys(float.Parse(args[2], CultureInfo.InvariantCulture));
        }
        else if (tool == "path" && args.Length > 2)
        {
            PrintPath(PathTester(args[2], args.Skip(3)));
        }
        else if (tool == "bonusmap" && args.Length > 3)
        {
            foreach (BonusMapImport.WGemCell cell in BonusMap(args[2], args[3]))
            {
                Console.WriteLine("read back: cell " + cell.mGemIndex + " at " + cell.mPos);
            }
        }
        else if (tool == "ring" && args.Length > 3)
        {
            ItemBuilder builder = Ring(int.Parse(args[2]), int.Parse(args[3]));
            EngineHost.Step(FrameTime);
            foreach (Transform copy in builder.transform)
            {
                Console.WriteLine(copy.name + " at " + copy.position);
            }
        }
        else if (tool == "particles" && args.Length > 2)
        {
            ChangeParticleRender change = Particles(int.Parse(args[2]));
            EngineHost.Step(FrameTime);
            foreach (Renderer renderer in change.GetComponentsInChildren<Renderer>())
            {
                Console.WriteLine(renderer.name + ": render queue " + renderer.material.renderQueue);
            }
        }
        else
        {
            Console.WriteLine(Usage);
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// The BulletTester scene: the tester with its Target 10 ahead and one child emitter of the given
    /// kind (BulletEmitter with a Bullet, LaserEmitter with a Laser). Each Name=value is the
    /// inspector value of that name on the emitter, else on its bullet, else on the tester.
    /// </summary>
    public static BulletTester Bullets(string kind, IEnumerable<string> values)
    {
        BulletTester tester = new GameObject("BulletTester").AddComponent<BulletTester>();
        tester.Target = new GameObject("Target");
        tester.Target.transform.position = new Vector3(0f, 0f, 10f);
        GameObject go = Child(tester.gameObject, kind);
        Emitter emitter = (Emitter)go.AddComponent(typeof(Emitter).Assembly.GetType(kind, true));
        GameObject bullet = new GameObject(kind + "_Bullet");
        bullet.tag = "Projectile";
        bullet.AddComponent<BoxCollider>().isTrigger = true;
        bullet.SetActive(false);
        if (emitter is LaserEmitter)
        {
            bullet.AddComponent<LineRenderer>();
            emitter.BulletPrefab = bullet.AddComponent<Laser>();
        }
        else
        {
            emitter.BulletPrefab = bullet.AddComponent<Bullet>();
        }
        bullet.AddComponent<Shot>();
        Inspect(values, emitter, emitter.BulletPrefab, tester);
        return tester;
    }

    /// <summary>Each frame that fires, its number and the direction (degrees about y) of each shot.</summary>
    static void PrintVolleys(float seconds)
    {
        for (int frame = 1; frame <= seconds / FrameTime; frame++)
        {
            Shot.Fired.Clear();
            EngineHost.Step(FrameTime);
            if (Shot.Fired.Count > 0)
            {
                Console.WriteLine("frame " + frame + ": " + string.Join(" ", Shot.Fired.Select(t => t.rotation.eulerAngles.y.ToString("0.#", CultureInfo.InvariantCulture))));
            }
        }
    }

    /// <summary>On a bullet of the tester's scene: notes each one as it is fired (enabled).</summary>
    class Shot : MonoBehaviour
    {
        public static readonly List<Transform> Fired = new List<Transform>();

        void OnEnable()
        {
            Fired.Add(transform);
        }
    }

    /// <summary>
    /// The PathLoadTester scene: the tester playing the named path, which comes from Paths.txt, or,
    /// where nodes "x,y,z[,velocity]" are given, from a PathEditGroup of that name with a
    /// PathEditObj at each.
    /// </summary>
    public static PathLoadTester PathTester(string name, IEnumerable<string> nodes)
    {
        PathLoadTester tester = new GameObject("PathLoadTester").AddComponent<PathLoadTester>();
        tester.Name = name;
        if (nodes.Any())
        {
            GameObject group = new GameObject(name);
            group.AddComponent<PathEditGroup>();
            foreach (string node in nodes)
            {
                float[] v = node.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                GameObject go = Child(group, "node");
                go.transform.localPosition = new Vector3(v[0], v[1], v[2]);
                PathEditObj obj = go.AddComponent<PathEditObj>();
                obj.Velocity = v.Length > 3 ? v[3] : obj.Velocity;
            }
        }
        return tester;
    }

    /// <summary>L pressed and let go, as the tester reads it; then the position every third of a second to the path's end.</summary>
    static void PrintPath(PathLoadTester tester)
    {
        EngineHost.Step(FrameTime);
        PressL();
        Vector3 last = tester.transform.position;
        Console.WriteLine("start at " + last);
        int frame = 0;
        for (EngineHost.Step(FrameTime); tester.transform.position != last; EngineHost.Step(FrameTime))
        {
            last = tester.transform.position;
            if (++frame % 10 == 0)
            {
                Console.WriteLine("frame " + frame + ": " + last);
            }
        }
        Console.WriteLine(PathManager.Singleton.CreatePath(tester.Name) == null ? "no path named " + tester.Name : "end after " + frame + " frames at " + last);
    }

    /// <summary>L pressed and let go, as PathLoadTester reads it (on its release).</summary>
    public static void PressL()
    {
        EngineHost.SetKey(KeyCode.L, true);
        EngineHost.Step(FrameTime);
        EngineHost.SetKey(KeyCode.L, false);
        EngineHost.Step(FrameTime);
    }

    /// <summary>
    /// BonusMapImport on a PNG picture, decoded into a Texture2D with its rows turned so that y
    /// counts from the bottom (as GetPixel's does): the cells are written to FILE under
    /// StreamingAssets and read back as the endless mode reads them.
    /// </summary>
    public static List<BonusMapImport.WGemCell> BonusMap(string picture, string file)
    {
        ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(picture), ColorComponents.RedGreenBlueAlpha);
        Texture2D texture = new Texture2D(image.Width, image.Height);
        for (int i = 0; i < image.Width * image.Height; i++)
        {
            byte[] d = image.Data;
            texture.SetPixel(i % image.Width, image.Height - 1 - i / image.Width,
                new Color(d[i * 4] / 255f, d[i * 4 + 1] / 255f, d[i * 4 + 2] / 255f, d[i * 4 + 3] / 255f));
        }
        BonusMapImport import = new GameObject("BonusMapImport").AddComponent<BonusMapImport>();
        import.ParseTexture(texture);
        string path = Path.Combine(Application.streamingAssetsPath, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        import.Write2File(path);
        return BonusMapImport.ReadFromFile(file);
    }

    /// <summary>ItemBuilder over an item at the origin, with Num and Dist set and Build ticked.</summary>
    public static ItemBuilder Ring(int num, int dist)
    {
        ItemBuilder builder = new GameObject("ItemBuilder").AddComponent<ItemBuilder>();
        builder.Go = new GameObject("Item");
        builder.Num = num;
        builder.Dist = dist;
        builder.Build = true;
        return builder;
    }

    /// <summary>ChangeParticleRender with the given queue on an effect with a particle system child and grandchild.</summary>
    public static ChangeParticleRender Particles(int queue)
    {
        GameObject effect = new GameObject("Effect");
        GameObject parent = effect;
        for (int i = 0; i < 2; i++)
        {
            parent = Child(parent, "Particles" + i);
            parent.AddComponent<ParticleSystem>();
            parent.AddComponent<Renderer>();
        }
        ChangeParticleRender change = effect.AddComponent<ChangeParticleRender>();
        change.effectRendererQueue = queue;
        return change;
    }

    /// <summary>
    /// Sets each Name=value on the first object with a public field of that name, as the
    /// inspector saves it; unset strings are empty, as the inspector saves them.
    /// </summary>
    static void Inspect(IEnumerable<string> values, params Component[] objects)
    {
        foreach (Component c in objects)
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.FieldType == typeof(string) && f.GetValue(c) == null)
                {
                    f.SetValue(c, string.Empty);
                }
            }
        }
        foreach (string value in values)
        {
            string[] pair = value.Split('=');
            Component c = objects.FirstOrDefault(o => o.GetType().GetField(pair[0], BindingFlags.Public | BindingFlags.Instance) != null);
            if (c == null)
            {
                throw new ArgumentException("no inspector value " + pair[0]);
            }
            FieldInfo f = c.GetType().GetField(pair[0], BindingFlags.Public | BindingFlags.Instance);
            f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, pair[1])
                : Convert.ChangeType(pair[1], f.FieldType, CultureInfo.InvariantCulture));
        }
    }
}
