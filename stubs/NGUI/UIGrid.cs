// Stand-in for NGUI's layout helpers: UIGrid (lays its children out in cells), UIScrollView (holds
// the scroll position it is asked for) and UIDragScrollView (the scroll view its drags would move).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    private bool mReposition;

    /// <summary>
    /// Asks for a layout at the grid's next update.
    /// </summary>
    public bool repositionNow
    {
        set
        {
            if (value)
            {
                mReposition = true;
                enabled = true;
            }
        }
    }

    void Start()
    {
        Reposition();
        enabled = false;
    }

    void Update()
    {
        if (mReposition)
        {
            Reposition();
        }
        enabled = false;
    }

    /// <summary>
    /// Places the children in one row of cells from the left (NGUI's default horizontal arrangement
    /// with no line limit), keeping each child's z.
    /// </summary>
    private void Reposition()
    {
        mReposition = false;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            t.localPosition = new Vector3(cellWidth * i, 0f, t.localPosition.z);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// The scroll position last asked for: 0 is the left/top end of the content, 1 the right/bottom.
    /// </summary>
    public Vector2 dragAmount { get; private set; }

    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        dragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}
