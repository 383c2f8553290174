using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

/// <summary>
/// The developer tools, each in its editor scene as the program's tool command builds it
/// (run/ToolScene).
/// </summary>
public class ToolsTests
{
    [Fact]
    public void BulletTesterStartsOfflineFiresItsEmitterAtTargetAfterTheDelayAndClipsFarBullets()
    {
        TestGame.Reset();
        BulletTester tester = ToolScene.Bullets("BulletEmitter",
            new[] { "BulletNum=3", "DistributionAngle=60", "EmitInterval=0.2", "TrackingSpeed=180", "ProjectileClipRadius=6" });

        TestGame.Run(50);
        Assert.Empty(Bullets());
        TestGame.RunUntil(() => Bullets().Count() >= 6, 60);
        Assert.Equal(Game.RunMode.OfflineTest, Game._RunMode);
        Assert.All(Bullets(), b => Assert.Same(tester.Target, b.Target));
        Assert.All(Bullets(), b => Assert.StartsWith("BulletEmitter", b.PrefabName));

        TestGame.Run(60);
        Assert.NotEmpty(Bullets());
        Assert.All(Bullets(), b => Assert.True(Mathf.Abs(b.transform.position.x) <= 6.5f && Mathf.Abs(b.transform.position.z) <= 6.5f,
            b.transform.position.ToString()));

        // A Cooldown of 0 runs a single cycle: two volleys, then no more.
        TestGame.Reset();
        ToolScene.Bullets("BulletEmitter", new[] { "EmitTimes=2", "EmitInterval=0.2", "Cooldown=0" });
        TestGame.Run(150);
        Assert.Equal(2, Bullets().Count());

        // A laser with no speed (Velocity left at -1) never reaches behind its emitter.
        TestGame.Reset();
        LaserEmitter laser = ToolScene.Bullets("LaserEmitter", new string[0]).GetComponentInChildren<LaserEmitter>();
        TestGame.Run(70);
        Assert.True(laser.Laser.EndPosition.z >= 0f, laser.Laser.EndPosition.ToString());
    }

    [Fact]
    public void PathLoadTesterLoadsTheNamedPathOnLPlaysItFromItsStartPoseAndRewindsOnLAgain()
    {
        TestGame.Reset();
        PathLoadTester tester = ToolScene.PathTester("path_default", new string[0]);
        tester.transform.position = new Vector3(2f, 0f, 1f);
        tester.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        TestGame.Run(1);

        ToolScene.PressL();
        TestGame.Run(30);
        // path_default runs 6 units along -z at 3 per second; turned by 90 degrees that is -x.
        AssertNear(new Vector3(-1f, 0f, 1f), tester.transform.position);
        // The scene view's gizmos: one point a path point, the first at the start pose.
        Gizmos.SphereCenters.Clear();
        EngineHost.SendToObject(tester.gameObject, "OnDrawGizmos", null);
        Assert.True(Gizmos.SphereCenters.Count > 2);
        AssertNear(new Vector3(2f, 0f, 1f), Gizmos.SphereCenters[0]);

        TestGame.Run(30);
        ToolScene.PressL();
        TestGame.Run(15);
        AssertNear(new Vector3(0.5f, 0f, 1f), tester.transform.position);
    }

    [Fact]
    public void PathLoadTesterTriesAnUnknownNameAgainOnTheNextPress()
    {
        TestGame.Reset();
        PathLoadTester tester = ToolScene.PathTester("edit_path_later", new string[0]);
        TestGame.Run(1);
        ToolScene.PressL();
        TestGame.Run(10);
        AssertNear(Vector3.zero, tester.transform.position);

        // A group of that name registers meanwhile; the next press loads and plays it.
        ToolScene.PathTester("edit_path_later", new[] { "0,0,0,2", "3,0,0,2" });
        TestGame.Run(1);
        ToolScene.PressL();
        TestGame.Run(15);
        AssertNear(new Vector3(1f, 0f, 0f), tester.transform.position);
    }

    [Fact]
    public void PathEditGroupsRegisterTheirNodesAsTwoNamedCatmullRomPaths()
    {
        TestGame.Reset();
        ToolScene.PathTester("edit_path_a", new[] { "1,0,1", "1,0,-3", "5,0,-7" });
        PathEditObj second = Object.FindObjectsOfType<PathEditObj>()[1];
        second.Behavior = PathBehavior.Attack;
        second.BehaviorDuration = 1.5f;
        ToolScene.PathTester("edit_path_b", new[] { "0,0,0", "0,0,-0.6" });
        TestGame.Run(1);

        List<NPPath.Pt> ptsA = Points(PathManager.Singleton.CreatePath("edit_path_a"));
        List<NPPath.Pt> ptsB = Points(PathManager.Singleton.CreatePath("edit_path_b"));

        // Three inner points per span; nodes are taken relative to the first one.
        Assert.Equal(9, ptsA.Count);
        AssertNear(new Vector3(0f, 0f, -4f), ptsA[4].Pos);
        Assert.Equal((int)PathBehavior.Attack, ptsA[4].Behavior);
        Assert.Equal(1.5f, ptsA[4].BehaviorDuration);
        AssertNear(new Vector3(2f, 0f, -6.25f), ptsA[6].Pos);
        // Of the three inner points of b, those closer than 0.2 to the point before are left out.
        Assert.Equal(3, ptsB.Count);
        AssertNear(new Vector3(0f, 0f, -0.3f), ptsB[1].Pos);
        AssertNear(new Vector3(0f, 0f, -0.6f), ptsB[2].Pos);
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
        string picture = Picture(64, 48, new[] { 0, 0, 255, 0, 0 }, new[] { 2, 1, 0, 255, 255 }, new[] { 3, 1, 0, 0, 0 },
            new[] { 1, 2, 255, 255, 255 }, new[] { 3, 2, 0, 150, 255 });
        ToolScene.BonusMap(picture, "EnemySetup/setup_01.es");

        TestGame.StartToLobby(dataFolder: assets);
        EndlessManager.Singleton.OnGameInitialized();
        List<BonusMapImport.WGemCell> cells = EndlessManager.Singleton.GetEnemySetup(1).mGemCells;

        // Cell centres, row by row from the bottom: red gem, blue gem, white and sky-blue formation cells.
        Assert.Equal(new[] { 1, 3, 7, 3 }, cells.Select(c => c.mGemIndex));
        Assert.Equal(new Vector3(8f, 8f, 8f), cells[0].mPos);
        Assert.Equal(new Vector3(56f, 40f, 40f), cells[3].mPos);
        Assert.Equal("Item_Bonus_10012", BonusMapImport.WGemCellMatch(cells[0]).mPrefab);
    }

    [Fact]
    public void BonusMapImportMatchesNearColoursSkipsPartialCellsAndKeepsTheFileForAnEmptyPicture()
    {
        TestGame.Reset(dataFolder: TestGame.NewFolder());
        ToolScene.BonusMap(Picture(40, 16, new[] { 0, 0, 254, 1, 0 }, new[] { 1, 0, 5, 0, 0 }, new[] { 2, 0, 0, 255, 0 }), "map.bm");

        // Only the red cell: near-black matches nothing and the 8-pixel column is no cell.
        Assert.Equal(new[] { 1 }, ToolScene.BonusMap(Picture(32, 32), "map.bm").Select(c => c.mGemIndex));
        Assert.Empty(BonusMapImport.ReadFromFile("missing.bm"));
    }

    /// <summary>
    /// A PNG file of the given size, black, with each cell {x, y (from the bottom), r, g, b} filled.
    /// </summary>
    static string Picture(int width, int height, params int[][] cells)
    {
        byte[] rgba = new byte[width * height * 4];
        for (int i = 3; i < rgba.Length; i += 4)
        {
            rgba[i] = 255;
        }
        foreach (int[] cell in cells)
        {
            for (int i = 0; i < BonusMapImport.GridCell * BonusMapImport.GridCell; i++)
            {
                int x = cell[0] * BonusMapImport.GridCell + i % BonusMapImport.GridCell;
                int y = cell[1] * BonusMapImport.GridCell + i / BonusMapImport.GridCell;
                for (int c = 0; c < 3 && x < width; c++)
                {
                    rgba[((height - 1 - y) * width + x) * 4 + c] = (byte)cell[2 + c];
                }
            }
        }
        string file = Path.Combine(TestGame.NewFolder(), "map.png");
        using (FileStream stream = File.Create(file))
        {
            new ImageWriter().WritePng(rgba, width, height, ColorComponents.RedGreenBlueAlpha, stream);
        }
        return file;
    }

    [Fact]
    public void ItemBuilderBuildsOneRingOfCopiesAroundTheItemWhenTicked()
    {
        TestGame.Reset();
        ItemBuilder builder = ToolScene.Ring(4, 5);

        TestGame.Run(2);

        Assert.False(builder.Build);
        Assert.Equal(4, builder.transform.childCount);
        AssertNear(new Vector3(0f, 0f, 5f), builder.transform.GetChild(0).position);
        AssertNear(new Vector3(5f, 0f, 0f), builder.transform.GetChild(1).position);
        AssertNear(new Vector3(-5f, 0f, 0f), builder.transform.GetChild(3).position);
    }

    [Fact]
    public void ChangeParticleRenderSetsTheRenderQueueOfEveryChildParticleSystem()
    {
        TestGame.Reset();
        ChangeParticleRender change = ToolScene.Particles(3500);

        TestGame.Run(1);

        Renderer[] renderers = change.GetComponentsInChildren<Renderer>();
        Assert.Equal(2, renderers.Length);
        Assert.All(renderers, r => Assert.Equal(3500, r.material.renderQueue));
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.05f, "expected " + expected + ", got " + actual);
    }

    static IEnumerable<Projectile> Bullets()
    {
        return EngineHost.AllObjects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Projectile>()).Where(p => p != null).ToList();
    }
}
