/*
 * Sends the owning aircraft in a straight line toward the hero's position at cast time. SpellCast
 * stores the unit direction and installs Destruction as the per-frame routine. Each frame the
 * aircraft is removed if it is more than 100 pixels off screen. It explodes with a death effect
 * when within 0.1 units of the hero's current position. Otherwise it moves 10 units per second
 * along the stored direction.
 */
using UnityEngine;

/// <summary>
/// 流氓宠物自爆
/// </summary>
public class SelfDestruction : Ability
{
    Vector3 point;
    Vector3 dir;
    public SelfDestruction(Actor actor) : base(actor)
    {


    }
    void Destruction(float dt)
    {
        // Clearing mCurAction stops this routine when the owner is missing or dead.
        if (Owner == null || Owner.IsDead)
        {
            mCurAction = null;
            return;
        }
        // The screen position is checked against a 100-pixel margin. On a 1920-wide screen, for
        // example, an x above 2020 counts as off screen.
        Vector3 enemyVec = Camera.main.WorldToScreenPoint(Owner.transform.position);
        float boundNum = 100f;

        Vector3 superManPos = GameScene.Singleton.mSuperMan.transform.position;
        if ((enemyVec.x <= Game.SceneZero.x - boundNum) ||
            (enemyVec.x >= Screen.width + boundNum) ||
            (enemyVec.y <= Game.SceneZero.y - boundNum) ||
            (enemyVec.y >= Screen.height + boundNum))
        {
            //超出屏幕范围
            var ac = Owner as Aircraft;
            ac.Destroy();
            mCurAction = null;
        }
        else if (Vector3.Distance(Owner.transform.position, superManPos) < 0.1f)
        {
            var ac = Owner as Aircraft;
            ac.CreateDieEffect();
            ac.Destroy();
            mCurAction = null;
        }
        else
        {
            Owner.transform.position += Calibration(dir) * 10 * dt;
        }
    }

    //技能公有接口
    protected override void SpellCast()
    {
        base.SpellCast();
        point = GameScene.Singleton.mSuperMan.transform.position;
        dir = point - Owner.transform.position;
        dir = dir.normalized;
        mCurAction = Destruction;
    }
    Vector3 Calibration(Vector3 dir)
    {
        return dir;
    }
}
