/*
 * Draws a laser projectile with a LineRenderer in local space. The line has mVertexCount + 2
 * points: index 0 is the start, 1 to mVertexCount are the inner vertices, and the last is the end.
 * OnSpawn finds the renderer, attaches the shot and hit effects, and picks the shape function for
 * LaserType. OnGameUpdate runs that function and clears a timer. Unity's Update advances the
 * timer, and when more than 0.06 seconds pass without a game update, the laser clears its
 * emitter's value and turns itself off. SetVertexCount must run before any vertex is set, because
 * it allocates the vertex array.
 */
using UnityEngine;
using System;

public class Laser : Projectile
{
    public enum Type
    {
        normal,                     //一般形式
        flow,                       //流动形式
        fluctuate,                  //波动形式
        reflect,                    //反射
    }

    private Type mLaserType;        //激光类型

    private LineRenderer mLaser;            //激光器

    public LineRenderer Renderer
    {
        get
        {
            return this.mLaser;
        }
    }
    public Type LaserType                   //激光类型
    {
        get
        {
            return mLaserType;
        }
        set
        {
            mLaserType = value;
        }
    }
    public int VertexCount                  //顶点数
    {
        get
        {
            return mVertexCount;
        }
    }
    public float Legth                      //激光长度
    {
        get
        {
            // EndPosition is local, so it is moved to world space before measuring from the
            // laser's origin.
            return (this.transform.position - this.transform.TransformPoint(this.EndPosition)).magnitude;       //起始点至终止点的长度
        }
    }
    public Vector3[] VertexPosition         //顶点坐标
    {
        get
        {
            return mVertexPositions;
        }
    }
    public Vector3 EndPosition              //终止点坐标
    {
        get
        {
            return mEndPosition;
        }
    }
    public bool Activate                    //是否激活
    {
        get
        {
            return mActivate;
        }
    }
    /// <summary>
    /// Deactivating the GameObject also stops Unity from calling Update, so the timeout check
    /// pauses until something reactivates it.
    /// </summary>
    public void SetActivate(bool activate)
    {
        mActivate = activate;
        this.gameObject.SetActive(activate);
    }
    public void SetWidth(float start, float end)
    {
        mLaser.SetWidth(start, end);
    }
    public void SetStartPosition(Vector3 position)
    {
        // Only the z of the argument is used; the start always sits at local x 0, y -0.1.
        mLaser.SetPosition(0, new Vector3(0.0f, -0.1f, position.z));
    }
    public void SetEndPosition(Vector3 position)
    {
        mEndPosition = position;
        // The end is always the last line point, index mVertexCount + 1.
        mLaser.SetPosition(mVertexCount + 1, position);
        if (mHitEffect != null)
        {
            // The hit effect sits 0.25 above the end point.
            mHitEffect.transform.localPosition = mEndPosition + Vector3.up * 0.25f;
        }

        BoxCollider collider = base.collider as BoxCollider;
        if (collider != null)
        {
            // Stretches the box from the origin to the end: an end of (0, 0, 10) gives center (0,
            // 0, 5) and size (0.5, 0.5, 10).
            collider.center = position / 2;
            Vector3 size = Vector3.zero;
            size.Set(0.5f, 0.5f, position.z);
            collider.size = size;
        }
    }
    public void SetVertexPosition(int index, Vector3 position)
    {
        mVertexPositions[index] = position;
        // Line indices are shifted by one past the start point: with two vertices, index 0 draws
        // at line point 1 and index 1 at point 2.
        int i = index < mVertexCount ? index + 1 : mVertexCount;
        mLaser.SetPosition(i, position);
    }
    public void SetVertexCount(int count)
    {
        mVertexCount = count;
        // Replaces the stored vertices with a zeroed array, so every vertex must be set again.
        mVertexPositions = new Vector3[count];
        // Two extra points hold the fixed start and end.
        mLaser.SetVertexCount(count + 2);
    }

    //波动范围
    [Tooltip("波动范围")]
    private float FluctuateRange = 0.35f;                   //波动幅度
    private bool mActivate = true;                          //是否激活
    /// <summary>
    /// Default count; the vertex array exists only after SetVertexCount runs.
    /// </summary>
    private int mVertexCount = 2;                           //顶点数
    private float mTick = 0.1f;                             //心跳时间
    private float mValueDuration = 0.1f;                    //伤害持续时间
    private Vector3[] mVertexPositions;                     //顶点位置
    private Vector3 mVertexPosition;                        //顶点位置
    private Vector3 mNodePosition;                          //节点坐标
    private GameObject mShotEffect, mHitEffect;             //射击effect, 击中effect
    private Vector3 mEndPosition;                           //结束点坐标
    /// <summary>
    /// Growing step used by Flow; reset to 0 when a vertex reaches the end.
    /// </summary>
    private float mVertexDT;                                //顶点差值

    /// <summary>
    /// Shape function chosen in OnSpawn and run on each game update.
    /// </summary>
    private System.Action<float> mCurAction;
    [Tooltip("射击效果")]
    public string ShotEffect;                               //射击effect
    [Tooltip("击中效果")]
    public string HitEffect;                                //击中effect

    private float mTickDt;                                  //心跳差值
    private float mValueDt;                                 //伤害差值

    private float timer;                                    //时间
    private LaserEmitter mEmitter;                          //激光发射器

    private void Update()                                   //每帧更新
    {
        if (GameScene.Singleton.Bombing)                    //如果正在放炸弹
        {
            return;                                         //退出
        }
        // timer measures time since the last OnGameUpdate; more than 0.06 seconds means updates
        // have stopped.
        if (timer > 0.06f)                                  //如果时间大于0.06
        {
            mEmitter.CleanValue();                          //清理数值
            SetActivate(false);                             //设置为非激活
        }

        // Uses the scene's time step, not Unity's frame time; while bombing, neither the check nor
        // the timer runs.
        timer += GameScene.Singleton.TimeDelta;             //时间差叠加
    }

    //超人激光函数
    public override void OnGameUpdate(float dt)             //每帧更新
    {
        base.OnGameUpdate(dt);                              //父类更新
        if (mCurAction != null)                             //如果当前函数不为空
        {
            mCurAction(dt);                                 //执行当前函数
        }

        // Clearing the timer each game update keeps Update from switching the laser off.
        timer = 0;                                          //时间清零
    }
    public void Normal(float dt)                            //一般形式
    {

    }

    //流动形式:发射射线，起始点坐标+激光长度
    public void Flow(float dt)                              //流动形式
    {
        mVertexDT += dt;                                    //顶点差值叠加
        // The two transform positions cancel, so dir is simply the direction of EndPosition.
        Vector3 dir = (EndPosition + base.transform.position - base.transform.position).normalized; //方向=（终止点坐标+超人位置-激光位置）归一
        // The step itself grows every frame, so the flow speeds up until a vertex reaches the end.
        mVertexPosition += dir * mVertexDT;                 //顶点坐标=方向*差值

        for (int i = 0; i < VertexCount; i++)               //顶点数数数
        {
            // Vertices spread along the flow: if mVertexPosition is (0, 0, 20), vertex 10 sits at
            // (0, 0, 10).
            Vector3 position = mVertexPosition * i * 0.05f; //激光坐标=顶点位置 * i * 0.05
            // Once any vertex reaches the end's z, the step restarts; the last vertex sends the
            // flow back to the origin, and any other vertex holds it at the end.
            if (position.z >= EndPosition.z)                //如果z大于激光结束点z坐标
            {
                mVertexDT = 0.0f;                           //停止叠加
                if (i == VertexCount - 1)                   //最后一个点
                {
                    mVertexPosition = Vector3.zero;         //顶点位置（0，0，0）
                }
                else                                        //不是
                {
                    mVertexPosition = EndPosition;          //设置为终止点坐标
                }
            }
            SetVertexPosition(i, position);                 //设置顶点位置坐标
        }
    }

    //波动形式：发射射线，锁定范围
    public void Fluctuate(float dt)                         //波动形式
    {
        Vector3 dir = (EndPosition + base.transform.position - base.transform.position).normalized; //方向=（终止点坐标+超人位置-激光位置）归一
        // Splits the length along z into equal cells: end z 10 with 5 vertices gives cell 2, so
        // vertex 3 rests at 6 along dir.
        float cell = EndPosition.z / VertexCount;
        for (int i = 0; i < VertexCount; i++)               //顶点数数数
        {
            Vector3 posB = dir * i * cell;
            // The int overload excludes the upper bound, so the angle is a whole degree from -45
            // to 44.
            float degree = UnityEngine.Random.Range(-45, 45);

            // Moves each vertex FluctuateRange forward and sideways within the cone, so the line
            // jitters anew each frame.
            Vector3 vec = this.PolarProjection(posB, this.FluctuateRange, degree);

            this.SetVertexPosition(i, vec);                 //设置顶点位置坐标
        }
    }

    public override void OnSpawn(Emitter lm)
    {
        // The emitter is kept so Update can clear its value when the laser times out.
        mEmitter = lm as LaserEmitter;
        mLaser = GetComponent<LineRenderer>();

        if (mLaser == null)                                     //如果没有激光器
        {
            KXDebug.LogError("找不到LineRenderer脚本");         //输出错误
            return;                                             //退出
        }

        // All line points, including the end and collider values, are read in the laser's local
        // space.
        mLaser.useWorldSpace = false;

        CreateHitEffect();                                      //创建击打效果
        CreateShotEffect();                                     //创建射击效果

        // Types without a case here keep their previous shape function.
        switch (LaserType)                                      //激光类型
        {
            case Type.normal:
                mCurAction = Normal;
                break;
            case Type.flow:
                mCurAction = Flow;
                break;
            case Type.fluctuate:
                mCurAction = Fluctuate;
                break;
        }
    }

    //创建击打效果
    public virtual void CreateHitEffect()
    {
        // An empty name skips loading; a name that fails to load is logged.
        if (HitEffect == string.Empty)
        {
            return;
        }
        mHitEffect = AssetsManager.Singleton.LoadGameObjectByResType(HitEffect, AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect, true);
        if (mHitEffect != null)
        {
            // Attached at the origin; SetEndPosition later moves it to the end point.
            mHitEffect.transform.parent = this.transform;
            mHitEffect.transform.localPosition = Vector3.zero;
            mHitEffect.transform.rotation = this.transform.rotation;
        }
        else
        {
            KXDebug.LogError("找不到" + HitEffect + "效果，请检查名字！");
        }
    }

    //创建射击效果
    public virtual void CreateShotEffect()
    {
        // Same as CreateHitEffect, except a failed load is not logged.
        if (ShotEffect == string.Empty)
        {
            return;
        }
        mShotEffect = AssetsManager.Singleton.LoadGameObjectByResType(ShotEffect, AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect, true);
        if (mShotEffect != null)
        {
            mShotEffect.transform.parent = this.transform;
            mShotEffect.transform.localPosition = Vector3.zero;
            mShotEffect.transform.rotation = this.transform.rotation;
        }
    }

    public override void Destroy()
    {
        base.Destroy();
    }

    //极坐标投影
    public Vector3 PolarProjection(Vector3 source, float dist, float angle)             //极坐标投影，source是原始坐标，dist是距离
    {
        // Angle 0 points along +z and 90 along +x; y is kept from source.
        float x = source.x + dist * Mathf.Sin(angle * Mathf.Deg2Rad);                   //偏移量到x轴
        float z = source.z + dist * Mathf.Cos(angle * Mathf.Deg2Rad);                   //偏移量到z轴
        return new Vector3(x, source.y, z);                                             //返回当前矢量
    }

}
