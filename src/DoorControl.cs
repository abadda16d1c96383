/*
 * The TouchDown message turns gravity off and starts tracking the mouse. While button 0 is held,
 * the object moves with the mouse delta scaled by dragSpeed. Its position is clamped to the box
 * between its start position and start plus maxOffset. Releasing the button turns gravity back on.
 */
using UnityEngine;

public class DoorControl : MonoBehaviour {
	public float dragSpeed = 1.0f;
	
	public Vector2 maxOffset;

	bool touched;
	Vector2 lastTouchPosition;
	
	Vector3 initialPosition;
	Vector3 maxPosition;
	
	// Use this for initialization
	void Start () {
		touched = false;
		
		initialPosition = transform.position;
		maxPosition = initialPosition;
		// Clamp needs the start value at or below the maximum, so each maxOffset component should
		// be zero or positive.
		maxPosition.x += maxOffset.x;
		maxPosition.y += maxOffset.y;
	}
	
	// Update is called once per frame
	void Update () {
		if (touched) {
			if (Input.GetMouseButton(0)) {
				Vector2 touchPos = Input.mousePosition;
				// Example: a mouse move from (100,50) to (110,50) gives deltaTouch (−10,0), which
				// becomes a move of (10,0,0)·dragSpeed.
				var deltaTouch = lastTouchPosition - touchPos;
				
				Vector3 delta = new Vector3(-deltaTouch.x, -deltaTouch.y, 0.0f) * dragSpeed;
				var newPos = transform.position + delta;
				newPos.x = Mathf.Clamp(newPos.x, initialPosition.x, maxPosition.x);
				newPos.y = Mathf.Clamp(newPos.y, initialPosition.y, maxPosition.y);
				transform.position = newPos;
				
				lastTouchPosition = touchPos;
			}
			else {
				rigidbody.useGravity = true;
				touched = false;
			}
		}
	}
	
	void TouchDown() {
		rigidbody.useGravity = false;
		lastTouchPosition = Input.mousePosition;
		touched = true;
	}
}
