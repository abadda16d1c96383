/*
 * Each LateUpdate casts a ray along gravity from caster, reaching up to maxShadowHeight, against
 * three solid layers. On a nearly flat, upward-facing hit, this shadow sits just above the hit
 * point and is scaled and faded in line with height. A miss hides it, and a steep hit leaves it as
 * it was on the previous frame.
 */
using UnityEngine;

public class DotShadow : MonoBehaviour {
	public Transform caster;
	public Renderer shadowRenderer;
	public float maxShadowHeight;
	
	Vector3 workspace;
	Vector3 initialScale;
	
	// Use this for initialization
	void Start() {
		initialScale = transform.localScale;
	}
	
	// Update is called once per frame
	void LateUpdate() {
		int layerMask = Constants.MakeLayerMask(Constants.Layers.SolidToPlayer, Constants.Layers.SolidToPlayerTriggerTouch, Constants.Layers.RaycastOnly);
		var down = Physics.gravity.normalized;
		
		RaycastHit hit;
		if (Physics.Raycast(caster.position, down, out hit, maxShadowHeight, layerMask)) {
			// Hit ground
			if (Vector3.Dot(down, hit.normal) < -0.9f) {
				// Example: with maxShadowHeight 4 and the caster 1 unit above the ground, the size
				// is 0.75.
				float shadowSize = 1 - (caster.position.y - hit.point.y) / maxShadowHeight;
				
				workspace = hit.point;
				workspace.y += 0.005f;	// Half a "game pixel"
				transform.position = workspace;

				transform.localScale = initialScale * shadowSize;
				
				shadowRenderer.enabled = true;
				// Renderer.material gives this renderer its own material copy, so the opacity
				// change affects only this shadow.
				shadowRenderer.material.SetFloat("_Opacity", shadowSize);
			}
		}
		else {
			// Disable shadow
			shadowRenderer.enabled = false;
		}
	}
}
