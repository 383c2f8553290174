/*
 * Moves a background layer toward negative z each update and swaps the texture on its child quads;
 * OnStart must run first so SetBackground has the children to texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BGLayer : MonoBehaviour
{
    private float mCurSpeed;

    public enum BGType
    {
        One,
        Repeat,
    }

    public BGType Type;

    public List<GameObject> Quads
    {
        get
        {
            return mQuads;
        }
    }

    public float Speed = 1;

    public List<GameObject> mQuads = new List<GameObject>();

    public void OnStart()
    {
        foreach (Transform quad in transform)
        {
            mQuads.Add(quad.gameObject);
        }
    }

    public void OnGameUpdate(float dt)
    {
        float multipiler = BGScroller.Singleton.MultipeSpeed;

        // Only the scroller's Background layer may slow below normal; on any other layer a
        // multiplier of 0.5 becomes 1, so Speed 2 still moves 2 units per second.
        if (this != BGScroller.Singleton.Background && multipiler < 1)
        {
            multipiler = 1;
        }
        float finalSpped = Speed * multipiler;

        transform.localPosition += Vector3.back * dt * finalSpped;
    }

    public void SetBackground(string name)
    {
        this.name = name;
        Texture2D tex = Resources.Load("Background/" + name, typeof(Texture2D)) as Texture2D;
        for (int i = 0; i < Quads.Count; i++)
        {
            Quads[i].renderer.material.mainTexture = tex;
        }
    }
}
