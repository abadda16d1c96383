using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gathers each frame's key events and touch points from every source (devices, on-screen buttons,
/// scripts) and answers the game's input queries. TouchController begins each frame with NextFrame.
/// </summary>
public class InputManager
{
	/// <summary>
	/// Values match Constants.ActionKeyMap; the actions from 8 to 17 are used by their values alone.
	/// </summary>
	public enum KeyType {
		Button1 = 0,
		Button2 = 1,
		Left = 2,
		Right = 3,
		Up = 4,
		Down = 5,
		Pause = 6,
		Back = 7
	};

	public enum KeyEventType {
		None,
		Pressed,
		Triggered,
		Released,
		ReleaseTriggered
	};

	private const int keyCount = 18;
	/// <summary>
	/// Strength of each KeyEventType, in declaration order: a held key beats an up key, and an edge
	/// beats the plain state.
	/// </summary>
	private static readonly int[] strength = { 0, 3, 4, 1, 2 };
	private static InputManager _instance;

	private KeyEventType[] keyStatus = new KeyEventType[keyCount];
	private bool[] reported = new bool[keyCount];
	private bool[] betweenFrames = new bool[keyCount];
	private List<Vector2> touchPoints = new List<Vector2>();
	private List<KeyEventType> touchTypes = new List<KeyEventType>();
	private List<GUIButton> buttons = new List<GUIButton>();
	private List<Rect> buttonRects = new List<Rect>();
	private List<GUIButton> pressedButtons = new List<GUIButton>();

	public static InputManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new InputManager();
			return _instance;
		}
	}

	/// <summary>
	/// Forgets last frame's touches. Edges last one frame: a key that no source reports again keeps
	/// its held or up state. A key reported between frames counts as reported in this one.
	/// </summary>
	public void NextFrame()
	{
		for (int i = 0; i < keyCount; i++) {
			reported[i] = betweenFrames[i];
			betweenFrames[i] = false;
			if (reported[i])
				continue;
			if (keyStatus[i] == KeyEventType.Triggered)
				keyStatus[i] = KeyEventType.Pressed;
			else if (keyStatus[i] == KeyEventType.ReleaseTriggered)
				keyStatus[i] = KeyEventType.Released;
		}
		touchPoints.Clear();
		touchTypes.Clear();
	}

	/// <summary>
	/// The first report of a frame replaces the key's status; a later one in the same frame only
	/// when it is stronger, so a None from one source leaves a press from another standing.
	/// </summary>
	public void KeyEvent(KeyType key, KeyEventType type)
	{
		int index = (int)key;
		if (!reported[index] || strength[(int)type] > strength[(int)keyStatus[index]])
			keyStatus[index] = type;
		reported[index] = true;
	}

	/// <summary>
	/// A report that arrives between frames, as the platform's do: it replaces the key's status at
	/// once and stands through the next frame.
	/// </summary>
	public void KeyEventBetweenFrames(KeyType key, KeyEventType type)
	{
		keyStatus[(int)key] = type;
		betweenFrames[(int)key] = true;
	}

	public KeyEventType GetKeyStatus(KeyType key)
	{
		return keyStatus[(int)key];
	}

	public bool GetTriggered(KeyType key)
	{
		return keyStatus[(int)key] == KeyEventType.Triggered;
	}

	public bool GetReleaseTriggered(KeyType key)
	{
		return keyStatus[(int)key] == KeyEventType.ReleaseTriggered;
	}

	public bool AnyKeyPressed()
	{
		foreach (KeyEventType status in keyStatus) {
			if (status == KeyEventType.Pressed || status == KeyEventType.Triggered)
				return true;
		}
		return false;
	}

	public void RecordTouch(Vector2 position, KeyEventType type)
	{
		touchPoints.Add(position);
		touchTypes.Add(type);
	}

	/// <summary>
	/// Presses each enabled button under a touch, Triggered if any touch on it began, and releases
	/// the buttons pressed last frame that no touch holds now, telling whether a touch lifted on
	/// them. Buttons destroyed with their scene are dropped.
	/// </summary>
	public void TouchComplete()
	{
		List<GUIButton> pressed = new List<GUIButton>();
		for (int i = buttons.Count - 1; i >= 0; i--) {
			GUIButton button = buttons[i];
			if (button == null) {
				buttons.RemoveAt(i);
				buttonRects.RemoveAt(i);
				continue;
			}
			if (!button.Enabled)
				continue;
			KeyEventType press = KeyEventType.None;
			bool lifted = false;
			for (int t = 0; t < touchPoints.Count; t++) {
				if (!buttonRects[i].Contains(touchPoints[t]))
					continue;
				if (touchTypes[t] == KeyEventType.ReleaseTriggered)
					lifted = true;
				else if (touchTypes[t] == KeyEventType.Triggered || press == KeyEventType.None)
					press = touchTypes[t];
			}
			if (press != KeyEventType.None) {
				button.Press(press);
				pressed.Add(button);
			}
			else if (pressedButtons.Contains(button))
				button.Release(lifted);
		}
		pressedButtons = pressed;
	}

	public int GetTouchPointCount()
	{
		return touchPoints.Count;
	}

	public Vector2 GetTouchPoint(int index)
	{
		return touchPoints[index];
	}

	public bool GetTouchTriggered(int index)
	{
		return index < touchTypes.Count && touchTypes[index] == KeyEventType.Triggered;
	}

	public bool GetTouchPressed(int index)
	{
		return index < touchTypes.Count && touchTypes[index] == KeyEventType.Pressed;
	}

	/// <summary>
	/// Registering a button again moves its hit rectangle.
	/// </summary>
	public void RegisterUIButton(GUIButton button, Rect rect)
	{
		int index = buttons.IndexOf(button);
		if (index < 0) {
			buttons.Add(button);
			buttonRects.Add(rect);
		}
		else
			buttonRects[index] = rect;
	}

	public void UnregisterUIButton(GUIButton button)
	{
		int index = buttons.IndexOf(button);
		if (index >= 0) {
			buttons.RemoveAt(index);
			buttonRects.RemoveAt(index);
		}
	}
}
