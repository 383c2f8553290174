/*
 * Moves an actor's GameObject in short random horizontal hops around a start position for a
 * limited time. Start sets the radius, total time, center and speed. UpdateMovement, called each
 * frame with dt, first walks back to the center if the object is away from it. It then picks a
 * random direction and hop duration, repeating until the total time runs out.
 */
using System;
using UnityEngine;
/// <summary>
/// 扰动式运动
/// </summary>
public class DisturbMovement
{
	/// <summary>
	/// 最小速度.
	/// </summary>
	public const float MinDisturbSpeed = 0.3f;
	/// <summary>
	/// 最大速度.
	/// </summary>
	public const float MaxDisturbSpeed = 0.3f;
	/// <summary>
	/// 最小时间片
	/// </summary>
	public const float MinDisturbTimeSlice = 0.2f;
	
	private float				mRadius;
	private float				mTimedout;
	private float				mDisturbTimedout;
	private ActorPathMotor			mMotor;
	private Vector3				mVeloc;//速度
	private Vector3 mInitialPos;
	private float mSpeed;
	public DisturbMovement()
	{
	}
	public void Start(ActorPathMotor apm, float radius, float timeout,Vector3 initialPos, float speed = 0)
	{
		mMotor				= apm;
		mRadius				= radius;
		mTimedout			= timeout;
		mInitialPos = initialPos;
		mDisturbTimedout	= 0;
		// A speed of zero or less picks a random value between the two constants, which are both
		// 0.3.
		mSpeed = speed <= 0 ? (UnityEngine.Random.Range(DisturbMovement.MinDisturbSpeed, DisturbMovement.MaxDisturbSpeed)) : speed;
		// A total time shorter than one slice disables movement entirely.
		if (mTimedout < MinDisturbTimeSlice) {
			KXDebug.LogError("扰动时间小于MinDisturbTimeSlice");
			mTimedout = 0;
		}
	}
	/// <summary>
	/// 随机式目标移动
	/// </summary>
	private void RandomTarget2Move()
	{
		Vector3 target = mInitialPos - mMotor.GameObject_.transform.position;
		float mag = target.magnitude;
		if (mag > 0.01f) { // 先返回原点
			// The return leg lasts distance divided by speed, so 0.6 units at 0.3 takes 2 seconds.
			mDisturbTimedout = mag / mSpeed;
			mVeloc = target.normalized * mSpeed;
		} else {
			if (mTimedout >= MinDisturbTimeSlice) {
				// A hop lasts half of a random time between 0.2 and min(remaining time,
				// diameter/speed). With radius 1 and speed 0.3, a hop is at most 3.33 seconds,
				// which covers 1 unit and so stays within the radius.
				float max = mRadius * 2 / mSpeed;
				max = Mathf.Min(mTimedout, max); 
				mDisturbTimedout = UnityEngine.Random.Range (MinDisturbTimeSlice, max) * 0.5f;
				float angle = UnityEngine.Random.Range (0 , 2 * Mathf.PI);
				mVeloc = Vector3.zero;
				mVeloc.x = Mathf.Cos (angle);
				mVeloc.z = Mathf.Sin (angle);
				mVeloc = mVeloc * mSpeed;
			} else {
				// Once less than one slice remains, movement stops.
				mTimedout = 0;//force exit
			}
		}
		//速度由目标位置进行设定，当达到时间后，重新随机设定目标位置
	}
	public void UpdateMovement(float dt)
	{
		if (mTimedout > 0)
		{
			if (mDisturbTimedout <= 0) // 重新生成目标
				RandomTarget2Move ();
			// The final frame of a hop moves only the remaining slice so the object does not
			// overshoot.
			float timeslice = mDisturbTimedout > dt ? dt : mDisturbTimedout;
			Vector3 curtpos = mMotor.GameObject_.transform.position;
			curtpos += mVeloc * timeslice;
			mMotor.GameObject_.transform.position = curtpos;
			mTimedout -= dt;
			mDisturbTimedout -= dt;
		}
	}
}
