using UnityEngine;

public class KeyButton : GUIButton {
	public Constants.ActionKeyMap action;
	public bool allowSlideToTrigger = true;
	private float scalePercent = 0.8f;
	
	private bool down;
	private Vector3 initialScale;
	
	public override void Setup () {
		initialScale = transform.localScale;
	}

	public override void Press(InputManager.KeyEventType type) {
		InputManager input = InputManager.Instance;
		InputManager.KeyEventType last = input.GetKeyStatus(Constants.ActionToKey(action));
		
		// Check if the button should send down if the finger has
		// slide onto this button (and not lifted and come down since
		// touching down when last status is None promotes this to Triggered)
		if (allowSlideToTrigger && !down) {
			if (last == InputManager.KeyEventType.Released ||
				last == InputManager.KeyEventType.ReleaseTriggered ||
				last == InputManager.KeyEventType.None) {
				type = InputManager.KeyEventType.Triggered;
				Logger.Log(gameObject.name + " status is Triggered");
			}
		}
		// Set after the slide check so only the first Press of a touch can be promoted.
		down = true;
		input.KeyEvent(Constants.ActionToKey(action), type);
		// Shrinks the button to 80% while held; Release restores the size taken in Setup.
		transform.localScale = initialScale * scalePercent;
	}

	public override void Release (bool touchCameUp) {
		InputManager input = InputManager.Instance;
		transform.localScale = initialScale;
		
		// A finger lifted on the button sends ReleaseTriggered; sliding off sends plain Released,
		// and nothing is sent if the button was never down.
		if (down && touchCameUp) {
			input.KeyEvent(Constants.ActionToKey(action), InputManager.KeyEventType.ReleaseTriggered);
		} else if (down) {
			input.KeyEvent(Constants.ActionToKey(action), InputManager.KeyEventType.Released);
		}
		down = false;		
	}
}
