/*
 * The MainCamera-tagged object's shaft mode is set to true by message while a collider enters, and
 * to false when it leaves. A receiver is required, so Unity logs an error if none exists.
 */
using UnityEngine;

public class CameraShaftTrigger : MonoBehaviour {

	GameObject cameraTarget;

	// Use this for initialization
	void Start() {
		cameraTarget = GameObject.FindWithTag("MainCamera");
	}
	
	void OnTriggerEnter(Collider hit) {
		cameraTarget.SendMessage("SetShaftMode", true);
	}
	
	void OnTriggerExit(Collider hit) {
		cameraTarget.SendMessage("SetShaftMode", false);
	}
}
