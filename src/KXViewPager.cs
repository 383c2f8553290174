/*
 * Swipeable, auto-advancing page carousel built on NGUI. UIStart moves each GameObject in GoList
 * under ItemsParentsGo, takes the widest and tallest UISprite as the page size, and lays the pages
 * out MaxX apart. Dragging moves the parent, releasing the press decides whether to step a page,
 * and a TweenPosition on the parent animates it to (leftIndex - rightIndex) * -MaxX. At the ends,
 * the first or last item is moved to the other end of GoList and shifted by ItemCount * MaxX to
 * fake a loop. UIUpdate advances one page every ChangeTimeValue seconds while UpdateEnable is set,
 * and clicks report Position and GoList[Position].
 */
using System.Collections.Generic;
using UnityEngine;

public class KXViewPager : KXUI
{
    /// <summary>
    /// Receives Position and GoList[Position]. GoList is read after any loop rotation of the list,
    /// so the index is a list index at that moment.
    /// </summary>
    public delegate void ViewPagerdelegate(int index, GameObject o);
    public ViewPagerdelegate KXViewPagerdelegate;

    public GameObject ItemsParentsGo;
    /// <summary>
    /// 自动换张时间
    /// </summary>
    const float ChangeTimeValue = 4f;
    /// <summary>
    /// Counts down in UIUpdate and is set back to 4 s on every press release, click and automatic
    /// page change.
    /// </summary>
    private float ChangeTime = ChangeTimeValue;

    /// <summary>
    /// 设置有效时间 秒
    /// </summary>
    private float ValidTimeDiff = 0.5f;

    private bool IsCanHandler;

    private int itemCount;

    /// <summary>
    /// The setter keeps IsCanHandler in step: it is true only for one or more pages, so every
    /// handler and the auto-advance do nothing when the list is empty.
    /// </summary>
    private int ItemCount
    {
        get { return itemCount; }
        set
        {
            itemCount = value;
            if (value > 0)
            {
                IsCanHandler = true;
            }
            else
            {
                IsCanHandler = false;
            }
        }
    }

    /// <summary>
    /// Largest UISprite width and height among the items, computed in UIStart. MaxX is the page
    /// spacing, the drag limit and the snap distance.
    /// </summary>
    private float MaxX;
    private float MaxY;

    private Transform ItemsTransform;
    private TweenPosition ItemsTp;



    /// <summary>
    /// A release within ValidTimeDiff (0.5 s) of the press counts as a flick and changes the page
    /// even after a short drag.
    /// </summary>
    private float PressStartTime;
    private float PressEndTime;

    /// <summary>
    /// Horizontal drag distance since the last press; its sign picks the direction on release.
    /// </summary>
    private float OffsetX;
    /// <summary>
    /// 总共的
    /// </summary>
    public List<GameObject> GoList;

    private int position;
    /// <summary>
    /// Clamps to 0..ItemCount-1, so Position-- on page 0 stays 0 and Position++ on the last page
    /// stays put. With ItemCount 0, any value of 0 or more becomes -1.
    /// </summary>
    public int Position
    {
        get { return position; }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            else if (value > ItemCount - 1)
            {
                value = ItemCount - 1;
            }

            position = value;
        }
    }

    /// <summary>
    /// //记录loop 左边和右边的数量
    /// </summary>
    public int leftIndex;

    /// <summary>
    /// leftIndex counts forward steps and rightIndex backward steps. Unlike Position they are never
    /// clamped, so the snap target (leftIndex - rightIndex) * -MaxX keeps moving as the carousel
    /// loops.
    /// </summary>
    public int rightIndex;
    /// <summary>
    /// 为true时点击不触发回调
    /// </summary>
    [HideInInspector]
    public bool MinTouchMode = false;

    /// <summary>
    /// Time of the last loop rearrangement in KXonDrag; it is also set in UIStart so the first
    /// rearrangement waits 0.2 s.
    /// </summary>
    float mDelayTime;

    protected override void UIStart()
    {
        // Input comes from this GameObject's own collider events, not from the items, and
        // assigning replaces any handlers already on the listener.
        UIEventListener.Get(this.gameObject).onDrag = KXonDrag;
        UIEventListener.Get(this.gameObject).onPress = KXonPress;
        UIEventListener.Get(this.gameObject).onClick = KXonClick;

        mDelayTime = Time.time;

        if (ItemsTransform == null)
        {
            // ItemsParentsGo must be assigned. Its transform is the moving parent, and its
            // TweenPosition drives the snap animation.
            ItemsTransform = ItemsParentsGo.transform;
        }

        if (ItemsTp == null)
        {
            ItemsTp = ItemsParentsGo.GetComponent<TweenPosition>();
        }

        //清除所有子对象
        foreach (Transform item in ItemsTransform)
        {
            Destroy(item.gameObject);
        }

        //初始化
        if (ItemsParentsGo != null)
        {
            foreach (GameObject item in GoList)
            {
                Transform tf = item.transform;
                // Every item needs a UISprite, because its size feeds MaxX and MaxY.
                UISprite us = item.GetComponent<UISprite>();

                //计算最大比例
                if (MaxX < us.width)
                {
                    MaxX = us.width;
                }
                if (MaxY < us.height)
                {
                    MaxY = us.height;
                }

                // Items start at the parent's origin with unit scale; InitPosition then spreads
                // them out.
                tf.parent = ItemsTransform;
                tf.localPosition = Vector2.zero;
                tf.localScale = Vector2.one;


            }
        }

        ItemCount = GoList.Count;
        Position = 0;
        leftIndex = 0;
        rightIndex = 0;

        InitPosition();

        // Auto-advance stays off until the first press release or a RemoveItem call turns it on.
        SetUpdateEnable(false);

    }

    /// <summary>
    /// 设置所有的game对象
    /// </summary>
    /// <param name="oList"></param>
    public void SetGameObjects(List<GameObject> oList)
    {
        // Only stores the list. The items are reparented and laid out when UIStart runs; Reset
        // lays them out again but does not reparent them.
        GoList = oList;
    }

    /// <summary>
    /// 移除某一个子对象
    /// </summary>
    public void RemoveItemKeepLayout(int index)
    {
        // Leaves Position, the loop counters and the saved coordinates untouched, so the remaining
        // pages stay where they are.
        DestroyImmediate(GoList[index]);
        GoList.RemoveAt(index);
        ItemCount = GoList.Count;
    }

    /// <summary>
    /// 重置position值
    /// </summary>
    public void Reset()
    {
        // Lays the pages out again in the current GoList order and jumps back to page 0 without
        // animation. The auto-advance flag is left as it was.
        ItemCount = GoList.Count;
        Position = 0;
        leftIndex = 0;
        rightIndex = 0;

        InitPosition();
    }
    /// <summary>
    /// 移除某一个子对象
    /// </summary>
    public void RemoveItem(int index)
    {
        // Auto-advance is switched off during the change and switched on afterwards, even if it
        // was off before.
        SetUpdateEnable(false);
        DestroyImmediate(GoList[index]);
        GoList.RemoveAt(index);
        ItemCount = GoList.Count;
        Position = 0;
        leftIndex = 0;
        rightIndex = 0;
        InitPosition();

        SetUpdateEnable(true);
    }



    private void KXonDrag(GameObject go, Vector2 delta)
    {
        if (!IsCanHandler)
        {
            return;
        }
        // The distance is added before the limit check. Once the drag passes MaxX in either
        // direction, the parent stops following until the next press resets OffsetX.
        OffsetX += delta.x;

        if (Mathf.Abs(OffsetX) > MaxX)
        {
            //超出滑动范围取消处理
            return;
        }

        // The parent follows the finger horizontally only; y and z are kept.
        float x = ItemsTransform.localPosition.x + delta.x;

        float y = ItemsTransform.localPosition.y;
        float z = ItemsTransform.localPosition.z;

        //移动时处理其它位置的值////////////////////////////////////////////////

        if (Time.time - mDelayTime > 0.2)
        {
            // Re-stamping the time here allows at most one loop rearrangement per 0.2 s of
            // dragging.
            mDelayTime = Time.time;

            //最后一个并且向左边移动的时候
            if (delta.x < 0 && Position == ItemCount - 1)
            {
                //将第一个对象放到最后
                GoList[0].transform.localPosition = new Vector3(GoList[0].transform.localPosition.x + ItemCount * MaxX, GoList[0].transform.localPosition.y, GoList[0].transform.localPosition.z);
                // Example with 3 pages and MaxX 300: item 0 moves from x 0 to x 900, just right of
                // the last page at 600, and goes to the end of GoList so a left swipe has a page
                // to land on.
                GameObject tmpGo = GoList[0];
                GoList.RemoveAt(0);
                GoList.Insert(ItemCount - 1, tmpGo);

            }

            if (delta.x > 0 && Position == 0)
            {
                //将最后一个对象放到第一个
                GoList[ItemCount - 1].transform.localPosition = new Vector3(GoList[ItemCount - 1].transform.localPosition.x - ItemCount * MaxX, GoList[ItemCount - 1].transform.localPosition.y, GoList[ItemCount - 1].transform.localPosition.z);
                // Mirror case: the last item moves ItemCount * MaxX to the left and to the front
                // of the list, for example from x 600 to -300 with 3 pages of 300.
                GameObject tmpGo = GoList[ItemCount - 1];
                GoList.RemoveAt(ItemCount - 1);
                GoList.Insert(0, tmpGo);
            }

        }



        ItemsTransform.localPosition = new Vector3(x, y, z);

    }

    /// <summary>
    /// 当手指按下或抬起时
    /// </summary>
    /// <param name="go"></param>
    /// <param name="state"></param>
    private void KXonPress(GameObject go, bool state)
    {
        if (!IsCanHandler)
        {
            return;
        }
        if (state)
        {
            //按下
            OffsetX = 0;
            // Auto-advance pauses while the finger is down.
            PressStartTime = Time.time;
            SetUpdateEnable(false);
        }
        else
        {
            //抬起
            PressEndTime = Time.time;

            // A page change needs a drag longer than half a page or a quick release. With MaxX
            // 300, a slow 200 px drag changes the page, while a slow 100 px drag snaps back.
            if (Mathf.Abs(OffsetX) > MaxX / 2 || CheckPressTimeDiff())
            {
                //向右
                if (OffsetX > 0)
                {
                    // Position clamps at 0, but rightIndex still counts, so the snap target moves
                    // one page right even at the first page.
                    Position--;
                    rightIndex++;
                }

                //向左
                if (OffsetX < 0)
                {
                    Position++;
                    leftIndex++;
                }

            }

            // Runs even when no page change was decided, so the parent snaps back to the current
            // offset.
            UpdatePositionAnimation();
            ChangeTime = ChangeTimeValue;
            SetUpdateEnable(true);
        }

    }

    private void KXonClick(GameObject go)
    {
        ChangeTime = ChangeTimeValue;

        if (!IsCanHandler)
        {
            return;
        }
        // MinTouchMode only suppresses the callback; the timer was already reset above.
        if (!MinTouchMode)
        {
            ClickCallback();
        }
    }
    public void ClickCallback()
    {
        if (KXViewPagerdelegate != null)
        {
            KXViewPagerdelegate(Position, GoList[Position]);
        }
    }
    /// <summary>
    /// 检查时间间隔  小于设置值返回true
    /// </summary>
    /// <returns></returns>
    private bool CheckPressTimeDiff()
    {
        // For example, a press at 1.0 s and a release at 1.3 s gives 0.3 < 0.5, which counts as a
        // flick.
        return (PressEndTime - PressStartTime) < ValidTimeDiff;
    }

    /// <summary>
    /// 设置位置
    /// </summary>
    /// <param name="p"></param>
    public void SetPosition(int p)
    {
        Position = p;
        // The loop counters follow the page, so the next swipe or auto-advance moves on from it.
        leftIndex = Position;
        rightIndex = 0;
        UpdatePosition();
    }


    /// <summary>
    /// Filled by InitPosition: v3List holds each item's local position, and updateV3List holds the
    /// parent position that shows that page.
    /// </summary>
    List<Vector3> v3List = new List<Vector3>();
    List<Vector3> updateV3List = new List<Vector3>();


    /// <summary>
    /// 初始坐标
    /// </summary>
    private void InitPosition()
    {
        v3List.Clear();
        updateV3List.Clear();
        int count = ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Positions follow GoList order; children cleared in UIStart stay until the frame ends.
            Transform tf = GoList[i].transform;
            Vector3 v3 = new Vector3(i * MaxX, tf.localPosition.y, tf.localPosition.z);
            // Parent offsets per page, e.g. page 2 with MaxX 300 is x=-600; SetPosition uses these
            // and sets the loop counters to match.
            Vector3 updateV3 = new Vector3(i * -MaxX, ItemsTransform.localPosition.y, ItemsTransform.localPosition.z);

            tf.localPosition = v3;

            v3List.Add(v3);
            updateV3List.Add(updateV3);
        }

        // The parent goes back to the origin so page 0 is in view; UIStart, Reset and RemoveItem
        // all rely on this.
        ItemsTransform.localPosition = new Vector3(0f, 0f, 0f);
    }

    /// <summary>
    /// 更新比例坐标
    /// </summary>
    private void UpdatePosition()
    {
        // Position indexes the list built at the last InitPosition, so it must fall within that
        // layout's item count.
        ItemsTransform.localPosition = updateV3List[Position];
    }

    /// <summary>
    /// 更新比例坐标,带动画
    /// </summary>
    private void UpdatePositionAnimation()
    {
        ItemsTp.from = ItemsTransform.localPosition;
        // The tween starts from wherever the drag left the parent. For example, leftIndex 5 and
        // rightIndex 2 give an offset of 3 and, with MaxX 300, a target x of -900.
        int pageOffset = leftIndex - rightIndex;

        ItemsTp.to = new Vector3(pageOffset * -MaxX, ItemsTransform.localPosition.y, ItemsTransform.localPosition.z);

        ResetTweenAnimAndPlay(ItemsTp);

    }

    protected override void UIUpdate()
    {
        if (!IsCanHandler)
        {
            return;
        }
        // While UpdateEnable is off, the timer is held at its full 4 s, so each advance waits a
        // whole interval after being enabled.
        if (UpdateEnable)
        {
            ChangeTime -= Time.deltaTime;

            if (ChangeTime <= 0)
            {
                // On the last page, the first item is moved past the end as in KXonDrag, so
                // leftIndex can step one page beyond the layout while Position++ clamps and stays
                // on the last index.
                if (Position == ItemCount - 1)
                {
                    //将第一个对象放到最后
                    GoList[0].transform.localPosition = new Vector3(GoList[0].transform.localPosition.x + ItemCount * MaxX, GoList[0].transform.localPosition.y, GoList[0].transform.localPosition.z);
                    GameObject tmpGo = GoList[0];
                    GoList.RemoveAt(0);
                    GoList.Insert(ItemCount - 1, tmpGo);
                }

                leftIndex++;
                Position++;
                UpdatePositionAnimation();
                ChangeTime = ChangeTimeValue;
            }

        }
        else
        {
            ChangeTime = ChangeTimeValue;
        }

    }

    public void SetUpdateEnable(bool enable)
    {
        // UpdateEnable is the flag read by UIUpdate each frame.
        UpdateEnable = enable;
    }


    /// <summary>
    /// 设置自动轮播功能是否可用 (目前不生效)
    /// </summary>
    /// <param name="enbale"> 自动轮播功能是否可用</param>
    public void AutoPlayEnbale(bool enbale)
    {

    }

}
