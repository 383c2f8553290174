/*
 * Special ability that, when cast, spawns count invincible clone aircraft in a V formation at the
 * owner's height and installs Forward as mCurAction. Forward moves each clone forward, updates it
 * and its emitters, and hands clones that pass the top of the scene back to the asset manager,
 * ending the action when the last slot is cleared.
 */
using UnityEngine;

public class XXSM_Clone : SuperMan_Boom {

    private Aircraft[] mSatellite;

    [TooltipAttribute("炸弹")]
    private string Bomb = "Armor_Prefab_50005_Clone";

    [TooltipAttribute("分身数量")]
    int count = 5;

    [TooltipAttribute("移动速度")]
    float MoveSpeed = 3.0f;

    [TooltipAttribute("飞机间距")]
    float SpacingDistanceX = 2.0f;

    [TooltipAttribute("飞机间距")]
    float SpacingDistanceY = 2.0f;

    public XXSM_Clone(Actor actor) :
        base(actor)
    {
        // Sized from count here; Forward and SpellCast index it by the same count.
        mSatellite = new Aircraft[count];

    }

    public override void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);
    }

    public void Forward(float dt)
    {
        for (int index = 0; index < count; index++)
        {
            if (mSatellite[index] != null)
            {
                // Only one clone is removed per frame, and the return skips updating the remaining
                // clones for that frame; the action ends only when the last index is cleared.
                if (mSatellite[index].transform.position.z > Game.SceneHeight + 2.0f)
                {
                    AssetsManager.Singleton.DestroyGameObject(mSatellite[index].gameObject, AssetsManager.ResType.Armor, Bomb, 0, 0);
                    mSatellite[index] = null;
                    if (index == count - 1)
                    {
                        mCurAction = null;
                    }
                    return;
                }

                mSatellite[index].OnGameUpdate(dt);
                mSatellite[index].IteraterAllEmiters(be =>
                {
                    be.OnGameUpdate(dt);
                });
                mSatellite[index].transform.position += Vector3.forward * MoveSpeed * dt;
            }
        }
    }

    /// <summary>
    /// 释放技能   
    /// </summary>
    protected override void SpellCast()
    {
        base.SpellCast();


        Vector3 originCameraPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
        // Centre between the world x of the screen's bottom-left corner and Game.SceneWidth: a
        // corner at -5 and a width of 5 give -5 + 10 / 2 = 0.
        float middleWidth = originCameraPos.x + (Game.SceneWidth - originCameraPos.x) / 2.0f;
        Vector3 originPos = new Vector3();
        originPos.Set(middleWidth, Owner.transform.position.y, originCameraPos.z);
        for (int index = 0; index < count; index++)
        {
            // Integer division: with count 5, number runs 2, 1, 0, -1, -2, so with spacing 2 index
            // 0 sits 4 units right and 4 back, and the middle clone is foremost.
            float number = (count - 1) / 2 - index;
            Vector3 offsetX = number * SpacingDistanceX * Vector3.right;
            Vector3 offsetZ = Mathf.Abs(number) * SpacingDistanceY * Vector3.back;
            mSatellite[index] = Spawn(originPos + offsetX + offsetZ);
        }

        mCurAction = Forward;
    }

    private Aircraft Spawn(Vector3 position)
    {
        GameObject item = AssetsManager.Singleton.LoadGameObjectByResType(Bomb, AssetsManager.RestType2PathName(AssetsManager.ResType.Armor), AssetsManager.ResType.Armor, true, false);
        Aircraft clone = item.GetComponent<Aircraft>();

        if (clone != null)
        {
            clone.transform.position = position;
            clone.transform.rotation = Owner.transform.rotation;
            foreach (Transform bone in clone.transform)
            {
                Emitter emitter = bone.GetComponent<Emitter>();
                if (emitter != null)
                {
                    emitter.SetOwner(clone);
                    emitter.Initialize(true);

                    clone.InitialAddEmiter(emitter);
                }
            }
            clone.OnGameInitialize();
            clone.SetFaction(Owner.FactionId);
            // The owner's Force is split evenly between the clones.
            clone.Force = Force / count;
            clone.Invincible = true;
            clone.OnGameStart();
            clone.Towards2Target = false;
        }
        return clone;
    }
}
