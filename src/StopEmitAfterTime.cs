/*
 * Stops this object's particle emitter once `lifeTime` seconds have passed since `Start`.
 */
using UnityEngine;

public class StopEmitAfterTime : MonoBehaviour
{
	public float lifeTime;
	
	private float startTime;
	
	// Use this for initialization
	void Start ()
	{
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// A `startTime` of -1 marks the emitter as already stopped, so the switch-off happens only
		// once. For example, starting at 5 with a `lifeTime` of 2, emission stops on the first
		// frame after 7.
		if (startTime >= 0 && Time.time > startTime + lifeTime)
		{
			gameObject.GetComponent<ParticleEmitter>().emit = false;
			startTime = -1;
		}
	}
}
