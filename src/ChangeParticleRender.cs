/*
 * On start, sets the render queue of every particle system renderer on this object and its
 * children to effectRendererQueue, when setRenderQueue is on.
 */
using UnityEngine;

public class ChangeParticleRender : MonoBehaviour {
	public bool setRenderQueue=true;
	public int effectRendererQueue=4000;
	// Use this for initialization
	void Start () {
		ParticleSystem[] renders=GetComponentsInChildren<ParticleSystem>();
		if(renders!=null){
			foreach(ParticleSystem render in renders){
				ChangeRendererSetting(render.renderer);
			}
		}
		
	}
	// Update is called once per frame
	void Update () {
	
	}
	
	void ChangeRendererSetting (Renderer render)
	{
		if (render == null) {

			KXDebug.LogWarning ("------>null.");
			return;
		}

		// Reading render.material gives this renderer its own material instance, so the shared
		// material asset keeps its queue.
		if (setRenderQueue)
			render.material.renderQueue = effectRendererQueue;
	}

}
