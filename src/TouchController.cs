/*
 * Turns Unity touch, mouse, axis and button input into per-key event types on the InputManager
 * singleton once per frame. Each Update first advances the manager with NextFrame, then records
 * touches (mouse in the editor) and closes them with TouchComplete. It then polls axes and
 * buttons, unless an external controller has been reported through ExternalControllerAttached or
 * KeyEventsExternal. Axis state from the previous frame is kept in lastHorzAxis and lastVertAxis
 * to derive trigger and release edges.
 */
using UnityEngine;

public class TouchController : MonoBehaviour
{
	void Start()
	{
		lastHorzAxis = 0;
		lastVertAxis = 0;
		Input.ResetInputAxes();
		// Device models matching either substring switch on alternate button names for jump and
		// attack in Update.
		if (SystemInfo.deviceModel.Contains("R800") ||
			SystemInfo.deviceModel.Contains("Z1i"))
		{
			/* This device shipped with a dodgy joystick. */
			xperiaPlayHacks = true;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		InputManager input = InputManager.Instance;
		input.NextFrame();
		if (Application.isEditor) {
			bool mousePressed = Input.GetMouseButton(0);
			bool mouseTriggered = Input.GetMouseButtonDown(0);
			bool mouseReleased = Input.GetMouseButtonUp(0);
			bool twoButtonMouse = false;
			if (twoButtonMouse) {
				input.KeyEvent(InputManager.KeyType.Button2, KeyEventFromBools(mousePressed, mouseTriggered, mouseReleased));
				input.KeyEvent(InputManager.KeyType.Button1, KeyEventFromBools(Input.GetMouseButton(1), Input.GetMouseButtonDown(1), Input.GetMouseButtonUp(1)));
			}
			else if (mousePressed || mouseTriggered || mouseReleased) {
				input.RecordTouch(Input.mousePosition, KeyEventFromBools(mousePressed, mouseTriggered, mouseReleased));
			}
		}
		else {
			for (int i = 0; i < Input.touchCount; i++) {
				var touch = Input.GetTouch(i);
				// A Began touch counts as both pressed and began, so it yields Triggered. Ended
				// and Canceled yield ReleaseTriggered.
				bool pressed = touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary;
				bool began = touch.phase == TouchPhase.Began;
				bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				if (pressed || began || ended)
					input.RecordTouch(touch.position, KeyEventFromBools(pressed, began, ended));
			}
		}
		input.TouchComplete();
		// While an external controller is active, nothing here is polled and the last axis values
		// are not updated. Key state then comes only from KeyEventsExternal.
		if (!externalControllerActive) {
			float rawHorz = Input.GetAxisRaw("Horizontal");
			float rawVert = Input.GetAxisRaw("Vertical");
			// When the main vertical axis reads zero, the code falls back to DpadVertAlt and then
			// VertAlt, both negated. The horizontal fallbacks below are not negated.
			if (Mathf.Approximately(rawVert, 0)) {
				rawVert = -Input.GetAxis("DpadVertAlt");
				if (Mathf.Approximately(rawVert, 0)) {
					rawVert = -Input.GetAxis("VertAlt");
				}
			}
			if (Mathf.Approximately(rawHorz, 0)) {
				rawHorz = Input.GetAxis("DpadHorzAlt");
				if (Mathf.Approximately(rawHorz, 0)) {
					rawHorz = Input.GetAxis("HorzAlt");
				}
			}
			// Edges come from comparing with the previous frame. With last 0 and now -1, Left is
			// Triggered. Staying at -1 gives Pressed. Returning to 0 gives ReleaseTriggered.
			input.KeyEvent(InputManager.KeyType.Left, KeyEventFromBools(rawHorz < 0, rawHorz < 0 && lastHorzAxis >= 0, rawHorz >= 0 && lastHorzAxis < 0));
			input.KeyEvent(InputManager.KeyType.Right, KeyEventFromBools(rawHorz > 0, rawHorz > 0 && lastHorzAxis <= 0, rawHorz <= 0 && lastHorzAxis > 0));
			input.KeyEvent(InputManager.KeyType.Down, KeyEventFromBools(rawVert < 0, rawVert < 0 && lastVertAxis >= 0, rawVert >= 0 && lastVertAxis < 0));
			input.KeyEvent(InputManager.KeyType.Up, KeyEventFromBools(rawVert > 0, rawVert > 0 && lastVertAxis <= 0, rawVert <= 0 && lastVertAxis > 0));
			input.KeyEvent(InputManager.KeyType.Button1, KeyEventFromBools(Input.GetButton("Jump"), Input.GetButtonDown("Jump"), Input.GetButtonUp("Jump")));
			if (xperiaPlayHacks) {
				// usedAltJump keeps this block running for the frame after XperiaJumpAlt was held,
				// as long as JumpAlt is held. This event for Button1 is sent after the Jump event
				// above.
				if (Input.GetButton("XperiaJumpAlt") || usedAltJump) {
					usedAltJump = Input.GetButton("JumpAlt");
					input.KeyEvent(InputManager.KeyType.Button1, KeyEventFromBools(Input.GetButton("XperiaJumpAlt"), Input.GetButtonDown("XperiaJumpAlt"), Input.GetButtonUp("XperiaJumpAlt")));
				}
				input.KeyEvent(InputManager.KeyType.Button2, KeyEventFromBools(Input.GetButton("XperiaAttack"), Input.GetButtonDown("XperiaAttack"), Input.GetButtonUp("XperiaAttack")));
			}
			else
				input.KeyEvent(InputManager.KeyType.Button2, KeyEventFromBools(Input.GetButton("Attack"), Input.GetButtonDown("Attack"), Input.GetButtonUp("Attack")));
			input.KeyEvent(InputManager.KeyType.Pause, KeyEventFromBools(Input.GetButton("Pause"), Input.GetButtonDown("Pause"), Input.GetButtonUp("Pause")));
			input.KeyEvent(InputManager.KeyType.Back, KeyEventFromBools(Input.GetButton("Back"), Input.GetButtonDown("Back"), Input.GetButtonUp("Back")));
			// These values must be stored after the edge checks, since they become the
			// previous-frame values next Update.
			lastHorzAxis = rawHorz;
			lastVertAxis = rawVert;
		}
	}

	/// <summary>
	/// Release has priority: if up is set, the result is ReleaseTriggered whatever else is set.
	/// Pressed with down gives Triggered, and pressed alone gives Pressed. Down without pressed
	/// gives None.
	/// </summary>
	private InputManager.KeyEventType KeyEventFromBools(bool pressed, bool down, bool up)
	{
		InputManager.KeyEventType ket = InputManager.KeyEventType.None;
		if (up)
			ket = InputManager.KeyEventType.ReleaseTriggered;
		else if (pressed) {
			if (down)
				ket = InputManager.KeyEventType.Triggered;
			else
				ket = InputManager.KeyEventType.Pressed;
		}
		return ket;
	}

	/// <summary>
	/// The state string needs at least four characters: Button1, Button2, Up and Down, in that
	/// order. In each character, bit 0 means pressed, bit 1 down and bit 2 up. A character with
	/// value 3 gives Triggered, and one with 4 gives ReleaseTriggered.
	/// </summary>
	public void KeyEventsExternal(string state)
	{
		var input = InputManager.Instance;
		// This also switches off the polling in Update, just as ExternalControllerAttached does.
		externalControllerActive = true;
		char button1 = state[0];
		input.KeyEventBetweenFrames(InputManager.KeyType.Button1, KeyEventFromBools((button1 & 1) == 1, (button1 & 2) == 2, (button1 & 4) == 4));
		char button2 = state[1];
		input.KeyEventBetweenFrames(InputManager.KeyType.Button2, KeyEventFromBools((button2 & 1) == 1, (button2 & 2) == 2, (button2 & 4) == 4));
		char up = state[2];
		input.KeyEventBetweenFrames(InputManager.KeyType.Up, KeyEventFromBools((up & 1) == 1, (up & 2) == 2, (up & 4) == 4));
		char down = state[3];
		input.KeyEventBetweenFrames(InputManager.KeyType.Down, KeyEventFromBools((down & 1) == 1, (down & 2) == 2, (down & 4) == 4));

	}

	public void ExternalControllerAttached()
	{
		externalControllerActive = true;
	}

	public void ExternalControllerRemoved()
	{
		externalControllerActive = false;
	}

	float lastHorzAxis;
	float lastVertAxis;
	bool usedAltJump;
	bool externalControllerActive;
	bool xperiaPlayHacks;
}
