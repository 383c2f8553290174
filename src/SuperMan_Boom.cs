/*
 * Bomb ability for the hero. When the channel phase runs and the owner is a SuperMan, it puts the
 * scene in bomb mode and plays a sound and a cut-in effect named after the current gang's
 * SuperManId. The end of the bomb is scheduled 1.8 seconds later. At the end the scene leaves bomb
 * mode and the cut-in object is returned. Every projectile of another faction whose collider lies
 * within 20 units of the owner becomes a money bag with a bullet-death effect. mAudioSource and
 * mCutscene carry the created objects from start to end.
 */
using UnityEngine;

public class SuperMan_Boom : ItemAbility
{
    AudioSource mAudioSource;
    SpecialEffect mCutscene;

    public SuperMan_Boom(Actor actor) : base(actor)
    {
    }
    protected override void SpellChannel()
    {
        base.SpellChannel();
        var superMan = Owner as SuperMan;

        // The cut-in runs only for a SuperMan owner; any other owner gets just the base channel
        // behavior.
        if (superMan != null)
        {
            CutSceneAnimationPlay();
        }
    }
    //战区炸弹  触发CG开关                 
    public virtual void CutSceneAnimationPlay()
    {
        // Bomb mode is switched on before the assets load and stays on until CutSceneAnimationEnd
        // runs 1.8 seconds later.
        GameScene.Singleton.Switch2BombProc(true);
        // Both asset names end with the current gang's SuperManId, so each hero has its own sound
        // and cut-in.
        mAudioSource = CreateAudio("SE_Bomb_" + GameScene.Singleton.Gang.SuperManId);
        mCutscene = CreateCutScene("Skillcutin_" + GameScene.Singleton.Gang.SuperManId);
        // A sound or cut-in that fails to load leaves its field null, and the rest of the bomb
        // still runs.
        if (mAudioSource != null)
        {
            mAudioSource.Play();
        }
        Timer.Singleton.SetSchedule(1.8f, schedule =>
        {
            CutSceneAnimationEnd();
        });
    }
    public void CutSceneAnimationEnd()
    {
        GameScene.Singleton.Switch2BombProc(false);
        // Enemy projectiles are cleared only at the end of the cut-in, not when it starts.
        DestroyEnemyAllProjectiles();
        if (mCutscene != null)
        {
            // The name passed here is "Skillcutin_", while the load used that prefix followed by
            // the SuperManId.
            AssetsManager.Singleton.DestroyGameObject(mCutscene.gameObject, AssetsManager.ResType.Effect, "Skillcutin_");
        }
    }
    SpecialEffect CreateCutScene(string effectName)
    {
        GameObject root = AssetsManager.Singleton.LoadGameObjectByResType(effectName, AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect);
        if (root != null)
        {
            // The cut-in is parented to the NGUI root at local origin and scale 1, so it is drawn
            // as UI.
            root.transform.parent = Game.NGUIRoot.transform;
            root.transform.localPosition = new Vector3(0, 0, 0);
            root.transform.localScale = Vector3.one;
            SpecialEffect component = root.GetComponent<SpecialEffect>();
            if (component != null)
            {
                component.PrefabName = effectName;
                component.Initialize();
                return component;
            }
        }
        return null;
    }
    AudioSource CreateAudio(string audioName)
    {
        // A null or empty name returns null without loading anything.
        if (audioName != null && audioName != string.Empty)
        {
            // Each call loads its own "Eff_Audio" object.
            GameObject root = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Audio", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect);
            AudioSource audio = root.GetComponent<AudioSource>();
            if (audio != null)
            {
                AudioClip audioClip = (AudioClip)Resources.Load("Audio/" + audioName, typeof(AudioClip));
                if (audioClip != null)
                {
                    audio.clip = audioClip;
                    // The audio object goes back to its own pool one second after the clip ends.
                    AssetsManager.Singleton.DestroyGameObject(root, AssetsManager.ResType.Effect, "Eff_Audio", audioClip.length + 1, 0f);
                }
                else
                {
                    Game.Singleton.LogError("找不到" + audioName);
                    // When no clip is found, the error is logged and the object is returned after
                    // 1 second. The AudioSource is still returned, without a clip assigned here.
                    AssetsManager.Singleton.DestroyGameObject(root, AssetsManager.ResType.Effect, "Eff_Audio", 1f, 0f);
                }
                return audio;
            }
        }
        return null;
    }
    void DestroyEnemyAllProjectiles()
    {
        // Clears projectiles the same way as SM_Safeguard, centered on the owner with radius 20.
        // Here the item is positioned after OnItemSpawn and Initialize.
        Collider[] tabCollider = Physics.OverlapSphere(Owner.transform.position, 20.0f);
        if (tabCollider.Length <= 0)
        {
            return;
        }
        // 得到所有碰撞的子弹
        for (int i = 0, len = tabCollider.Length; i < len; i++)
        {
            Projectile projectile = tabCollider[i].GetComponent<Projectile>();
            // Colliders without a Projectile component, and projectiles of the owner's faction,
            // are left alone.
            if (projectile != null && projectile.FactionId != Owner.FactionId) // 判断除了超人的所有子弹
            {
                //创建钱袋
                GameObject item = AssetsManager.Singleton.LoadGameObjectByResType("Item_Prefab_10009", AssetsManager.RestType2PathName(AssetsManager.ResType.Item), AssetsManager.ResType.Item);
                Item loot = item.GetComponent<Item>();
                if (loot != null)
                {
                    GameScene.Singleton.OnItemSpawn(loot);
                    loot.Initialize();
                }
                item.transform.position = projectile.transform.position;

                GameObject effectroot = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Bullet_Die", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect); // 加载对应的prefab
                SpecialEffect specialEffect = effectroot.GetComponent<SpecialEffect>();
                if (specialEffect != null)
                {
                    specialEffect.PrefabName = "Eff_Bullet_Die";
                    specialEffect.Initialize();
                }
                effectroot.transform.position = projectile.transform.position;
                projectile.Destroy();
            }
        }
    }
}
