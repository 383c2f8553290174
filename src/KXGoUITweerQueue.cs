/*
 * Plays NGUI tweens one after another from a queue of GameObjects or of UITweener components, and
 * calls one completion callback when the chain ends. The Build overload decides which queue is
 * filled. The caller then starts the chain with GoPlay for a GameObject queue or UtPlay for a
 * tweener queue, because each method reads only its own queue. Each step dequeues one entry, sets
 * itself as that tween's finished handler and restarts the tween, so the next step runs only when
 * that tween ends. A missing or empty queue, a null entry, or an object without tweens ends the
 * chain by invoking the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KXGoUITweerQueue
{
    #region 构建对象

    /// <summary>
    /// 构建对象
    /// </summary>
    /// <param name="GoQueue"></param>
    /// <param name="Callback"></param>
    private KXGoUITweerQueue(Queue<GameObject> GoQueue, Action Callback)
    {
        // Each instance has exactly one of the two queues set; the other stays null.
        this.GoQueue = GoQueue;
        this.Callback = Callback;
    }

    /// <summary>
    /// 构建对象
    /// </summary>
    /// <param name="UtQueue"></param>
    /// <param name="Callback"></param>
    private KXGoUITweerQueue(Queue<UITweener> UtQueue, Action Callback)
    {
        this.UtQueue = UtQueue;
        this.Callback = Callback;
    }
    /// <summary>
    /// 构建 队列对象 
    /// </summary>
    /// <param name="GoQueue">Go队列</param>
    /// <param name="Callback">播放完成的回调</param>
    public static KXGoUITweerQueue Build(Queue<GameObject> GoQueue, Action Callback)
    {
        return new KXGoUITweerQueue(GoQueue, Callback);
    }
    /// <summary>
    /// 构建 队列对象 
    /// </summary>
    /// <param name="UtQueue">Ut队列</param>
    /// <param name="Callback">播放完成的回调</param>
    public static KXGoUITweerQueue Build(Queue<UITweener> UtQueue, Action Callback)
    {
        return new KXGoUITweerQueue(UtQueue, Callback);
    }

    /// <summary>
    /// Both queues are consumed by Dequeue as the chain advances. Calling the play method again
    /// after the end finds an empty queue and only fires the callback.
    /// </summary>
    Queue<UITweener> UtQueue { get; set; }
    Queue<GameObject> GoQueue { get; set; }
    /// <summary>
    /// May be null; EventCallback checks it before invoking.
    /// </summary>
    private Action Callback { get; set; }
    #endregion

    #region 播放
    /// <summary>
    /// 播放
    /// </summary>
    public void GoPlay()
    {
        if (GoQueue != null && GoQueue.Count > 0)
        {

            // Dequeue removes the object, so the GoPlay call from the finished handler continues
            // with the next one.
            GameObject tmpgo = GoQueue.Dequeue();

            // A null or destroyed entry stops the whole chain here instead of skipping ahead to
            // the next entry.
            if (tmpgo != null)
            {
                KXDebug.Log(tmpgo.name);
                bool haveanim = false;
                //依次播放动画 
                //检查是否存在 非空的 去遍历查找，不存在检查下一个
                TweenAlpha alpha = tmpgo.GetComponent<TweenAlpha>();
                TweenScale scale = tmpgo.GetComponent<TweenScale>();
                TweenPosition position = tmpgo.GetComponent<TweenPosition>();
                TweenRotation rotation = tmpgo.GetComponent<TweenRotation>();

                //第一个存在的动画完成后播放下一个对象
                if (alpha != null)
                {
                    // Only the first tweener found, in the order alpha, scale, position, rotation,
                    // gets GoPlay as its finished handler. That tween's length decides when the
                    // next object starts.
                    haveanim = true;
                    alpha.SetOnFinished(GoPlay);
                }
                else if (scale != null)
                {
                    haveanim = true;
                    scale.SetOnFinished(GoPlay);
                }
                else if (position != null)
                {
                    haveanim = true;
                    position.SetOnFinished(GoPlay);
                }
                else if (rotation != null)
                {
                    haveanim = true;
                    rotation.SetOnFinished(GoPlay);
                }

                if (haveanim)
                {
                    // All found tweens restart together, and the ones without the handler simply
                    // run alongside. ResetTweenAnimAndPlay ignores the null ones.
                    ResetTweenAnimAndPlay(alpha);
                    ResetTweenAnimAndPlay(scale);
                    ResetTweenAnimAndPlay(position);
                    ResetTweenAnimAndPlay(rotation);
                }
                else
                {
                    // An object with none of the four tween types ends the chain rather than
                    // moving on to the next object.
                    EventCallback();
                }


            }
            else
            {
                EventCallback();
            }



        }
        else
        {
            // The normal end: the last tween finished and its handler found the queue empty.
            EventCallback();
        }
    }

    /// <summary>
    /// Fires the callback on every chain end, so it runs again if a play method is called after the
    /// chain has finished.
    /// </summary>
    private void EventCallback()
    {
        if (Callback != null)
        {
            Callback();
        }
    }



    /// <summary>
    /// 重置动画
    /// </summary>
    protected void ResetTweenAnim(UITweener ut)
    {
        if (ut != null)
        {
            ut.ResetToBeginning();
        }
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    protected void PlayTweenAnim(UITweener ut)
    {
        if (ut != null)
        {
            ut.PlayForward();
        }
    }

    /// <summary>
    /// 重置动画，并且播放动画
    /// </summary>
    protected void ResetTweenAnimAndPlay(UITweener ut)
    {
        if (ut != null)
        {
            // ResetToBeginning rewinds the tween to its start, so PlayForward always runs the full
            // tween even if it had already played.
            ut.ResetToBeginning();
            ut.PlayForward();
        }
    }



    /// <summary>
    /// Dequeues one tweener, plays it from the beginning and, when it finishes, continues with the
    /// next UtQueue entry.
    /// </summary>
    public void UtPlay()
    {
        if (UtQueue != null && UtQueue.Count > 0)
        {

            UITweener ut = UtQueue.Dequeue();

            if (ut != null)
            {
                // The handler is set before the restart, so this tween's end triggers the next
                // dequeue.
                ut.SetOnFinished(UtPlay);
                ResetTweenAnimAndPlay(ut);
            }
            else
            {
                EventCallback();
            }
        }
        else
        {
            EventCallback();
        }
    }
    #endregion
}
