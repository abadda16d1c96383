/*
 * Entering this trigger sends magnetPoint's world position to cameraTarget through SetMagnetPoint,
 * and leaving it sends Vector3.zero. If no target is set, Start uses the MainCamera-tagged object.
 * A target without that method is ignored.
 */
using UnityEngine;

public class CameraMagnet : MonoBehaviour {
	
	public GameObject cameraTarget = null;
	public Transform magnetPoint;
	
	// Use this for initialization
	void Start() {
		if (cameraTarget == null) {
			cameraTarget = GameObject.FindWithTag("MainCamera");
		}
	}
	
	void OnTriggerEnter(Collider hit) {
		cameraTarget.SendMessage("SetMagnetPoint", magnetPoint.position, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnTriggerExit(Collider hit) {
		cameraTarget.SendMessage("SetMagnetPoint", Vector3.zero, SendMessageOptions.DontRequireReceiver);
	}
}
