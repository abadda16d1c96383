/*
 * Moves attached transforms back and forth along the line from start to end at speed, after
 * snapping each one onto that line in Start. LoopType chooses what happens at an end. The on flag
 * and activationDelay gate all motion. Each object keeps its own direction, 1 toward end and -1
 * toward start.
 */
using UnityEngine;

public class Path : MonoBehaviour
{
	public float speed = 1;
	public Transform start;
	public Transform end;
	public LoopType loopType;
	public Transform[] attachedObjects;
	public DirectionType initialDirection = DirectionType.forward;
	public bool onAtStart = true;
	public float activationDelay;
	
	private int[] objectDirections;
	private bool on;
	private float activationStartTime;
	
	void Start()
	{
		objectDirections = new int[attachedObjects.Length];
		
		Vector3 displacement = end.position - start.position;
		displacement.Normalize();
		
		for (int i = 0; i < attachedObjects.Length; ++i)
		{
			objectDirections[i] = (int)initialDirection;
			Transform objectTransform = attachedObjects[i];
			
			// force stationary objects to the line if they arent on it
			Vector3 displacementFromPath = objectTransform.position - start.position;
			// Projects onto the infinite line, not the segment. With start (0,0,0), end (10,0,0)
			// and an object at (3,2,0), the object lands at (3,0,0).
			float projection = Vector3.Dot(displacementFromPath, displacement);
			objectTransform.position = start.position + displacement * projection;
		}
		
		on = onAtStart;
		activationStartTime = Time.time;
	}
	
	void Update()
	{
		if (!on)
			return;
			
		// Motion waits activationDelay seconds after the path is switched on or started.
		if (activationStartTime + activationDelay > Time.time)
			return;
		
		Vector3 displacement = end.position - start.position;
		displacement.Normalize();
		displacement *= speed;
		displacement *= Time.deltaTime;
		
		float speedSqrd = displacement.sqrMagnitude;
		
		for (int i = 0; i < attachedObjects.Length; ++i)
		{
			int direction = objectDirections[i];
			Transform objectTransform = attachedObjects[i];
			
			if (objectTransform)
			{
				Vector3 target = (direction == 1 ? end.position : start.position);
				// An object has arrived when it is within one frame's step. Speed 2 and deltaTime
				// 0.5 give a step of 1, so anything within distance 1 of the target counts.
				if ((objectTransform.position - target).sqrMagnitude <= speedSqrd)
				{
					if (loopType == LoopType.loop)
					{
						// Loop jumps to the opposite end and keeps its direction. Clamp stays
						// snapped at the target every frame after.
						objectTransform.position = (direction == 1 ? start.position : end.position);
					}
					else
					{
						objectTransform.position = target;
						if (loopType == LoopType.pingpong)
						{
							objectDirections[i] *= -1;
						}
					}
				}
				else
				{
					attachedObjects[i].position += displacement * objectDirections[i];
				}
			}
		}
	}

	void ToggleOnOff()
	{
		// The delay timer restarts only on a switch from off to on.
		if (!on)
		{
			activationStartTime = Time.time;
		}
		on = !on;
	}
	
	void SetOnOff(bool onOff)
	{
		if (!on && onOff)
		{
			activationStartTime = Time.time;
		}
		on = onOff;
	}
	
	public enum LoopType
	{
		clamp,
		loop,	// cycle from the end back to the start
		pingpong,	// reverse direction when at the end
	}
	
	public enum DirectionType
	{
		forward = 1,
		backward = -1,
	}
}
