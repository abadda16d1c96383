/*
 * Shake passes this object's configured magnitude and jitter duration to SetShake on the
 * FollowCameraScript of the MainCamera-tagged object, which Start looks up.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour {
	public float shakeMagnitude;
	public float shakeJitterDuration;
	
	FollowCameraScript gameCamera;
	
	// Use this for initialization
	void Start() {
		GameObject obj = GameObject.FindWithTag("MainCamera");
		gameCamera = obj.GetComponent<FollowCameraScript>();
	}
	
	void Shake() {
		gameCamera.SetShake(shakeMagnitude, shakeJitterDuration);
	}
}
