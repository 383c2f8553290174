/*
 * Applies a draw order once at start. UI objects get a Canvas, added if absent, that overrides
 * sorting with order; other objects set order on every child Renderer.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour {

    public int order;
    public bool isUI = true;

	void Start () {
        if (isUI) {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) {
                canvas = gameObject.AddComponent<Canvas>();
            }
            canvas.overrideSorting = true;
            canvas.sortingOrder = order;
        }
        else {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers) {
                renderer.sortingOrder = order;
            }
        }
        
	}
}
