using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Unity's part of the "Battle" scene: the main camera looking down on the play plane, the ground
/// the drag raycast hits, the scroller, the UI root with the hero's HUD that SuperMan finds by path,
/// and the Battle state with its HUD widgets. It also registers blank prefabs for what the battle
/// loads by name: an object carrying the script, a trigger collider and the "body" Spine child the
/// animators look for. Unset widget fields of a game script get a child object of their own, then
/// its entries of LobbyScene's table.
/// </summary>
public static class BattleScene
{
    static readonly string[] HeroCodes = { "KXSM", "TXSM", "CXSM", "HXSM", "XXSM" };
    static readonly int[] PetIds = { 70001, 71001, PetModel.MEIRENYU, PetModel.ZHIMAHU, PetModel.LELE, PetModel.HUANGJINFEINIAO, PetModel.LVQIUQIU, 74001 };

    /// <summary>Items by id: the pick-up kind each prefab carries.</summary>
    static readonly Dictionary<int, Type> Items = new Dictionary<int, Type>
    {
        { 10003, typeof(Gold) }, { 10004, typeof(Safeguard) }, { 10006, typeof(Bomb) }, { 10008, typeof(Gem) },
        { 10009, typeof(Gold) }, { 10010, typeof(Gem) }, { 10011, typeof(Gem) }, { 10012, typeof(Gem) },
        { 20001, typeof(Power) }, { 20002, typeof(HPRecover) }, { 20003, typeof(FreeGift) }, { 20004, typeof(Box) },
        { 20007, typeof(Gem) }
    };

    static readonly string[] Effects = { "Eff_Item_Shield", "Eff_Item_Shield_Pet", "Eff_Item_PowerMax", "Eff_Item_PowerMax_Player",
        "Eff_Plane_Player_Tail", "Eff_Item_PowerUp", "Eff_Item_PowerUp_Text", "Eff_Bullet_Die", "Eff_Plane_Enemy_Alert",
        "Eff_CloudWall", "Rescue_Bar",
        "Skillcutin_60001", "Skillcutin_60002", "Skillcutin_60003", "Skillcutin_60004", "Skillcutin_60005",
        "Eff_Boss_Die_Small", "Eff_Boss_Die_Normal", "Eff_Boss_Die" };

    /// <summary>The emitters the bosses' skill sets (EnemySkillSet/*.json) fire from.</summary>
    static readonly string[] BossEmitters = { "Boss/Emitter_Boss_01", "Boss/Emitter_Boss_02", "Boss/Emitter_Turret" };

    /// <summary>
    /// The world both scenes show: the actor prefabs, the main camera over the play plane, the
    /// ground the drag raycast hits and the scrolling background (the lobby's preview runs on it).
    /// </summary>
    public static void BuildWorld()
    {
        RegisterPrefabs();

        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        Camera camera = cam.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 10f;
        cam.transform.position = new Vector3(0f, 20f, 0f);
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

        GameObject ground = new GameObject("Ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(200f, 0.1f, 200f);

        GameObject scroller = new GameObject("BGScroller");
        BGLayer background = Child(scroller, "Background").AddComponent<BGLayer>();
        // The backdrop: two tiles of 20 units, one above the other, that BGScroller wraps round.
        for (int i = 0; i < 2; i++)
        {
            GameObject tile = Child(background.gameObject, "Tile" + i);
            tile.AddComponent<Renderer>();
            tile.transform.localPosition = Vector3.forward * 20f * i;
            tile.transform.localScale = new Vector3(20f, 20f, 1f);
        }
        scroller.AddComponent<BGScroller>().Background = background;
    }

    public static void Build()
    {
        BuildWorld();

        GameObject root = new GameObject("UI Root");
        root.AddComponent<UIRoot>();
        Game.NGUIRoot = root;
        Game.NGUICamera = Child(root, "Camera").AddComponent<Camera>();
        ChildAt(root, "player/icon_bg/icon").AddComponent<UISprite>();
        Add(ChildAt(root, "player/Player_lifebar"), typeof(Lifebar));
        ChildAt(root, "player_damaged").AddComponent<TweenAlpha>();
        ChildAt(root, "damaged_white").AddComponent<TweenAlpha>();
        // The whole screen takes the double tap that casts the hero's bomb.
        GameObject tap = Child(root, "DoubleClick");
        tap.AddComponent<BoxCollider>().size = new Vector3(Screen.width, Screen.height, 1f);
        tap.AddComponent<DoubleClick>();

        Battle battle = (Battle)Add(Child(root, "Battle"), typeof(Battle));
        battle.ToastGo = (GameObject)Resources.Load(AssetsManager.RestType2PathName(AssetsManager.ResType.UIObject) + "/Toast");
        battle.SkillUse.SkillUseUI = battle.SkillUse.gameObject;
        Child(battle.ContinuousKill.gameObject, "label").AddComponent<UILabel>();
        // The endless settlement's row: a name and a number. A tap closes the settlement; a tap on
        // the item prompt uses the item.
        Child(battle.Settlement.Line, "text").AddComponent<UILabel>();
        Child(battle.Settlement.Line, "num").AddComponent<UILabel>();
        battle.Settlement.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(battle.Settlement, "OnChick"));
        battle.SkillUse.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(battle.SkillUse, "SkillUseClick"));
        battle.BattlePurchaseCoin.ForCoins = true;
        foreach (BattlePurchasePanel panel in new[] { battle.BattlePurchase, battle.BattlePurchaseCoin })
        {
            // The three packs of GameData.DiamondList or CoinList.
            panel.Items.CardItems = new List<KXPurchaseCardItem>();
            for (int i = 0; i < 3; i++)
            {
                panel.Items.CardItems.Add((KXPurchaseCardItem)Add(Child(panel.Items.gameObject, "Card" + i), typeof(KXPurchaseCardItem)));
            }
        }
    }

    static void RegisterPrefabs()
    {
        for (int i = 0; i < HeroCodes.Length; i++)
        {
            int id = 50001 + i;
            Prefab(AssetsManager.ResType.Armor, "Armor_Prefab_" + id, typeof(SuperMan));
            for (int level = 1; level <= 4; level++)
            {
                EmitterPrefab("Armor/Emitter_" + HeroCodes[i] + "_L0" + level);
            }
        }
        Prefab(AssetsManager.ResType.Projectile, "Armor/Bomb_KXSM", typeof(Bullet));
        // The bubble grows to its target's size.
        Prefab(AssetsManager.ResType.Projectile, "Armor/Bomb_TXSM", typeof(Pop), go => go.AddComponent<TweenScale>());
        // XXSM's bomb: five firing clones of the hero.
        Prefab(AssetsManager.ResType.Armor, "Armor_Prefab_50005_Clone", typeof(Aircraft), go => Emitter("Armor/Emitter_XXSM_Clone").transform.parent = go.transform);
        Prefab(AssetsManager.ResType.Projectile, "Armor/Bomb_CXSM", typeof(Bullet_CXSM));
        Prefab(AssetsManager.ResType.Projectile, "Armor/Bomb_HXSM", typeof(BlackHole));
        foreach (int id in PetIds)
        {
            Prefab(AssetsManager.ResType.Pet, "Pet_Prefab_" + id, typeof(Pet), go => go.GetComponent<Pet>().Polar = new Polar(1.7f, -118f));
            EmitterPrefab("Pet/Emitter_Pet_" + id);
            EmitterPrefab("Pet/Emitter_Pet_" + id + "_PUP");
        }
        Prefab(AssetsManager.ResType.Pet, "Pet_Prefab_Shield", typeof(PetShield));
        // The warning banner plays its clip once and goes.
        Prefab(AssetsManager.ResType.Boss, "Warning_Prefab_86010", typeof(BossWarning), go => go.GetComponentInChildren<SkeletonAnimation>().AnimationName = "Warning");

        // Enemies, their emitters and the bosses come from the loaded tables.
        EnemySettingContainer settings = GameData.Singleton.EnemySettingContainer;
        foreach (ArrayList rows in new[] { settings.GetEasySetting(), settings.GetNormalSetting(), settings.GetHardSetting(), GameData.Singleton.EndlessEnemySetting })
        {
            foreach (EnemySetting s in rows ?? new ArrayList())
            {
                string name = (s.enemyID >= 90000 ? "Boss_Prefab_" : "Enemy_Prefab_") + s.enemyID;
                if (s.enemyID >= 90000)
                {
                    Prefab(AssetsManager.ResType.Boss, name, s.enemyID / 10 == 9001 ? typeof(Boss_90019) : typeof(Boss), BossValues);
                }
                else
                {
                    Prefab(AssetsManager.ResType.Aircraft, name, typeof(Aircraft));
                }
                if (s.emitterPrefab.Trim() != "null")
                {
                    // Enemy emitters fire down the screen, at the hero.
                    EngineHost.RegisterPrefab("Prefabs/Projectiles/Enemy/" + s.emitterPrefab, () =>
                    {
                        GameObject go = Emitter(s.emitterPrefab);
                        go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                        return go;
                    });
                }
            }
        }
        // The lobby's boss preview shows each boss by its sprite id (ArmorDemo.CreateBoss).
        foreach (BossConfig boss in GameData.Singleton.BcContainer.ConfigList)
        {
            Prefab(AssetsManager.ResType.Boss, "Boss_Prefab_" + boss.SpriteNameEnd, boss.SpriteNameEnd / 10 == 9001 ? typeof(Boss_90019) : typeof(Boss), BossValues);
        }
        foreach (string emitter in BossEmitters)
        {
            EmitterPrefab(emitter);
        }
        Prefab(AssetsManager.ResType.Projectile, "Boss/Bullet_Rain", typeof(Bullet));
        foreach (KeyValuePair<int, Type> item in Items)
        {
            Prefab(AssetsManager.ResType.Item, "Item_Prefab_" + item.Key, item.Value, ItemValues);
        }
        Prefab(AssetsManager.ResType.Item, "Item_Audio", typeof(AudioSource));
        Prefab(AssetsManager.ResType.Effect, "Eff_Audio", typeof(AudioSource));
        foreach (string effect in Effects)
        {
            Prefab(AssetsManager.ResType.Effect, effect, typeof(SpecialEffect));
        }
        // The bonus gems an endless round lays out between rounds (BonusMapImport's gem cells) fall
        // in their pattern; each is a gem, the green one too (Item_Prefab_10009 is a money bag).
        foreach (BonusMapImport.GemCell gem in new[] { BonusMapImport.GemRed, BonusMapImport.GemYellow, BonusMapImport.GemBlue,
            BonusMapImport.GemPurple, BonusMapImport.GemGreen })
        {
            Prefab(AssetsManager.ResType.Item, gem.mPrefab, typeof(Gem), go =>
            {
                ItemValues(go);
                go.GetComponent<Item>().InitAction = Item.InitialAction.Drop;
            });
        }
        // The wind around a sprinting hero is a particle effect.
        Prefab(AssetsManager.ResType.Effect, "Eff_Item_Rush", typeof(ParticleEffect));
        // The speed lines RushLine drops down the screen while the background rushes.
        Prefab(AssetsManager.ResType.Effect, "Eff_UI_SpeedLine", typeof(Rigidbody), go =>
        {
            go.rigidbody.useGravity = false;
            Child(go, "body").AddComponent<TweenAlpha>();
        });
        // A drifting background layer: one quad.
        EngineHost.RegisterPrefab(AssetsManager.RestType2PathName(AssetsManager.ResType.Effect) + "/BGLayer", () =>
        {
            GameObject go = new GameObject("BGLayer");
            go.AddComponent<BGLayer>();
            Child(go, "Quad").AddComponent<Renderer>();
            return go;
        });
        Prefab(AssetsManager.ResType.UIObject, "Aircraft_lifebar", typeof(Lifebar));
        Prefab(AssetsManager.ResType.UIObject, "boss_lifebar", typeof(CurlyLifebar));
        Prefab(AssetsManager.ResType.UIObject, "BuffItem", typeof(BuffItem));
        Prefab(AssetsManager.ResType.UIObject, "BuffSlot", typeof(BuffSlot));
    }

    /// <summary>
    /// An item's inspector values: it scatters a little, stays a moment, then falls; a pick-up is
    /// worth something; it has no pick-up effect.
    /// </summary>
    static void ItemValues(GameObject go)
    {
        Item item = go.GetComponent<Item>();
        item.ScatterDistance = 0.5f;
        item.StayTime = 0.3f;
        item.Effect = null;
        if (item is Gem)
        {
            ((Gem)item).gemValue = 100;
        }
        else if (item is Gold)
        {
            ((Gold)item).goldValue = 10;
        }
        else if (item is HPRecover)
        {
            ((HPRecover)item).percent = 20f;
        }
    }

    /// <summary>A boss explodes in three sizes as it dies; the tank boss has a turning cabin.</summary>
    static void BossValues(GameObject go)
    {
        Boss boss = go.GetComponent<Boss>();
        boss.SmallDieEffect = "Eff_Boss_Die_Small";
        boss.NormalDieEffect = "Eff_Boss_Die_Normal";
        boss.DieEffect = "Eff_Boss_Die";
        if (boss is Boss_90019)
        {
            Skeleton(Child(go, "cabin"), "Boss_TANKCabin");
        }
    }

    /// <summary>A Spine skeleton with the data asset it would be given (art is blank).</summary>
    static void Skeleton(GameObject go, string data)
    {
        SkeletonAnimation skeleton = go.AddComponent<SkeletonAnimation>();
        skeleton.skeletonDataAsset = new Spine.Unity.SkeletonDataAsset();
        skeleton.skeletonDataAsset.name = data + " SkeletonData";
    }

    static void Prefab(AssetsManager.ResType type, string name, Type script, Action<GameObject> setup = null)
    {
        EngineHost.RegisterPrefab(AssetsManager.RestType2PathName(type) + "/" + name, () =>
        {
            GameObject go = new GameObject(name);
            Add(go, script);
            if (typeof(Actor).IsAssignableFrom(script) || typeof(Projectile).IsAssignableFrom(script))
            {
                go.AddComponent<BoxCollider>().isTrigger = true;
                Skeleton(Child(go, "body"), name);
            }
            if (typeof(SuperMan).IsAssignableFrom(script) || typeof(Pet).IsAssignableFrom(script) || script == typeof(PetShield))
            {
                go.tag = "Player";
            }
            else if (typeof(Aircraft).IsAssignableFrom(script))
            {
                go.layer = LayerMask.NameToLayer("LaserActive");
            }
            else if (typeof(Projectile).IsAssignableFrom(script))
            {
                go.tag = "Projectile";
            }
            if (setup != null)
            {
                setup(go);
            }
            return go;
        });
    }

    static void EmitterPrefab(string name)
    {
        EngineHost.RegisterPrefab(AssetsManager.RestType2PathName(AssetsManager.ResType.Projectile) + "/" + name, () => Emitter(name));
    }

    /// <summary>A bullet emitter whose bullet is a blank Bullet template of its own.</summary>
    static GameObject Emitter(string name)
    {
        GameObject go = new GameObject(name);
        BulletEmitter emitter = go.AddComponent<BulletEmitter>();
        GameObject bullet = new GameObject(name + "_Bullet");
        bullet.tag = "Projectile";
        bullet.AddComponent<BoxCollider>().isTrigger = true;
        bullet.SetActive(false);
        emitter.BulletPrefab = bullet.AddComponent<Bullet>();
        emitter.EmitInterval = 0.2f;
        return go;
    }

    /// <summary>A child object at the parent's origin (also used by the other scene builders).</summary>
    internal static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>The child at a path of names, made where missing.</summary>
    internal static GameObject ChildAt(GameObject go, string path)
    {
        foreach (string name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        {
            Transform t = go.transform.Find(name);
            go = t != null ? t.gameObject : Child(go, name);
        }
        return go;
    }

    /// <summary>
    /// Adds the component; a game script gets a child for each unset widget field, and its unset
    /// strings are empty, as the inspector saves them.
    /// </summary>
    static Component Add(GameObject go, Type type)
    {
        Component c = go.AddComponent(type);
        if (type.Assembly != typeof(Battle).Assembly)
        {
            return c;
        }
        foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type ft = f.FieldType;
            if (ft == typeof(string) && f.GetValue(c) == null)
            {
                f.SetValue(c, string.Empty);
            }
            if (f.DeclaringType.Assembly != typeof(Battle).Assembly || f.GetValue(c) != null || ft.IsAbstract
                || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) || typeof(Actor).IsAssignableFrom(ft)
                || typeof(Projectile).IsAssignableFrom(ft) || ft == typeof(AudioSource))
            {
                continue;
            }
            GameObject child = Child(go, f.Name);
            f.SetValue(c, ft == typeof(GameObject) ? (object)child : ft == typeof(Transform) ? child.transform : (object)Add(child, ft));
        }
        // The lobby's scripts the battle holds too (the gift pack, the top-ups and their cards)
        // get the lobby's table entries: their buttons.
        LobbyScene.Setup(c);
        return c;
    }
}
