/*
 * Destroys its own object when the animation calls AnimationOnFinish.
 */
using UnityEngine;

public class LevelUp : MonoBehaviour {

    public void AnimationOnFinish()
    {
        Destroy(this.gameObject);
    }
}
