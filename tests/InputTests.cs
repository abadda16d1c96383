using UnityEngine;
using Xunit;
using K = InputManager.KeyType;
using E = InputManager.KeyEventType;

public class InputTests : GameTest
{
	static InputManager Im => InputManager.Instance;

	static T Make<T>(string name, float x = 0, float y = 0, float z = 0) where T : Component
	{
		var go = new GameObject(name);
		go.transform.position = new Vector3(x, y, z);
		return go.AddComponent<T>();
	}

	static void Finger(float x, float y, TouchPhase phase)
	{
		Input.SetTouches(new Touch { position = new Vector2(x, y), phase = phase });
		Engine.Step();
	}

	static void Mouse(float x, float y, bool down)
	{
		Input.mousePosition = new Vector3(x, y, 0);
		Input.SetMouseButton(0, down);
		Engine.Step();
	}

	static Camera Cam()
	{
		var cam = Make<Camera>("Main Camera");
		cam.tag = "MainCamera";
		return cam;
	}

	static BoxCollider Box(string name, float z, Constants.Layers layer = Constants.Layers.TriggerTouch)
	{
		var box = Make<BoxCollider>(name, 0, 0, z);
		box.gameObject.layer = (int)layer;
		return box;
	}

	[Fact]
	public void DevicesGiveKeysWithEdges()
	{
		var tc = Make<TouchController>("TouchController");
		Engine.Step();
		Input.SetAxis("Horizontal", -1);
		Input.SetButton("Jump", true);
		Engine.Step();
		Assert.True(Im.GetTriggered(K.Left) && Im.GetTriggered(K.Button1));
		Engine.Step();
		Assert.Equal(E.Pressed, Im.GetKeyStatus(K.Left));
		Input.SetAxis("Horizontal", 0);
		Input.SetButton("Jump", false);
		Input.SetAxis("DpadVertAlt", 1);
		Engine.Step();
		Assert.True(Im.GetReleaseTriggered(K.Left) && Im.GetReleaseTriggered(K.Button1));
		Assert.True(Im.GetTriggered(K.Down));
		tc.SendMessage("ExternalControllerAttached");
		Engine.Step();
		tc.SendMessage("KeyEventsExternal", "\x03\x00\x00\x04");
		Assert.True(Im.GetTriggered(K.Button1) && Im.GetReleaseTriggered(K.Down));
		Engine.Step();
		Assert.Equal(E.Pressed, Im.GetKeyStatus(K.Button1));
	}

	[Theory]
	[InlineData("R800i", "XperiaAttack", K.Button2, true)]
	[InlineData("R800i", "Attack", K.Button2, false)]
	[InlineData("Z1i", "XperiaJumpAlt", K.Button1, true)]
	[InlineData("Nexus", "Attack", K.Button2, true)]
	public void AlternateButtonsOnTheirDevices(string model, string button, K key, bool triggered)
	{
		SystemInfo.deviceModel = model;
		Make<TouchController>("TouchController");
		Input.SetButton(button, true);
		Engine.Step();
		Assert.Equal(triggered, Im.GetTriggered(key));
	}

	[Fact]
	public void KeyButtonFollowsTouches()
	{
		Screen.width = 1600;
		Screen.height = 960;
		Make<TouchController>("TouchController");
		var button = Make<KeyButton>("Jump Button", 100, 100);
		button.width = 50;
		button.height = 50;
		var scale = button.transform;
		Finger(140, 140, TouchPhase.Began);
		Assert.Equal(E.Triggered, Im.GetKeyStatus(K.Button1));
		Assert.Equal(0.8f, scale.localScale.x, 3);
		Finger(140, 140, TouchPhase.Stationary);
		Assert.Equal(E.Pressed, Im.GetKeyStatus(K.Button1));
		Finger(140, 140, TouchPhase.Ended);
		Assert.Equal(E.ReleaseTriggered, Im.GetKeyStatus(K.Button1));
		Assert.Equal(1f, scale.localScale.x, 3);
		Finger(300, 300, TouchPhase.Began);
		Assert.Equal(E.None, Im.GetKeyStatus(K.Button1));
		Finger(60, 60, TouchPhase.Moved);
		Assert.Equal(E.Triggered, Im.GetKeyStatus(K.Button1));
		Finger(300, 300, TouchPhase.Moved);
		Assert.Equal(E.Released, Im.GetKeyStatus(K.Button1));
		button.gameObject.SetActive(false);
		Finger(100, 100, TouchPhase.Began);
		Assert.Equal(E.None, Im.GetKeyStatus(K.Button1));
	}
}
