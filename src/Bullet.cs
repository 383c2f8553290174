/*
 * Sets its motion from Speed and Acc when an emitter spawns it. On exploding, it shows a pooled
 * DieEffect at its own position before the base explosion runs.
 */
using UnityEngine;

/// <summary>
/// An ordinary bullet: flies at Speed, speeding up by Acc, and leaves DieEffect where it explodes.
/// </summary>
public class Bullet : Projectile
{
    public float Speed = 10f;
    public float Acc = 0f;

    public override void OnSpawn(Emitter em)
    {
        base.OnSpawn(em);
        SetLocomotion(Speed, Acc, 1f);
    }

    public override void Explode()
    {
        // The effect is shown only when the bullet is not yet dead and has a DieEffect; the base
        // explosion runs either way.
        if (!mIsDead && !string.IsNullOrEmpty(DieEffect))
        {
            GameObject go = GameScene.Singleton.PreloadStuff.FetchPreloadedItem(DieEffect, AssetsManager.ResType.Effect, true);
            if (go != null)
            {
                go.SetActive(true);
                go.transform.position = transform.position;
                SpecialEffect effect = go.GetComponent<SpecialEffect>();
                if (effect != null)
                {
                    effect.PrefabName = DieEffect;
                    effect.Initialize();
                }
            }
        }
        base.Explode();
    }
}
