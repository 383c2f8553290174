/*
 * Moves a pickup through a small state machine. It first scatters outward (bouncing off the
 * play-area edges) or drops, may wait in place, then falls along negative z, and homes in on
 * SuperMan once it comes close enough. Initialize chooses the first state by storing it in
 * mSwitch. Each OnGameUpdate moves a changed mSwitch into mCurrentUpdate, resets the shared time
 * counter, runs the current state, then checks the adsorb distance. State methods only write
 * mSwitch, so a state change takes effect on the next update. CreateAudio and CreateDieEffect
 * spawn pooled sound and effect objects through AssetsManager.
 */
using UnityEngine;
using System;

//道具类
public class Item : Actor
{
    /// <summary>
    /// Clip name under the Resources "Audio/" path; null or empty makes CreateAudio do nothing.
    /// </summary>
    public string audioName = null;     //音效资源
    public enum InitialAction
    {
        Scatter,                        //散落
        Drop,                           //掉落
    }

    public enum ItemType
    {
        Invalid     = 0,   //无效
        Gold        = 1,   //铜钱
        Gem         = 2,   //宝石
        HPRecover   = 3,   //回血
        Power       = 4,   //火力
        Bomb        = 5,   //炸弹
        Safeguard   = 6,   //护身符
        Gift        = 7,   //礼物
        Box         = 8    //宝箱
    }

    [Tooltip("初始动作")]
    public InitialAction InitAction = InitialAction.Scatter;

    #region 参数表：

    [Tooltip("扩散距离")]
    public float ScatterDistance;               //扩散距离
    /// <summary>
    /// Also sets how long scattering lasts: ScatterDistance / ScatterVelocity seconds.
    /// </summary>
    public float ScatterVelocity = 3.0f;          //扩散速度

    public float DropInitialVeloc = 0.0f;       //掉落时的初速度
    public float DropAccVeloc = 9.8f;             //掉落时的加速度
    /// <summary>
    /// OnStayUpdate sets this to zero once the wait ends, so any later stay ends on its first
    /// update.
    /// </summary>
    public float StayTime = 0.0f;               //掉出来原地停留时间

    public float RotationVelocity = 0;          //自转速度

    #endregion

    /// <summary>
    /// Current fall speed; Initialize resets it from DropInitialVeloc and each drop update
    /// increases it by DropAccVeloc * dt.
    /// </summary>
    private float mDropVeloc = 0.0f;                            //掉落速度

    private Vector2 mRandomDirection = new Vector2(0, 360);     //随机的扩散方向，暂时均匀扩散，不随机方向
    private Vector3 mScatterDirection = Vector3.zero;           //扩散方向

    /// <summary>
    /// mSwitch is the requested state and mCurrentUpdate the running one; OnGameUpdate copies the
    /// request across, so a change made inside a state runs from the next frame.
    /// </summary>
    private System.Action<float> mCurrentUpdate = null;         //当前的更新函数
    private System.Action<float> mSwitch = null;                //替换

    protected float AdsorbTime = 0.1f;                          //吸附过程时间
    public float AdsorbDistance = 1.5f;                         //吸附距离
    [Tooltip("特效")]
    public GameObject Effect;

    private Vector3 mLastPos = Vector3.zero;                    //上一次的位置

    /// <summary>
    /// Seconds spent in the current state; zeroed on every state change and advanced only while
    /// SuperMan exists and is active, so state timers pause without him.
    /// </summary>
    private float time = 0.0f;                                  //经历时长
    private float off = 0.0f;
    private float adsorbVelocity = 0.0f;                        //吸附速度
    [HideInInspector] public AudioSource Item_Audio;            //道具音效
    [HideInInspector] public SpecialEffect SpecialEffect;       //道具的技能特效

    //获取物件类型
    public virtual ItemType GetItemType()
    {
        // Base items report Invalid; subclasses override this to give their kind.
        return ItemType.Invalid;
    }

    //初始化
    public void Awake()
    {
        // Guarantees a BoxCollider exists before Initialize or any update runs.
        BoxCollider collder = this.GetComponent<BoxCollider>();         //获取碰撞体
        if (collder == null)                                            //如果没有
        {
            this.gameObject.AddComponent<BoxCollider>();                //让它加上
        }
    }

    //初始化
    public virtual void Initialize()
    {
        SetMaxHP(100.0f);                                             //设置血量上限
        // Must run before OnGameUpdate; until mSwitch is set here, no state method runs.
        this.mAnimator = new AircraftAnimator();                      //创建动画脚本
        this.mAnimator.Initialize(this.gameObject);                   //初始化这个动画脚本
        this.mLastPos = this.transform.position;                      //获取当前道具位置
        // Random heading across the full circle in the XZ plane, so items from one drop spread in
        // all directions.
        this.SetScatterDirection(new Vector2(0, 360));                //设置道具的扩散方向，传入角度范围
        switch (this.InitAction)
        {
            case InitialAction.Scatter:
                this.mSwitch = this.OnScatterUpdate;
                break;
            case InitialAction.Drop:
                this.mSwitch = this.OnDropUpdate;
                break;
        }
        // Drop speed starts fresh, so an item that is initialized again does not keep an old fall
        // speed.
        this.mDropVeloc = this.DropInitialVeloc;

        this.time = 0.0f;                                                       //设置时间和当前时间为0
    }

    //获取角色类型
    public override ActorType GetActorType()
    {
        return ActorType.Item;                                                  //返回：道具
    }

    //更新
    public override void OnGameUpdate(float dt)
    {
        // A paused (zero dt) or hidden item does nothing, not even the adsorb check.
        if (dt <= 0.0f || this.gameObject.activeSelf == false)
        {
            return;
        }
        base.OnGameUpdate(dt);
        if (this.RotationVelocity != 0)
        {
            OnRotationUpdate(dt);
        }
        // Any state change restarts time at 0, because the state methods measure their own
        // duration from it.
        if (this.mSwitch != mCurrentUpdate)
        {
            this.mCurrentUpdate = this.mSwitch;
            this.time = 0;
        }
        if (this.mCurrentUpdate != null)
        {
            this.mCurrentUpdate(dt);
        }

        SuperMan superMan = GameScene.Singleton.mSuperMan;
        if (superMan == null || superMan.gameObject.activeSelf == false)
        {
            return;
        }
        // Time advances after the state ran, so a new state first sees time == 0.
        this.time += dt;

        // Delegate equality compares target and method, so a freshly built OnAdsorbUpdate delegate
        // matches the stored one. Example: AdsorbDistance 1.5 and a multiplier of 2 start homing
        // within 3 units. Nothing switches back out of adsorb.
        if (this.mCurrentUpdate != new System.Action<float>(this.OnAdsorbUpdate) && (superMan.transform.position - this.transform.position).magnitude < this.AdsorbDistance * superMan.MultipeItemAdsorbDistance)
        {
            this.mSwitch = this.OnAdsorbUpdate;
        }
    }

    public void OnRotationUpdate(float dt)
    {
        // Spins around local up at RotationVelocity degrees per second.
        transform.Rotate(Vector3.up * dt * RotationVelocity, Space.Self);
    }

    //扩散时更新
    public virtual void OnScatterUpdate(float dt)
    {
        // With ScatterDistance 3 and ScatterVelocity 3, scattering ends after 1 second. A distance
        // of 0 or less never ends it, and the item keeps bouncing.
        if (this.ScatterDistance > 0.0f && this.time > this.ScatterDistance / this.ScatterVelocity)//如果设置了扩散距离
        {
            this.mSwitch = this.OnStayUpdate;
            return;
        }

        mLastPos = this.transform.position;                                          //上次的位置
        // Keeps the previous position so the move can be measured in screen space to find its
        // direction before a bounce.
        this.transform.position += this.mScatterDirection * ScatterVelocity * dt;    //当前位置等于方向乘以速度乘以时间

        Vector3 src = Camera.main.WorldToScreenPoint(mLastPos);                     //上次位置转化为屏幕坐标
        Vector3 dest = Camera.main.WorldToScreenPoint(this.transform.position);     //当前位置转化为屏幕位置
        Vector3 normal = Vector3.zero;                                              //法线设置为零
        // Horizontal bounds are in screen pixels; the near and far bounds are world z values.
        float left = 0.0f, right = Screen.width;
        if (Game.Singleton.GameVersion == Game._GameVersion.TV)                     // 如果游戏版本为电视
        {
            // Example: width 1920, GameAreaW 9, StandardAspectH 16 gives 1080 playable pixels, 420
            // on each side, so the bounds are 420 and 1500.
            var actualWidth = Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH;     //实际游戏区域宽度
            var widthOff = (Screen.width - actualWidth) * 0.5f;                     //两侧留白宽度
            left = widthOff;
            right = Screen.width - widthOff;
        }
        if (dest.x <= left)
        {
            normal.Set(1, 0, 0);
        }
        else if (dest.x >= right)
        {
            normal.Set(-1, 0, 0);
        }
        else if (this.transform.position.z <= Game.SceneZero.y)
        {
            // Only the first edge that is hit is handled in a frame; a corner is resolved over two
            // frames.
            normal.Set(0, -1, 0);
        }
        else if (this.transform.position.z >= Game.SceneHeight)
        {
            normal.Set(0, 1, 0);
        }
        if (normal != Vector3.zero)                                                 //如果法线不是（0，0，0）
        {
            // Vector3.Reflect flips the component along the normal, and its sign does not matter:
            // moving (-0.8, 0.6, 0) into the left edge gives (0.8, 0.6, 0).
            Vector3 d = (dest - src).normalized;                                    //当前移动方向
            Vector3 r = Vector3.Reflect(d, normal);                                 //弹射后的方向
            // The screen point one pixel along the bounce is both the new position and the aim
            // point.
            Vector3 temp = dest + r * 1;                                            //临时位置：当前位置加上弹射方向
            Vector3 newPos = temp;                                                  //新的位置

            // The 8-pixel margin keeps the placed item inside the screen; the aim point stays
            // unclamped.
            temp.x = Mathf.Clamp(temp.x, 8.0f, Screen.width - 8);
            temp.y = Mathf.Clamp(temp.y, 8.0f, Screen.height - 8);
            // dest.z holds the camera depth from WorldToScreenPoint, so the round trip lands at
            // the same depth; y is then forced back to the item's height.
            Vector3 pos = Camera.main.ScreenToWorldPoint(temp);                     //将临时位置转换成世界坐标
            pos.y = this.transform.position.y;                                      //道具位置的y = 当前道具坐标

            Vector3 np = Camera.main.ScreenToWorldPoint(newPos);
            np.y = pos.y;

            // The new heading points from the current, unclamped position to the reflected point,
            // so scattering continues away from the edge.
            this.mScatterDirection = (np - this.transform.position).normalized;
            this.transform.position = pos;                                          //道具坐标 == 转换的世界坐标
        }
    }

    //停留时更新
    public virtual void OnStayUpdate(float dt)
    {
        // Waits StayTime seconds, counted by time from 0 when this state began, then hands over to
        // the fall.
        if (this.time > StayTime)
        {
            StayTime = 0.0f;
            this.mSwitch = this.OnDropUpdate;
        }
    }

    //掉落时更新
    public virtual void OnDropUpdate(float dt)
    {
        {
            // Plain constant acceleration: with 9.8 and dt 0.02, the speed rises by 0.196 each
            // frame.
            this.mDropVeloc += this.DropAccVeloc * dt;
            // The fall runs toward negative world z.
            this.transform.position -= this.mDropVeloc * Vector3.forward * dt;
        }
    }

    //吸附时更新
    public virtual void OnAdsorbUpdate(float dt)
    {
        SuperMan superMan = GameScene.Singleton.mSuperMan;                          //获取超人
        if (superMan == null || superMan.gameObject.activeSelf == false)            //如果超人丢失
        {
            return;                                                                 //退出
        }
        // Recomputed every frame, so the item follows a moving SuperMan at a fixed 20 units per
        // second.
        Vector3 v = (superMan.transform.position - this.transform.position).normalized;//方向等于“（超人位置 - 当前位置）归一”
        this.transform.position += v * 20 * dt;                                      //当前位置等于速度乘以时间
    }

    //设置扩散方向，传进矢量为角度范围
    public void SetScatterDirection(Vector2 RandomDirection)                        //设定 散布方向
    {
        // Uses PolarProjection on a unit circle around the item; subtracting the position leaves
        // only the direction.
        Vector3 v = this.PolarProjection(transform.position, 1.0f, UnityEngine.Random.Range(RandomDirection.x, RandomDirection.y));  //极坐标投影
        this.mScatterDirection = (v - this.transform.position).normalized;          //散布方向 等于 （投影向量 - 道具坐标）归一
    }

    //设置扩散距离
    public void SetScatterDistance(float scatterDistance)
    {
        this.ScatterDistance = scatterDistance;
    }

    //从某个矢量origin和半径度数获取一个扩散的方向
    private Vector3 PolarProjection(Vector3 source, float dist, float angle)        //极坐标投影，source是原始坐标，dist是距离
    {
        Vector3 direction = Vector3.zero;                                           //方向等于（0，0，0）
        // Angle 0 points to +z and 90 to +x, since x takes the sine and z the cosine; y is kept
        // from source.
        float x = source.x + dist * Mathf.Sin(angle * Mathf.Deg2Rad);               //偏移量到x轴
        float z = source.z + dist * Mathf.Cos(angle * Mathf.Deg2Rad);               //偏移量到z轴
        direction.Set(x, source.y, z);                                              //矢量为（方向）
        return direction;                                                           //返回投影坐标
    }

    //创建音效
    public virtual void CreateAudio(Actor target)
    {
        // Nothing plays when no sound name is set; the pooled audio object goes back to its pool
        // after the clip's length so the sound is not cut short, or at once when nothing plays.
        if (audioName != null && audioName != string.Empty)
        {
            GameObject audio_item = AssetsManager.Singleton.LoadGameObjectByResType("Item_Audio", AssetsManager.RestType2PathName(AssetsManager.ResType.Item), AssetsManager.ResType.Item, true);
            Item_Audio = audio_item.GetComponent<AudioSource>();
            float length = 0f;
            if (Item_Audio != null)
            {
                // The clip is loaded from Resources on every call, not cached.
                AudioClip item_clip = (AudioClip)Resources.Load("Audio/" + audioName, typeof(AudioClip));
                if (item_clip != null)
                {
                    Item_Audio.clip = item_clip;
                    Item_Audio.Play();

                    length = item_clip.length;
                }
                else
                {
                    KXDebug.LogError("找不到" + audioName);
                }
            }
            // Called whether or not a clip played, so the pooled audio object is always returned.
            AssetsManager.Singleton.DestroyGameObject(audio_item, AssetsManager.ResType.Item, "Item_Audio", length);
        }
        
    }

    //创建死亡效果
    public virtual void CreateDieEffect(Actor target)
    {
        if (Effect != null)                                                                 
        {
            // The effect is named after the Effect prefab and taken from the Effect pool, reusing
            // an instance if one exists.
            GameObject effectsObj = AssetsManager.Singleton.LoadGameObjectByResType(Effect.name, AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect, true);
            SpecialEffect = effectsObj.GetComponent<SpecialEffect>();
            if (SpecialEffect != null)                                                      //如果有效果脚本
            {
                // The effect is attached to the target, not to this item, so it follows the
                // target.
                SpecialEffect.transform.parent = target.transform;                          //设置父类
                SpecialEffect.transform.localPosition = Vector3.forward * 0.5f;             //设置坐标
                SpecialEffect.transform.rotation = this.transform.rotation;                 //设置角度
                // Records which prefab the instance came from, alongside the pool name used to
                // load it.
                SpecialEffect.PrefabName = Effect.name;                                     //设置预制名称
                SpecialEffect.SetTarget(target.gameObject);                                 //设置目标
                SpecialEffect.Initialize();                                                 //初始化
            }
        }
    }
}
