/*
 * Runs a sprint that scrolls the background at speed 40 and calls Die on every living aircraft of
 * another faction that IterateActors visits. SetType chooses the ending rule before the cast. Wave
 * ends three waves after the wave current at cast; Time ends after three seconds. SpellCast
 * installs the matching routine as mCurAction. OnGameUpdate passes updates to the base only while
 * the game is unpaused and an owner exists. Stop sets the scroll speed back to 3, switches the
 * hero to MOVE_ATTACK and destroys the wind effect that SpellEffect created.
 */
using System.Collections.Generic;

using UnityEngine;

public class ItemSkill_Sprint : ItemAbility
{
    public enum SprintType
    {
        Wave = 0,
        Time,
    }

    /// <summary>
    /// Until SetType is called this holds Wave, the enum's zero value.
    /// </summary>
    SprintType mSprintType;
    List<Aircraft> mAircrafts = new List<Aircraft>();
    ParticleEffect mEffect;
    int mCurrentWaveIndex;
    /// <summary>
    /// mWave and mTime set the sprint length in waves and in seconds. mSpeed is the background
    /// scroll multiple used during the sprint.
    /// </summary>
    int mWave = 3;
    float mTime = 3f;
    int mSpeed = 40;

    public ItemSkill_Sprint(Actor actor) : base(actor)
    {
        SprintBuff sprintBuff = new SprintBuff(actor);
        // This buff is initialized without an AttachTarget call.
        sprintBuff.Initializing(); // 直接添加到角色身上
    }

    public void SetType(SprintType type)
    {
        mSprintType = type;
    }

    public override void OnGameUpdate(float dt)
    {
        // A dt of zero is treated as a paused game, and a missing owner also skips the update.
        if (dt == 0 || Owner == null) // 游戏暂停
        {
            return;
        }
        base.OnGameUpdate(dt);
    }
    void TimeSprint(float dt)
    {
        // mTime counts down from 3. When it reaches 0 it is reset to 3 for the next cast and the
        // spell finishes; at 60 fps that is about 180 frames.
        mTime -= dt;

        // The speed is requested again on any frame where the scroller's multiple differs from 40.
        if (BGScroller.Singleton.MultipeSpeed != mSpeed)
        {
            BGScroller.Singleton.ToScrollSpeed(mSpeed);
        }

        if (mTime <= 0)
        {
            mTime = 3f;
            SpellFinish(); //结束技能施法
        }

        var superMan = Owner as SuperMan;

        // While the sprint runs, a dead hero is pulled toward the world origin at 15 units per
        // second.
        if (superMan.IsDead)
        {
            Owner.transform.position = Vector3.MoveTowards(Owner.transform.position, Vector3.zero, 15 * dt);
        }

        GameScene.Singleton.IterateActors(actor =>
        {
            var ac = actor as Aircraft;
            if (ac != null && ac.FactionId != Owner.FactionId && ac.IsAlive)
            {
                ac.Die();
                return true;
            }
            else
            {
                return false;
            }
        });
    }
    void WaveSprint(float dt)
    {
        if (BGScroller.Singleton.MultipeSpeed != mSpeed)
        {
            // Unlike TimeSprint, this path calls SetScrollSpeed, not ToScrollSpeed.
            BGScroller.Singleton.SetScrollSpeed(mSpeed);
        }

        // Example: a cast at wave 5 stores 5, so the sprint finishes once CurrentWave reaches 8.
        if (GameScene.Singleton.CurrentWave >= mCurrentWaveIndex + mWave)
        {
            SpellFinish(); //结束技能施法
        }

        var superMan = Owner as SuperMan;

        if (superMan.IsDead)
        {
            Owner.transform.position = Vector3.MoveTowards(Owner.transform.position, Vector3.zero, 15 * dt);
        }

        GameScene.Singleton.IterateActors(actor =>
        {
            var ac = actor as Aircraft;
            if (ac != null && ac.FactionId != Owner.FactionId && ac.IsAlive)
            {
                ac.Die();
                return true;
            }
            else
            {
                return false;
            }
        });
    }

    //技能公有接口
    protected override void SpellCast()
    {
        base.SpellCast();
        if (mSprintType == SprintType.Wave)
        {
            mCurAction = WaveSprint;
        }
        else
        {
            mCurAction = TimeSprint;
        }
        // The wave at cast is recorded for WaveSprint's finishing check.
        mCurrentWaveIndex = GameScene.Singleton.CurrentWave;
        BGScroller.Singleton.ToScrollSpeed(mSpeed);

        var superMan = Owner as SuperMan;
        // A living hero enters MOVE and a dead one enters IDLE.
        if (superMan.IsAlive)
        {
            superMan.SwitchBehaviorFSM(BasicSuperManBehaviors.MOVE);
        }
        else
        {
            superMan.SwitchBehaviorFSM(BasicSuperManBehaviors.IDLE);
        }
    }
    // 创建风效果
    protected override void SpellEffect()
    {
        base.SpellEffect();

        // The effect is loaded only while mEffect is null, and it is kept until Stop clears the
        // field.
        if (mEffect == null)
        {
            GameObject effectObj = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Item_Rush", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect); // 加载Eff_Item_Rush的prefab
            mEffect = effectObj.GetComponent<ParticleEffect>();
            if (mEffect != null)
            {
                mEffect.PrefabName = "Eff_Item_Rush";
                mEffect.Initialize();
                mEffect.SetTarget(Owner.gameObject);
            }
        }
    }

    public override void ReplaceOwner(Actor owner)
    {
        // The effect, where SpellEffect loaded one, follows the new owner.
        base.ReplaceOwner(owner);
        if (mEffect != null)
        {
            mEffect.SetTarget(owner.gameObject);
        }
    }

    public override void Stop()
    {
        base.Stop();
        var superMan = Owner as SuperMan;
        // Scroll speed 3 and MOVE_ATTACK are restored whether the sprint ended by time or by
        // waves.
        BGScroller.Singleton.ToScrollSpeed(3); //背景滚动恢复速度
        superMan.SwitchBehaviorFSM(BasicSuperManBehaviors.MOVE_ATTACK);
        // mEffect is null when the effect or its particle component failed to load.
        if (mEffect != null)
        {
            mEffect.Destroy();
        }
        // Clearing the field makes the next SpellEffect load a fresh effect.
        mEffect = null;
    }
}
