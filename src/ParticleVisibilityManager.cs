/*
 * Lets the emitter emit only while the main camera is within activationRadius of this object,
 * measured in the x-y plane.
 */
using UnityEngine;

public class ParticleVisibilityManager : MonoBehaviour
{
	public ParticleEmitter emitter;
	public float activationRadius = 15;
	
	GameObject gameCamera;
	
	// Use this for initialization
	void Start ()
	{
		emitter.emit = false;
		gameCamera = GameObject.FindWithTag("MainCamera");
	}
	
	void FixedUpdate ()
	{
		Vector3 diff = gameCamera.transform.position - transform.position;
		// Subtracting z² leaves x² + y², so depth is ignored. A difference of (9,12,50) gives 225
		// against a radius squared of 225, which is not less, so emission is off.
		float zDiffSqrd = diff.z * diff.z;
		if (diff.sqrMagnitude - zDiffSqrd < activationRadius * activationRadius)
		{
			emitter.emit = true;
		}
		else
		{
			emitter.emit = false;
		}
	}
}
