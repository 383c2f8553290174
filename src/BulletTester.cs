/*
 * Drives a standalone bullet-pattern test scene. Start prepares the asset manager once per process
 * and switches the game into offline test mode. The first Update initializes and starts the game
 * scene, registers ClipProjectile, and gathers the active Emitter components on direct children,
 * making this actor their owner. Later frames refresh a square clipping region around the object,
 * update assets and scene, and tick the emitters once two seconds have accumulated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BulletTester : Actor {

	[Tooltip("设置测试用弹幕目标")]
	public GameObject Target;

    [Tooltip("子弹的剔除范围半径")]
	public float ProjectileClipRadius = 100;

    private bool mInitialized;
    private List<Emitter> mEmitters = new List<Emitter>();
    
    void Start ()
    {
		if ( !msAssetMgrInitialized )
		{
			AssetsManager.Singleton.Initialize();
			msAssetMgrInitialized = true;
		}
		Game._RunMode = Game.RunMode.OfflineTest;
		Battle.SetLevelName( string.Empty );
        mStartDelay = 0;
    }

    float mStartDelay = 0.0f;
	/// <summary>
	/// Static, so the asset manager is initialized only once even when several testers exist.
	/// </summary>
	static bool msAssetMgrInitialized = false;
    void Update ()
	{
        if (!mInitialized)
        {
			GameScene.Singleton.OnGameInitialize();
			GameScene.Singleton.OnGameStart();
			GameScene.Singleton.SetProjectileCliper( ClipProjectile );

            foreach(Transform trans in transform)
            {
                if (!trans.gameObject.activeInHierarchy)
                    continue;

                Emitter e = trans.GetComponent<Emitter>();
                if (e != null && e.gameObject.activeInHierarchy)
                {
                    mEmitters.Add(e);
                    e.SetOwner(this);
                    e.Initialize(true);
                }
            }

            mInitialized = true;
        }
        else
        {
            float dt = Time.deltaTime;

			Vector3 pos = transform.position;
			mMinClipX = pos.x - ProjectileClipRadius;
			mMinClipZ = pos.z - ProjectileClipRadius;
			mMaxClipX = pos.x + ProjectileClipRadius;
			mMaxClipZ = pos.z + ProjectileClipRadius;

			AssetsManager.Singleton.UpdateTasks();
			GameScene.Singleton.OnGameUpdate();
            mStartDelay += dt;
            // Emitters stay idle until 2 s of frame time has passed after initialization, while
            // the scene keeps updating.
            if (mStartDelay < 2) return;
            for (int i = 0; i < mEmitters.Count; ++i)
            {
				mEmitters[i].OnGameUpdate(dt);
            }
        }
    }
	/// <summary>
	/// Gives any projectile that asks this actor for a target the inspector-assigned Target, which
	/// may be null.
	/// </summary>
	public override void DetermineTarget (Projectile p)
	{
		p.Target = Target;
	}
	float mMinClipX = 0;
	float mMinClipZ = 0;
	float mMaxClipX = 0;
	float mMaxClipZ = 0;
	/// <summary>
	/// Returns true for projectiles outside the square on the XZ plane, ignoring height; at
	/// position (10, 0, 5) with radius 100 the kept range is x −90..110 and z −95..105.
	/// </summary>
	bool ClipProjectile( Projectile p )
	{
		Vector3 pos = p.transform.position;
		return pos.x < mMinClipX || pos.x > mMaxClipX ||
			pos.z < mMinClipZ || pos.z > mMaxClipZ;
	}
};
