using UnityEngine;

/// <summary>
/// Hits the player with hitType when a trigger or collision reaches it, and tells its own object
/// HitComplete with whether the player took the hit once the player answers.
/// </summary>
public class HitObject : MonoBehaviour {
	public HitRecord.HitType hitType;

	protected void Start() {
	}

	public virtual void OnTriggerEnter(Collider hit) {
		SendHit(hit, null);
	}

	public virtual void OnCollisionEnter(Collision hit) {
		SendHit(hit.collider, hit);
	}

	void SendHit(Collider hit, Collision collision) {
		// The knight's sword and shield volumes are children of the body that carries the tag.
		GameObject target = hit.attachedRigidbody ? hit.attachedRigidbody.gameObject : hit.gameObject;
		if (target.tag == "Player") {
			target.SendMessage("Hit", new HitRecord { Type = hitType, Other = gameObject, Collider = hit, Collision = collision }, SendMessageOptions.DontRequireReceiver);
		}
	}

	void HitResponse(bool tookHit) {
		gameObject.SendMessage("HitComplete", tookHit, SendMessageOptions.DontRequireReceiver);
	}
}
