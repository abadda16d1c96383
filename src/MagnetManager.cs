/*
 * Pulls this object's rigidbody toward the average position of up to maxAttachments registered
 * transforms, with a sine wobble added to that target. Adding the first point saves the
 * rigidbody's gravity setting and turns gravity off. Removing the last point restores it. While
 * any point is registered, each frame adds a force toward the target and also moves the transform
 * straight toward it. It then takes a fixed amount off the velocity, without letting any axis
 * change sign.
 */
using UnityEngine;

public class MagnetManager : MonoBehaviour
{
	public int maxAttachments = 10;
	public float attractSpeed = 1.0f;

	public Vector2 noiseMagnitude;
	public Vector2 noiseFrequency = Vector2.one;
	public float smoothMultiplier = 1.0f;
	public float dragSpeed;

	public bool showDebugLines;

	/// <summary>
	/// Slots 0 to count-1 hold distinct registered points. Slots from count on are null or unused.
	/// </summary>
	Transform[] attachmentPoints;
	int count;
	
	/// <summary>
	/// Gravity setting saved when the first point is added and restored when the count returns to
	/// zero.
	/// </summary>
	bool useGravityCache;

	Vector3 noise;
	Vector3 attachPointCenterPosition;
	
	void Start ()
	{
		attachmentPoints = new Transform[maxAttachments];
		noise = Vector3.zero;
	}
	
	void Update ()
	{
		if (count > 0)
		{
			if (showDebugLines)
			{
				for (int i = 0; i < count; ++i)
				{
					Debug.DrawLine(transform.position, attachmentPoints[i].position, Color.green);
				}				
			}

			noise.x = Mathf.Sin(Time.time * noiseFrequency.x) * noiseMagnitude.x;
			noise.y = Mathf.Sin(Time.time * noiseFrequency.y) * noiseMagnitude.y;

			RecalculateCenter();
			
			// The target includes the noise offset, so the pull wobbles around the center instead
			// of settling on it.
			Vector3 toCenter = attachPointCenterPosition + noise - transform.position;
			
			rigidbody.AddForce(toCenter * attractSpeed);
			
			// Each step covers smoothMultiplier * deltaTime of the remaining gap. For example, a
			// gap of 2, a multiplier of 1 and a deltaTime of 0.02 give a move of 0.04.
			transform.position = Vector3.MoveTowards(transform.position, attachPointCenterPosition + noise, toCenter.magnitude * smoothMultiplier * Time.deltaTime);
			
			// slow down over time and avoid oscillation
			Vector3 simpleDrag = rigidbody.velocity.normalized * dragSpeed;
			
			// Takes dragSpeed off along the direction of travel. Velocity (3,0,0) with dragSpeed 5
			// gives (-2,0,0); x then changes sign and is zeroed, so the body stops instead of
			// reversing. A zero velocity normalizes to zero, so no drag is applied.
			Vector3 stoppedDrag = rigidbody.velocity - simpleDrag;
			
			if (Mathf.Sign(stoppedDrag.x) != Mathf.Sign(rigidbody.velocity.x))
			{
				stoppedDrag.x = 0;
			}
			if (Mathf.Sign(stoppedDrag.y) != Mathf.Sign(rigidbody.velocity.y))
			{
				stoppedDrag.y = 0;
			}
			if (Mathf.Sign(stoppedDrag.z) != Mathf.Sign(rigidbody.velocity.z))
			{
				stoppedDrag.z = 0;
			}
			
			rigidbody.velocity = stoppedDrag;
		}
	}

	int FindAttachmentPoint(Transform point)
	{
		int foundIndex = -1;
		for (int i = 0; i < count; ++i)
		{
			if (attachmentPoints[i] == point)
			{
				foundIndex = i;
				break;
			}
		}

		return foundIndex;
	}

	void AddAttachmentPoint(Transform point)
	{
		// The point is ignored when the array is full or when it is already registered.
		if ((count + 1) <= maxAttachments && FindAttachmentPoint(point) == -1)
		{
			attachmentPoints[count] = point;
			count++;

			if (count == 1)
			{
				useGravityCache = rigidbody.useGravity;
			}
			rigidbody.useGravity = false;

			RecalculateCenter();
		}
	}

	void RemoveAttachmentPoint(Transform point)
	{
		int index = FindAttachmentPoint(point);
		if (index != -1)
		{
			// Moves the last point into the freed slot, so order is not preserved but the slots
			// stay packed.
			attachmentPoints[index] = attachmentPoints[count - 1];
			attachmentPoints[count - 1] = null;
			count--;

			if (count == 0)
			{
				rigidbody.useGravity = useGravityCache;
			}
			else
			{
				RecalculateCenter();
			}
		}
	}

	void RecalculateCenter()
	{
		// With no points, the previous center is kept.
		if (count > 0)
		{
			attachPointCenterPosition = attachmentPoints[0].position;
			for (int i = 1; i < count; ++i)
			{
				attachPointCenterPosition += attachmentPoints[i].position;
			}
			attachPointCenterPosition /= count;
		}
	}
}
