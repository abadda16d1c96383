/*
 * While the player's KnightMotion reports the configured attack, this spawns the projectile at
 * most once per spawnDelay seconds and mirrors the offset and velocity in x to the player's
 * facing. The effect object acts as a ready cue: it is hidden on each shot and shown again once
 * the delay has run out, except in the store.
 */
using UnityEngine;

public class ItemShootProjectile : MonoBehaviour {
	public GameObject projectile;
	public float spawnDelay;
	public Vector3 spawnOffset;
	public KnightMotion.AttackType attack;
	public Vector3 velocity;
	public GameObject effect;
	
	private KnightMotion motion;
	private float lastSpawnTime;
	private bool isStore;
	
	// Use this for initialization
	void Start () {
		GameObject player = GameObject.FindWithTag("Player");
		if (player) {
			motion = player.GetComponent<KnightMotion>();
		}
		
		lastSpawnTime = 0;
		
		if (effect) {
			effect.SetActive(false);
		}
		
		// Check if this is in the store and disable device effects
		isStore = (GameProgression.Instance.GetCurrentScene() == (int)Constants.Scene.Store);
	}
	
	void FixedUpdate () {
		if (motion != null) {
			if (motion.Attack == attack) {
				// A zero lastSpawnTime lets the first shot fire at once; with spawnDelay 0.5 and a
				// shot at 3.0, the next fires after 3.5.
				if (lastSpawnTime == 0 || Time.time - lastSpawnTime > spawnDelay) {
					Vector3 direction = motion.transform.right;
					Vector3 offset = spawnOffset;
					offset.x *= Mathf.Sign(direction.x);
					
					GameObject newProjectile = Instantiate(projectile, motion.transform.position + offset, motion.transform.rotation) as GameObject;
					Vector3 newVelocity = velocity;
					newVelocity.x *= Mathf.Sign(direction.x);
					newProjectile.rigidbody.velocity = newVelocity;
					
					lastSpawnTime = Time.time;
					
					if (effect) {
						effect.SetActive(false);
					}
				}
			}
			if (!isStore) {
				if (effect != null) {
					if (lastSpawnTime == 0 || Time.time - lastSpawnTime > spawnDelay) {
						effect.SetActive(true);
					}
				}
			}
		}
	}
	
	void Shutdown() {
		// With motion cleared, FixedUpdate stops both spawning and updating the effect.
		motion = null;
	}
}
