/*
 * Scrolls a background made of a main Background layer plus extra single-quad layers that are
 * spawned every 3 seconds up to LayerCount and recycled once they leave the scene. A speed
 * multiplier eases toward a target each frame, and a rush line is shown while the main layer's
 * effective speed is at least 5. SwitchBackgroundAsync changes the background texture behind a
 * moving cloud wall, so ShowCloudWall has to create that wall first, and HideCloudWall can
 * register a callback for its removal. The first instance to wake becomes the shared singleton.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BGScroller : MonoBehaviour
{
    public const string CITY_DAY = "Scene_City_Day";
    public const string CITY_NIGHT = "Scene_City_Night";
    public const string CONTROL_ROOM = "Scene_ControlRoom";
    public const string DESERT_DAY = "Scene_Desert_Day";
    public const string DESERT_NIGHT = "Scene_Desert_Night";
    public const string DEVIL_TOWER = "Scene_DevilTower";
    public const string MAIN_LAYER = "Scene_Main_Layer2";
    public const string OUTER_SPACE = "Background2";
    public const string STAR_SKY = "BG_LevelScreen";
    public BGLayer Background;
    public int LayerCount = 2;
    private BGLayer mTempBGLayer;
    private GameObject mCloudWall;
    private Texture2D mCurTexture2D;
    private List<BGLayer> mBGLayers = new List<BGLayer>();
    private RushLine mRushLine;
    private static BGScroller msSingleton;
    /// <summary>
    /// mCurrentMultipeSpeed follows mTargetMultipeSpeed at 30 units per second, so going from 1 to
    /// 4 takes 0.1 s; SetScrollSpeed jumps both at once.
    /// </summary>
    private float mCurrentMultipeSpeed;
    private float mTargetMultipeSpeed;
    private float mTileSizeZ = 20;
    private float mDistance;
    private float mTime;
    private float mLayerTimeDt = 0f;
    private Action<Vector3> mShowCloudDelegate;
    private Action mHideCloudDelegate;

    public static BGScroller Singleton
    {
        get
        {
            return msSingleton;
        }
    }

    public string BackgroundName
    {
        get
        {
            return Background.name;
        }
    }

    public int Distance
    {
        get
        {
            return (int)mDistance;
        }
    }

    public float MultipeSpeed
    {
        get
        {
            return mCurrentMultipeSpeed;
        }
    }

    private void Awake()
    {
        // Only the first instance to wake is kept; later instances do not replace it.
        if (msSingleton == null)
        {
            msSingleton = this;
        }
    }

    public void Initialize()
    {
        mRushLine = new RushLine();
        Background.OnStart();
        mBGLayers.Add(Background);
    }

    // Update is called once per frame
    private void Update()
    {
        float dt = GameScene.Singleton.TimeDelta;
        mTime += dt;
        if (mCurrentMultipeSpeed != mTargetMultipeSpeed)
        {
            mCurrentMultipeSpeed = Mathf.MoveTowards(mCurrentMultipeSpeed, mTargetMultipeSpeed, dt * 30);
        }

        if (mRushLine != null)
        {
            // Uses the eased multiplier, so with Background.Speed 2 the rush line appears once the
            // multiplier reaches 2.5.
            if (Background.Speed * MultipeSpeed >= 5)
            {
                if (!mRushLine.show)
                {
                    mRushLine.show = true;
                }
            }
            else
            {
                if (mRushLine.show)
                {
                    mRushLine.show = false;
                }
            }
            mRushLine.OnGameUpdate(dt);
        }

        int i;
        float bgRadius2, objBottomZ;
        
        Vector3 lp = Background.transform.localPosition;
        // Wraps the main layer from z -20 back to +20, keeping y and setting x to 0, so the tiles
        // repeat endlessly.
        if (lp.z <= -mTileSizeZ)
        {
            Background.transform.localPosition = lp.y * Vector3.up + Vector3.forward * mTileSizeZ;
        }

        // The list includes Background, so with LayerCount 2 one extra layer is created after 3 s,
        // a second after 6 s, and spawning stops at a count of 3.
        if (this.mBGLayers.Count <= this.LayerCount)
        {
            mLayerTimeDt += dt;
            if (mLayerTimeDt > 3) {
                mLayerTimeDt = 0;
                CreateLayer();
            }
        }

        for (i = 0; i < this.mBGLayers.Count;i++)
        {
            // Layers that are waiting to be reset are inactive and stay still.
            if (!this.mBGLayers[i].gameObject.activeSelf)
                continue;
            this.mBGLayers[i].OnGameUpdate(dt);
            if (this.mBGLayers[i].Quads.Count == 1)
            {
                bgRadius2 = this.mBGLayers[i].Quads[0].transform.localScale.y / 2.0f;

                objBottomZ = this.mBGLayers[i].transform.localPosition.z + bgRadius2;
                // The layer's z plus half the quad's height has dropped to Game.SceneZero.y, so
                // the whole quad has scrolled past.
                if (objBottomZ <= Game.SceneZero.y)
                {
                    this.mBGLayers[i].gameObject.SetActive(false);

                    BGLayer tempLayer = this.mBGLayers[i];
                    // The layer is copied to a local for the closure; after 2 s it is reset and
                    // reactivated. If Reset has destroyed it in the meantime, Unity's null
                    // comparison skips the reset.
                    Timer.Singleton.SetSchedule(2.0f, new Action<Schedule>((a) => {
                        if (tempLayer != null) {
                            ResetLayer(tempLayer);
                        }
                    }));
                }
            }
        }

        if (this.mCloudWall != null && this.mCloudWall.activeSelf)
        {
            float Speed = Background.Speed * this.mCurrentMultipeSpeed;
            // The cloud wall moves toward local z -100 at the main layer's effective speed.
            this.mCloudWall.transform.localPosition = Vector3.MoveTowards(this.mCloudWall.transform.localPosition, Vector3.forward * -100, dt * Speed);
        }
    }

    /// <summary>
    /// Also returns true when Background has no quads.
    /// </summary>
    private bool SwitchFinish()
    {
        for (var i = 0; i < Background.Quads.Count; ++i)
        {
            if (Background.Quads[i].renderer.material.mainTexture != mCurTexture2D)
            {
                return false;
            }
        }
        return true;
    }

    public void SetBackground( string name )
    {
        Background.name = name;
        
        // If nothing is found under Resources/Background, the cast yields null and the quads get
        // no texture.
        mCurTexture2D = Resources.Load("Background/" + name, typeof(Texture2D)) as Texture2D;
        for (var i = 0; i < Background.Quads.Count; ++i)
        {
            Background.Quads[i].renderer.material.mainTexture = mCurTexture2D;
        }
    }

    public void SwitchBackgroundAsync( string name )
    {
        Background.name = name;
        mCurTexture2D = Resources.Load("Background/" + name, typeof(Texture2D)) as Texture2D;
        // The coroutine reads mCloudWall, so ShowCloudWall must have run first.
        StartCoroutine(SyncSwitchBackground());

    }

    public void SetBackgroundSpeed(float value)
    {
        Background.Speed = value;
    }

    public void SetScrollSpeed(float value)
    {
        mCurrentMultipeSpeed = value;
        mTargetMultipeSpeed = value;
    }

    public void ToScrollSpeed(float value)
    {
        mTargetMultipeSpeed = value;
    }

    /// <summary>
    /// Works in three phases: wait for a quad ahead of the screen and place the cloud wall at its
    /// lower edge; retexture the remaining quads as each leaves view; then wait for the wall to
    /// pass below SceneZero.y - 2 and hide it.
    /// </summary>
    private IEnumerator SyncSwitchBackground()
    {
        // dt is sampled once and used as the polling interval for every loop below.
        float dt = GameScene.Singleton.TimeDelta;
        yield return new WaitForSeconds(dt);
        {
            while (!mCloudWall.activeSelf)
            {
                for (var i = 0; i < Background.Quads.Count; ++i)
                {
                    float bgRadius = Background.Quads[i].transform.localScale.y / 2;
                    // The quad's lower edge is above SceneHeight + 2, so it is out of view ahead
                    // and can change texture unseen.
                    if (Background.Quads[i].transform.position.z - bgRadius > Game.SceneHeight + 2)
                    {
                        Background.Quads[i].renderer.material.mainTexture = mCurTexture2D;
                        mCloudWall.transform.position = Background.Quads[i].transform.position - Vector3.forward * bgRadius;
                        mCloudWall.SetActive(true);
                        if (mShowCloudDelegate != null)
                        {
                            mShowCloudDelegate(mCloudWall.transform.localPosition);
                        }
                        break;
                    }
                }
                yield return new WaitForSeconds(dt);
            }
        }
        {
            while (!SwitchFinish())
            {
                for (var i = 0; i < Background.Quads.Count; ++i)
                {
                    if (Background.Quads[i].renderer.material.mainTexture == mCurTexture2D
                        || (i == 0 && Background.Quads[Background.Quads.Count - 1].renderer.material.mainTexture != mCurTexture2D))
                    {
                        continue;
                    }

                    float bgRadius = Background.Quads[i].transform.localScale.y / 2;
                    // The last quad uses its own half-height as its threshold, so with a height of
                    // 20 it switches once its lower edge reaches 10, which is z 20.
                    float Height = (i == Background.Quads.Count - 1) ? bgRadius : Game.SceneHeight + 2;
                    // A quad is switched only when it is fully below SceneZero.y or its lower edge
                    // is at or above the threshold.
                    if(!(Background.Quads[i].transform.position.z + bgRadius <= Game.SceneZero.y
                        || Background.Quads[i].transform.position.z - bgRadius >= Height))
                    {
                        continue;
                    }
                    Background.Quads[i].renderer.material.mainTexture = mCurTexture2D;
                }
                yield return new WaitForSeconds(dt);
            }
        }
        {
            while (mCloudWall.activeSelf)
            {
                float doomline = Game.SceneZero.y - 2;
                if (mCloudWall.transform.position.z < doomline )
                {
                    mCloudWall.SetActive(false);
                    if (mHideCloudDelegate != null)
                    {
                        mHideCloudDelegate();
                    }
                }
                yield return new WaitForSeconds(dt);
            }
        }

        // The callbacks are used once, so the next switch needs new ShowCloudWall and
        // HideCloudWall calls.
        mShowCloudDelegate = null;
        mHideCloudDelegate = null;

        KXDebug.Log("地图动态切换完成！");
    }

    private GameObject CreateCloud()
    {
        GameObject objCloud = AssetsManager.Singleton.LoadGameObjectByResType("Eff_CloudWall", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect, true, false);
        if (objCloud != null)
        {
            objCloud.transform.parent = this.transform;
            objCloud.transform.localScale = Vector3.one;
            objCloud.transform.localPosition = Vector3.zero;
            // The wall stays hidden until the switch coroutine places and shows it.
            objCloud.SetActive(false);
        }
        return objCloud;
    }
    
    private BGLayer CreateLayer()
    {
        // Returns null if the prefab or its BGLayer is missing; Update ignores the result and
        // tries again after another 3 s.
        GameObject BGObj = AssetsManager.Singleton.LoadGameObjectByResType("BGLayer", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect, true, false);
        if (BGObj != null)
        {
            BGLayer layer = BGObj.GetComponent<BGLayer>();
            if (layer != null)
            {
                layer.OnStart();
                layer.transform.parent = this.transform;
                layer.transform.localPosition = Vector3.up * -8f;
                layer.Type = BGLayer.BGType.Repeat;

                mBGLayers.Add(layer);
                ResetLayer(layer);
                return layer;
            }
        }
        return null;
    }

    private void ResetLayer(BGLayer layer)
    {
        layer.gameObject.SetActive(true);

        // Half-height is read before the quad is rescaled, so the spawn z uses the previous scale.
        float bgRadius2 = layer.Quads[0].transform.localScale.y / 2.0f;

        // The int overload excludes the maximum, so both sizes are integers 5 to 10, and the
        // height is clamped to the width.
        float rndScale2x = UnityEngine.Random.Range(5, 11);
        float rndScale2y = UnityEngine.Random.Range(5, 11);
        if (rndScale2y > rndScale2x)
        {
            rndScale2y = rndScale2x;
        }

        layer.Quads[0].transform.localScale = Vector3.right * rndScale2x + Vector3.up * rndScale2y;
        // x is random across the scene width, y is kept, and z puts the quad just above
        // SceneHeight.
        layer.transform.localPosition = Vector3.right * UnityEngine.Random.Range(Game.SceneZero.x, Game.SceneWidth) + Vector3.up * layer.transform.localPosition.y +  Vector3.forward * (Game.SceneHeight + bgRadius2);
        // Larger quads move slower: 10 x 10 gives 0.5, and 5 x 5 gives 4.25.
        layer.Speed = (110 - rndScale2x * rndScale2y) / 20;
        Renderer render = layer.Quads[0].GetComponent<Renderer>();
        if (render != null)
        {
            Material material = render.material;
            // Each reset gives the layer a random opacity between 0.3 and 1.
            material.color = new Color(1.0f, 1.0f, 1.0f, UnityEngine.Random.Range(0.3f, 1f));
        }
    }
    
    public void ShowCloudWall(Action<Vector3> func)
    {
        if (mCloudWall == null)
        {
            // The cloud wall is created once and reused for later switches.
            mCloudWall = CreateCloud();
        }

        mShowCloudDelegate = func;
    }

    public void HideCloudWall(Action func)
    {
        mHideCloudDelegate = func;
    }

    public void Reset()
    {
        int i = 0;
        // i advances only past Background, so removing an element never skips the next one.
        while (i < mBGLayers.Count)
        {
            if (mBGLayers[i] == this.Background)
            {
                // Keeps only y, moving the main layer back to x 0, z 0.
                mBGLayers[i].transform.localPosition = mBGLayers[i].transform.localPosition.y * Vector3.up;
                i++;
                continue;
            }

            AssetsManager.Singleton.DestroyGameObject(mBGLayers[i].gameObject, AssetsManager.ResType.Effect, "BGLayer", 0, 0);
            mBGLayers.RemoveAt(i);
        }
    }
}
