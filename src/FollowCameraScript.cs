/*
 * Moves and rotates the camera each physics step so it follows a target side-on. FixedUpdate
 * either starts a turn-around when the target's right vector changes or, while the target keeps
 * facing the same way, checks for a flat wall ahead and eases the camera toward a centred framing
 * as the wall nears. When no wall is found, the offset and angle blend from their last values
 * toward the targets over turnAroundDuration. KeepInWindow then picks a height from a grounded,
 * falling or rising state, SeekToMagnet pulls that height toward a magnet point, and the result is
 * clamped to scrollBounds, smoothed per axis and given a shake offset. Start records the offset
 * and rotation the camera has in the scene, so the camera must already sit where it should
 * relative to the target.
 */
using UnityEngine;

public class FollowCameraScript : MonoBehaviour {
	
	public Transform followTarget;
	public float trackingWindowUpY; 
	public float trackingWindowDownY;
	public float trackingOffsetDownY; 		// this is where the camera settles when the target is falling downwards
	public float maxSpeed;
	public float turnAroundDuration = 1.0f;
	public float turnAroundRotateDuration = 1.0f;
	public float equalizationTime = 1.0f;
	public float fallSpeedCutoff;
	public float fallSpeedRampUpFactor;
	public float maxMagnetSpeed; 
	public float maxLookAheadDistance; 
	public float groundSearchDistance;
	public float wallSearchDistance;
	public float wallSearchMinHeightOffset;
	public float wallSearchMaxHeightOffset;
	public float shakeSpeed;
	public float shakeJitterFrequency;
	public float shakeJitterMagnitude;
	public float shakeResetSpeed;
	public float iPadFieldOfView;
	
	private Vector3 followOffset;
	private Vector3 currentOffset;
	private Vector3 targetOffset;
	private Vector3 magnetPoint;
	private Vector3 zeroOffset;
	private Vector3 foundWallOffset;
	
	private Quaternion followAngle;
	private Quaternion oppositeFollowAngle;
	private Quaternion currentAngle;
	private Quaternion targetAngle;
	private Quaternion lastAngle;
	private Quaternion zeroAngle;
	private Quaternion foundWallAngle;
	
	private Vector3 lastForward;
	private float turnAroundStart;
	private Vector3 turnAroundLastOffset;
	
	private Vector3 wallSearchOffsetDown;
	private Vector3 wallSearchOffsetUp;
	private float foundWallDistance;
	
	private Vector3 currentShakeOffset;
    private float shakeMagnitude;
    private float shakeTimer;
    private ShakeStage shakeStage;
    private float shakeJitterDuration;
	
	enum State {
		None, 
		TrackingGrounded,
		TrackingAirDown,
		TrackingAirUp
	};
	State currentState;
	
	enum ShakeStage {
		None,
		Offset, 
		Jitter,
		Reset
	};
	
	Vector3 workVector;
	int shaftMode;
	
	// Use this for initialization
	void Awake () {
	}
	
	void Start() {
		if (followTarget != null) {
			followOffset = transform.position - followTarget.position;
			followAngle = transform.rotation;
			// Mirrors the yaw for when the target faces the other way; a yaw of 20 becomes -20
			// while pitch and roll are kept.
			oppositeFollowAngle.eulerAngles = new Vector3(followAngle.eulerAngles.x, -followAngle.eulerAngles.y, followAngle.eulerAngles.z);
			lastForward = followTarget.right;
			targetOffset = followOffset;
			currentOffset = followOffset;
			currentAngle = followAngle;
			targetAngle = followAngle;
			// The zero offset and zero angle remove the sideways offset and the yaw, giving the
			// centred framing that SearchForWalls blends toward as a wall gets close.
			zeroOffset = followOffset;
			zeroOffset.x = 0;
			zeroAngle.eulerAngles = new Vector3(followAngle.eulerAngles.x, 0, followAngle.eulerAngles.z);
		}
		
		// FindWall casts two extra rays from these heights above and below the target, and both
		// must also strike the wall.
		wallSearchOffsetDown = Vector3.zero;
		wallSearchOffsetDown.y = wallSearchMinHeightOffset;
		wallSearchOffsetUp = Vector3.zero;
		wallSearchOffsetUp.y = wallSearchMaxHeightOffset;
		
		magnetPoint = Vector3.zero;
		turnAroundStart = 0;
		turnAroundLastOffset = currentOffset;
		currentState = State.None;
		// Holds the smoothed position without shake, so the shake never feeds back into the next
		// step's smoothing.
		currentPosition = transform.position;
		equalizationVelocity = Vector3.zero;
		
        shakeStage = ShakeStage.None;
		
		// These wide defaults mean clamping has no effect until ScrollBounds is assigned.
		scrollBounds.xMin = -10000;
		scrollBounds.yMin = -10000;
		scrollBounds.xMax = 10000;
		scrollBounds.yMax = 10000;
		
		shaftMode = 0;
	}
	
	public Transform FollowTarget {
		get { return followTarget; }
		set { followTarget = value; }
	}
	
	Rect scrollBounds;
	public Rect ScrollBounds {
		get { return scrollBounds; }
		set { scrollBounds = value; }
	}
	
    Vector3 currentPosition;
	Vector3 equalizationVelocity;

	Vector3 SeekToMagnet(Vector3 position) {
		// A magnet point set exactly at the origin counts as no magnet. Otherwise the height moves
		// at most maxMagnetSpeed per second toward the magnet plus the normal vertical offset.
		if (magnetPoint.sqrMagnitude > 0) {
			position.y = Mathf.MoveTowards(position.y, magnetPoint.y + followOffset.y, maxMagnetSpeed * Time.deltaTime);
		}
		return position;
	}
	
	void TurnAround() {
		targetOffset = followOffset;
		// Puts the sideways offset on the side the target now faces; with followOffset.x = 3 and
		// the target facing -x, the offset becomes -3.
		targetOffset.x = followOffset.x * Mathf.Sign(followTarget.right.x);
		
		lastForward = followTarget.right;
		turnAroundStart = Time.time;
		// Restarting the blend clock from the current offset and angle makes FixedUpdate swing
		// smoothly instead of jumping, and clearing foundWallDistance makes the next wall hit
		// record a new baseline.
		turnAroundLastOffset = currentOffset;
		targetAngle = followTarget.right.x > 0 ? followAngle : oppositeFollowAngle;
		lastAngle = currentAngle;
		foundWallDistance = 0.0f;
	}
	
	// this function should be called when the target is already moving and looking forward
	bool SearchForWalls() {
		bool foundWall = false;
		RaycastHit wallHit;
		
		// The first frame a wall is seen records its distance and the current framing as a
		// baseline with t = 0. Later frames use t = 1 - distance/baseline: with a baseline of 8
		// and a distance of 2 now, t = 0.75 and the camera is three quarters of the way to
		// centred. Slerp clamps t, so backing past the baseline keeps the baseline framing.
		if (FindWall(followTarget.position, followTarget.right, out wallHit)) {
			float wallDistance = Mathf.Abs(wallHit.point.x - followTarget.position.x);
			
			float floatingPointFudgeFactor = 0.0f;
			float t = 0.0f;
			
			if (foundWallDistance > floatingPointFudgeFactor) {
				t = 1.0f-(wallDistance/foundWallDistance);
			} else {
				foundWallDistance = wallDistance;
				foundWallOffset = currentOffset;
				foundWallAngle = currentAngle;
			}
			
			currentOffset = Vector3.Slerp(foundWallOffset, zeroOffset, t);
			currentAngle = Quaternion.Slerp(foundWallAngle, zeroAngle, t);
			
			// Resetting the blend start to the wall-adjusted framing means that once the wall is
			// lost, FixedUpdate eases back from here rather than snapping.
			turnAroundStart = Time.time;
			lastAngle = currentAngle;
			turnAroundLastOffset = currentOffset;
			foundWall = true;
		} else {
			foundWallDistance = 0;
		}
		
		return foundWall;
	}
	
	Vector3 KeepInWindow() {
		// X and z track the target plus the offset directly, while y keeps the camera's current
		// height unless one of the states below changes it.
		Vector3 result = followTarget.position + currentOffset;
		
		result.y = currentPosition.y;
		
		bool foundGround = false;
		
		RaycastHit groundHit;
		Vector3 gravityVector = Physics.gravity.normalized;
		int mask = Constants.MakeLayerMask(Constants.Layers.SolidToPlayer, Constants.Layers.SolidToPlayerTriggerTouch);
		
		if(Physics.Raycast(followTarget.position, gravityVector, out groundHit, currentOffset.y + groundSearchDistance , mask)) {
			// A hit counts as ground only within groundSearchDistance below the target and when
			// its normal opposes gravity by more than half (dot < -0.5).
			if (followTarget.position.y - groundHit.point.y <= groundSearchDistance && Vector3.Dot(groundHit.normal, gravityVector) < -0.5f) {
				// we found the ground!
				foundGround = true;
			}			
			Debug.DrawLine(followTarget.position, groundHit.point, Color.green);
		}
		
		if (foundGround) {
			float idealY = followTarget.position.y + currentOffset.y;
			
			result.y = idealY;
			currentState = State.TrackingGrounded;
		} else if (followTarget.rigidbody.velocity.y < 0 || shaftMode > 0) {
			if (shaftMode > 0) {
				currentState = State.TrackingAirDown;
			}
			if (currentState != State.TrackingAirDown) {
				// The camera holds its height until it sits more than trackingWindowDownY plus the
				// offset height above the target, or until the fall is faster than
				// fallSpeedCutoff. The step that switches state does not yet move y.
				if (currentPosition.y - followTarget.position.y > trackingWindowDownY + currentOffset.y || followTarget.rigidbody.velocity.y < -fallSpeedCutoff) {
					currentState = State.TrackingAirDown;
				}
			} else if (currentState == State.TrackingAirDown) {
				// Air-down aims trackingOffsetDownY below the target. Outside shaft mode, a ray
				// cast down from the camera's height caps that aim at the ground plus the offset
				// plus groundSearchDistance, without ever lifting it above the current height.
				float idealY = followTarget.position.y - trackingOffsetDownY;
				if (shaftMode == 0) {
					workVector = followTarget.position;
					workVector.y = currentPosition.y;
					
					// optimistic mode: stop when we see the ground
					if (Physics.Raycast(workVector, gravityVector, out groundHit, currentOffset.y + groundSearchDistance , mask)) {
						idealY = Mathf.Min(groundHit.point.y + currentOffset.y + groundSearchDistance, currentPosition.y);
					}
				}
				result.y = idealY;
			} 
		} else if (followTarget.rigidbody.velocity.y > 0) {
			// Rising lets the target climb until it is more than trackingWindowUpY above the
			// camera; then the camera stays exactly that far below it. With zero vertical velocity
			// and no ground, neither y nor the state changes.
			if (followTarget.position.y - currentPosition.y > trackingWindowUpY) {
				result.y = followTarget.position.y - trackingWindowUpY;
			}
			currentState = State.TrackingAirUp;
		}
		
		return result;
	}
	
	Vector3 Shake(Vector3 targetPosition) {
	    switch (shakeStage) {
	        case ShakeStage.Offset:
	            // Offset ramps the vertical shake to shakeMagnitude at shakeSpeed, then restarts
	            // the timer for the jitter stage.
	            shakeTimer += Time.deltaTime;
	            currentShakeOffset.y = Mathf.MoveTowards(currentShakeOffset.y, shakeMagnitude, shakeSpeed * Time.deltaTime);
	            if (Mathf.Approximately(shakeMagnitude, currentShakeOffset.y)) {
	                shakeStage = ShakeStage.Jitter;
	                currentShakeOffset.y = shakeMagnitude;
	                shakeTimer = 0.0f;
	            }
	            break;
	        case ShakeStage.Jitter:
	            // The sine term is added to the existing offset each step, so the offset moves by
	            // a running sum until shakeJitterDuration has passed.
	            currentShakeOffset.y += Mathf.Sin(shakeTimer * shakeJitterFrequency) * shakeJitterMagnitude;
	            shakeTimer += Time.deltaTime;
	            if (shakeTimer > shakeJitterDuration) {
	                shakeStage = ShakeStage.Reset;
	            }
	            break;
	        case ShakeStage.Reset:
	            // Reset brings the offset back to zero at shakeResetSpeed and then ends the shake;
	            // in the None stage the stored offset is zero, so nothing is added.
	            currentShakeOffset.y = Mathf.MoveTowards(currentShakeOffset.y, 0.0f, shakeResetSpeed * Time.deltaTime);
	            if (Mathf.Approximately(0.0f, currentShakeOffset.y)) {
	                currentShakeOffset = Vector3.zero;
	                shakeStage = ShakeStage.None;
	            }
	            break;
	    }
	    
	    return targetPosition + currentShakeOffset;
	}
	
	void FixedUpdate () {
		if (followTarget != null) {
			bool foundWalls = false;
			// Any change in the target's right vector counts as a turn, so wall search runs only
			// on steps with no turn.
			if (followTarget.right != lastForward) {
				TurnAround();
			} else {
				foundWalls = SearchForWalls();
			}
			if (!foundWalls) {
				// SmoothStep eases the blend in and out; with turnAroundDuration 1, at 0.25 s t is
				// 0.15625 and at 0.5 s it is 0.5, and past the duration t stays at 1.
				float t = Mathf.SmoothStep(0.0f, 1.0f, (Time.time - turnAroundStart) / turnAroundDuration);
				currentOffset = Vector3.Slerp(turnAroundLastOffset, targetOffset, t);
				currentAngle = Quaternion.Slerp(lastAngle, targetAngle, t);
			}
			
			transform.rotation = currentAngle;
			
			Vector3 newPos = KeepInWindow();
			newPos = SeekToMagnet(newPos);
			
			// Clamping comes before smoothing, so the camera glides up to the bounds rather than
			// stopping hard at them.
			newPos.x = Mathf.Clamp(newPos.x, scrollBounds.xMin, scrollBounds.xMax);
			newPos.y = Mathf.Clamp(newPos.y, scrollBounds.yMin, scrollBounds.yMax);
			
			Vector3 mergedPosition;
			// Each axis is damped on its own with its own stored velocity, over equalizationTime.
			mergedPosition.x = Mathf.SmoothDamp(currentPosition.x, newPos.x, ref equalizationVelocity.x, equalizationTime);
			mergedPosition.y = Mathf.SmoothDamp(currentPosition.y, newPos.y, ref equalizationVelocity.y, equalizationTime);
			mergedPosition.z = Mathf.SmoothDamp(currentPosition.z, newPos.z, ref equalizationVelocity.z, equalizationTime);
			
			currentPosition = mergedPosition;
			mergedPosition = Shake(mergedPosition);
			transform.position = mergedPosition;
		}
	}

	void SetMagnetPoint(Vector3 point) {
		magnetPoint = point;
	}
	
	/// <summary>
	/// This works as a counter, so each call that turns it on needs a matching call that turns it
	/// off, and the count never drops below zero.
	/// </summary>
	void SetShaftMode(bool on) {
		if (on) {
			shaftMode++;
		} else {
			shaftMode = Mathf.Max(shaftMode-1, 0);
		}
	}
	
    public void SetShake(float magnitude, float jitterDuration) {
        // A new shake restarts at the Offset stage and ramps from whatever offset is left, without
        // first resetting it to zero.
        shakeMagnitude = magnitude;
        shakeTimer = 0.0f;
        shakeStage = ShakeStage.Offset;
        shakeJitterDuration = jitterDuration;
    }
	
	bool FindWall(Vector3 position, Vector3 direction, out RaycastHit hitSurface) {
		bool foundWall = false;
		
		int mask = Constants.MakeLayerMask(Constants.Layers.SolidToPlayer, Constants.Layers.SolidToPlayerTriggerTouch);
		
		// here's what we're going to do:
		// 1. find the first wall surface
		// 2. search upwards, from some ways up, following the surface's normal, to see if we hit the same surface
		// 3. search downwards, from some ways down, following ...
		
		if (Physics.Raycast(position, direction, out hitSurface, wallSearchDistance, mask)) {
			// Only a near head-on hit is accepted, with the normal within about 25 degrees of
			// straight back along the ray.
			if (Vector3.Dot(hitSurface.normal, direction) < -0.9f) {
				
				Debug.DrawLine(position, hitSurface.point, Color.green);
				
				RaycastHit upwardsHit, downwardsHit;
				Vector3 upwardsSearchPos = position + wallSearchOffsetUp;
				Vector3 downwardsSearchPos = position + wallSearchOffsetDown;
				bool foundWallUp = Physics.Raycast(position + wallSearchOffsetUp, direction, out upwardsHit, wallSearchDistance, mask);
				bool foundWallDown = Physics.Raycast(position + wallSearchOffsetDown, direction, out downwardsHit, wallSearchDistance, mask);
				if (foundWallUp && foundWallDown)
				{
					// The upper and lower rays must hit at nearly equal squared distances,
					// matching each other and the centre ray, and both must face the ray head-on,
					// so steps, slopes and ledges do not count as walls.
					if (Mathf.Approximately((upwardsHit.point-upwardsSearchPos).sqrMagnitude, (downwardsHit.point-downwardsSearchPos).sqrMagnitude)) {
						// looks like we're dealing with two normal wall impacts here, as would be expected from one convex surface
						
						// ...but let's make sure the center is close too
						if (Mathf.Approximately((upwardsHit.point-upwardsSearchPos).sqrMagnitude, (hitSurface.point-position).sqrMagnitude))
						{
							foundWall = Vector3.Dot(upwardsHit.normal, direction) < -0.9f && Vector3.Dot(downwardsHit.normal, direction) < -0.9f;
						}
					}
				}
				Debug.DrawLine(upwardsSearchPos, foundWallUp ? upwardsHit.point : upwardsSearchPos + direction * wallSearchDistance, foundWallUp ? Color.green : Color.red);
				Debug.DrawLine(downwardsSearchPos, foundWallDown ? downwardsHit.point : downwardsSearchPos + direction * wallSearchDistance, foundWallDown ? Color.green : Color.red);
			}
		}
		
		return foundWall;
	}
}
