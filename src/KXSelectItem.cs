/*
 * Selectable catalog icon. UIStart hooks clicks and the scale tween. SetSprite shows the item or
 * an unknown placeholder and records whether it can be chosen. A click on an available, unselected
 * item is reported to mOnClickListener. Scale marks the item selected or not and tweens it.
 */
using UnityEngine;
using DG.Tweening;
public class KXSelectItem : KXItemUI
{
    private UISprite selectSprite;
    public delegate void OnClickListener(KXSelectItem selectItem);
    public OnClickListener mOnClickListener;
    private UIEventListener mUIEventListener;
    private TweenScale mTweenScale;
    public float scale = 1.1f;
    public float duration = 0.2f;
    private Vector3 vOne = new Vector3(1, 1, 1);
    private Vector3 vTo;
    public int thisIndex;
    private bool isSelect;
    private bool isAvailability;

    public UISprite SelectSprite
    {
        get
        {
            if (selectSprite == null)
            {
                // The sprite on this object is looked up on first use and then cached.
                selectSprite = base.GetComponent< UISprite>();
            }
            return selectSprite;
        }
    }

    protected override void UIStart()
    {
        mUIEventListener = UIEventListener.Get(gameObject);
        mUIEventListener.onClick = onClickListener;
        mTweenScale = base.GetComponent<TweenScale>();
        // vTo is built from scale at start, so changing scale later does not change the selected
        // size.
        vTo = new Vector3(scale, scale, scale);
        SelectSprite.depth = 2;


    }
    public void SetSprite(int itemId,bool isAvailability)
    {
        if (isAvailability)
        {
            SelectSprite.spriteName = "Catalog_" + itemId;
        }
        else
        {
            SelectSprite.spriteName = "Catalog_unknown";
        }
        this.isAvailability = isAvailability;
    }
    /// <summary>
    /// Clicks on an item that is already selected or not available are ignored.
    /// </summary>
    private void onClickListener(GameObject gameObject)
    {
        if (isAvailability&&!isSelect&&mOnClickListener != null)
        {
            mOnClickListener(this);
        }
    }


    public void Scale(bool s)
    {
        isSelect = s;
        // The tween starts from the current scale, so reversing mid-animation continues from where
        // it is rather than jumping.
        mTweenScale.from =thisTransform.localScale;
        if (s)
        {
            mTweenScale.to = vTo;
            // Depth 4 while selected and 2 otherwise, so an enlarged item draws above its
            // neighbors.
            SelectSprite.depth = 4;
        }
        else
        {
            mTweenScale.to = vOne;

            SelectSprite.depth = 2;
        }
        mTweenScale.ResetToBeginning();
        mTweenScale.PlayForward();
   


    }

}
