/*
 * Fades a renderer's material between transparent black and 75%-opaque black using real time, so
 * the fade still runs when the time scale is zero; Anim starts a fade and Update disables itself
 * at the target.
 */
using UnityEngine;

public class BlackPlane : MonoBehaviour {

	Renderer rend;
	Material mat;
	Color col0, col1, currentColor;
	
	bool show;
	
	void Start () {
		rend = GetComponent<Renderer>();
		mat = rend.material;
		
		col0 = new Color(0, 0, 0, 0);
		col1 = new Color(0, 0, 0, .75f);
		
		mat.color = col0;
		
		rend.enabled = false;

		enabled = false;
	}
	
	float realDeltaTime;
	float lastRealTime;

	public void Anim (bool _show) {
		show = _show;
		
		if (show) {
			rend.enabled = true;
		} else {
		}
		
		// Resetting the timestamp here keeps the first Update from using a delta that spans the
		// whole time the component sat disabled.
		lastRealTime = Time.realtimeSinceStartup;
		enabled = true;
	}

	void Update () {
		realDeltaTime = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;

		if (show) {
			currentColor = Color.Lerp(currentColor, col1, realDeltaTime * 4f);
			
			if (currentColor.a > .74f) {
				currentColor = col1;
				enabled = false;
			}
		} else {
			currentColor = Color.Lerp(currentColor, col0, realDeltaTime * 4f);
			
			if (currentColor.a < .01f) {
				currentColor = col0;
				rend.enabled = false;
				enabled = false;
			}
		}
		
		mat.color = currentColor;
	}
}
