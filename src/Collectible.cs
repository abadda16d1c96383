/*
 * After HitObject's own handling of a trigger or a collision, deathEffect is spawned at this
 * position if it is set. Then the object owning the rigidbody attached to this collider is
 * destroyed.
 */
using UnityEngine;

public class Collectible : HitObject {
	public GameObject deathEffect;
	
	// Use this for initialization
	void Start() {
		base.Start();
	}
	
	public override void OnTriggerEnter(Collider hit) {
		base.OnTriggerEnter(hit);
		
		if (deathEffect) {
			Instantiate(deathEffect, transform.position, Quaternion.identity);
		}
		
		// Destroying the rigidbody's object removes the whole collectible, even when this collider
		// sits on a child.
		Destroy(collider.attachedRigidbody.gameObject);
	}
	
	public override void OnCollisionEnter(Collision hit) {
		base.OnCollisionEnter(hit);
		
		if (deathEffect) {
			Instantiate(deathEffect, transform.position, Quaternion.identity);
		}
		
		Destroy(collider.attachedRigidbody.gameObject);
	}
}
