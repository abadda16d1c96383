using UnityEngine;

/// <summary>
/// Destroys its object once lifeTime seconds have passed since Start.
/// </summary>
public class DieAfterTime : MonoBehaviour {
	public float lifeTime;
	float startTime;
	
	// Use this for initialization
	void Start() {
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update() {
		if (Time.time > startTime + lifeTime) {
			Destroy(gameObject);
		}
	}
}
