/*
 * Implements the buffs bought in endless mode. Stat buffs turn Percent into the factor 1 +
 * Percent/100 in AttachTarget and undo it by dividing in Remove, so Percent must be set before
 * AttachTarget. The energy buff forces the top attack state. The armor and pet buffs swap in a
 * maxed armor or pet whose id is Percent and restore the previous one in Remove. The enemy-attack
 * debuff works through an AttackHalo on its owner, and several Remove paths re-apply the current
 * rad gain through GameScene.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class EndlessAttackBuff:EndlessBuff
{
    public EndlessAttackBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        // Percent 20 gives mIncrease 1.2, so a ForceIncrease of 1.0 becomes 1.2. Remove divides by
        // the same stored value to return to 1.0.
        mIncrease = 1 + Percent * 0.01f;
        superman.ForceIncrease *= mIncrease;
        
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        superman.ForceIncrease /= mIncrease;
        return base.Remove();
    }

}

public class EndlessDefenseBuff : EndlessBuff
{

    public EndlessDefenseBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        mIncrease = 1 + Percent * 0.01f;
        superman.DefIncrease *= mIncrease;
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        superman.DefIncrease /= mIncrease;
        return base.Remove();
    }

}

public class EndlessHPBuff : EndlessBuff
{

    public EndlessHPBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        mIncrease = 1 + Percent * 0.01f;
        superman.HpIncrease *= mIncrease;
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        superman.HpIncrease /= mIncrease;
        return base.Remove();
    }

}

public class EndlessScoreBuff : EndlessBuff 
{

    public EndlessScoreBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        mIncrease = 1 + Percent * 0.01f;
        // Uses SuperMan's own multiply and divide pair instead of a field; Remove passes the same
        // factor back.
        superman.AddMultipleScore(mIncrease);
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        superman.SubDivisionScore(mIncrease);
        return base.Remove();
    }

}

public class EndlessGemAdsorbDistanceBuff : EndlessBuff 
{

    public EndlessGemAdsorbDistanceBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;
        mIncrease = 1 + Percent * 0.01f;
        superman.AddMultipeItemAdsorb(mIncrease);
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        superman.SubDivisionItemAdsorb(mIncrease);
        return base.Remove();
    }
}

public class EndlessEnergyMaxBuff : EndlessBuff
{

    public EndlessEnergyMaxBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)Target;
        superman.attackState = SuperMan.AttackState.attack4;
        // Remove replaces both this attack4 state and this 10000 rage duration, with attack1 and
        // 5.
        superman.SetRageDurationTime(10000);
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        superman.mAttackState = SuperMan.AttackState.attack1;
        superman.attackState = SuperMan.AttackState.attack1;
        superman.SetRageDurationTime(5);
        // Runs after the reset, so a current rad gain of the same kind can bring the full state
        // back.
        ReloadRadGain();
        return base.Remove();
    }

    /// <summary>
    /// Classifies the current rad gain with BuffItem.setBuffType and re-applies it only when it is
    /// itself an EnergyMaxBuff.
    /// </summary>
    private void ReloadRadGain()
    {
        if (GameData.Singleton.EiContainer.currentRadGain != null)
        {
            BuffItem tmp = new BuffItem();
            EndlessGlobalGainList RadGain = GameData.Singleton.EiContainer.currentRadGain;
            tmp.setBuffType(RadGain.gainList,RadGain.percent);
            if (tmp.BuffType == EndlessBuyBuff.BuffType.EnergyMaxBuff)
            {
                GameScene.Singleton.RealizeRadGain();
            }
        }
    }

}

public class EndlessOtherArmorBuff : EndlessBuff
{
    Gang maxLevelGang = null;
    int beforeLevel = 0;

    public EndlessOtherArmorBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        ArrayList GangList = GameData.Singleton.GangContainer.GangList;
        for (int i = 0; i < GangList.Count; i++)
        {
            Gang gang = GangList[i] as Gang;
            // Here Percent is an armor id, not a percentage; BuffItem maps 50000 to 60000 to this
            // buff. The matching gang keeps its old level for Remove, is raised to max level and
            // becomes the active ship.
            if (gang.ArmorId == Percent)
            {
                maxLevelGang = gang;
                beforeLevel = gang.ArmorM.Level;
                SetArmorLevel(gang, gang.ArmorM.MaxLevel);
                GameScene.Singleton.SwitchSuperMan(gang.Id);
                ReloadRadGain();
            }
        }

    }

    public override bool Remove()
    {
        // Restores the saved level, then switches back to the current gang and re-applies the rad
        // gain for it.
        SetArmorLevel(maxLevelGang, beforeLevel);//可复活的机甲都是99级,复原成当前机甲等级
        GameScene.Singleton.SwitchSuperMan(GameData.Singleton.CurrentGang.Id);
        ReloadRadGain();
        return base.Remove();
    }

    private void ReloadRadGain()
    {
        GameScene.Singleton.RealizeRadGain();
    }

    private void SetArmorLevel(Gang gang, int level)
    {
        gang.ArmorM.Level = level;
        gang.CountTemp();
    }
}

public class EndlessOtherPetBuff : EndlessBuff
{
    PetModel maxLevelPet = null;
    int beforeLevel = 0;
    List<Pet> mPet = new List<Pet>();

    public EndlessOtherPetBuff(Actor a) : base(a) { }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = (SuperMan)target;

        ArrayList PetList = GameData.Singleton.GangContainer.PetList;
        for (int i = 0; i < PetList.Count; i++)
        {
            PetModel pet = PetList[i] as PetModel;
            // Percent is a pet id here. The ship's current pets are copied into mPet before the
            // maxed pet is created, so Remove can bring them back.
            if (pet.Id == Percent)
            {
                maxLevelPet = pet;
                beforeLevel = pet.Level;
                for (int j = 0; j < superman.Pet.Count; j++)
                {
                    mPet.Add(superman.Pet[j]);
                }
                SetPetLevel(pet, pet.MaxLevel);
                GameScene.Singleton.CreatePet(pet.Id);
            }
        }
    }

    public override bool Remove()
    {
        SuperMan superman = (SuperMan)Target;
        SetPetLevel(maxLevelPet, beforeLevel);//可复活的宠物都是99级,复原成当前宠物等级

        //将当前的宠物全部隐藏
        if (superman.Pet.Count > 0)
        {
            // Besides being hidden, each pet has its buffs cleared; the list is then emptied
            // before the saved pets go back in.
            for (int i = 0; i < superman.Pet.Count; i++)
            {
                superman.Pet[i].gameObject.SetActive(false);
                superman.Pet[i].ClearBuff();
            }
            superman.Pet.Clear();
        }

        //将之前的宠物装入list
        if (GameData.Singleton.CurrentPetModel != null)
        {
            // Relies on mPet holding at least two pets: the first returns at PetPoint1 and the
            // second at PetPoint2, both in attack1.
            for (int i = 0; i < 2; i++)
            {
                mPet[i].gameObject.SetActive(true);
                Vector3 localPosition = (i == 0) ? superman.PetPoint1 : superman.PetPoint2;
                superman.AddPet(mPet[i], localPosition);
                mPet[i].attackState = Pet.AttackState.attack1;
            }
            PetAttackStateArgs(superman.Pet[1]);

        }
       
        return base.Remove();
    }

    private void SetPetLevel(PetModel p, int level)
    {
        p.Level = level;
        p.CountPetValue();
    }

    private void PetAttackStateArgs(Pet pet2)//pet2的子弹发射点默认是朝下的,否则会与第一个冲突
    {
        //修改的是rotation、distribuationangle和rotatingspeed为负值

        //从第0级开始
        for (int i = 0; i < pet2.NumBulletEmitters; i++)
        {
            // Top-level emitters get their local y rotation, spread angle and spin speed negated,
            // so a y of 30 becomes -30 and a spin of 45 becomes -45. Negating a second time would
            // undo it.
            BulletEmitter be = pet2.GetBulletEmitterByIndex(i) as BulletEmitter;
            Quaternion temp = be.transform.localRotation;

            be.transform.localRotation = Quaternion.Euler(new Vector3(temp.eulerAngles.x, -(temp.eulerAngles.y), temp.eulerAngles.z));
            be.DistributionAngle = -(be.DistributionAngle);
            be.RotatingSpeed = -(be.RotatingSpeed);
        }

        //然后从第1级开始
        for (int i = 0; i < pet2.NumBulletEmitters; i++)
        {
            // Each top-level emitter's direct sub-emitters then get the same mirroring; deeper
            // levels are not visited.
            List<Emitter> SubEmitter = pet2.GetBulletEmitterByIndex(i).SubEmiters;
            for (int j = 0; j < SubEmitter.Count; j++)
            {
                BulletEmitter be = SubEmitter[j] as BulletEmitter;
                Quaternion temp = be.transform.localRotation;

                be.transform.localRotation = Quaternion.Euler(new Vector3(temp.eulerAngles.x, -(temp.eulerAngles.y), temp.eulerAngles.z));
                be.DistributionAngle = -(be.DistributionAngle);
                be.RotatingSpeed = -(be.RotatingSpeed);
            }
        }


        pet2.OnGameStart();
      

    }
}

public class EndlessEnemyAttackDeBuff : EndlessBuff
{

    public EndlessEnemyAttackDeBuff(Actor a) : base(a) 
    {
        // Each instance registers itself with a new AttackHalo built on its owner; Remove later
        // looks up the owner's AttackHalo and removes it.
        AttackHalo ah = new AttackHalo(a);
        ah.AddBuffEffect(this);
    }

    public override void AttachTarget(Actor target)
    {
        // Skips targets that already carry this buff or share the owner's faction, so no ally is
        // weakened and no enemy is divided twice. With Percent 25, an enemy ForceIncrease of 1.0
        // drops to 0.8.
        if (target.ContainsBuff(this)|| target.FactionId == Owner.FactionId) return;
        Aircraft aircraft = ((Aircraft)target);
        mIncrease = 1 + Percent * 0.01f;
        aircraft.ForceIncrease /= mIncrease;
        base.AttachTarget(target);
        
    }

    public override bool Remove()
    {
        //移出减益范围
        SuperMan superman = (SuperMan)Owner;//使敌机删除buff
        AttackHalo ah = superman.GetAbility<AttackHalo>();
        superman.RemoveAbility(ah);

        return base.Remove();
    }
   

}
