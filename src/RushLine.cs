/*
 * While show is true, spawns a falling speed-line effect every mRate seconds. Each spawn loads the
 * effect, restarts the alpha tween on its body child and parents it beside the NGUI camera at a
 * random point above the screen. It then pushes the effect down through its rigidbody and
 * schedules its destruction. OnGameUpdate must get each frame's time for the timer to run.
 */
#region

using UnityEngine;

#endregion

public class RushLine
{
    private bool mShow;
    private float mRate = 0.3f;
    private float time = 0.3f;

    public RushLine()
    {
    }

    public void OnGameUpdate(float dt)
    {
        if (!mShow)
            return;

        // The strict comparison and the reset to zero drop any remainder: with mRate 0.3 and dt
        // 0.016 a spawn happens every 19 frames (19 × 0.016 = 0.304).
        time += dt;
        if (time > mRate)
        {
            time = 0f;
            Vector3 _pos;
            if (Random.Range(0, 2) == 0)
                _pos = new Vector3(Random.Range(-140, -80), Screen.height + 100, 0f);
            else
                _pos = new Vector3(Random.Range(80, 140), Screen.height + 100, 0f);
            Vector3 _rot;
            if (Random.Range(0, 2) == 0)
                _rot = new Vector3(90f, 0f, 1f);
            else
                _rot = new Vector3(90f, 180f, 1f);

            // Integer Random.Range excludes its upper bound, so x is a whole number from -150 to
            // 169, while y sits 100 units above Screen.height.
            Vector3 _startPos = new Vector3(Random.Range(-150, 170), Screen.height + 100, 0f);
            GameObject _go = AssetsManager.Singleton.LoadGameObjectByResType("Eff_UI_SpeedLine", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect),
                                                                   AssetsManager.ResType.Effect, true);
            // The timer is already reset, so a failed load skips this spawn until the next
            // interval.
            if (_go == null)
            {
                KXDebug.LogError("找不到Eff_UI_SpeedLine效果，请检查名字！");
                return;
            }

            TweenAlpha _tween = _go.transform.Find("body").GetComponent<TweenAlpha>();
            if (_tween != null)
            {
                _tween.ResetToBeginning();
                _tween.PlayForward();
            }

            _go.transform.parent         = Game.NGUICamera.transform.parent;
            _go.transform.localPosition  = _startPos;
            _go.transform.rotation        = Quaternion.Euler(_rot);
            _go.transform.localScale          = new Vector3(1f, 1f, 1f);
            _go.rigidbody.velocity       = Vector3.down * 3f;//添加速度实现UI向下移动
            AssetsManager.Singleton.DestroyGameObject(_go, AssetsManager.ResType.Effect, "Eff_UI_SpeedLine", 2f, 0f);//2秒后销毁
        }
    }

    public bool show
    {
        get { return mShow; }
        set { mShow = value; }
    }
}
