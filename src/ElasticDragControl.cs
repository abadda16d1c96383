/*
 * Lets a touch drag slide the main camera sideways between an ordered array of pane transforms,
 * then snaps it elastically when the touch is released. While dragging, the camera moves by the
 * dragged fraction of the viewport times the gap to the neighbouring pane. On release, passing
 * tensionLengthPercent of that gap switches to the neighbour, and a very short drag becomes a
 * click key event that is triggered and then released on a later frame without a touch. Update,
 * the keyboard arrows and the public snap and show methods all share the snap target, the camera
 * position and the pane index. The arrow keys only act when no touch is held.
 */
using UnityEngine;

public class ElasticDragControl : MonoBehaviour
{
	public Transform[] panes;

	/// <summary>
	/// This is the fraction of the gap to the neighbouring pane that a drag must exceed to switch
	/// panes. For example, 0.3 with panes 10 apart needs more than 3 units.
	/// </summary>
	public float tensionLengthPercent;
	public float snapSpeedFactor;
	/// <summary>
	/// A release that moved less than this fraction of the gap counts as a click rather than a
	/// drag.
	/// </summary>
	public float clickRadiusPercent;
	public Constants.ActionKeyMap clickKey;
	/// <summary>
	/// This distance is used instead of the pane gap when there is no pane in the drag direction,
	/// at either end of the array.
	/// </summary>
	public float invalidSnapOffset;
	
	GameObject cameraObject;
	Camera cameraComponent;
	Vector3 snapPosition;
	int currentPane;
	
	Vector3 touchDownViewport;
	Vector3 currentTouchPosition;
	
	bool touchDown;
	
	float snapStartTime;
	
	bool clickPending;
	
	public bool Dragging
	{
		get 
		{ 
			float xOffset = currentTouchPosition.x - snapPosition.x;
			// Mathf.Sign returns 1 for zero, so with no offset the right-hand neighbour is looked
			// up.
			int sign = (int)Mathf.Sign(xOffset);

			float objectDistance = GetObjectSelectionDistance(sign);

			// This is the same threshold the release test in Update uses, so it is true while
			// releasing now would pass the snap threshold.
			return touchDown && Mathf.Abs(xOffset) > objectDistance*tensionLengthPercent; 
		}
	}

	
	// Use this for initialization
	void Awake()
	{
		cameraObject = GameObject.FindWithTag("MainCamera");
		cameraComponent = cameraObject.GetComponent<Camera>();
	
		snapPosition = cameraObject.transform.position;
		currentTouchPosition = snapPosition;
		currentPane = 0;
		touchDown = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		InputManager input = InputManager.Instance;

		// Any key press sends the frame to the release branch, ending a touch in progress.
		bool blocked = input.AnyKeyPressed();

		if (input.GetTouchTriggered(0) && !blocked)
		{
			if (!touchDown)
			{
				Vector2 point = input.GetTouchPoint(0);
				Vector3 pos = cameraComponent.ScreenToViewportPoint(point);
				
				touchDown = true;
				touchDownViewport = pos;
			}
		}
		else if (input.GetTouchPressed(0) && !blocked)
		{
			if (touchDown)
			{
				Vector2 point = input.GetTouchPoint(0);
				Vector3 pos = cameraComponent.ScreenToViewportPoint(point);
				
				// The position is rebuilt from the snap position each frame, so the offset is
				// measured from the drag start and does not build up over frames.
				currentTouchPosition = snapPosition;
				
				// Viewport x runs from 0 to 1 across the screen, so a full-width drag gives 1 and
				// moves the camera exactly one pane gap; the clamp keeps it within one gap.
				float diff = touchDownViewport.x - pos.x;
				float dragOffset = Mathf.Clamp(diff, -1, 1);
				
				// Dragging left moves the camera right, so the pane on the right is looked up.
				int sign = (int)Mathf.Sign(dragOffset);
				currentTouchPosition.x += dragOffset * GetObjectSelectionDistance(sign);
			}
		}
		else
		{
			if (touchDown)
			{
				snapStartTime = Time.time;
				
				float xOffset = currentTouchPosition.x - snapPosition.x;
				int sign = (int)Mathf.Sign(xOffset);

				float objectDistance = GetObjectSelectionDistance(sign);

				int next = GetNextPane(sign);
				
				// For example, with a gap of 10, a tension of 0.3 and a click radius of 0.05: an
				// offset of 4 switches panes, 0.2 sends a click, and 2 just snaps back to the
				// current pane.
				if (Mathf.Abs(xOffset) > objectDistance*tensionLengthPercent)
				{
					snapPosition.x = panes[next].position.x;
					currentPane = next;
				}
				else if (Mathf.Abs(xOffset) < clickRadiusPercent*objectDistance)
				{
					// This triggered event is paired with a released event on a later frame
					// through clickPending.
					input.KeyEvent(Constants.ActionToKey(clickKey), InputManager.KeyEventType.Triggered);
					clickPending = true;

					Logger.Log("Click!");
				}
			}
			else if (clickPending)
			{
				input.KeyEvent(Constants.ActionToKey(clickKey), InputManager.KeyEventType.Released);
				clickPending = false;
			}
				
			touchDown = false;
		}
	
		if (touchDown)
		{
			// Drag camera back
			cameraObject.transform.position = currentTouchPosition;
		}
		else if (!touchDown)
		{
			if ((currentTouchPosition-snapPosition).sqrMagnitude > 0)
			{
				// The easing factor comes from the time since snapStartTime. Lerp starts from the
				// current position every frame, so the camera keeps closing the gap toward the
				// snap position.
				float factor = Mathfx.Sinerp(0, 1, Time.time-snapStartTime);
				currentTouchPosition.x = Mathf.Lerp(currentTouchPosition.x, snapPosition.x, factor);
				cameraObject.transform.position = currentTouchPosition;
			}
		}

		if (!touchDown)
		{
			// Keyboard support
			if (input.GetTriggered(InputManager.KeyType.Left))
			{
				if (currentPane > 0)
				{
					SnapToPane(currentPane-1);
				}
			}
			else if (input.GetTriggered(InputManager.KeyType.Right))
			{
				if (currentPane+1 < panes.Length)
				{
					SnapToPane(currentPane+1);
				}
			}
		}
	}

	/// <summary>
	/// Takes the camera's present position as the new rest point, which stops any snap in progress;
	/// currentPane is left unchanged.
	/// </summary>
	public void Reset()
	{
		snapPosition = cameraObject.transform.position;
		currentTouchPosition = snapPosition;
	}
	
	public void SnapToPane(int paneIndex)
	{
		// This is an animated move: it starts from the camera's x and lets Update ease toward the
		// pane. Only x changes.
		currentTouchPosition.x = cameraComponent.transform.position.x;
		snapPosition.x = panes[paneIndex].position.x;
		snapStartTime = Time.time;
		currentPane = paneIndex;
	}
	
	/// <summary>
	/// Moves the camera to the pane at once, with no easing.
	/// </summary>
	public void ShowPane(int paneIndex)
	{
		currentTouchPosition = cameraComponent.transform.position;
		snapPosition.x = panes[paneIndex].position.x;
		currentTouchPosition.x = snapPosition.x;
		cameraComponent.transform.position = currentTouchPosition;
		currentPane = paneIndex;
	}
	
	/// <summary>
	/// Only the index changes, so gap lookups and arrow keys use the new pane while the camera
	/// stays where it is.
	/// </summary>
	public void SetCurrentPane(int paneIndex)
	{
		currentPane = paneIndex;
	}
	
	public Transform GetCurrentPane()
	{
		return panes[currentPane];
	}
	
	/// <summary>
	/// Returns the absolute x gap between the current pane and its neighbour in the given
	/// direction.
	/// </summary>
	float GetObjectSelectionDistance(int direction)
	{
		float objectSelectionDistance = invalidSnapOffset;
		if( currentPane+direction >= 0 && currentPane+direction < panes.Length )
		{
			objectSelectionDistance = Mathf.Abs( panes[ currentPane ].position.x - panes[ currentPane+direction ].position.x );
		}
		
		return objectSelectionDistance;
	}
	
	/// <summary>
	/// Stays on the current pane at either end of the array.
	/// </summary>
	int GetNextPane(int direction)
	{
		int nextPane = currentPane;
		if( currentPane+direction >= 0 && currentPane+direction < panes.Length )
		{
			nextPane = currentPane+direction;
		}
		
		return nextPane;
	}
}
