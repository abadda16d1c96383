// Compile-only skeleton; the input issue fills it.
using UnityEngine;

public class InputManager
{
	public enum KeyType { Button1 = 0, Button2 = 1, Left = 2, Right = 3, Up = 4, Down = 5, Pause = 6, Back = 7 }
	public enum KeyEventType { None, Pressed, Triggered, Released, ReleaseTriggered }
	public static InputManager Instance { get { return _instance ?? (_instance = new InputManager()); } }
	static InputManager _instance;
	public void NextFrame() { }
	public void KeyEvent(KeyType key, KeyEventType type) { }
	public bool GetTriggered(KeyType key) { return false; }
	public bool GetReleaseTriggered(KeyType key) { return false; }
	public KeyEventType GetKeyStatus(KeyType key) { return KeyEventType.None; }
	public bool AnyKeyPressed() { return false; }
	public void RecordTouch(Vector2 position, KeyEventType type) { }
	public void TouchComplete() { }
	public int GetTouchPointCount() { return 0; }
	public Vector2 GetTouchPoint(int index) { return Vector2.zero; }
	public bool GetTouchTriggered(int index) { return false; }
	public bool GetTouchPressed(int index) { return false; }
	public void RegisterUIButton(GUIButton button, Rect rect) { }
}
