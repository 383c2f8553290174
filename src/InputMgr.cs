using UnityEngine;

/// <summary>
/// Reports one key press at a time for Escape, Return and the four arrows; no new key is reported
/// until the held key is released.
/// </summary>
public class InputMgr : MonoBehaviour
{
    private bool IsDown = false;
    private bool IsUp = true;

    private KeyCode PressedKey = KeyCode.None;

    /// <summary>
    /// 按键按下的监听
    /// </summary>
    /// <param name="kc">The kc.</param>
    public delegate void KeyDownListener(KeyCode kc);

    public KeyDownListener mKeyDownListener;
    // Update is called once per frame
    private void Update()
    {
        // A new key is only looked at when nothing is held, so a second key pressed while the
        // first is still down is never reported.
        if (!IsDown && IsUp)
        {
            // The else-if chain gives Escape the highest priority when several keys go down in the
            // same frame, then Return, then the arrows.
            if (Input.GetKeyDown(KeyCode.Escape)) //返回
            {
                KXDebug.Log("返回");
                PressedKey = KeyCode.Escape;
            }
            else if (Input.GetKeyDown(KeyCode.Return)) //确认
            {

                KXDebug.Log("确定");
                PressedKey = KeyCode.Return;
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow))   //上
            {

                KXDebug.Log("上");
                PressedKey = KeyCode.UpArrow;
            }
            else if (Input.GetKeyDown(KeyCode.DownArrow))  //下
            {
                KXDebug.Log("下");
                PressedKey = KeyCode.DownArrow;
            }
            else if (Input.GetKeyDown(KeyCode.LeftArrow))   //左
            {
                KXDebug.Log("左");
                PressedKey = KeyCode.LeftArrow;
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))  //右
            {

                KXDebug.Log("右");
                PressedKey = KeyCode.RightArrow;
            }

            // PressedKey stays set until release, so the listener fires once per press, not once
            // per frame.
            if (PressedKey != KeyCode.None)
            {
                IsDown = true;
                IsUp = false;

                if (mKeyDownListener != null)
                {
                    mKeyDownListener(PressedKey);
                }
            }
        }

        // Only the release of the key that was reported clears the state; releasing any other key
        // has no effect. The key is checked as no longer held, so a release missed while this
        // object was inactive or the window unfocused still clears it.
        if (IsDown && PressedKey != KeyCode.None && !Input.GetKey(PressedKey))
        {

            PressedKey = KeyCode.None;
            IsDown = false;
            IsUp = true;
        }
    }
}
