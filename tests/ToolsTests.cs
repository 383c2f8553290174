using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer tools, each run as its editor scene runs it: the object with the script, its
/// inspector values and children are built here (scenes are editor data).
/// </summary>
public class ToolsTests
{
    [Fact]
    public void BulletTesterStartsOfflineFiresItsActiveChildEmittersAtTargetAfterTheDelayAndClipsFarBullets()
    {
        TestGame.Reset();
        BulletTester tester = null;
        GameObject target = null;
        // The tester's scene is what the older start switches to in the OfflineTest run mode.
        EngineHost.RegisterScene("Battle", () =>
        {
            BattleScene.BuildWorld();
            target = new GameObject("Target");
            target.transform.position = new Vector3(30f, 0f, 40f);
            tester = new GameObject("BulletTester").AddComponent<BulletTester>();
            tester.Target = target;
            tester.ProjectileClipRadius = 6f;
            TestEmitter(tester.transform, "Emitter", true);
            TestEmitter(tester.transform, "Spare", false);
        });
        Game._RunMode = Game.RunMode.OfflineTest;
        StartScene.Build(true);
        TestGame.RunUntil(() => tester != null && Application.loadedLevelName == "Battle");

        TestGame.Run(50);
        Assert.Empty(Bullets());
        TestGame.RunUntil(() => Bullets().Count() >= 6, 60);
        Assert.Equal(Game.RunMode.OfflineTest, Game._RunMode);
        Assert.All(Bullets(), b => Assert.Same(target, b.Target));
        Assert.All(Bullets(), b => Assert.StartsWith("Emitter", b.PrefabName));

        TestGame.Run(60);
        Assert.NotEmpty(Bullets());
        Assert.All(Bullets(), b => Assert.True(Mathf.Abs(b.transform.position.x) <= 6.5f && Mathf.Abs(b.transform.position.z) <= 6.5f,
            b.transform.position.ToString()));
    }

    [Fact]
    public void PathLoadTesterLoadsTheNamedPathOnLPlaysItFromItsStartPoseAndRewindsOnLAgain()
    {
        TestGame.Reset();
        GameObject go = new GameObject("PathLoadTester");
        go.transform.position = new Vector3(2f, 0f, 1f);
        go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        go.AddComponent<PathLoadTester>().Name = "path_default";
        TestGame.Run(2);

        PressL();
        TestGame.Run(30);
        // path_default runs 6 units along -z at 3 per second; turned by 90 degrees that is -x.
        AssertNear(new Vector3(-1f, 0f, 1f), go.transform.position);
        // The scene view's gizmos: one point a path point, the first at the start pose.
        Gizmos.SphereCenters.Clear();
        EngineHost.SendToObject(go, "OnDrawGizmos", null);
        Assert.True(Gizmos.SphereCenters.Count > 2);
        AssertNear(new Vector3(2f, 0f, 1f), Gizmos.SphereCenters[0]);

        TestGame.Run(30);
        PressL();
        TestGame.Run(15);
        AssertNear(new Vector3(0.5f, 0f, 1f), go.transform.position);
    }

    [Fact]
    public void PathLoadTesterTriesAnUnknownNameAgainOnTheNextPress()
    {
        TestGame.Reset();
        GameObject go = new GameObject("PathLoadTester");
        go.AddComponent<PathLoadTester>().Name = "edit_path_later";
        TestGame.Run(1);
        PressL();
        TestGame.Run(10);
        AssertNear(Vector3.zero, go.transform.position);

        // A group of that name registers meanwhile; the next press loads and plays it.
        EditGroup("edit_path_later", 4, 0.2f, new Vector3(0f, 0f, 0f), new Vector3(3f, 0f, 0f));
        TestGame.Run(1);
        PressL();
        TestGame.Run(15);
        AssertNear(new Vector3(1f, 0f, 0f), go.transform.position);
    }

    [Fact]
    public void PathEditGroupsRegisterTheirNodesAsTwoNamedCatmullRomPaths()
    {
        TestGame.Reset();
        GameObject a = EditGroup("edit_path_a", 4, 0.2f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, -4f), new Vector3(4f, 0f, -8f));
        a.transform.GetChild(1).GetComponent<PathEditObj>().Behavior = PathBehavior.Attack;
        a.transform.GetChild(1).GetComponent<PathEditObj>().BehaviorDuration = 1.5f;
        EditGroup("edit_path_b", 3, 0.25f, new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, -0.6f));
        TestGame.Run(1);

        List<NPPath.Pt> ptsA = Points(PathManager.Singleton.CreatePath("edit_path_a"));
        List<NPPath.Pt> ptsB = Points(PathManager.Singleton.CreatePath("edit_path_b"));

        // Three pieces per span; nodes are taken relative to the first one.
        Assert.Equal(9, ptsA.Count);
        AssertNear(new Vector3(0f, 0f, -4f), ptsA[4].Pos);
        Assert.Equal((int)PathBehavior.Attack, ptsA[4].Behavior);
        Assert.Equal(1.5f, ptsA[4].BehaviorDuration);
        AssertNear(new Vector3(2f, 0f, -6.25f), ptsA[6].Pos);
        // Of the two inner points of b, the one closer than 0.25 to the start is left out.
        Assert.Equal(3, ptsB.Count);
        AssertNear(new Vector3(0f, 0f, -0.4222f), ptsB[1].Pos);
        AssertNear(new Vector3(0f, 0f, -0.6f), ptsB[2].Pos);
    }

    /// <summary>A path group placed away from the origin, with a PathEditObj child at each local point.</summary>
    static GameObject EditGroup(string name, int slice, float minDist, params Vector3[] nodes)
    {
        GameObject group = new GameObject(name);
        group.transform.position = new Vector3(5f, 0f, 3f);
        PathEditGroup g = group.AddComponent<PathEditGroup>();
        g.Slice = slice;
        g.MinInterpolateDist = minDist;
        for (int i = 0; i < nodes.Length; i++)
        {
            GameObject node = new GameObject("node" + i);
            node.transform.parent = group.transform;
            node.transform.localPosition = nodes[i];
            node.AddComponent<PathEditObj>().Velocity = 2f;
        }
        return group;
    }

    static List<NPPath.Pt> Points(NPPath path)
    {
        List<NPPath.Pt> pts = new List<NPPath.Pt>();
        path.IteratorPts(pts.Add);
        return pts;
    }

    [Fact]
    public void BonusMapImportReadsGemAndFormationCellsFromAPictureForTheEndlessReader()
    {
        string assets = TestGame.CopyOfAssets();
        TestGame.Reset(dataFolder: assets);
        Texture2D picture = new Texture2D(64, 48);
        FillCell(picture, 0, 0, Color.red);
        FillCell(picture, 2, 1, new Color(0f, 1f, 1f));
        FillCell(picture, 3, 1, Color.black);
        FillCell(picture, 1, 2, Color.white);
        FillCell(picture, 3, 2, new Color(0f, 150f / 255f, 1f));
        BonusMapImport import = new GameObject("BonusMapImport").AddComponent<BonusMapImport>();
        import.ParseTexture(picture);
        string file = Path.Combine(Application.streamingAssetsPath, "EnemySetup/setup_01.es");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        import.Write2File(file);

        TestGame.StartToLobby(dataFolder: assets);
        EndlessManager.Singleton.OnGameInitialized();
        List<BonusMapImport.WGemCell> cells = EndlessManager.Singleton.GetEnemySetup(1).mGemCells;

        // Cell centres, row by row from the bottom: red gem, blue gem, white and sky-blue formation cells.
        Assert.Equal(new[] { 1, 3, 7, 3 }, cells.Select(c => c.mGemIndex));
        Assert.Equal(new Vector3(8f, 8f, 8f), cells[0].mPos);
        Assert.Equal(new Vector3(56f, 40f, 40f), cells[3].mPos);
        Assert.Equal("Item_Bonus_10012", BonusMapImport.WGemCellMatch(cells[0]).mPrefab);
    }

    static void FillCell(Texture2D picture, int x, int y, Color color)
    {
        for (int i = 0; i < BonusMapImport.GridCell * BonusMapImport.GridCell; i++)
        {
            picture.SetPixel(x * BonusMapImport.GridCell + i % BonusMapImport.GridCell, y * BonusMapImport.GridCell + i / BonusMapImport.GridCell, color);
        }
    }

    [Fact]
    public void BonusMapImportMatchesNearColoursSkipsPartialCellsAndKeepsTheFileForAnEmptyPicture()
    {
        TestGame.Reset(dataFolder: TestGame.NewFolder());
        Directory.CreateDirectory(Application.streamingAssetsPath);
        string file = Path.Combine(Application.streamingAssetsPath, "map.bm");
        Texture2D picture = new Texture2D(40, 16);
        FillCell(picture, 0, 0, new Color(254f / 255f, 1f / 255f, 0f));
        FillCell(picture, 1, 0, new Color(0.02f, 0f, 0f));
        FillCell(picture, 2, 0, Color.green);
        BonusMapImport import = new GameObject("BonusMapImport").AddComponent<BonusMapImport>();
        import.ParseTexture(picture);
        import.Write2File(file);
        import.ParseTexture(new Texture2D(32, 32));
        import.Write2File(file);

        // Only the red cell: near-black matches nothing and the 8-pixel column is no cell.
        List<BonusMapImport.WGemCell> cells = BonusMapImport.ReadFromFile("map.bm");
        Assert.Equal(new[] { 1 }, cells.Select(c => c.mGemIndex));
        Assert.Empty(BonusMapImport.ReadFromFile("missing.bm"));
    }

    [Fact]
    public void ItemBuilderBuildsOneRingOfCopiesAroundTheItemWhenTicked()
    {
        TestGame.Reset();
        GameObject gem = new GameObject("Gem");
        gem.transform.position = new Vector3(1f, 2f, 3f);
        ItemBuilder builder = new GameObject("ItemBuilder").AddComponent<ItemBuilder>();
        builder.Go = gem;
        builder.Num = 4;
        builder.Dist = 5;
        TestGame.Run(2);
        Assert.Equal(0, builder.transform.childCount);

        builder.Build = true;
        TestGame.Run(2);

        Assert.False(builder.Build);
        Assert.Equal(4, builder.transform.childCount);
        AssertNear(new Vector3(1f, 2f, 8f), builder.transform.GetChild(0).position);
        AssertNear(new Vector3(6f, 2f, 3f), builder.transform.GetChild(1).position);
        AssertNear(new Vector3(-4f, 2f, 3f), builder.transform.GetChild(3).position);
    }

    [Fact]
    public void ChangeParticleRenderSetsTheRenderQueueOfEveryChildParticleSystem()
    {
        TestGame.Reset();
        GameObject effect = new GameObject("Effect");
        Renderer[] renderers = new Renderer[2];
        for (int i = 0; i < renderers.Length; i++)
        {
            GameObject particles = new GameObject("Particles" + i);
            particles.transform.parent = i == 0 ? effect.transform : effect.transform.GetChild(0);
            particles.AddComponent<ParticleSystem>();
            renderers[i] = particles.AddComponent<Renderer>();
        }
        effect.AddComponent<ChangeParticleRender>().effectRendererQueue = 3500;

        TestGame.Run(1);

        Assert.All(renderers, r => Assert.Equal(3500, r.material.renderQueue));
    }

    static void PressL()
    {
        EngineHost.SetKey(KeyCode.L, true);
        TestGame.Run(1);
        EngineHost.SetKey(KeyCode.L, false);
        TestGame.Run(1);
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.05f, "expected " + expected + ", got " + actual);
    }

    /// <summary>A bullet emitter child whose bullets home in on the owner's target.</summary>
    static void TestEmitter(Transform parent, string name, bool active)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        BulletEmitter emitter = go.AddComponent<BulletEmitter>();
        emitter.BulletNum = 3;
        emitter.DistributionAngle = 60f;
        emitter.EmitInterval = 0.2f;
        GameObject bullet = new GameObject(name + "_Bullet");
        bullet.tag = "Projectile";
        bullet.AddComponent<BoxCollider>().isTrigger = true;
        bullet.SetActive(false);
        Bullet b = bullet.AddComponent<Bullet>();
        b.TrackingSpeed = 180f;
        emitter.BulletPrefab = b;
        go.SetActive(active);
    }

    static IEnumerable<Projectile> Bullets()
    {
        return EngineHost.AllObjects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Projectile>()).Where(p => p != null).ToList();
    }
}
