/*
 * Moves this object to a target over `seekTime` seconds, using `Mathfx.Coserp` on each axis. The
 * target's position is read again on every frame, so a moving target is followed.
 */
using UnityEngine;
using System.Collections;

public class TargetSeeker : MonoBehaviour
{
	public float seekTime;
	
	private Transform target;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	void SeekToTarget ( Transform newTarget )
	{
		// New targets are ignored while a seek is running. Once the seek finishes, the target is
		// cleared so a new seek can start.
		if (target == null)
		{
			target = newTarget;
			StartCoroutine(Seek());
		}
	}
	
	IEnumerator Seek ()
	{
		float startTime = Time.time;
		float endTime = startTime + seekTime;
		Vector3 startPosition = transform.position;
		
		while (Time.time < endTime)
		{
			// Gives the fraction of `seekTime` that has elapsed, from 0 up to 1. For example, with
			// a `seekTime` of 2 and 0.5 seconds left, the step is 0.75.
			float step = 1 - ((endTime - Time.time) / seekTime);
			
			Vector3 position;
			position.x = Mathfx.Coserp(startPosition.x, target.position.x, step);
			position.y = Mathfx.Coserp(startPosition.y, target.position.y, step);
			position.z = Mathfx.Coserp(startPosition.z, target.position.z, step);
			transform.position = position;
			
			yield return null;
		}
		
		target = null;
	}
}
