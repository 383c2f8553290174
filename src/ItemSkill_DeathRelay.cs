/*
 * Collects, at construction, every bought gang other than the current one, and attaches a
 * DeathRelayBuff to the actor when there is at least one. When the channel phase runs, a
 * 0.5-second timer calls Relay. Relay makes a random gang from that list the scene's gang,
 * rebuilds and revives the hero, re-parents its pets, and sets cooldowns and invincibility. The
 * list is filled only in the constructor.
 */
using System.Collections.Generic;

using UnityEngine;

public class ItemSkill_DeathRelay : ItemAbility
{
    List<Gang> mGangs = new List<Gang>();

    public ItemSkill_DeathRelay(Actor actor) : base(actor)
    {
        // The list has to be filled before the check below, because the buff is attached only when
        // another bought gang exists.
        InitIsBuyGang();

        if (mGangs.Count > 0)
        {
            DeathRelayBuff relayBuff = new DeathRelayBuff(actor);
            relayBuff.AttachTarget(actor);
            relayBuff.Initializing(); // 直接添加到角色身上
        }
    }

    void InitIsBuyGang()
    {
        mGangs.Clear();

        var gangList = GameData.Singleton.GangContainer.GangList;

        for (int i = 0, len = gangList.Count; i < len; i++)
        {
            var gang = gangList[i] as Gang;
            // The gang active at construction is left out by comparing ArmorId.
            if (gang != null && gang.IsBuy && gang.ArmorId != GameScene.Singleton.Gang.ArmorId)
            {
                mGangs.Add(gang);
            }
        }
    }

    //技能公有接口
    protected override void SpellChannel()
    {
        base.SpellChannel();

        // Relay runs 0.5 seconds after the channel call, not inside it.
        Timer.Singleton.SetSchedule(0.5f, delegate(Schedule schedule) // 定时器
        {
            Relay();
        });
    }

    private void Relay()
    {
        // With an empty list the random index below would be out of range, so the relay does
        // nothing.
        if (mGangs.Count == 0) { return; }

        var gameScene = GameScene.Singleton;

        //切换
        gameScene.Gang = mGangs[UnityEngine.Random.Range(0, mGangs.Count)];

        // CreateSuperMan takes the armor of the gang that was just assigned. mSuperMan is read
        // after these calls so that it refers to the rebuilt hero.
        gameScene.CreateSuperMan(gameScene.Gang.ArmorM.Id);
        gameScene.SuperManRevive();

        //宠物
        var superMan = gameScene.mSuperMan;

        // The first pet goes to PetPoint1 and every later pet to PetPoint2. Each pet is parented
        // to the hero so it moves with it.
        for (int i = 0, len = superMan.Pet.Count; i < len; i++)
        {
            superMan.Pet[i].StartRotate();
            superMan.Pet[i].transform.parent = superMan.transform;
            Vector3 petPoint = i == 0 ? superMan.PetPoint1 : superMan.PetPoint2;
            superMan.Pet[i].transform.localPosition = petPoint;
            superMan.Pet[i].OnGameStart();
        }

        // The rebuilt hero gets a cooldown of 10 on SuperUlt and 5 on Safeguard, and is made
        // invincible.
        superMan.SuperUlt.SetCooldown(10);
        superMan.Safeguard.SetCooldown(5);
        superMan.Invincible = true;
    }
}
