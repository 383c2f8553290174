/*
 * Shows or hides the loading object by toggling its active state, logging each change.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
    void Start()
    {
        
    }

    public void Show()
    {
        KXDebug.Log("loading show");
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        KXDebug.Log("loading hide");
        this.gameObject.SetActive(false);
    }
}
