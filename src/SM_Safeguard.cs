/*
 * On cast, makes the owning hero invincible and finds the colliders within 20 units. Each
 * projectile of another faction among them is replaced by a money-bag item and a bullet-death
 * effect at its position, then destroyed. Last, a hero whose HP is at or below zero is set to 1
 * HP.
 */
using UnityEngine;

public class SM_Safeguard : ItemAbility
{
    public SM_Safeguard(Actor actor) : base(actor)
    {
    }

    protected override void SpellCast()
    {
        base.SpellCast();

        var superMan = Owner as SuperMan;
        superMan.Invincible = true;

        // OverlapSphere finds only colliders, so a projectile without one is not affected.
        Collider[] tabCollider = Physics.OverlapSphere(superMan.transform.position, 20.0f);
        // When nothing is in range the method returns here, which also skips the HP reset at the
        // end.
        if (tabCollider.Length <= 0)
        {
            return;
        }
        // 得到所有碰撞的子弹
        for (int i = 0, len = tabCollider.Length; i < len; i++)
        {
            Projectile projectile = tabCollider[i].GetComponent<Projectile>();
            // Colliders without a Projectile component, and projectiles of the hero's own faction,
            // are left alone.
            if (projectile != null && projectile.FactionId != superMan.FactionId) // 判断除了超人的所有子弹
            {
                //创建钱袋
                GameObject item = AssetsManager.Singleton.LoadGameObjectByResType("Item_Prefab_10009", AssetsManager.RestType2PathName(AssetsManager.ResType.Item), AssetsManager.ResType.Item);
                item.transform.position = projectile.transform.position;
                Item loot = item.GetComponent<Item>();
                if (loot != null)
                {
                    GameScene.Singleton.OnItemSpawn(loot);
                    loot.Initialize();
                }

                GameObject effectroot = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Bullet_Die", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect); // 加载对应的prefab
                SpecialEffect specialEffect = effectroot.GetComponent<SpecialEffect>();
                if (specialEffect != null)
                {
                    specialEffect.PrefabName = "Eff_Bullet_Die";
                    specialEffect.Initialize();
                }
                // The loot and the effect are both placed at the projectile's position before the
                // projectile is destroyed.
                effectroot.transform.position = projectile.transform.position;

                projectile.Destroy();
            }
        }

        // A hero at zero or negative HP is brought back to 1.
        if (superMan.HP <= 0)
        {
            superMan.SetHP(1);
        }
    }

}
