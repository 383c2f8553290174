/*
 * Sets text on the label u, and AnimationOnFinish destroys the toast's GameObject.
 */
using UnityEngine;

public class Toast : MonoBehaviour {
    public UILabel u;

    public void ShowText(string text)
    {
        u.text = text;
    }

    public void AnimationOnFinish()
    {
        Object.Destroy(gameObject);
    }
}
