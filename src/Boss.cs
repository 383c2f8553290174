/*
 * Builds and runs a boss fight: two data records for emitter and explosion timing, a game mode
 * that queues a warning and then the boss, a warning overlay that removes itself when its
 * animation ends, a boss whose cabin turns toward the player, a straight-flying projectile, a
 * kill-combo counter and a clipped lifebar. BossMode reads its settings from
 * GameData.Singleton.CurrentBC and fills the spawn lists that the base GameMode consumes. The
 * other classes plug into engine hooks (OnGameInitialize, OnGameStart, OnGameUpdate, OnSpawn,
 * Awake, Update) and keep their state in their own fields.
 */
using UnityEngine;


public class BossEmitterSchedule
{
    public string AnimName;
    public Emitter Emitter;
    public Bullet Bullet;
    public SkeletonAnimation SkeletonAnimation;
    public Spine.Bone Bone;
    public enum Timing
    {
        Begin,
        End
    }
    public Timing timing;
    public int TimeScale;
    public float Duration;
    public bool Stationary;
    public Ability Ability;
}

public class ExplodeSchedule
{
    public string Name;
    public Vector3 Position;
    public float DelayTime;
    public bool PlayAudio;
}

/// <summary>
/// Difficulty, recommended power, background and boss id all come from
/// GameData.Singleton.CurrentBC, so it must be set before this mode is used.
/// </summary>
public class BossMode : GameMode
{
    public override GameType GetGameType() { return GameType.BossMode; }
    public override int GetDiffLevel() { return GameData.Singleton.CurrentBC.StageDiffLv; }
    public override StageDifficulty GetSDifficulty() { return (StageDifficulty)GameData.Singleton.CurrentBC.Diff; }
    public override float GetRecommendCombatPower() { return GameData.Singleton.CurrentBC.SuggestCF; }
    public override string GetStageBg() { return GameData.Singleton.CurrentBC.Background; }

    public override void LoadGame()
    {
        base.LoadGame();
    }
    /// <summary>
    /// Clears the three spawn lists and rebuilds exactly two group schedules, one per entry in
    /// names. Pass 0 gets mWaveIndex 0 and puts the warning prefab at the origin. Pass 1 gets
    /// mWaveIndex 1 and puts the boss prefab two units forward.
    /// </summary>
    public override void ReconstructStage()
    {
        mAircraftGroup2Spawns.Clear();
        mAircraftWave2Spawns.Clear();
        mAllAircraftSpawnSchedules.Clear();
        int waveIndex = 0;
        int crewId = 0;

        string[] names = new string[2] {"Warning_Prefab_" + 86010,
                                        "Boss_Prefab_" + GameData.Singleton.CurrentBC.BossId};
        Vector3[] poss = new Vector3[2] { Vector3.zero, Vector3.forward * 2.0f };
        for (int i = 0; i < 2; ++i)
        {
            {
                AircraftGroupSpawnSchedule t = new AircraftGroupSpawnSchedule();
                t.mWaveIndex = waveIndex++;
                t.mCrewId = crewId++;
                t.mTimeTrigger = 0.0f;
                t.mSpawnPoint = GameScene.SpawnPoint.TopCenter;

                // waveIndex was already post-incremented above, so it is 1 on the first pass and 2
                // on the second. Only the warning therefore spawns on time alone, and the boss
                // also waits on the wave condition.
                if (waveIndex == 1)
                {
                    t.mSpawnCondition = GameScene.SpawnCond.Time;
                }
                else
                {
                    t.mSpawnCondition = GameScene.SpawnCond.TimeAndWave;
                }

                t.mSpawnDelay = 0.5f;
                t.mSpeedMultiplier = 1.0f;
                t.mScrollMultiplier = 1;
                t.mIgnoreOffset = Misc.FlagAnd(0, 1);
                t.mTowards2Target = Misc.FlagAnd(0, 2);
                t.mIsBoss = true;
                
                float yRot = 0;
                t.mGroupRot = Quaternion.Euler(0, yRot, 0); // formation rotation
                
                if (t.mSpawnCondition == GameScene.SpawnCond.Time)
                {
                    mAircraftGroup2Spawns.Add(t);
                }
                else
                {
                    mAircraftWave2Spawns.Add(t);
                    // Keeps the wave list in ascending mWaveIndex order, with the lower index
                    // first.
                    mAircraftWave2Spawns.Sort(
                        (AircraftGroupSpawnSchedule lhs, AircraftGroupSpawnSchedule rhs) => { return lhs.mWaveIndex - rhs.mWaveIndex; } );
                }

                { // aircraft 1
                    AircraftSpawnSchedule a = new AircraftSpawnSchedule();
                    a.mPrefabName = names[i];
                    a.mPathName = "Enemy_Waypoint_95101";
                    a.mParameterId = 11;
                    a.mWaveIndex = t.mWaveIndex;
                    a.mRelPos = poss[i];
                    a.mRot = Quaternion.identity;
                    t.mAircrafts.Add(a);
                    
                    mAllAircraftSpawnSchedules.Add(a);
                    
                    // Each prefab is queued for preloading under the Boss resource type while the
                    // stage is rebuilt.
                    GameScene.Singleton.PreloadStuff.AddLoadTask(a.mPrefabName, AssetsManager.ResType.Boss);
                }
            }
        }
    }
}

public class BossWarning : Aircraft
{
    public override void OnGameInitialize()
    {
        mAnimator = new AircraftAnimator();
        mAnimator.Initialize(this.gameObject);
        // Plays the warning animation at one and a half times normal speed.
        mAnimator.SetPlaybackSpeed(1.5f, false);

        SetMaxHP(100.0f);
        this.tag = "Summoned";

        Invincible = true;

        // Reparents the warning under the NGUI camera's parent so it shows as UI, 75 units above
        // that parent's origin.
        this.transform.parent = Game.NGUICamera.transform.parent;
        this.transform.localPosition = Vector3.up * 75.0f;        

        // Once the Spine animation reports its end, the warning destroys itself; it is invincible,
        // so this is the only removal shown.
        mAnimator.SpineAnim.state.End += delegate(Spine.AnimationState state, int trackIndex) {
            Destroy();
        };
    }

    public override void OnGameStart()
    {
    }

    public override void OnGameUpdate(float dt)
    {
        if (mAnimator != null)
        {
            mAnimator.SyncGameSceneTimeScale();
        }
    }

}

/// <summary>
/// boss 高达
/// </summary>
public class Boss_90019 : Boss
{
    SkeletonAnimation mSkeletonAnimation = null;
    float mTurnSpeed = 1;
    public override void OnGameInitialize()
    {
        // fsm
        mAnimator = new BossAnimator();
        // fsm需要animator但是animator需要传入gameobject(所以需要")OnGameInitialize"中单独手动载入
        mAnimator.Initialize(this.gameObject);

        mBehaviorFSM = new ActorBehaviorFSM(this);

        mBehaviorProvider = new BossBehaviors_90019();
        mBehaviorProvider.InitializeFSM(mBehaviorFSM);

        // Behaviours are numbered by the BossBehaviors enum, and the boss always begins in
        // Entering.
        mBehaviorFSM.Start((int)BossBehaviors.Entering);
    }

    public override void OnGameStart()
    {
        base.OnGameStart();   
    
        BossAnimator bAnimator = mAnimator as BossAnimator;
        // Finds the cabin skeleton by its data asset name; the turret rotation in OnGameUpdate
        // uses this reference.
        for (int i = 0; i < bAnimator.SpineAnims.Count; ++i)
        {
            if (bAnimator.SpineAnims[i].skeletonDataAsset.name == "Boss_TANKCabin SkeletonData")
            {
                mSkeletonAnimation = bAnimator.SpineAnims[i];
                break;
            }
        }

        if (mSkeletonAnimation == null)
        {
            KXDebug.LogError("找不到Boss_TANKCabin body!");
        }

        // Subscribes so that attack-phase changes adjust the cabin's turn speed.
        mAttackStateArgs += AttackStateChange;
    }

    public override void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);

        // Compares enum values as integers, so this relies on every attacking behaviour being
        // numbered at or after Attack_Assult.
        if(BehaviorFSM.CurrentBehavior >= (int)BossBehaviors.Attack_Assult)
        {
            if (GameScene.Singleton.mSuperMan != null)
            {
                // The vector runs from the player toward the cabin.
                Vector3 dir = mSkeletonAnimation.transform.position - GameScene.Singleton.mSuperMan.transform.position;
                Quaternion qua = Quaternion.LookRotation(dir.normalized, Vector3.up); // z正方向 对齐 场景模型正方向
                Quaternion rot = Quaternion.Euler(new Vector3(90, qua.eulerAngles.y, 0)); // cabin素材有旋转

                // Quaternion.Lerp clamps its factor to 1. At speed 1 and dt 0.016 the cabin covers
                // about 1.6% of the remaining angle each frame, and at speed 5 it covers about 8%.
                mSkeletonAnimation.transform.rotation = Quaternion.Lerp(mSkeletonAnimation.transform.rotation,
                    rot, mTurnSpeed * dt);
            }
        }
    }

    void AttackStateChange(Boss boss, int index)
    {
        // Attack index 0 gives speed 1, index 1 gives 3 and index 2 gives 5.
        mTurnSpeed = 1+index*2;
    }
}

public class Bullet_CXSM : Projectile
{
    float Speed = 20f;

    public override void OnSpawn(Emitter bm)
    {
        base.OnSpawn(bm);

        TweenRotation TRotation = GetComponent<TweenRotation>();
        if (TRotation != null)
        {
            // Clears any leftover rotation before the tween is played again from its start.
            this.transform.rotation = Quaternion.identity;
            TRotation.PlayForward();
            TRotation.ResetToBeginning();
        }
    }

    public override void OnGameUpdate(float dt)
    {
        // Movement uses Unity's Time.deltaTime at 20 units per second, while the lifetime below
        // counts the dt passed in.
        this.transform.position = this.transform.position + this.transform.forward * Speed * Time.deltaTime;

        mLife += dt;
        // A positive ExplodeDelay makes the bullet explode once that time has passed. Otherwise
        // the bullet dies after 30 seconds.
        if (ExplodeDelay > 0.0f && mLife > ExplodeDelay)
        {
            Explode();
        }
        else if (mLife >= 30.0f)
        {
            Die();
        }
    }
}

public class ContinuousKill : MonoBehaviour {

    public UILabel Count;
    public SkeletonAnimation Combo;

    private Vector3 StartPosition;
    private Vector3 InvalidPosition;
    protected System.Action<float> mCurAction;

    private float mTime = 0f;
    private float mFadeOutTime = 10f;

	void Awake () {

        // A world point ten pixels past the right screen edge; Hide parks the widget there, and
        // Update treats that spot as hidden.
        Vector3 rightTop = Camera.main.ScreenToWorldPoint((Screen.width + 10) * Vector3.right);
        StartPosition = transform.localPosition;
        InvalidPosition = rightTop;
        Hide();
	}
	
	void Update () {

        float dt = GameScene.Singleton.TimeDelta;
        // Skips work while the scene is paused (dt is zero) or while the widget is parked off
        // screen.
        if (dt == 0.0f || transform.position == InvalidPosition) 
        {
            return;
        }

        if (mCurAction != null)
        {
            mCurAction(dt);
        }

        mTime += dt;
        // Ten seconds after the last Show, the fade begins, because Show resets mTime.
        if (mTime >= mFadeOutTime)
        {
            mCurAction = FadeOut;
        }
	}

    public void UpdateCount(int num)
    {
        // A positive count refreshes the label, restarts the combo animation and shows the widget.
        // Zero or below starts the fade instead.
        if (num > 0)
        {
            Count.text = string.Empty + num;
            Combo.Reset();
            Show();
        }
        else
        {
            mCurAction = FadeOut;
        }
    }

    void ShowSlider(float dt)
    {

    }

    void FadeOut(float dt)
    {
        float newAlpha = 1.0f;

        foreach (Transform child in transform)
        {
            UILabel label = child.GetComponent<UILabel>();

            if (label != null)
            {
                Color oldColor = label.color;
                // MoveTowards lowers alpha by dt per call, so a fully opaque label fades out in
                // about one second of scene time.
                newAlpha = Mathf.MoveTowards(oldColor.a, 0.0f, dt);
                label.color = new Color(oldColor.r, oldColor.g, oldColor.b, newAlpha);
            }
        }

        // newAlpha holds the value of the last label visited, and hiding happens once that label
        // reaches zero.
        if (newAlpha == 0.0f)
        {
            Hide();
            mCurAction = null;
        }
    }

    void NumSlider(float dt)
    {

    }

    /// <summary>
    /// Restores the start position and full opacity and restarts the ten-second timer, so repeated
    /// kills keep the counter visible.
    /// </summary>
    void Show()
    {
        if (transform.localPosition != StartPosition)
        {
            transform.localPosition = StartPosition;
        }

        foreach (Transform child in transform)
        {
            UILabel label = child.GetComponent<UILabel>();

            if (label != null)
            {
                Color oldColor = label.color;
                label.color = new Color(oldColor.r, oldColor.g, oldColor.b, 1.0f);
            }
        }

        mTime = 0;
        mCurAction = ShowSlider;
    }

    void Hide()
    {
        if (transform.position != InvalidPosition)
        {
            transform.position = InvalidPosition;
        }

        mTime = 0;
    }

}

public class CurlyLifebar : Lifebar
{
    public UIPanel Panel;
    public float Width;

    public override void OnGameInitialize()
    {
        base.OnGameInitialize();

        // A Width of zero means the clip region uses the background sprite's own width.
        if (Width != 0)
        {
            Panel.baseClipRegion = new Vector4(0, 0, Width, Background.height);
        }
        else
        {
            Panel.baseClipRegion = new Vector4(0, 0, Background.width, Background.height);
        }
    }

    public override void SetValue(float value)
    {
        float v = 0;
        // Values of 1 or more are capped at 1 before use.
        if (value < 1)
        {
            v = value;
        }
        else
        {
            v = 1;
        }

        // Gives minus the missing fraction of the clip width. With a width of 200 and a value of
        // 0.75, the offset is -50.
        float width = v * Panel.baseClipRegion.z - Panel.baseClipRegion.z;
        Panel.clipOffset = new Vector2(width, 0);
        base.SetValue(v);
    }

    /// <summary>
    /// Returns false once mIndex is zero. Otherwise it steps down one colour layer, for example
    /// from 3 to 2, which sets the background to colors[1] and the foreground to colors[2]. At
    /// index 0 only the foreground is set.
    /// </summary>
    public override bool ChangeColor()
    {
        if (mIndex <= 0)
        {
            return false;
        }

        mIndex--;
        



        if (mIndex >= 1)
        {
            Background.color = colors[mIndex - 1];
            Foreground.color = colors[mIndex];
        }
        else
        {
            Foreground.color = colors[0];
        }
        return true;
    }

}
