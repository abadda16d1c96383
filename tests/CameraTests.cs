/*
 * Tests the follow camera, its trigger regions and shake, the large-screen field-of-view
 * adjustment and the iris transition camera. Scene builds a knight moving at a set horizontal
 * speed with gravity off, plus a camera that starts at (3, 2, −10) and follows it; the asserts
 * expect the camera to keep that offset as its lead and height. Box makes solid boxes on layer 8
 * for floors and walls. Trigger regions use layer 0 and receive OnTriggerEnter and OnTriggerExit
 * by SendMessage. Settle applies a horizontal speed and runs one second so the camera's easing
 * comes to rest.
 */
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
	GameObject knight, cam;
	Rigidbody body;
	FollowCameraScript follow;

	static GameObject Box(float x, float y, float w, float h, int layer = 8)
	{
		var g = new GameObject("Box") { layer = layer };
		g.transform.position = new Vector3(x, y, 0);
		g.AddComponent<BoxCollider>().size = new Vector3(w, h, 10);
		return g;
	}

	void Scene(float speed)
	{
		knight = new GameObject("RunningKnight") { tag = "Player" };
		knight.AddComponent<BoxCollider>();
		body = knight.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.velocity = new Vector3(speed, 0, 0);
		cam = new GameObject("Game Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(3, 2, -10);
		// The yaw of −10 degrees is mirrored to +10 when the knight turns around.
		cam.transform.rotation = Quaternion.Euler(10, -10, 0);
		follow = cam.AddComponent<FollowCameraScript>();
		follow.followTarget = knight.transform;
		follow.equalizationTime = 0.05f;
		follow.groundSearchDistance = 2;
		follow.wallSearchDistance = 8;
		follow.wallSearchMinHeightOffset = -0.25f;
		follow.wallSearchMaxHeightOffset = 0.5f;
		// This sets a one-unit window above and below the knight, which
		// FallsBelowWindowAndRisesAboveIt measures against.
		follow.trackingWindowUpY = follow.trackingWindowDownY = follow.trackingOffsetDownY = 1;
		follow.fallSpeedCutoff = 5;
	}

	void Settle(float speed = 0)
	{
		// Only the horizontal velocity is replaced; any vertical part a test set earlier is kept.
		body.velocity = new Vector3(speed, body.velocity.y, 0);
		Engine.Run(1f);
	}

	float Lead { get { return cam.transform.position.x - knight.transform.position.x; } }

	[Fact]
	public void FollowsAndTurnsAround()
	{
		Scene(5);
		Box(0, -1, 1000, 1);
		Engine.Step();
		Assert.Equal(Quaternion.Euler(10, -10, 0), cam.transform.rotation);
		Engine.Run(1f);
		Settle();
		Assert.Equal(3, Lead, 2);
		Assert.Equal(2, cam.transform.position.y, 2);
		// Turning the knight and running it left mirrors both the lead, from 3 to −3, and the
		// camera's yaw.
		knight.transform.rotation = Quaternion.Euler(0, 180, 0);
		Settle(-5);
		Settle();
		Assert.Equal(-3, Lead, 2);
		Assert.Equal(Quaternion.Euler(10, 10, 0), cam.transform.rotation);
	}

	[Fact]
	public void EasesInFrontOfWall()
	{
		Scene(5);
		Box(0, -1, 1000, 1);
		// The wall's near face is at x 29, and wall search reaches 8 units.
		Box(30, 2, 2, 10);
		Engine.Run(2.5f);
		float far = Lead;
		while (knight.transform.position.x < 27) Engine.Step();
		Settle();
		Assert.Equal(3, far, 0);
		// Stopped at about x 27, two units short of the wall, the knight sees the lead shrink from
		// 3 to between 0.3 and 1.2.
		Assert.InRange(Lead, 0.3f, 1.2f);
	}

	[Fact]
	public void FallsBelowWindowAndRisesAboveIt()
	{
		Scene(0);
		// The body is kinematic, so the test sets positions directly while the velocity stays as
		// given.
		body.isKinematic = true;
		Settle();
		knight.transform.position = new Vector3(0, -0.5f, 0);
		body.velocity = Vector3.down;
		Settle();
		// At −0.5 the knight is inside the one-unit down window, so the camera holds at 2; at −2
		// it has left the window and the camera drops to −3.
		Assert.Equal(2, cam.transform.position.y, 2);
		knight.transform.position = new Vector3(0, -2, 0);
		Settle();
		Assert.Equal(-3, cam.transform.position.y, 2);
		body.velocity = Vector3.up;
		knight.transform.position = new Vector3(0, -2.5f, 0);
		Settle();
		// While moving up, a small drop to −2.5 does not move the camera; rising to 2 lifts it to
		// 1.
		Assert.Equal(-3, cam.transform.position.y, 2);
		knight.transform.position = new Vector3(0, 2, 0);
		Settle();
		Assert.Equal(1, cam.transform.position.y, 2);
	}

	[Fact]
	public void ShakesAndComesToRest()
	{
		Scene(0);
		Box(0, -1, 10, 1);
		follow.shakeSpeed = 10;
		follow.shakeJitterFrequency = 30;
		follow.shakeJitterMagnitude = 0.1f;
		follow.shakeResetSpeed = 5;
		var shaker = knight.AddComponent<CameraShaker>();
		shaker.shakeMagnitude = 1;
		shaker.shakeJitterDuration = 0.3f;
		Settle();
		knight.SendMessage("Shake");
		Engine.Run(0.1f);
		// Shake magnitude 1 lifts the camera from its rest height of 2 to 3 within 0.1 s, and
		// shakeResetSpeed brings it back.
		Assert.Equal(3, cam.transform.position.y, 2);
		Settle();
		Assert.Equal(2, cam.transform.position.y, 3);
	}

	[Fact]
	public void MagnetAndShaftRegions()
	{
		Scene(0);
		Box(0, -1, 10, 1);
		// A high cap keeps the magnet's pull from being speed-limited during a one-second Settle.
		follow.maxMagnetSpeed = 1000;
		var magnet = Box(0, 0, 4, 4, 0);
		var point = new GameObject("Point");
		point.transform.position = new Vector3(0, 5, 0);
		magnet.AddComponent<CameraMagnet>().magnetPoint = point.transform;
		var shaft = Box(0, 0, 4, 4, 0);
		shaft.AddComponent<CameraShaftTrigger>();
		Settle();
		magnet.SendMessage("OnTriggerEnter", knight.collider);
		Settle();
		// The magnet point is at y 5, and the camera ends 2 above it, the same height offset it
		// keeps over the knight.
		Assert.Equal(7, cam.transform.position.y, 2);
		magnet.SendMessage("OnTriggerExit", knight.collider);
		shaft.SendMessage("OnTriggerEnter", knight.collider);
		shaft.SendMessage("OnTriggerEnter", knight.collider);
		// Two enters and one exit leave the knight still inside the shaft, so the shaft's tracking
		// still applies at y 10.
		shaft.SendMessage("OnTriggerExit", knight.collider);
		knight.transform.position = new Vector3(0, 10, 0);
		Settle();
		Assert.Equal(9, cam.transform.position.y, 2);
		shaft.SendMessage("OnTriggerExit", knight.collider);
		knight.transform.position = new Vector3(0, 20, 0);
		Settle();
		Assert.Equal(9, cam.transform.position.y, 2);
	}

	[Fact]
	public void BlockRegionStopsScrollUntilLeft()
	{
		Scene(5);
		Box(0, -1, 1000, 1);
		var region = Box(15, 0, 10, 10, 0);
		region.AddComponent<CameraBlockRegion>();
		while (knight.transform.position.x < 10) Engine.Step();
		region.SendMessage("OnTriggerEnter", knight.collider);
		float stop = cam.transform.position.x;
		Engine.Run(1f);
		// Inside the block region, the camera's x stays where it was on entry.
		Assert.Equal(stop, cam.transform.position.x, 3);
		region.SendMessage("OnTriggerExit", knight.collider);
		Settle();
		Assert.Equal(3, Lead, 2);
	}

	[Theory]
	[InlineData(1440, 40f)]
	[InlineData(1080, 60f)]
	public void LargeScreenWidensView(int height, float fieldOfView)
	{
		Screen.height = height;
		var g = new GameObject("Game Camera");
		// Built inactive so that iPadFieldOfView is set before the component wakes and adjusts the
		// camera.
		g.SetActive(false);
		g.AddComponent<Camera>();
		g.AddComponent<LargeScreenCameraAdjust>().iPadFieldOfView = 30;
		g.SetActive(true);
		Assert.Equal(fieldOfView, g.camera.fieldOfView, 3);
	}

	[Fact]
	public void IrisWipesInRealTimeOneAtATime()
	{
		var sprites = SpriteTests.Make<TransitionCameraSprites>("TransitionSprites", SpriteDefinition.PlayMode.Clamp, new GameObject("Play"));
		var t = new GameObject("TransitionCamera");
		t.SetActive(false);
		t.AddComponent<Camera>();
		var iris = new GameObject("Iris");
		iris.transform.parent = t.transform;
		iris.transform.localScale = Vector3.one * 900;
		var c = t.AddComponent<CameraTransitionController>();
		c.irisGeometry = iris;
		c.zoomTime = 0.5f;
		c.sprites = sprites;
		t.SetActive(true);
		Engine.Step();
		Assert.Equal(240, t.camera.orthographicSize);
		Assert.Equal(new Vector3(400, 240, 0), t.transform.position);
		Assert.False(iris.activeSelf);
		// Time scale 0 checks that the iris animates on real time.
		Time.timeScale = 0;
		c.IrisOut();
		// IrisIn is queued behind the running IrisOut rather than replacing it. At zoomTime 0.5
		// each, the camera is still active at 0.7 s and everything is off by 1.1 s.
		c.IrisIn();
		Engine.Run(0.3f);
		Assert.InRange(iris.transform.localScale.x, 100, 800);
		Engine.Run(0.4f);
		Assert.True(t.activeSelf && iris.activeSelf);
		Assert.InRange(iris.transform.localScale.x, 1, 800);
		Engine.Run(0.4f);
		Assert.False(t.activeSelf || iris.activeSelf || c.Animating);
		c.IrisOut();
		Engine.Run(0.6f);
		c.IrisIn();
		Engine.Run(0.3f);
		c.IrisOut();
		Engine.Run(0.4f);
		// The IrisOut requested during the IrisIn keeps the controller animating.
		Assert.True(t.activeSelf && iris.activeSelf && c.Animating);
		c.ShowPlayButton();
		// ShowPlayButton makes the first transition sprite visible with its position object
		// active.
		Assert.True(sprites.sprites[0].Visible && sprites.sprites[0].Position.activeSelf);
	}
}
