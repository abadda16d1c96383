/*
 * Orbits this transform around lookAt on a horizontal circle, driven by the first touch tracked by
 * InputManager. Horizontal drags change the angle, vertical drags change the clamped radius, and
 * UpdatePosition then places the transform and aims it.
 */
using UnityEngine;

public class TouchOrbit : MonoBehaviour
{
	public float rotationSpeed;
	public float zoomSpeed;
	public float minRadius;
	public float maxRadius;
	public Transform lookAt;
	public float offset;
	public float initialAngle;
	
	void Start()
	{
		Vector3 orbitDelta = transform.position - lookAt.position;
		orbitDelta.y = 0;
		// The height difference is dropped, so the radius is the horizontal distance only. It is
		// not clamped to minRadius and maxRadius until the first drag.
		radius = orbitDelta.magnitude;
		angle = initialAngle;
		UpdatePosition();
	}

	void Update()
	{
		InputManager input = InputManager.Instance;
		if (input.GetTouchTriggered(0)) {
			lastTouchPosition = input.GetTouchPoint(0);
		}
		else if (input.GetTouchPressed(0)) {
			// The delta is the previous point minus the current one. With a positive zoomSpeed,
			// dragging upward shrinks the radius, and dragging right increases the angle.
			Vector2 delta = lastTouchPosition - input.GetTouchPoint(0);
			// adjust the orbit radius with the vertical axis.
			radius = Mathf.Clamp(radius + delta.y * zoomSpeed * Time.deltaTime, minRadius, maxRadius);
			angle += -delta.x * rotationSpeed * Time.deltaTime;
			lastTouchPosition = input.GetTouchPoint(0);
			UpdatePosition();
		}
	}

	void UpdatePosition()
	{
		Vector3 newPosition = transform.position;
		// The angle is in radians. At angle 0 the transform sits directly along +z from the
		// target, and its own height is kept.
		newPosition.x = lookAt.position.x + Mathf.Sin(angle) * radius;
		newPosition.z = lookAt.position.z + Mathf.Cos(angle) * radius;
		transform.position = newPosition;
		Vector3 orbitDirection = (lookAt.position - transform.position).normalized;
		Vector3 sideOffset = Vector3.Cross(orbitDirection, transform.up);
		// The look point is shifted sideways by an amount that grows with the radius, so the
		// target stays at the same relative spot on screen as the zoom changes.
		sideOffset *= offset * radius;
		transform.LookAt(lookAt.position + sideOffset);
	}

	private Vector2 lastTouchPosition;
	private float angle;
	private float radius;
}
