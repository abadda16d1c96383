/*
 * Tests InputManager key states fed by TouchController from simulated axes, buttons, device
 * models, external controller events, touches and the mouse, along with the touch-driven
 * components built on them. Finger and Mouse each set input and then step one frame, so
 * consecutive calls are consecutive frames. Triggered and ReleaseTriggered mark the frames where a
 * key changes; Pressed and Released are the steady states that follow. Box places colliders on the
 * TriggerTouch layer unless told otherwise.
 */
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
		// Horizontal at −1 gives Left and the Jump button gives Button1; on the next frame both
		// read Pressed.
		Assert.True(Im.GetTriggered(K.Left) && Im.GetTriggered(K.Button1));
		Engine.Step();
		Assert.Equal(E.Pressed, Im.GetKeyStatus(K.Left));
		Input.SetAxis("Horizontal", 0);
		Input.SetButton("Jump", false);
		// DpadVertAlt at 1 maps to Down.
		Input.SetAxis("DpadVertAlt", 1);
		Engine.Step();
		Assert.True(Im.GetReleaseTriggered(K.Left) && Im.GetReleaseTriggered(K.Button1));
		Assert.True(Im.GetTriggered(K.Down));
		// Once an external controller is attached, key events sent through KeyEventsExternal drive
		// the keys as well.
		tc.SendMessage("ExternalControllerAttached");
		Engine.Step();
		tc.SendMessage("KeyEventsExternal", "\x03\x00\x00\x04");
		Engine.Step();
		Assert.True(Im.GetTriggered(K.Button1) && Im.GetReleaseTriggered(K.Down));
		Engine.Step();
		Assert.Equal(E.Pressed, Im.GetKeyStatus(K.Button1));
	}

	[Theory]
	[InlineData("R800i", "XperiaAttack", K.Button2)]
	[InlineData("Z1i", "XperiaJumpAlt", K.Button1)]
	[InlineData("Nexus", "Attack", K.Button2)]
	public void AlternateButtonsOnTheirDevices(string model, string button, K key)
	{
		// The device model decides which input button names feed which key.
		SystemInfo.deviceModel = model;
		Make<TouchController>("TouchController");
		Input.SetButton(button, true);
		Engine.Step();
		Assert.True(Im.GetTriggered(key));
	}

	[Fact]
	public void KeyButtonFollowsTouches()
	{
		// Touches are given in pixels on a 1600 × 960 screen.
		Screen.width = 1600;
		Screen.height = 960;
		Make<TouchController>("TouchController");
		var button = Make<KeyButton>("Jump Button", 100, 100);
		button.width = 50;
		button.height = 50;
		var scale = button.transform;
		Finger(140, 140, TouchPhase.Began);
		Assert.Equal(E.Triggered, Im.GetKeyStatus(K.Button1));
		// The button scales to 0.8 while pressed and back to 1 on release.
		Assert.Equal(0.8f, scale.localScale.x, 3);
		Finger(140, 140, TouchPhase.Stationary);
		Assert.Equal(E.Pressed, Im.GetKeyStatus(K.Button1));
		Finger(140, 140, TouchPhase.Ended);
		Assert.Equal(E.ReleaseTriggered, Im.GetKeyStatus(K.Button1));
		Assert.Equal(1f, scale.localScale.x, 3);
		// A touch that begins off the button leaves it at None; sliding onto it triggers the key
		// and sliding off releases it.
		Finger(300, 300, TouchPhase.Began);
		Assert.Equal(E.None, Im.GetKeyStatus(K.Button1));
		Finger(60, 60, TouchPhase.Moved);
		Assert.Equal(E.Triggered, Im.GetKeyStatus(K.Button1));
		Finger(300, 300, TouchPhase.Moved);
		Assert.Equal(E.Released, Im.GetKeyStatus(K.Button1));
		// An inactive button ignores touches, and an unregistered one stays silent even once
		// active again.
		button.gameObject.SetActive(false);
		Finger(100, 100, TouchPhase.Began);
		Assert.Equal(E.None, Im.GetKeyStatus(K.Button1));
		button.gameObject.SetActive(true);
		button.UnregisterButton();
		Finger(110, 110, TouchPhase.Moved);
		Assert.Equal(E.None, Im.GetKeyStatus(K.Button1));
	}

	static LevelSelectButton Piece(int index, float z, Constants.Layers layer)
	{
		var piece = Box("Piece", z, layer).gameObject.AddComponent<LevelSelectButton>();
		piece.index = index;
		return piece;
	}

	[Theory]
	[InlineData(10, Constants.Layers.TriggerTouch, 6)]
	[InlineData(10, Constants.Layers.Default, 0)]
	[InlineData(150, Constants.Layers.TriggerTouch, 0)]
	public void TouchPicksNearestPieceAndStartsItsLevel(float z, Constants.Layers layer, int scene)
	{
		GameProgression.Instance.NewGame();
		Cam();
		Make<TouchController>("TouchController");
		Make<Picker>("Picker");
		var shelf = new GameObject("Sprites");
		// The shelf is built inactive so its sprite fields are set before it wakes.
		shelf.SetActive(false);
		var sprites = shelf.AddComponent<LevelSelectSprites>();
		sprites.spriteMan = shelf.AddComponent<SpriteManager>();
		sprites.sprites = new SpriteDefinition[0];
		shelf.SetActive(true);
		var controller = Make<LevelSelectController>("Level Select Controller");
		controller.books = new LevelBook[0];
		controller.levelSelectSprites = sprites;
		// A second piece sits 10 units further back. The first row expects the nearer piece to
		// start scene 6; the other two expect scene 0, either because the nearer piece is on the
		// Default layer or because both pieces sit at z 150 and beyond.
		Piece(1, z + 10, Constants.Layers.TriggerTouch);
		Piece(0, z, layer);
		Engine.Step();
		Finger(400, 240, TouchPhase.Began);
		Engine.Run(1);
		Assert.Equal(scene, Application.loadedLevel);
	}

	[Fact]
	public void TouchOrbitTurnsAndZooms()
	{
		Make<TouchController>("TouchController");
		var orbit = Make<TouchOrbit>("Orbit", 5, 2, 10);
		orbit.lookAt = new GameObject("Centre").transform;
		orbit.lookAt.position = new Vector3(5, 0, 0);
		orbit.rotationSpeed = 1;
		orbit.zoomSpeed = 10;
		orbit.minRadius = 5;
		orbit.maxRadius = 20;
		// A drag of 100 pixels left and 20 up turns the orbit to angle −2 around the centre and
		// shortens its horizontal radius from 10 to 6.
		Finger(400, 240, TouchPhase.Began);
		Finger(300, 260, TouchPhase.Moved);
		var p = orbit.transform.position;
		Assert.Equal(5 + Mathf.Sin(-2) * 6, p.x, 3);
		Assert.Equal(Mathf.Cos(-2) * 6, p.z, 3);
		Finger(300, 400, TouchPhase.Moved);
		p = orbit.transform.position;
		// A larger upward drag is clamped at minRadius 5.
		Assert.Equal(5, new Vector2(p.x - 5, p.z).magnitude, 3);
	}

	[Fact]
	public void DoorDragsWithinBoundsAndLeverToggles()
	{
		// In editor mode the mouse drives the picker.
		Application.isEditor = true;
		Cam();
		Make<TouchController>("TouchController");
		Make<Picker>("Picker");
		var door = Box("Door", 10).gameObject.AddComponent<DoorControl>();
		door.dragSpeed = 0.1f;
		door.maxOffset = new Vector2(2, 10);
		var body = door.gameObject.AddComponent<Rigidbody>();
		body.useGravity = false;
		var lever = Box("Lever", 10);
		lever.transform.position = new Vector3(-3, 0, 10);
		var toggle = lever.gameObject.AddComponent<TouchToggle>();
		var lamp = toggle.target = new GameObject("Lamp");
		var emitter = lamp.AddComponent<ParticleEmitter>();
		lamp.AddComponent<ParticleToggle>().emitters = new[] { emitter };
		Mouse(400, 240, true);
		Mouse(450, 300, true);
		// A drag of 50 by 60 pixels at dragSpeed 0.1 would move the door 5 by 6; x is clamped to
		// maxOffset.x 2, while y 6 stays within 10.
		Assert.Equal(new Vector3(2, 6, 10), door.transform.position);
		Mouse(450, 300, false);
		Engine.Step();
		// After release the door moves back down even though its gravity is off.
		Assert.True(door.transform.position.y < 6);
		Mouse(275, 240, true);
		Mouse(275, 240, false);
		// Clicking the lever toggles the lamp's ParticleToggle, which turns the emitter off.
		Assert.False(emitter.emit);
	}

	[Fact]
	public void ElasticPanesSnapClickAndStep()
	{
		var cam = Cam();
		Make<TouchController>("TouchController");
		var drag = Make<ElasticDragControl>("Panes");
		drag.panes = new[] { new GameObject("Pane 0").transform, new GameObject("Pane 1").transform };
		drag.panes[1].position = new Vector3(10, 0, 0);
		drag.tensionLengthPercent = 0.3f;
		drag.clickRadiusPercent = 0.1f;
		drag.invalidSnapOffset = 2;
		drag.clickKey = Constants.ActionKeyMap.Card;
		// Card is the key that a click on the panes should press.
		var card = Constants.ActionToKey(Constants.ActionKeyMap.Card);
		// Toward the next pane it moves on; past the last one it is held by invalidSnapOffset.
		foreach (float held in new float[] { 5, 11 }) {
			Finger(600, 240, TouchPhase.Began);
			Finger(200, 240, TouchPhase.Moved);
			Assert.Equal(held, cam.transform.position.x, 3);
			Finger(200, 240, TouchPhase.Ended);
			Engine.Run(1);
			Assert.Equal(10, cam.transform.position.x, 1);
		}
		// A touch that begins and ends at the same point counts as a click on clickKey.
		Finger(400, 240, TouchPhase.Began);
		Finger(400, 240, TouchPhase.Ended);
		Assert.True(Im.GetTriggered(card));
		// A second Ended frame moves the key on to Released.
		Finger(400, 240, TouchPhase.Ended);
		Assert.Equal(E.Released, Im.GetKeyStatus(card));
		Input.SetAxis("Horizontal", -1);
		Engine.Run(1);
		Assert.Equal(0, cam.transform.position.x, 1);
		// Holding the axis at 0 for a frame lets the next push count as a new press.
		Input.SetAxis("Horizontal", 0);
		Engine.Step();
		Input.SetAxis("Horizontal", 1);
		Engine.Run(1);
		Assert.Equal(10, cam.transform.position.x, 1);
	}
}
