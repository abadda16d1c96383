/*
 * The key spins about its local y axis. lastKeyRotation grows each frame and is multiplied onto
 * the current rotation, so the turn per frame keeps increasing.
 */
using UnityEngine;

public class DummyKnightAnimation : MonoBehaviour {
	public Transform key;
	public float keyUnwindSpeed;

	float lastKeyRotation;
	
	void LateUpdate() {
		if (key) {
			lastKeyRotation += keyUnwindSpeed * Time.deltaTime;
			
			var keyRotation = key.localRotation;
			keyRotation *= Quaternion.AngleAxis(lastKeyRotation, Vector3.up);
			key.localRotation = keyRotation;
		}
	}
}
