// Stand-in for iTween: ShakePosition, a component that shakes its object's position by a random
// offset within +-amount, shrinking linearly to nothing over the time, then puts the object back
// where it was and removes itself.
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 mAmount;
    private float mTime;
    private float mRunningTime;
    private Vector3 mBasePosition;

    /// <summary>
    /// A shake with the same amount and time already running on the object goes on and the new one is
    /// dropped; a different one replaces it, from the position the object was shaken about.
    /// </summary>
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        iTween shake = target.GetComponent<iTween>();
        if (shake != null)
        {
            if (shake.mAmount == amount && shake.mTime == time)
            {
                return;
            }
            target.transform.position = shake.mBasePosition;
        }
        else
        {
            shake = target.AddComponent<iTween>();
        }
        shake.mAmount = amount;
        shake.mTime = time;
        shake.mRunningTime = 0f;
        shake.mBasePosition = target.transform.position;
    }

    void Update()
    {
        float percentage = (mTime > 0f) ? mRunningTime / mTime : 1f;
        if (percentage >= 1f)
        {
            transform.position = mBasePosition;
            Destroy(this);
            return;
        }
        float diminish = 1f - percentage;
        transform.position = mBasePosition + new Vector3(
            Random.Range(-mAmount.x * diminish, mAmount.x * diminish),
            Random.Range(-mAmount.y * diminish, mAmount.y * diminish),
            Random.Range(-mAmount.z * diminish, mAmount.z * diminish));
        mRunningTime += Time.deltaTime;
    }
}
