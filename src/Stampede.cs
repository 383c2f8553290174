/*
 * Player bomb skill that, after casting, drops Count bombs one at a time at random horizontal
 * positions. SpellCast resets the counter and sets Emit as the action. Emit spawns one bomb each
 * time EmitInterval passes and clears the action after the last bomb. SetForce splits the total
 * force evenly across the bombs.
 */
using UnityEngine;
#region Stampede
public class Stampede : SuperMan_Boom
{
    [Tooltip("炸弹")]
    string Bomb = "Bomb_CXSM";
    [Tooltip("每次发射的间隔")]
    public float EmitInterval = 0.15f;
    /// <summary>
    /// With the defaults, 25 bombs spaced more than 0.15 s apart take at least 3.75 seconds.
    /// </summary>
    [Tooltip("总共发射的数量")]
    public float Count = 25;
    [Tooltip("子弹初始速度")]
    public float InitialVeloc = 25;
    [Tooltip("子弹运行的加速度")]
    public float Acc = 10f;
    float mIndex;
    float mTimeDt;

    public Stampede(Actor actor) : base(actor)
    {

    }

    public void Emit(float dt)
    {

        // Checked before time is counted, so the call after the last bomb clears mCurAction and
        // ends the skill.
        if (mIndex >= Count)
        {
            mCurAction = null;
            return;
        }
        mTimeDt += dt;
        if (mTimeDt > EmitInterval)
        {
            mTimeDt = 0;
            mIndex += 1;
            Vector3 position = Vector3.zero;
            if (Game.Singleton.GameVersion == Game._GameVersion.TV)
            {
                position = GetRandomPointTV();
            }
            else
            {
                position = GetRandomPoint();
            }
            Spawn(position);
        }
    }

    Vector3 GetRandomPoint()
    {
        Vector3 pointScreen = Vector3.zero;
        // Picks a random x across the full screen width with screen y 0, using the camera's height
        // as the depth for ScreenToWorldPoint.
        pointScreen.Set(Random.Range(0, Screen.width), 0, Camera.main.transform.position.y);
        return Camera.main.ScreenToWorldPoint(pointScreen);
    }
    Vector3 GetRandomPointTV()
    {
        float gameViewportW = Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH;
        float deltW = (Screen.width - gameViewportW) * 0.5f;
        // On TV the margin edges are converted to world x first and the random x is picked between
        // them. y is 0 and z comes from Game.SceneZero.y, with no further conversion.
        Vector3 left = Camera.main.ScreenToWorldPoint(Vector3.right * deltW);
        Vector3 right = Camera.main.ScreenToWorldPoint(Vector3.right * (Screen.width - deltW));
        Vector3 pointScreen = Vector3.zero;
        pointScreen.Set(Random.Range(left.x, right.x), 0, Game.SceneZero.y);
        return pointScreen;
    }


    void Spawn(Vector3 position)
    {
        // Bombs are loaded through AssetsManager rather than the scene's preload list, and each
        // takes the owner's rotation.
        GameObject go = AssetsManager.Singleton.LoadGameObjectByResType("Armor/" + Bomb, AssetsManager.RestType2PathName(AssetsManager.ResType.Projectile), AssetsManager.ResType.Projectile, true, false);
        go.transform.position = position;
        go.transform.rotation = Owner.transform.rotation;
        Projectile p = go.GetComponent<Projectile>();
        if (p != null)
        {
            GameScene.Singleton.OnSpawnProjectile(p);
            p.SetLocomotion(InitialVeloc, Acc, 1f);
            p.PrefabName = Bomb;
            p.setForce(Force);
            p.FactionId = Owner.FactionId;
        }
        else
        {
            KXDebug.LogError("GameObject" + Bomb + "没有Projectile组件");
        }
    }
    protected override void SpellCast()
    {
        base.SpellCast();
        mIndex = 0;
        mCurAction = Emit;
    }

    public override void SetForce(float force)
    {
        // Passes force / Count to the base, so each bomb gets an equal share: a total of 100 with
        // Count 25 gives 4 per bomb.
        base.SetForce(force / Count);
    }
}
#endregion
