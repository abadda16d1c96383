/*
 * Adds a per-axis sine offset to the object's position on every physics step. The frequency and
 * amplitude of each axis drift back and forth between their minimum and maximum values at their
 * own speeds.
 */
using UnityEngine;

public class SineMotion : MonoBehaviour {
	public Vector3 minMagnitude;
	public Vector3 maxMagnitude;
	public Vector3 magnitudeOscillationSpeed;
	public Vector3 minFrequency;
	public Vector3 maxFrequency;
	public Vector3 frequencyOscillationSpeed;
	private Vector3 magnitudeRange;
	private Vector3 frequencyRange;
	private Vector3 lastOffset;

	// Use this for initialization
	void Start () {
		// Range widths are computed once, so changes made to the min or max fields after `Start`
		// are ignored.
		magnitudeRange = maxMagnitude - minMagnitude;
		frequencyRange = maxFrequency - minFrequency;
	}
	
	void FixedUpdate () {
		// build these oscillation values using Ping-Pong effect
		Vector3 freq = PingPongVector(frequencyRange, frequencyOscillationSpeed, minFrequency);
		Vector3 mag = PingPongVector (magnitudeRange, magnitudeOscillationSpeed, minMagnitude);
		
		// factor in ever-increasing time
		Vector3 offset;
		float t = Time.time;
		offset.x = Mathf.Sin (t * freq.x) * mag.x;
		offset.y = Mathf.Sin (t * freq.y) * mag.y;
		offset.z = Mathf.Sin (t * freq.z) * mag.z;
		
		// move the object relative to where it was during the last frame
		// this is to fix rigidbody jitter that occurs from setting total offset vectors instead
		transform.position = transform.position - lastOffset + offset;
		
		// keep track of last position
		lastOffset = offset;
	}
	
	private static Vector3 PingPongVector( Vector3 range, Vector3 speedMultiplier, Vector3 min) {
		Vector3 oscillationValue;
		// Gives `min + PingPong(time*speed, range)`. An axis with zero range stays fixed at its
		// minimum. For example, a minimum of 1, a range of 2 and a speed of 0.5 at time 2 gives 1
		// + PingPong(1, 2), which is 2.
		oscillationValue.x =  range.x != 0 ? min.x + Mathf.PingPong (Time.time * speedMultiplier.x, range.x) : min.x;
		oscillationValue.y =  range.y != 0 ? min.y + Mathf.PingPong (Time.time * speedMultiplier.y, range.y) : min.y;
		oscillationValue.z =  range.z != 0 ? min.z + Mathf.PingPong (Time.time * speedMultiplier.z, range.z) : min.z;
		
		return oscillationValue;
	}
}
