/*
 * While idle, each frame checks whether the Player is within attackDistance horizontally and below
 * this object by less than verticalTriggerDistance. If so, physics is switched on, the object gets
 * a vertical velocity and the state becomes Attack. Update does nothing after that.
 */
using UnityEngine;

public class DiveBomber : MonoBehaviour {
	public float verticalTriggerDistance = 20.0f;
	public float attackDistance;
	public Vector3 diveSpeed;
	
	GameObject target;
	
	enum State {
		Idle, Attack
	};
	State state;

	// Use this for initialization
	void Start () {
		state = State.Idle;
		
		target = GameObject.FindWithTag("Player");
	}
	
	// Update is called once per frame
	void Update () {
		if (state == State.Idle) {
			float dx = Mathf.Abs(target.transform.position.x - transform.position.x);
			float dy = transform.position.y - target.transform.position.y;
			
			if (dx < attackDistance && dy < verticalTriggerDistance && dy > 0) {
				if (transform.position.y > target.transform.position.y) {
					rigidbody.isKinematic = false;
					// Scaling Vector3.up keeps only diveSpeed.y. Example: (3, −10, 0) gives (0,
					// −10, 0), a straight drop.
					rigidbody.velocity = Vector3.Scale(Vector3.up, diveSpeed);
					state = State.Attack;
				}
			}
		}
	}
}
