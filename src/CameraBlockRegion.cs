/*
 * When a collider enters this trigger box, the code finds the box edge nearest to it. If the
 * camera's scroll bounds still reach past that edge, the matching side of
 * FollowCameraScript.ScrollBounds is clamped to the camera's current position, which keeps the
 * view from scrolling into the region. The side that was changed is kept in changedSide, and on
 * exit only that side is reopened to ±10000. Rect is a struct, so each handler copies
 * ScrollBounds, edits the copy and assigns it back.
 */
using UnityEngine;

public class CameraBlockRegion : MonoBehaviour {
	enum Side {
		None, Left, Top, Right, Bottom
	}
	
	FollowCameraScript cameraController;
	Side changedSide;
	
	void Start() {
		GameObject camObj = GameObject.FindWithTag("MainCamera");
		cameraController = camObj.GetComponent<FollowCameraScript>();
	}
	
	void OnTriggerEnter(Collider hit) {
		Logger.Log("enter!");
		
		Vector3 playerPosition = hit.gameObject.transform.position;
		float xMin = collider.bounds.min.x;
		float xMax = collider.bounds.max.x;
		float yMax = collider.bounds.max.y;
		float yMin = collider.bounds.min.y;
		
		Rect scrollBounds = cameraController.ScrollBounds;
		
		// Calculate closest point on box
		Vector3 closestPoint = collider.ClosestPointOnBounds(playerPosition);
		
		// These are the distances from the nearest point on the box to each edge. For a point
		// already inside, ClosestPointOnBounds returns the point itself. Example: a box spanning x
		// 0..10 with the player at x=2 gives leftDist 2 and rightDist 8.
		float leftDist = Mathf.Abs(closestPoint.x - xMin);
		float rightDist = Mathf.Abs(closestPoint.x - xMax);
		float topDist = Mathf.Abs(closestPoint.y - yMax);
		float botDist = Mathf.Abs(closestPoint.y - yMin);
		
		float minH = Mathf.Min(leftDist, rightDist);
		float minV = Mathf.Min(topDist, botDist);
		// Resetting here means a later exit leaves the bounds untouched when no side was clamped.
		changedSide = Side.None;
		
		// The nearer axis wins, and a tie goes to the vertical branch.
		if (minH < minV) {
			if (leftDist < rightDist) {
				// The clamp happens only if the bounds still extend past the edge that was
				// entered.
				if (scrollBounds.xMax > xMin) {
					scrollBounds.xMax = cameraController.transform.position.x;
					changedSide = Side.Left;
				}
			}
			else {
				if (scrollBounds.xMin < xMax) {
					scrollBounds.xMin = cameraController.transform.position.x;
					changedSide = Side.Right;
				}
			}
		}
		else {
			if (botDist < topDist) {
				if (scrollBounds.yMax > yMin) {
					scrollBounds.yMax = cameraController.transform.position.y;
					changedSide = Side.Bottom;
				}
			}
			else {
				if (scrollBounds.yMin < yMax) {
					scrollBounds.yMin = cameraController.transform.position.y;
					changedSide = Side.Top;
				}
			}
		}
		
		cameraController.ScrollBounds = scrollBounds;
	}
	
	void OnTriggerExit(Collider hit) {
		Logger.Log("exit!");
		Rect b = cameraController.ScrollBounds;
		
		// Side.None matches no case, so the bounds are written back unchanged.
		switch (changedSide) {
		case Side.Left:
			b.xMax = 10000;
			break;
		case Side.Right:
			b.xMin = -10000;
			break;
		case Side.Top:
			b.yMin = -10000;
			break;
		case Side.Bottom:
			b.yMax = 10000;
			break;
		}
		
		cameraController.ScrollBounds = b;
	}
}
