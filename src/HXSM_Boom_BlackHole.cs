/*
 * Drops a black-hole projectile at a fixed point in the scene and arms it half a second later.
 */
using UnityEngine;

public class HXSM_Boom_BlackHole : SuperMan_Boom
{
    [Tooltip("炸弹")]
    string Bomb = "Bomb_HXSM";
    [Tooltip("伤害区域")]
    public float HitRange = 1.7f;

    BlackHole mBlackHole;
    float TimeDt;
    float Timer = 0;

    public HXSM_Boom_BlackHole(Actor actor) : base(actor) { }

    /// <summary>
    /// Counts up from the 0 that SpellCast sets. Once past 0.5 s it copies Duration, HitRange,
    /// faction and force into the black hole, initialises it and clears the action.
    /// </summary>
    void ApplyDelay(float dt)
    {
        Timer += dt;
        if (Timer > 0.5f)
        {
            mBlackHole.Duration = this.Duration;
            mBlackHole.HitRange = HitRange;
            mBlackHole.SetFactionId(Owner.FactionId);
            mBlackHole.SetForce(Force);
            mBlackHole.Initialize();
            this.mCurAction = null;
        }
    }

    protected override void SpellCast()
    {
        base.SpellCast();
        Timer = 0;
        // t is the world point under the screen's bottom-left corner, and x lands halfway between
        // t.x and SceneWidth; t.x of -5 with width 5 gives 0.
        Vector3 t = Camera.main.ScreenToWorldPoint(Vector3.zero);
        float targetX = t.x + (Game.SceneWidth - t.x) / 2;
        float targetZ = t.z + (Game.SceneHeight - Game.SceneZero.y) / 2;
        Spawn(new Vector3(targetX, 0, targetZ));
        this.mCurAction = ApplyDelay;
    }

    void Spawn(Vector3 position)
    {
        var item = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Armor/" + Bomb, AssetsManager.ResType.Projectile, true);
        item.SetActive(true);
        item.transform.position = position;
        item.transform.rotation = Owner.transform.rotation;
        mBlackHole = item.GetComponent<BlackHole>();
    }
}
