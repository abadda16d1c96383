/*
 * Raises the player's speed multiplier linearly from 1 by rate per second, and destroys its own
 * object when no KnightMotion is found.
 */
using UnityEngine;

public class KnightAccelerator : MonoBehaviour {
	public float rate;
	
	private KnightMotion playerMotion;
	private float speed = 1.0f;
	
	void Start() {
		
		playerMotion = null;
		
		GameObject player = GameObject.FindWithTag("Player");
		
		if (player) {
			playerMotion = player.GetComponent<KnightMotion>();
		}
		
		if (!playerMotion) {
			Destroy(gameObject);
		}
	}
	
	void Update() {
		if (rate > 0.0f && playerMotion) {
			// With rate 0.2, the multiplier reaches 1.4 after two seconds.
			speed += Time.deltaTime * rate;
			playerMotion.SetSpeedMultiplier(speed);
		}
	}
} // end KnightAccelerator
