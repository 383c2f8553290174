/*
 * Bomb variant that keeps the inherited cut-in and also fires one penetrating projectile on cast.
 * Spawn fetches the preloaded "Bomb_KXSM" projectile and places it midway between the screen's
 * bottom-left world x and the scene width, just above the owner. It then sets the projectile's
 * initial speed, acceleration, faction and force.
 */
using UnityEngine;

public class SuperTekken : SuperMan_Boom
{
    [Tooltip("炸弹")]
    private string Bomb = "Bomb_KXSM";
    [Tooltip("子弹初始速度")]
    public float InitialVeloc = 8;
    [Tooltip("子弹运行的加速度")]
    public float acc = 1;

    public SuperTekken(Actor actor) : base(actor)
    {
    }

    protected override void SpellCast()
    {
        base.SpellCast();
        Spawn();
    }
    private void Spawn()
    {
        var projectile = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Armor/" + this.Bomb, AssetsManager.ResType.Projectile, true);
        projectile.SetActive(true);
        // ScreenToWorldPoint of (0, 0, 0) gives the world point under the screen's bottom-left
        // corner.
        Vector3 point = Camera.main.ScreenToWorldPoint(Vector3.zero);
        // Example: point.x = -4 and SceneWidth = 6 give -4 + 10 / 2 = 1.
        var startX = point.x + ((Game.SceneWidth - point.x) / 2);
        // The projectile starts 0.2 above the owner on y, at the z of that corner point.
        projectile.transform.position = new Vector3(startX, Owner.transform.position.y + 0.2f, point.z);
        Projectile proj = projectile.GetComponent<Projectile>();
        if (proj != null)
        {
            GameScene.Singleton.OnSpawnProjectile(proj);
            proj.SetLocomotion(InitialVeloc, acc, 1f); // 设置运动状态
            proj.PrefabName = projectile.name;
            proj.FactionId = this.Owner.FactionId;
            proj.Penetrate = true;
            proj.SetCollide(true);
            proj.setForce(this.Force);
        }
    }
}
