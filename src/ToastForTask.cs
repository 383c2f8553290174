/*
 * A toast that is revealed as it moves past a Top sprite. Start caches the Bg sprite and Label
 * child and computes the y range in which the toast overlaps Top. Update fills the background in
 * proportion to the toast's y within that range and hides the text while less than half is filled.
 * AnimationOnFinish destroys the toast and sets the mission container's IsShowToast flag.
 */
using UnityEngine;

public class ToastForTask : MonoBehaviour {
    public UILabel u;
    public UISprite Top;

    private UISprite ToastBg;
    private UILabel Label;
    private float mToastRadius;
    private float mTopRadius;
    private float mPos1Y;
    private float mPos2Y;
    private string mText;

    void Start()
    {
        // Needs children named Bg, with a UISprite, and Label, with a UILabel.
        ToastBg = transform.FindChild("Bg").GetComponent<UISprite>();
        Label = transform.FindChild("Label").GetComponent<UILabel>();
        mText = Label.text;
        mToastRadius = ToastBg.height/2;
        mTopRadius = Top.height/2;
        // The range from mPos1Y to mPos2Y is exactly 2 * mToastRadius tall, so the fill runs from
        // 1 down to 0 across it.
        mPos1Y = Top.transform.localPosition.y - (mToastRadius + mTopRadius);
        mPos2Y = Top.transform.localPosition.y - mTopRadius + mToastRadius;
        ToastBg.fillAmount = 1;
    }

    void Update()
    {
        float py = this.transform.localPosition.y;
        if (py > mPos1Y && py < mPos2Y)
        {
            // With a radius of 20, the fill is 0 at mPos2Y and 1 at 40 below it; 10 below it gives
            // 0.25, so the text is hidden.
            ToastBg.fillAmount = (mPos2Y - py)/(2*mToastRadius);
            if (ToastBg.fillAmount <= 0.5)
            {
                Label.text = string.Empty;
            }
            else
            {
                Label.text = mText;
            }
        }
    }

    public void ShowText(string text)
    {
        u.text = text;
    }

    public void AnimationOnFinish()
    {
        Object.Destroy(gameObject);
        GameData.Singleton.MissionContainer.IsShowToast = true;
    }
}
