/*
 * Turns a bullet into an area blast: on explosion it calls OnHit with its Force on each Aircraft
 * of another faction found on the LaserActive layer within ExplodeRange, then runs the base
 * explosion.
 */
using UnityEngine;

public class Grenade : Bullet
{
    public float ExplodeRange = 1.0f;

    public override void OnSpawn(Emitter bm)
    {
        SetCollide(true);
        base.OnSpawn(bm);
    }

    void Update()
    {
    }

    public override void Explode()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, ExplodeRange, 1 << LayerMask.NameToLayer("LaserActive"));
        for (int i = 0; i < cols.Length; ++i)
        {
            Aircraft aircraft = cols[i].GetComponent<Aircraft>();
            if (aircraft != null && aircraft.FactionId != FactionId)
            {
                aircraft.OnHit(Force);
            }
        }
        base.Explode();
    }
}
