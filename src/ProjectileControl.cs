/*
 * Controls a projectile's lifetime. It removes the projectile after an optional delay, when it
 * leaves every camera's view, or when it hits a trigger collider. A hit can spawn an effect
 * object, and with `givePlayerTimeOnHit` every trigger entry also reports a successful action to the
 * player's inventory.
 */
using UnityEngine;
using System.Collections;

public class ProjectileControl : MonoBehaviour {
	public bool dieWhenOffscreen = true;
	public bool dieOnHit = true;
	public float dieAfterDelay;
	public Constants.Layers dontDieOnHitLayer;
	public bool respectHitDeathLayer;
	public bool givePlayerTimeOnHit = true;
	public GameObject spawnOnHitDeathObject = null;
	
	public void Start() {
		if (dieAfterDelay > 0) {
			StartCoroutine(TimedDeath());
		}
	}
	
	IEnumerator TimedDeath() {
		yield return new WaitForSeconds (dieAfterDelay);
		Destroy(gameObject);
	}
	
	public void OnBecameInvisible() {
		if (dieWhenOffscreen) Destroy(gameObject);
	}
	
	public void OnTriggerEnter(Collider other) {
		// The projectile dies on any hit when layer filtering is off. When filtering is on, it
		// dies on every layer except `dontDieOnHitLayer`.
		if (dieOnHit && ( (respectHitDeathLayer && other.gameObject.layer != (int)dontDieOnHitLayer) || !respectHitDeathLayer ) ) {
			if (spawnOnHitDeathObject != null) {
				Object.Instantiate(spawnOnHitDeathObject, transform.position, Quaternion.identity);
			}
			// `Destroy` takes effect at the end of the frame, so the player notification below
			// still runs after a lethal hit.
			Destroy(gameObject);
		}
		
		GameObject player = GameObject.FindWithTag ("Player");
		if (player && givePlayerTimeOnHit) {
			KnightInventory inventory = player.GetComponent<KnightInventory>();
			// Assumes that the object tagged "Player" carries a `KnightInventory`.
			inventory.ActionSuccessful();
		}
	}
}
